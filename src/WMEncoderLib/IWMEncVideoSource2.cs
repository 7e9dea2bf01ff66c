using System;
using System.Runtime.InteropServices;

namespace WMEncoderLib
{
    // Summary:
    //     A video source of a source group.
    [ComImport]
    [Guid("632B60A3-BBC6-11D2-A329-006097C4E476")]
    [TypeIdentifier]
    public interface IWMEncVideoSource2 : IWMEncSource
    {
        // Summary:
        //     Specifies the input that the video source reads.
        new void SetInput([In, MarshalAs(UnmanagedType.BStr)] string bstrInput, [In, MarshalAs(UnmanagedType.BStr)] string bstrScheme, [In, MarshalAs(UnmanagedType.BStr)] string bstrInitData);
    }
}
