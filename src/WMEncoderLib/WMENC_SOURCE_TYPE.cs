/*
 * Source kinds passed to IWMEncSourceGroup.AddSource to choose what a new source carries.
 */
using System;
using System.Runtime.InteropServices;

namespace WMEncoderLib
{
    [Guid("2BE53BAB-B726-11D2-A8EB-006097C4E476")]
    [TypeIdentifier("632b6060-bbc6-11d2-a329-006097c4e476", "WMEncoderLib.WMENC_SOURCE_TYPE")]
    public enum WMENC_SOURCE_TYPE
    {
        WMENC_AUDIO = 1,
        WMENC_VIDEO = 2,
        /// <summary>
        /// Each value is a distinct single bit, so script is 4 and file transfer is 8.
        /// </summary>
        WMENC_SCRIPT = 0x4,
        WMENC_FILETRANSFER = 0x8
    }
}
