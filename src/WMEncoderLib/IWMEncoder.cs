using System;
using System.Text;
using System.Runtime.InteropServices;

namespace WMEncoderLib
{
    // Summary:
    //     Defines the methods of the Encoder.
    [Guid("632B607F-BBC6-11D2-A329-006097C4E476")]
    [ComImport]
    [TypeIdentifier]
    public interface IWMEncoder
    {
        // Summary:
        //     Gets the encoder's source group collection.
        //
        // Returns:
        //     An IWMEncSourceGroupCollection object.
        [DispId(1110)]
        IWMEncSourceGroupCollection SourceGroupCollection { [DispId(1110)] [return: MarshalAs(UnmanagedType.Interface)]get; }
        //
        // Summary:
        //     Gets an object representing the master file for the encoding session.
        //
        // Returns:
        //     An IWMEncFile object.
        [DispId(1116)]
        IWMEncFile File { [DispId(1116)] [return: MarshalAs(UnmanagedType.Interface)]get; }
        //
        // Summary:
        //     Gets a collection of profile objects.
        //
        // Returns:
        //     A collection of IWMEncProfile objects.
        [DispId(1124)]
        IWMEncProfileCollection ProfileCollection { [DispId(1124)] [return: MarshalAs(UnmanagedType.Interface)]get; }
        //
        // Summary:
        //     Gets the Encoder state.
        //
        // Returns:
        //     A value indicating the Encoder state.
        [DispId(1118)]
        WMENC_ENCODER_STATE RunState { get; }
        //
        // Summary:
        //     Starts encoding.
        [DispId(1103)]
        void Start();
        //
        // Summary:
        //     Stops encoding.
        [DispId(1104)]
        void Stop();
        //
        // Summary:
        //     Pauses an encoding session.
        [DispId(1121)]
        void Pause();
        //
        // Summary:
        //     Puts the Encoder into prepare-to-encode mode.
        //
        // Parameters:
        //   bPrepare:
        //     If TRUE, the Encoder begins preparing to encode.
        [DispId(1123)]
        void PrepareToEncode(bool bPrepare);
    }
}
