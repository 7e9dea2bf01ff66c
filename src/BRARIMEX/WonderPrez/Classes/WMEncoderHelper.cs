/*
 * Drives one desktop screen-recording session through the Windows Media Encoder COM library, and
 * keeps all of its state in static fields that the rest of the program shares. Configure must run
 * first. It makes sure a profile file exists, builds one source group with screen capture and
 * optional default audio, and selects a profile. Start, Pause, Resume and Stop then move the
 * encoder between its run states, and each one checks RunState first. Each also recolours the
 * webcam signal panel and switches the elapsed-time timer. Exit stops any active recording, saves
 * it, closes the webcam and quits the application.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using WMEncoderLib;

namespace BRARIMEX.WonderPrez.Classes
{
    class WmEncoderHelper
    {
        /// <summary>
        /// Null until Configure runs. Start, Pause, Resume, Stop and CloseEncoder all return early
        /// while it is null.
        /// </summary>
        public static IWMEncoder DesktopEncoder;
        /// <summary>
        /// Reference point for the elapsed time that the form's tick handler shows. Resume moves it
        /// back by the time already recorded, so the count continues instead of restarting from
        /// zero.
        /// </summary>
        public static DateTime RecordStarttime;
        public static WMEncoderApp DesktopEncoderAppln;
        /// <summary>
        /// Set by Start from its argument, then switched on and off by Pause, Resume and Stop.
        /// Those methods only reach it after the encoder has left the stopped state, which here
        /// happens through Start.
        /// </summary>
        public static Timer TmrRcCounter;
        public static Webcam Cam = null;
        /// <summary>
        /// Elapsed time as "minutes,seconds", written on each timer tick. Resume parses both parts,
        /// so "3,15" moves the start time back 3 minutes 15 seconds.
        /// </summary>
        public static string Duration;
        public static string EncoderProfileDir;

        /// <summary>
        /// Returns false when the configured profile name is not in the encoder's profile
        /// collection. A built-in fallback profile is then applied, but the result stays false, so
        /// the caller can tell that the configured profile was not used.
        /// </summary>
        public static bool Configure(bool sound)
        {
            string profile = Utils.GetConfigValue("profile");
            
            string encInstallationInfo = Utils.GetInstallationDirectory("wmenc.exe");
            // Cuts the install path just before its first "Encoder" and appends
            // "Encoder\Profiles\". For example, C:\Apps\Encoder\wmenc.exe gives
            // C:\Apps\Encoder\Profiles\. If "Encoder" is absent, IndexOf returns -1 and Substring
            // throws.
            EncoderProfileDir = encInstallationInfo.Substring(0, encInstallationInfo.IndexOf("Encoder", StringComparison.Ordinal)) + "Encoder\\Profiles\\";
            string appStartupPath = Path.GetDirectoryName(Application.ExecutablePath);
            // The profile below is copied from the application's Docs folder only when the encoder
            // folder lacks it, so an existing file there is kept.
            var brarimexProfileDir = appStartupPath + @"\Docs\";

            //ensure the configured profile exists
            if (!File.Exists(EncoderProfileDir + profile + ".prx"))
                Utils.CopyBrarimexProfile(brarimexProfileDir, EncoderProfileDir, profile + ".prx");

            // Each call to Configure creates a new encoder application object. The Encoder
            // interface taken from it is what every other method here uses.
            DesktopEncoderAppln = new WMEncoderApp();
            DesktopEncoder = DesktopEncoderAppln.Encoder;

            IWMEncSourceGroupCollection sgCollection = DesktopEncoder.SourceGroupCollection;
            // All inputs go into this one source group. The profile is set on the group only after
            // its sources exist.
            IWMEncSourceGroup srcGroup = sgCollection.Add("SG_1");

            var videoSrc = (IWMEncVideoSource2) srcGroup.AddSource(WMENC_SOURCE_TYPE.WMENC_VIDEO);
            
            if (sound)
            {
                IWMEncSource audioSrc = srcGroup.AddSource(WMENC_SOURCE_TYPE.WMENC_AUDIO);
                // Audio is added only when requested, from the default capture device; without it
                // the group holds video only.
                audioSrc.SetInput("Default_Audio_Device", "Device", "");
            }
            videoSrc.SetInput("ScreenCapture1", "ScreenCap", "");

            IWMEncProfileCollection proColl = DesktopEncoder.ProfileCollection;
            if (!SetProfile(proColl, profile, srcGroup))
            {
                //attempt to set default profile
                SetProfile(proColl, "Screen Video/Audio High (CBR)", srcGroup);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Linear scan for an exact, case-sensitive name match. The first match is assigned to the
        /// source group and the scan stops. Returns false, leaving the group's profile unchanged,
        /// when nothing matches or the collection is empty.
        /// </summary>
        private static bool SetProfile(IWMEncProfileCollection profileCollection, string profile, IWMEncSourceGroup srcGroup)
        {
            bool found = false;
            int profcount = profileCollection.Count;
            for (int i = 0; i <= (profcount - 1); i++)
            {
                IWMEncProfile prof = profileCollection.Item(i);
                if (prof.Name != profile) continue;
                srcGroup.set_Profile(prof);
                found = true;
                break;
            }
            return found;
        }

        /// <summary>
        /// Does nothing when Configure has not run or a recording is already running or paused, so
        /// a second Start never restarts an active session. Returns false when no session is active
        /// afterwards; callers then keep the stopped menu.
        /// </summary>
        public static bool Start(Timer tmrRcCounter)
        {
            if (DesktopEncoder == null) return false;
            if (DesktopEncoder.RunState == WMENC_ENCODER_STATE.WMENC_ENCODER_RUNNING
                || DesktopEncoder.RunState == WMENC_ENCODER_STATE.WMENC_ENCODER_PAUSED)
                return true;

            TmrRcCounter = tmrRcCounter;

            // An encoder failure is shown to the user. The signal colour, timer and start time then
            // stay as they were, and no recording is running.
            try
            {
                IWMEncFile file = DesktopEncoder.File;

                // Each recording gets a new GUID-named .wmv file in the temp folder, so separate
                // sessions do not collide on one output file.
                string tempFilePathName = Path.ChangeExtension(Path.GetTempPath() + Guid.NewGuid(), ".wmv");
                file.LocalFileName = tempFilePathName;
                
                // PrepareToEncode readies the encoder with the current source group and file
                // before Start begins capture.
                DesktopEncoder.PrepareToEncode(true);
                DesktopEncoder.Start();

                // On the webcam panel, gray marks recording, green marks paused and red marks
                // stopped.
                ChangeSignal(Color.Gray);
                tmrRcCounter.Enabled = true;

                // The start time is taken only after the encoder has started, so the first tick
                // counts from this moment.
                RecordStarttime = DateTime.Now;
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Only a running encoder is paused. The timer stops, so the shown duration freezes at its
        /// last tick.
        /// </summary>
        public static void Pause()
        {
            if (DesktopEncoder == null) return;
            if (DesktopEncoder.RunState == WMENC_ENCODER_STATE.WMENC_ENCODER_RUNNING)
            {
                DesktopEncoder.Pause();
                ChangeSignal(Color.Green);
                TmrRcCounter.Enabled = false;
            }
        }

        public static void Resume()
        {
            if (DesktopEncoder == null) return;
            if (DesktopEncoder.RunState == WMENC_ENCODER_STATE.WMENC_ENCODER_PAUSED)
            {
                DesktopEncoder.Start();
                // Rebuilds the start time from the last ticked duration. With Duration "3,15" and
                // the time now 10:00:00, the start becomes 9:56:45, so the next tick reports 3
                // minutes 15 seconds plus the time since resuming.
                RecordStarttime = DateTime.Now.AddMinutes(int.Parse(Duration.Split(',')[0]) * -1);
                RecordStarttime = RecordStarttime.AddSeconds(int.Parse(Duration.Split(',')[1]) * -1);//adding recorded seconds again
                ChangeSignal(Color.Gray);
                TmrRcCounter.Enabled = true;
            }
        }

        /// <summary>
        /// Returns true only when it actually stopped a running or paused encoder; callers use that
        /// to decide whether to save the recording.
        /// </summary>
        public static bool Stop()
        {
            if (DesktopEncoder == null) return false;
            if (DesktopEncoder.RunState == WMENC_ENCODER_STATE.WMENC_ENCODER_STOPPED)
                return false;

            DesktopEncoder.Stop();
            TmrRcCounter.Enabled = false;

            ChangeSignal(Color.Red);
            return true;
            
        }

        /// <summary>
        /// Does nothing when no webcam window is open.
        /// </summary>
        private static void ChangeSignal(Color color)
        {
            if (Cam != null)
                Cam.SignalPanel.BackColor = color;
        }

        /// <summary>
        /// Order of steps: the webcam closes first, then any active recording is stopped and saved,
        /// and only after the save is temporary data removed and the application closed.
        /// </summary>
        public static void Exit()
        {
            CloseCam();
            CloseEncoder();
            Utils.RemoveTempData();
            MessageBox.Show("Thank you for using WonderPrez", "WonderPrez", MessageBoxButtons.OK,
                                        MessageBoxIcon.Information);
            Application.Exit();
        }

        /// <summary>
        /// Saves only when Stop reports that it stopped something, so an already stopped encoder
        /// produces no save.
        /// </summary>
        private static void CloseEncoder()
        {
            if (DesktopEncoder == null) return;
            if (DesktopEncoder.RunState == WMENC_ENCODER_STATE.WMENC_ENCODER_RUNNING
                || DesktopEncoder.RunState == WMENC_ENCODER_STATE.WMENC_ENCODER_PAUSED)
            {
                if (Stop())
                    Utils.SaveRecording();
            }
        }

        /// <summary>
        /// Clears Cam after closing it, so ChangeSignal and later calls see no webcam.
        /// </summary>
        public static void CloseCam()
        {
            if (Cam == null) return;
            Cam.Close();
            Cam = null;
        }
    }
}
