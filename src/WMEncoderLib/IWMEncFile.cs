using System;
using System.Runtime.InteropServices;

namespace WMEncoderLib
{
    // Summary:
    //     Describes the file that the encoding session archives to.
    [ComImport]
    [Guid("632B607B-BBC6-11D2-A329-006097C4E476")]
    [TypeIdentifier]
    public interface IWMEncFile
    {
        // Summary:
        //     Gets or sets the name of the local file that receives the encoded content.
        string LocalFileName { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }
    }
}
