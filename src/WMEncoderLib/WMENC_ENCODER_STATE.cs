/*
 * Run states that the encoder reports through IWMEncoder.RunState, spanning start, pause and stop
 * transitions.
 */
using System;
using System.Runtime.InteropServices;

namespace WMEncoderLib
{
    [Guid("2BE53BA7-B726-11D2-A8EB-006097C4E476")]
    [TypeIdentifier("632b6060-bbc6-11d2-a329-006097c4e476", "WMEncoderLib.WMENC_ENCODER_STATE")]
    public enum WMENC_ENCODER_STATE
    {
        /// <summary>
        /// Numbering starts at 1 and each later member adds one, so zero names no state and PAUSING
        /// is 7.
        /// </summary>
        WMENC_ENCODER_STARTING = 1,
        WMENC_ENCODER_RUNNING,
        WMENC_ENCODER_PAUSED,
        WMENC_ENCODER_STOPPING,
        WMENC_ENCODER_STOPPED,
        WMENC_ENCODER_END_PREPROCESS,
        WMENC_ENCODER_PAUSING,
    }

}
