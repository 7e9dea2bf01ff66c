// Stand-in for the webcam, a video capture device that cannot be reached here: it lists one camera and paints a blank
// picture into the video area it is given.
using System.Drawing;
using System.Windows.Forms;

namespace Camera
{
    public static class CaptureDevices
    {
        public static string[] Names
        {
            get { return new[] { "Stand-in camera" }; }
        }

        public static void Preview(Control videoArea)
        {
            videoArea.Paint += (sender, e) => e.Graphics.Clear(Color.White);
            videoArea.Invalidate();
        }
    }
}
