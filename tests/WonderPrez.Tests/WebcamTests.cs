/*
 * Checks the webcam window and the tray menu: the splash window hands over to the cam, the menu
 * entries are in order, and the Shift+digit keys and the CAM item resize or toggle the cam. Each
 * test calls App.Reset in the constructor, and most then call App.Program to get a running program
 * whose message filters handle the keys. After each change, the cam is expected to sit at the
 * bottom-left corner of the primary screen.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BRARIMEX.WonderPrez.Classes;
using Xunit;

namespace BRARIMEX.WonderPrez.Tests
{
    public class WebcamTests
    {
        public WebcamTests()
        {
            App.Reset();
        }

        /// <summary>
        /// Uses the full screen bounds rather than the working area, so the cam's bottom edge must
        /// reach the screen's bottom edge.
        /// </summary>
        private static void AssertBottomLeft(Form cam)
        {
            Assert.Equal(0, cam.Left);
            Assert.Equal(Screen.PrimaryScreen.Bounds.Height, cam.Bottom);
        }

        [Fact]
        public void Splash_IsTheLandingImageCentred_ThenHidesAndOpensTheCam()
        {
            // Closing the cam first means AwaitCam sees the cam that the splash opens.
            WmEncoderHelper.CloseCam();
            var splash = new WonderPrez();
            splash.Show();
            App.Pump(500);

            Assert.Equal(FormBorderStyle.None, splash.FormBorderStyle);
            Assert.Equal(new Size(374, 369), splash.Size);
            var area = Screen.PrimaryScreen.WorkingArea;
            // Integer division centres the splash, for example a 1920 by 1040 working area gives
            // (773, 335).
            Assert.Equal(new Point((area.Width - 374) / 2, (area.Height - 369) / 2), splash.Location);

            App.AwaitCam(splash);
            var cam = WmEncoderHelper.Cam;
            Assert.True(cam.Visible && cam.TopMost);
            AssertBottomLeft(cam);
            // The cam may be up to 20 pixels shorter than the Small size, but never taller.
            Assert.InRange(cam.Height, Utils.WindowSizes[Utils.CamHeight.Small].Height - 20, Utils.WindowSizes[Utils.CamHeight.Small].Height);
        }

        [Fact]
        public void TrayIcon_CarriesTheMenu()
        {
            var menu = App.Field<NotifyIcon>(App.Program(), "notifyPresenter").ContextMenuStrip;

            Assert.Same(KeystrokMessageFilter.ContextMenu, menu);
            Assert.Equal(new[] { "Start Recording", "Stop Recording", "Pause", "Resume", "Open", "CAM", "Sound", "Settings", "Register", "About", "Exit" },
                menu.Items.OfType<ToolStripMenuItem>().Select(item => item.Text));
            // Register is in the item list and its text is checked above, but it is not available.
            Assert.False(menu.Items["registerToolStripMenuItem"].Available);
        }

        [Fact]
        public void Cam_HidesAndShowsTheWebcam()
        {
            App.Program();

            // The first click closes the cam and leaves Cam null. The second reopens it, and the
            // pump gives it time to show.
            App.Click("CamToolStripMenuItem");
            Assert.Null(WmEncoderHelper.Cam);

            App.Click("CamToolStripMenuItem");
            App.Pump(1000);
            Assert.True(WmEncoderHelper.Cam.Visible && WmEncoderHelper.Cam.TopMost);
            AssertBottomLeft(WmEncoderHelper.Cam);
        }

        [Theory]
        [InlineData(65584, (int)Utils.CamHeight.None)]
        [InlineData(65585, (int)Utils.CamHeight.Small)]
        [InlineData(65586, (int)Utils.CamHeight.Medium)]
        public void ShiftDigit_SizesTheCam(int shiftDigit, int height)
        {
            App.Program();

            // As the message loop hands a key on: through the filters that the program registered.
            var message = new Message { Msg = 0x0100, WParam = (IntPtr)shiftDigit };
            // FilterMessage passes the key-down message (WM_KEYDOWN, 0x0100) through the program's
            // registered message filters without a real window.
            Application.FilterMessage(ref message);

            Assert.Equal(Utils.WindowSizes[(Utils.CamHeight)height], WmEncoderHelper.Cam.Size);
            AssertBottomLeft(WmEncoderHelper.Cam);
        }

        [Fact]
        public void Shift3_GivesTheCamTheWorkingAreaHeight()
        {
            App.Program();

            App.Key(65587);

            var height = Screen.PrimaryScreen.WorkingArea.Height;
            // The cam fills the working-area height from the origin, with the width truncated from
            // height times 1.274; for example, a height of 1040 gives a width of 1324.
            Assert.Equal(new Rectangle(0, 0, (int)(height * 1.274f), height), WmEncoderHelper.Cam.Bounds);
        }

        [Fact]
        public void About_ShowsTheProductNameVersionAndPicture()
        {
            App.Program();

            App.Click("aboutToolStripMenuItem");

            var about = Application.OpenForms.OfType<About>().Single();
            Assert.Equal("WonderPrez\r\nVersion 1.0.0", about.Controls.OfType<Label>().Single().Text);
            Assert.NotNull(about.Controls.OfType<PictureBox>().Single().Image);
            // Clicking the only button closes the dialog, and the pump lets the close finish so
            // IsDisposed becomes true.
            about.Controls.OfType<Button>().Single().PerformClick();
            App.Pump(300);
            Assert.True(about.IsDisposed);
        }
    }
}
