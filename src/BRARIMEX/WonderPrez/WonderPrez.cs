/*
 * Main window: a borderless splash showing a landing image, plus a tray icon whose context menu
 * drives recording. The constructor wires the load and shown handlers, installs a keystroke
 * message filter, configures the menu and starts a 7-second timer that hides the splash and turns
 * on the webcam. The recording timer, also handed to Utils, writes the elapsed time into
 * WmEncoderHelper.Duration and the tray tooltip on each tick. In trial mode that tick also stops
 * and saves the recording once TrialMaxTime minutes have passed. The shown handler runs the
 * registry license checks only when _registered is false.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using BRARIMEX.WonderPrez.Classes;
using Timer = System.Windows.Forms.Timer;

namespace BRARIMEX.WonderPrez
{
    public partial class WonderPrez : Form
    {
        /// <summary>
        /// When true, tmrRcCounter_Tick caps each recording at TrialMaxTime minutes. The
        /// constructor forces it to false whenever Utils.isFixedKey is false.
        /// </summary>
        public static bool Trial = false;
        /// <summary>
        /// Limit in whole minutes. With 1, the recording stops at the first tick where at least 60
        /// seconds have passed.
        /// </summary>
        public static int TrialMaxTime = 1;
        private static readonly Mutex Singleton = new Mutex(true, "WonderPrez");
        private Timer _tmrMinimize;
        /// <summary>
        /// Starts as true, so WonderPrez_Shown skips its registration checks unless this value
        /// changes.
        /// </summary>
        private bool _registered = true;
        CtxMenu contextMenu = KeystrokMessageFilter.ContextMenu;
        public WonderPrez()
        {
            InitializeComponent();
            Load += WonderPrez_FormLoad;
            Shown += WonderPrez_Shown;
            // Disposing the tray icon on exit removes it from the notification area right away.
            Application.ApplicationExit += (sender, e) => notifyPresenter.Dispose();
            try
            {
                contextMenu.ShowRegisteredMenu();
                Application.AddMessageFilter(new KeystrokMessageFilter());

                if (!Utils.isFixedKey)
                {
                    Trial = false;
                    TrialMaxTime = 0;
                }

                contextMenu.Configure();

                MinimizeWindow();

                Utils.TmrRcCounter = tmrRcCounter;
            }
            catch (Exception e)
            {
                // The error box title names the method that failed. When that name contains
                // "Registration", the menu switches to its unregistered layout before the app
                // exits.
                var tb = e.TargetSite;
                var methodName = (tb == null ? "" : tb.Name + "()");
                MessageBox.Show(e.Message, "WonderPrez - " + methodName, MessageBoxButtons.OK, MessageBoxIcon.Error);

                if (methodName.Contains("Registration"))
                {
                    contextMenu.ShowUnregisteredMenu();
                }
                Application.Exit();
            }
        }
        private void WonderPrez_Shown(object sender, EventArgs e)
        {
            #region *** REGISTRATION ***
            // Runs the registry checks and hides the splash. The registration form is then shown
            // when the evaluation has ended, or on days where the days left is a multiple of the
            // prompt period; with a period of 5, that means days 10, 5 and 0. The menu switches to
            // its unregistered layout in every case.
            if (!_registered)
            {
                InquireRegistry();

                this.Hide();
                var regForm = new Registration();
                if (!CheckRegistriesForEvaluationPeriodCondition())
                {
                    MessageBox.Show("License Has Expired, Please Contact BRARIMEX Customer Care on +10005550100 immediately to procure a license",
                        "WonderPrez", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    regForm.Show();
                }
                else if (CommonMethods.Common.daysLeftInEvaluation % CommonMethods.Common.promptPeriod == 0)
                {
                    regForm.Show();
                }
                contextMenu.ShowUnregisteredMenu();
            }
            #endregion
        }


        private void InquireRegistry()
        {
            CommonMethods.Common.CheckEvaluationRegistrySettings();
            CommonMethods.Common.CheckLicenseRegistryKeys();
        }

        private bool CheckRegistriesForSystemDateCondition()
        {
            bool withInEvalPeriod = false;
            if (CommonMethods.Common.isEvaluationRegistryEntryPresent && !CommonMethods.Common.isLicenseRegistryEntryPresent)
            {
                withInEvalPeriod = CommonMethods.Common.isEvaluationSystemDateTampered;
            }
            else if (CommonMethods.Common.isEvaluationRegistryEntryPresent && CommonMethods.Common.isLicenseRegistryEntryPresent)
            {
                withInEvalPeriod = (CommonMethods.Common.isEvaluationSystemDateTampered || CommonMethods.Common.isLicenseSystemDateTampered);
            }
            return withInEvalPeriod;
        }

        /// <summary>
        /// True when only the evaluation entry exists and evaluation is active, when both entries
        /// exist and either one is active, or when the evaluation entry is missing.
        /// </summary>
        private bool CheckRegistriesForEvaluationPeriodCondition()
        {
            bool licenseval = false;
            if (CommonMethods.Common.isEvaluationRegistryEntryPresent && !CommonMethods.Common.isLicenseRegistryEntryPresent)
            {
                //to find whether evaluation is over or not
                licenseval = CommonMethods.Common.isInEvaluation;
            }
            else if (CommonMethods.Common.isEvaluationRegistryEntryPresent && CommonMethods.Common.isLicenseRegistryEntryPresent)
            {
                licenseval = (CommonMethods.Common.isInEvaluation || CommonMethods.Common.isInLicense);
            }
            else
            {
                licenseval = true;
            }
            return licenseval;
        }

        /// <summary>
        /// Runs once: it hides the splash, stops its own timer, turns on the webcam through the
        /// menu and drops the timer reference.
        /// </summary>
        private void tmrMinimize_tick(object sender, EventArgs e)
        {
            Hide();
            _tmrMinimize.Stop();
            contextMenu.ControlCam(true);
            _tmrMinimize = null;
        }

        private void tmrRcCounter_Tick(object sender, EventArgs e)
        {
            // TotalMinutes is truncated to whole minutes while Seconds is the 0 to 59 remainder,
            // so 125 seconds gives a Duration of "2,5".
            int minutes = (int)(DateTime.Now - WmEncoderHelper.RecordStarttime).TotalMinutes;
            int seconds = (DateTime.Now - WmEncoderHelper.RecordStarttime).Seconds;
            WmEncoderHelper.Duration = minutes + "," + seconds; // minutes and seconds
            notifyPresenter.Text = minutes + " Minutes :" + seconds + " Seconds";
            // Outside trial mode, or below the limit, the tick ends here. Otherwise the recording
            // is stopped and saved, and Stop disables this timer, so the save happens once per
            // recording.
            if (!Trial || minutes < TrialMaxTime) return;
            if (WmEncoderHelper.Stop())
                Utils.SaveRecording();
        }
        /// <summary>
        /// Sizes the picture box and the form to the image, then centres the form in the primary
        /// screen's working area.
        /// </summary>
        private void WonderPrez_FormLoad(object sender, EventArgs e)
        {
            FormBorderStyle = FormBorderStyle.None;
            var img = picFront.Image;
            picFront.Width = img.Width;
            Width = img.Width;

            picFront.Height = img.Height;
            Height = img.Height;

            Location = new Point((Screen.PrimaryScreen.WorkingArea.Width - Width) / 2, (Screen.PrimaryScreen.WorkingArea.Height - Height) / 2);
        }
        private void MinimizeWindow()
        {
            // Attaching Tick after Start loses nothing, because the first tick can only arrive 7
            // seconds later on this same UI thread.
            _tmrMinimize = new Timer {Interval = 7000};
            _tmrMinimize.Start();
            _tmrMinimize.Tick += tmrMinimize_tick;
        }
    }
}
