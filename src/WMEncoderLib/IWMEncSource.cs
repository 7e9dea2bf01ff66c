using System;
using System.Runtime.InteropServices;

namespace WMEncoderLib
{
    // Summary:
    //     A media source of a source group.
    [ComImport]
    [Guid("632B6073-BBC6-11D2-A329-006097C4E476")]
    [TypeIdentifier]
    public interface IWMEncSource
    {
        // Summary:
        //     Specifies the input that the source reads.
        //
        // Parameters:
        //   bstrInput:
        //     The name of the input, such as a device or a file.
        //
        //   bstrScheme:
        //     The scheme of the input, such as "Device" or "ScreenCap".
        //
        //   bstrInitData:
        //     Initialization data for the scheme.
        void SetInput([In, MarshalAs(UnmanagedType.BStr)] string bstrInput, [In, MarshalAs(UnmanagedType.BStr)] string bstrScheme, [In, MarshalAs(UnmanagedType.BStr)] string bstrInitData);
    }
}
