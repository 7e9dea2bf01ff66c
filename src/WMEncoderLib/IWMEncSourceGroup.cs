using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace WMEncoderLib
{
    // Summary:
    //     Defines the input and output sources for an encoding session.
    [ComImport]
    [Guid("632B6071-BBC6-11D2-A329-006097C4E476")]
    [TypeIdentifier]
    public interface IWMEncSourceGroup
    {
        // Summary:
        //     Adds a media source to the source group.
        //
        // Parameters:
        //   enumType:
        //     A value from the WMENC_SOURCE_TYPE enumeration that specifies the type of new
        //     source.
        //
        // Returns:
        //     An IWMEncSource object.
        [DispId(113)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IWMEncSource AddSource([In] WMENC_SOURCE_TYPE enumType);

        // Summary:
        //     Gets the encoding profile for the IWMEncSourceGroup object.
        //
        // Returns:
        //     An encoding profile object.
        IWMEncProfile Profile { [DispId(116)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        // Summary:
        //     Sets the encoding profile for the IWMEncSourceGroup object.
        [DispId(116)]
        void set_Profile([In, MarshalAs(UnmanagedType.Struct)] object ppProfile);
    }
}
