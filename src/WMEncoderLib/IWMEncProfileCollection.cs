using System;
using System.Runtime.InteropServices;

namespace WMEncoderLib
{
    // Summary:
    //     Contains the profiles that the encoder knows.
    [ComImport]
    [Guid("632B6077-BBC6-11D2-A329-006097C4E476")]
    [TypeIdentifier]
    public interface IWMEncProfileCollection
    {
        // Summary:
        //     Gets the number of profiles in the collection.
        int Count { get; }

        // Summary:
        //     Gets a profile by its zero-based index.
        //
        // Parameters:
        //   lIndex:
        //     The index of the profile.
        //
        // Returns:
        //     An IWMEncProfile object.
        [return: MarshalAs(UnmanagedType.Interface)]
        IWMEncProfile Item([In] int lIndex);
    }
}
