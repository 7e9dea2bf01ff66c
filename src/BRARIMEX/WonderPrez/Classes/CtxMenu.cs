/*
 * Builds a right-click menu that drives a screen recording and keeps each item's Enabled, Checked
 * and Visible state in step with the recording. Each Click handler forwards to a public method
 * such as StartRecording, Pause, Resume or Stop. That method calls WmEncoderHelper and then
 * switches items through ShowStartMenu, ShowResumeMenu or ShowStopMenu. The keyboard filter calls
 * the same public methods, so clicks and hotkeys follow one path. Webcam display and sound capture
 * are toggled through two check items, and the registration state decides which items can be used.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BRARIMEX.WonderPrez.Properties;

namespace BRARIMEX.WonderPrez.Classes
{
    /// <summary>
    /// A ContextMenuStrip that keeps its items as fields so the state methods below can address
    /// each one directly; the recording itself lives in WmEncoderHelper, and these items only
    /// mirror what it reports.
    /// </summary>
    public sealed class CtxMenu : ContextMenuStrip
    {
        #region Private Properties

        /// <summary>
        /// Every item is created once in the constructor and never replaced, so the Show* methods
        /// can toggle them at any time after construction.
        /// </summary>
        private ToolStripMenuItem StartRecordingToolStripMenuItem;
        private ToolStripMenuItem StopRecordingToolStripMenuItem;
        /// <summary>
        /// Resume starts disabled and is enabled only by Pause; ShowResumeMenu and ShowStopMenu
        /// disable it again.
        /// </summary>
        private ToolStripMenuItem ResumeRecodingToolStripMenuItem;
        private ToolStripMenuItem PauseToolStripMenuItem;
        /// <summary>
        /// CAM and Sound are check items rather than commands: their Checked value is the setting
        /// handed to ControlCam and Configure.
        /// </summary>
        private ToolStripMenuItem CamToolStripMenuItem;
        private ToolStripMenuItem AddSoundToolStripMenuItem;
        private ToolStripMenuItem ExitToolStripMenuItem;
        private ToolStripMenuItem OpenToolStripMenuItem;
        private ToolStripMenuItem RegisterToolStripMenuItem;
        private ToolStripMenuItem AboutToolStripMenuItem;
        private ToolStripMenuItem SettingsToolStripMenuItem;
        /// <summary>
        /// Separators are skipped by ShowUnregisteredMenu, which disables only real items.
        /// </summary>
        private ToolStripSeparator ToolStripSeparator1;
        private ToolStripSeparator ToolStripSeparator2;
        private ToolStripSeparator ToolStripSeparator3;

        #endregion

        #region Constructor

        /// <summary>
        /// Items are created first, then added in display order (which differs from the creation
        /// order), then configured. The resulting idle state enables Start, Open, CAM, Sound,
        /// Settings, Register, About and Exit, and leaves Stop, Pause and Resume disabled.
        /// </summary>
        public CtxMenu()
        {
            // Images for Start, Stop and Exit, and the separate Pause image, come from the
            // WonderPrez form's resource file by key name, while the others come from the project
            // Resources; a key that is not found gives null and the item shows no image.
            var componentResourceManager = new ComponentResourceManager(typeof(WonderPrez));
            StartRecordingToolStripMenuItem = new ToolStripMenuItem();
            StopRecordingToolStripMenuItem = new ToolStripMenuItem();
            PauseToolStripMenuItem = new ToolStripMenuItem();
            ResumeRecodingToolStripMenuItem = new ToolStripMenuItem();
            OpenToolStripMenuItem = new ToolStripMenuItem();
            RegisterToolStripMenuItem = new ToolStripMenuItem();
            CamToolStripMenuItem = new ToolStripMenuItem();
            AddSoundToolStripMenuItem = new ToolStripMenuItem();
            AboutToolStripMenuItem = new ToolStripMenuItem();
            SettingsToolStripMenuItem = new ToolStripMenuItem();
            ExitToolStripMenuItem = new ToolStripMenuItem();
            ToolStripSeparator1 = new ToolStripSeparator();
            ToolStripSeparator2 = new ToolStripSeparator();
            ToolStripSeparator3 = new ToolStripSeparator();

            // The array order is the on-screen order: recording commands and Open, then CAM and
            // Sound, then Settings, Register and About, then Exit, with a separator between each
            // group.
            Items.AddRange(new ToolStripItem[]
                               {
                                   StartRecordingToolStripMenuItem,
                                   StopRecordingToolStripMenuItem,
                                   PauseToolStripMenuItem,
                                   ResumeRecodingToolStripMenuItem,
                                   OpenToolStripMenuItem,
                                   ToolStripSeparator1,
                                   CamToolStripMenuItem,
                                   AddSoundToolStripMenuItem,
                                   ToolStripSeparator2,
                                   SettingsToolStripMenuItem,
                                   RegisterToolStripMenuItem,
                                   AboutToolStripMenuItem,
                                   ToolStripSeparator3,
                                   ExitToolStripMenuItem
                               });

            // startRecordingToolStripMenuItem 
            StartRecordingToolStripMenuItem.Image = (Image)componentResourceManager.GetObject("startRecordingToolStripMenuItem.Image");
            StartRecordingToolStripMenuItem.Name = "startRecordingToolStripMenuItem";
            StartRecordingToolStripMenuItem.Size = new Size(155, 22);
            StartRecordingToolStripMenuItem.Text = "Start Recording";
            StartRecordingToolStripMenuItem.Click += new EventHandler(StartRecordingToolStripMenuItem_Click);

            // stopRecordingToolStripMenuItem 
            StopRecordingToolStripMenuItem.Enabled = false;
            StopRecordingToolStripMenuItem.Image = (Image)componentResourceManager.GetObject("stopRecordingToolStripMenuItem.Image");
            StopRecordingToolStripMenuItem.Name = "stopRecordingToolStripMenuItem";
            StopRecordingToolStripMenuItem.Size = new Size(155, 22);
            StopRecordingToolStripMenuItem.Text = "Stop Recording";
            StopRecordingToolStripMenuItem.Click += new EventHandler(StopRecordingToolStripMenuItem_Click);

            // pauseToolStripMenuItem 
            PauseToolStripMenuItem.Enabled = false;
            PauseToolStripMenuItem.Image = (Image)componentResourceManager.GetObject("pauseToolStripMenuItem.Image");
            PauseToolStripMenuItem.Name = "pauseToolStripMenuItem";
            PauseToolStripMenuItem.Size = new Size(155, 22);
            PauseToolStripMenuItem.Text = "Pause";
            PauseToolStripMenuItem.Click += new EventHandler(PauseToolStripMenuItem_Click);

            // resumeRecodingToolStripMenuItem
            ResumeRecodingToolStripMenuItem.Enabled = false;
            ResumeRecodingToolStripMenuItem.Image = Resources.Resume;
            ResumeRecodingToolStripMenuItem.Name = "resumeRecodingToolStripMenuItem";
            ResumeRecodingToolStripMenuItem.Size = new Size(155, 22);
            ResumeRecodingToolStripMenuItem.Text = "Resume";
            ResumeRecodingToolStripMenuItem.Click += new EventHandler(ResumeRecodingToolStripMenuItem_Click);

            // openToolStripMenuItem 
            OpenToolStripMenuItem.Image = Resources.open;
            OpenToolStripMenuItem.Name = "openToolStripMenuItem";
            OpenToolStripMenuItem.Size = new Size(155, 22);
            OpenToolStripMenuItem.Text = "Open";
            OpenToolStripMenuItem.Click += new EventHandler(OpenToolStripMenuItem_Click);

            // registerToolStripMenuItem 
            RegisterToolStripMenuItem.Image = Resources.Register;
            RegisterToolStripMenuItem.Name = "registerToolStripMenuItem";
            RegisterToolStripMenuItem.Size = new Size(155, 22);
            RegisterToolStripMenuItem.Text = "Register";
            RegisterToolStripMenuItem.Click += new EventHandler(RegisterToolStripMenuItem_Click);

            // camToolStripMenuItem
            CamToolStripMenuItem.Checked = true;
            CamToolStripMenuItem.CheckState = CheckState.Checked;
            CamToolStripMenuItem.Name = "CamToolStripMenuItem";
            CamToolStripMenuItem.Size = new Size(155, 22);
            CamToolStripMenuItem.Text = "CAM";
            CamToolStripMenuItem.Click += new EventHandler(CamToolStripMenuItem_Click);

            // addSoundToolStripMenuItem 
            AddSoundToolStripMenuItem.Checked = true;
            AddSoundToolStripMenuItem.CheckState = CheckState.Checked;
            AddSoundToolStripMenuItem.Name = "addSoundToolStripMenuItem";
            AddSoundToolStripMenuItem.Size = new Size(155, 22);
            AddSoundToolStripMenuItem.Text = "Sound";
            AddSoundToolStripMenuItem.Click += new EventHandler(AddSoundToolStripMenuItem_Click);

            //aboutToolStripMenuItem
            AboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            AboutToolStripMenuItem.Size = new Size(155, 22);
            AboutToolStripMenuItem.Text = "About";
            AboutToolStripMenuItem.Click += new EventHandler(AboutToolStripMenuItem_Click);

            //SettingsToolStripMenuItem
            SettingsToolStripMenuItem.Name = "settingsToolStripMenuItem";
            SettingsToolStripMenuItem.Size = new Size(155, 22);
            SettingsToolStripMenuItem.Text = "Settings";
            SettingsToolStripMenuItem.Click += new EventHandler(SettingsToolStripMenuItem_Click);

            //exitToolStripMenuItem
            ExitToolStripMenuItem.Image = (Image)componentResourceManager.GetObject("exitToolStripMenuItem.Image");
            ExitToolStripMenuItem.Name = "exitToolStripMenuItem";
            ExitToolStripMenuItem.Size = new Size(155, 22);
            ExitToolStripMenuItem.Text = "Exit";
            ExitToolStripMenuItem.Click += new EventHandler(ExitToolStripMenuItem_Click);

            //toolStripSeparator1
            ToolStripSeparator1.Name = "toolStripSeparator1";
            ToolStripSeparator1.Size = new Size(152, 6);

            //toolStripSeparator2
            ToolStripSeparator2.Name = "toolStripSeparator2";
            ToolStripSeparator2.Size = new Size(152, 6);

            //toolStripSeparator3
            ToolStripSeparator3.Name = "toolStripSeparator3";
            ToolStripSeparator3.Size = new Size(152, 6);
        }

        #endregion

        #region  Cam
        /// <summary>
        /// The check is flipped first and the new value passed on, so checking shows the webcam and
        /// unchecking closes it.
        /// </summary>
        private void CamToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CamToolStripMenuItem.Checked = !CamToolStripMenuItem.Checked;
            ControlCam(CamToolStripMenuItem.Checked);
        }

        /// <summary>
        /// After the flip, Configure re-runs the encoder setup with the new sound choice and greys
        /// out Settings if that setup reports failure.
        /// </summary>
        private void AddSoundToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddSoundToolStripMenuItem.Checked = !AddSoundToolStripMenuItem.Checked;
            Configure();
        }

        private void StartRecordingToolStripMenuItem_Click(object sender, EventArgs e)
        {
            StartRecording();
        }

        private void ExitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Exit();
        }

        public void PauseToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Pause();
        }

        private void StopRecordingToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Stop();
        }

        private void ResumeRecodingToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Resume();
        }

        private void OpenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opening a media file needs no recording state, so Open is enabled in the idle menu
            // and also reachable by Ctrl+O.
            Utils.OpenMediaFile();
        }

        private void RegisterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Show is modeless, so each click opens another window of its own.
            var registration = new Registration();
            registration.Show();
        }

        private void AboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var aboutForm = new About();
            aboutForm.Show();
        }

        /// <summary>
        /// The profile path is built from the "profile" config value: a value of "hq" opens
        /// EncoderProfileDir + "hq.prx". Any exception from reading or opening it is shown as a
        /// warning box instead of escaping the click.
        /// </summary>
        private void SettingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                var profile = Utils.GetConfigValue("profile");
                Utils.OpenProfile(WmEncoderHelper.EncoderProfileDir + profile + ".prx");
                
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, @"WonderPrez", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Called after Resume to put the menu back into the recording state, with Pause on and
        /// Resume off; Start and Stop keep the values ShowStartMenu gave them.
        /// </summary>
        public void ShowResumeMenu()
        {
            ResumeRecodingToolStripMenuItem.Enabled = false;
            PauseToolStripMenuItem.Enabled = true;
        }

        /// <summary>
        /// With no webcam present, the CAM item is disabled and the request dropped, so it cannot
        /// be clicked again; otherwise the value shows or closes the webcam window.
        /// </summary>
        public void ControlCam(bool show)
        {
            if (!Webcam.IsCamExists())
            {
                CamToolStripMenuItem.Enabled = false;
                return;
            }
            if (show)
                ShowCam();
            else
                WmEncoderHelper.CloseCam();
        }

        /// <summary>
        /// Only one webcam window is kept, in WmEncoderHelper.Cam, so a call while it exists does
        /// nothing. The two sleeps block the calling thread for 100 ms before Show and 200 ms after
        /// it, about 300 ms in all.
        /// </summary>
        private void ShowCam()
        {
            if (WmEncoderHelper.Cam != null)
                return;
            WmEncoderHelper.Cam = new Webcam { TopMost = true };
            Thread.Sleep(100);
            WmEncoderHelper.Cam.Show();
            Thread.Sleep(200);
        }
        #endregion

        #region Menu Show

        /// <summary>
        /// Every non-separator item is disabled and then only About, Register and Exit are
        /// re-enabled, so an unregistered user can read about, register or quit; Cast is needed
        /// because the item collection is not generic.
        /// </summary>
        public void ShowUnregisteredMenu()
        {
            foreach (var item in Items.Cast<ToolStripItem>().Where(item => !(item is ToolStripSeparator)))
            {
                item.Enabled = false;
            }
            AboutToolStripMenuItem.Enabled = true;
            RegisterToolStripMenuItem.Enabled = true;
            ExitToolStripMenuItem.Enabled = true;
        }

        /// <summary>
        /// Only Register is hidden here and nothing is re-enabled, so calling this after
        /// ShowUnregisteredMenu leaves the other items disabled.
        /// </summary>
        public void ShowRegisteredMenu()
        {
            RegisterToolStripMenuItem.Visible = false;
        }

        #endregion

        #region Operation Controls

        /// <summary>
        /// The bool from WmEncoderHelper.Configure becomes Settings' Enabled state: true keeps
        /// Settings usable, false greys it out.
        /// </summary>
        public void Configure()
        {
            SettingsToolStripMenuItem.Enabled = WmEncoderHelper.Configure(AddSoundToolStripMenuItem.Checked);
        }

        /// <summary>
        /// Exit is also reached from Ctrl+X in the keyboard filter.
        /// </summary>
        public void Exit()
        {
            WmEncoderHelper.Exit();
        }

        /// <summary>
        /// The recording is saved and the menu reset only when WmEncoderHelper.Stop returns true;
        /// false leaves every item as it was. An exception from stopping or saving is shown in a
        /// plain message box, and any step after it, including ShowStopMenu, is skipped.
        /// </summary>
        public void Stop()
        {
            try
            {
                if (!WmEncoderHelper.Stop())
                    return;
                Utils.SaveRecording();
                ShowStopMenu();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Enabled states gate only menu clicks; the keyboard filter calls Resume, Pause and Stop
        /// directly, whatever the items show.
        /// </summary>
        public void Resume()
        {
            WmEncoderHelper.Resume();
            ShowResumeMenu();
        }

        /// <summary>
        /// The encoder is paused first, then Pause and Resume swap so only Resume can be clicked.
        /// </summary>
        public void Pause()
        {
            WmEncoderHelper.Pause();
            PauseToolStripMenuItem.Enabled = false;
            ResumeRecodingToolStripMenuItem.Enabled = true;
        }

        /// <summary>
        /// Utils.TmrRcCounter is handed to WmEncoderHelper.Start, and the menu moves to the
        /// recording state only when Start returns true.
        /// </summary>
        public void StartRecording()
        {
            if (WmEncoderHelper.Start(Utils.TmrRcCounter))
                ShowStartMenu();
        }
        #endregion

        #region  Show Start/Stop Menu
        /// <summary>
        /// Recording state: Start off, Pause and Stop on; Resume is left alone, so it stays
        /// disabled from the idle or stopped state.
        /// </summary>
        public void ShowStartMenu()
        {
            StartRecordingToolStripMenuItem.Enabled = false;
            PauseToolStripMenuItem.Enabled = true;
            StopRecordingToolStripMenuItem.Enabled = true;
        }

        /// <summary>
        /// Back to idle: of the four recording commands only Start is enabled.
        /// </summary>
        public void ShowStopMenu()
        {
            StartRecordingToolStripMenuItem.Enabled = true;
            StopRecordingToolStripMenuItem.Enabled = false;
            PauseToolStripMenuItem.Enabled = false;
            ResumeRecodingToolStripMenuItem.Enabled = false;
        }
        #endregion
    }
}
