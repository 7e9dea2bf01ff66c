/*
 * Drives the presenter's recording through keystrokes and the tray menu, then checks the encoder's
 * run state, the file it writes, the signal panel colour and the elapsed-time timer. The
 * constructor calls App.Reset and builds a fresh program. xUnit creates a new class instance for
 * each test, so each test starts without encoder or dialog state left by an earlier one. Dialog
 * answers are queued with Dialogs.Answer before the step that opens the dialog. Each test that
 * starts a recording stops it or exits before it returns.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BRARIMEX.WonderPrez.Classes;
using WMEncoderLib;
using Xunit;

namespace BRARIMEX.WonderPrez.Tests
{
    public class RecordingTests
    {
        /// <summary>
        /// Key codes in the Windows Forms Keys form: a letter's code plus the Control modifier for
        /// the chord constants, for example S is 83, so Ctrl+S is 131155.
        /// </summary>
        private const int CtrlS = 131155, CtrlO = 131151, CtrlX = 131160, P = 80, R = 82, S = 83;
        private readonly WonderPrez program;

        public RecordingTests()
        {
            // Reset comes before Program so the new program is built on cleared state.
            App.Reset();
            program = App.Program();
        }

        private static string State
        {
            get { return App.Encoder("RunState").ToString(); }
        }

        private static string Recording
        {
            get { return ((EncFile)App.Encoder("File")).LocalFileName; }
        }

        private static SourceGroup Group
        {
            get { return ((SourceGroupCollection)App.Encoder("SourceGroupCollection")).Groups.Single(); }
        }

        private static Color Signal
        {
            get { return WmEncoderHelper.Cam.SignalPanel.BackColor; }
        }

        /// <summary>
        /// Stop shows a save dialog, so "Cancel" has to be queued first or the stop would wait on
        /// an unanswered dialog; the Cancel part of the Stop test shows that this path writes no
        /// file.
        /// </summary>
        private static void StopWithoutSaving()
        {
            Dialogs.Answer("Cancel");
            KeystrokMessageFilter.ContextMenu.Stop();
        }

        [Fact]
        public void CtrlS_RecordsTheScreenAndSound_WithTheConfiguredProfile_IntoAFreshTempFile()
        {
            App.Key(CtrlS);

            Assert.Equal("WMENC_ENCODER_RUNNING", State);
            // GetDirectoryName drops the trailing separator that GetTempPath keeps, so one "/" is
            // added back before comparing.
            Assert.Equal(Path.GetTempPath(), Path.GetDirectoryName(Recording) + "/");
            Guid guid;
            Assert.True(Guid.TryParse(Path.GetFileNameWithoutExtension(Recording), out guid));
            // The temp file holds one line for the profile and one for each source, so the audio
            // line shows that sound is on by default after Reset.
            Assert.Equal(new[] { "Profile: WonderPrez", "WMENC_VIDEO: ScreenCapture1 (ScreenCap)", "WMENC_AUDIO: Default_Audio_Device (Device)" },
                File.ReadAllLines(Recording));
            Assert.Equal(Color.Gray, Signal);

            // A second start, running or paused, leaves the recording as it is.
            var first = Recording;
            App.Key(CtrlS);
            // Pausing between the two extra starts shows that a start does nothing in either the
            // running or the paused state.
            KeystrokMessageFilter.ContextMenu.Pause();
            App.Key(CtrlS);
            Assert.Equal(first, Recording);
            Assert.Equal("WMENC_ENCODER_PAUSED", State);
            StopWithoutSaving();
        }

        [Fact]
        public void TrayTooltip_ShowsTheElapsedTime()
        {
            KeystrokMessageFilter.ContextMenu.StartRecording();
            App.Pump(2300);

            Assert.Equal("0 Minutes :2 Seconds", App.Field<NotifyIcon>(program, "notifyPresenter").Text);
            StopWithoutSaving();
        }

        [Fact]
        public void PauseAndResume_StopAndGoOnWithTheTime()
        {
            KeystrokMessageFilter.ContextMenu.StartRecording();
            App.Pump(1200);

            // Typing in a file dialog's name field, which Mono gives the keys as a ComboBox, pauses nothing.
            using (var fileName = new ComboBox())
                App.Key(P, fileName);
            Assert.Equal("WMENC_ENCODER_RUNNING", State);

            App.Key(P);
            Assert.Equal("WMENC_ENCODER_PAUSED", State);
            Assert.Equal(Color.Green, Signal);
            Assert.False(Utils.TmrRcCounter.Enabled);

            // Resume back-dates RecordStarttime from Duration. The range 195 to 196 seconds below
            // fits "3,15" read as 3 minutes 15 seconds, which is 180 + 15, with up to one second
            // for the test to run.
            WmEncoderHelper.Duration = "3,15";
            App.Key(R);
            Assert.Equal("WMENC_ENCODER_RUNNING", State);
            Assert.Equal(Color.Gray, Signal);
            Assert.True(Utils.TmrRcCounter.Enabled);
            Assert.InRange((DateTime.Now - WmEncoderHelper.RecordStarttime).TotalSeconds, 195, 196);
            StopWithoutSaving();
        }

        [Fact]
        public void Stop_SavesTheRecordingWhereTheUserChooses()
        {
            var saved = App.TempFile("saved.wmv");
            KeystrokMessageFilter.ContextMenu.StartRecording();
            Dialogs.Answer("Save", saved);
            App.Key(S);

            Assert.Equal("WMENC_ENCODER_STOPPED", State);
            Assert.Equal(Color.Red, Signal);
            Assert.Equal("Stopped", File.ReadAllLines(saved).Last());
            // A second Stop on an encoder that is already stopped returns false.
            Assert.False(WmEncoderHelper.Stop());

            // Cancel saves nothing.
            File.Delete(saved);
            KeystrokMessageFilter.ContextMenu.StartRecording();
            StopWithoutSaving();
            Assert.False(File.Exists(saved));
        }

        [Fact]
        public void CtrlO_OpensTheChosenRecordingInTheDesktopPlayer()
        {
            var recording = App.TempFile("recording.wmv");
            File.WriteAllText(recording, "");
            // The key's release opens no second dialog.
            Dialogs.Answer("Open", recording);
            Dialogs.Answer("Open", recording);

            // App.Opened runs the key press and returns what was handed to the desktop opener,
            // which must be the path chosen in the dialog.
            Assert.Equal(recording, App.Opened(() => App.Key(CtrlO)));
        }

        [Fact]
        public void CtrlX_SavesTheRunningRecording_RemovesTheTemporaryOnes_AndThanksOnce()
        {
            var saved = App.TempFile("exit.wmv");
            KeystrokMessageFilter.ContextMenu.StartRecording();
            var temporary = Recording;
            Dialogs.Answer("Save", saved);
            App.Key(CtrlX);

            Assert.Equal("Stopped", File.ReadAllLines(saved).Last());
            Assert.False(File.Exists(temporary));
            // This Assert.Single overload checks that exactly one seen dialog equals the thank-you
            // text.
            Assert.Single(Dialogs.Seen, "Thank you for using WonderPrez");
            Assert.Null(WmEncoderHelper.Cam);
        }

        [Fact]
        public void Sound_UncheckedRecordsVideoOnly_CheckedBringsTheAudioBack()
        {
            // A lambda rather than a stored array, so each call reads the source group again after
            // a menu click.
            Func<string[]> inputs = () => Group.Sources.Select(source => source.Input).ToArray();

            // Sound starts checked, so this first click unchecks it and removes the audio source.
            App.Click("addSoundToolStripMenuItem");
            Assert.Equal(new[] { "ScreenCapture1" }, inputs());
            KeystrokMessageFilter.ContextMenu.StartRecording();
            Assert.DoesNotContain(File.ReadAllLines(Recording), line => line.StartsWith("WMENC_AUDIO"));
            StopWithoutSaving();

            App.Click("addSoundToolStripMenuItem");
            Assert.Equal(new[] { "ScreenCapture1", "Default_Audio_Device" }, inputs());
        }

        [Fact]
        public void Settings_OpensTheConfiguredProfile_CopiedFromDocsWhenMissing()
        {
            // EncoderProfileDir uses backslashes. Turning them into '/' gives a path that
            // File.Delete and File.Exists accept on this platform, and that equals the string
            // App.Opened reports.
            var profile = WmEncoderHelper.EncoderProfileDir.Replace('\\', '/') + "WonderPrez.prx";
            File.Delete(profile);
            KeystrokMessageFilter.ContextMenu.Configure();
            Assert.True(File.Exists(profile));
            Assert.True(KeystrokMessageFilter.ContextMenu.Items["settingsToolStripMenuItem"].Enabled);

            Assert.Equal(profile, App.Opened(() => App.Click("settingsToolStripMenuItem")));
        }

        [Fact]
        public void Configure_FallsBackToTheBuiltInProfile_WhenTheEncoderHasNoProfileOfThatName()
        {
            var profile = WmEncoderHelper.EncoderProfileDir.Replace('\\', '/') + "WonderPrez.prx";
            // The file exists but names a different profile, so Configure(true) cannot find a
            // WonderPrez profile and returns false.
            File.WriteAllText(profile, "<profile name=\"Another\" />");
            try
            {
                Assert.False(WmEncoderHelper.Configure(true));
                Assert.Equal("Screen Video/Audio High (CBR)", ((Profile)App.Get(Group, "Profile")).Name);
            }
            finally
            {
                // Deleting the bad file and configuring again recopies the profile from docs, as
                // the Settings test shows, so later tests do not inherit the wrong profile.
                File.Delete(profile);
                KeystrokMessageFilter.ContextMenu.Configure();
            }
        }
    }
}
