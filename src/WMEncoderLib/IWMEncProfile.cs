using System;
using System.Runtime.InteropServices;

namespace WMEncoderLib
{
    // Summary:
    //     Describes an encoding profile.
    [ComImport]
    [Guid("632B6079-BBC6-11D2-A329-006097C4E476")]
    [TypeIdentifier]
    public interface IWMEncProfile
    {
        // Summary:
        //     Gets the name of the profile.
        string Name { [return: MarshalAs(UnmanagedType.BStr)] get; }
    }
}
