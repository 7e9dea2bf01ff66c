using System;
using System.Drawing;
using System.Windows.Forms;
using Camera;

namespace BRARIMEX.WonderPrez.Classes
{
    /// <summary>
    /// Borderless window at the bottom-left corner of the screen that shows the camera's picture. SignalPanel in its
    /// corner is gray while recording, green while paused and red when stopped.
    /// </summary>
    public class Webcam : Form
    {
        public Panel SignalPanel;
        private PictureBox picVideo;

        public Webcam()
        {
            SignalPanel = new Panel { Location = new Point(0, 0), Size = Utils.WindowSizes[Utils.CamHeight.None], BackColor = Color.Red };
            picVideo = new PictureBox { Dock = DockStyle.Fill };
            Controls.Add(SignalPanel);
            Controls.Add(picVideo);
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            Size = Utils.WindowSizes[Utils.CamHeight.None];
            Location = new Point(0, Screen.PrimaryScreen.Bounds.Height - Height);
            Text = "WonderPrez CAM";
            Shown += Webcam_Shown;
        }

        public static bool IsCamExists()
        {
            return CaptureDevices.Names.Length > 0;
        }

        /// <summary>Starts the picture and grows the window to the small size, anchored at the bottom.</summary>
        private void Webcam_Shown(object sender, EventArgs e)
        {
            CaptureDevices.Preview(picVideo);
            FormTransform.TransformSize(this, Utils.WindowSizes[Utils.CamHeight.Small]);
        }
    }
}
