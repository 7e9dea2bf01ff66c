using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

namespace WMEncoderLib
{
    // Summary:
    //     Contains the basic properties of the SourceGroupCollection object.
    [ComImport]
    [DefaultMember("Item")]
    [Guid("632B606F-BBC6-11D2-A329-006097C4E476")]
    [TypeIdentifier]
    public interface IWMEncSourceGroupCollection : IEnumerable
    {
        // Summary:
        //     Adds a new source group to the SourceGroupCollection object.
        //
        // Parameters:
        //   bstrName:
        //     The name of the source group.
        //
        // Returns:
        //     An IWMEncSourceGroup object.
        [DispId(102)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IWMEncSourceGroup Add([In, MarshalAs(UnmanagedType.BStr)] string bstrName);
    }
}
