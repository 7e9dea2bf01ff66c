using System.Drawing;
using System.Windows.Forms;

namespace BRARIMEX.WonderPrez.Classes
{
    public class KeystrokMessageFilter : IMessageFilter
    {
        public static CtxMenu ContextMenu = new CtxMenu();


        public bool PreFilterMessage(ref Message m)
        {
            // Only a key press (WM_KEYDOWN; its release carries the same WParam) outside a text field is a
            // hotkey, so typing a name in a dialog pauses or stops nothing.
            var target = Control.FromChildHandle(m.HWnd);
            if (m.Msg != 0x0100 || target is TextBoxBase || target is ComboBox) return false;
            switch ((int)m.WParam | (int)Control.ModifierKeys)
            {
                case 65584:
                case 65632:
                    {
                        WmEncoderHelper.Cam.Location = new Point(0, Screen.PrimaryScreen.Bounds.Height - Utils.WindowSizes[Utils.CamHeight.None].Height);
                        WmEncoderHelper.Cam.Size = Utils.WindowSizes[Utils.CamHeight.None];
                        break;
                    }
                case 65585:
                case 65633:
                    {
                        // Placing CAM in small size.
                        WmEncoderHelper.Cam.Location = new Point(0, Screen.PrimaryScreen.Bounds.Height - Utils.WindowSizes[Utils.CamHeight.Small].Height);
                        WmEncoderHelper.Cam.Size = Utils.WindowSizes[Utils.CamHeight.Small];
                        break;
                    }
                case 65586:
                case 65634:
                    {
                        // Placing CAM in medium size.
                        WmEncoderHelper.Cam.Location = new Point(0, Screen.PrimaryScreen.Bounds.Height - Utils.WindowSizes[Utils.CamHeight.Medium].Height);
                        WmEncoderHelper.Cam.Size = Utils.WindowSizes[Utils.CamHeight.Medium];
                        break;
                    }
                case 65587:
                case 65635:
                    {
                        // Placing CAM in larg size.
                        var width = (int)(Screen.PrimaryScreen.WorkingArea.Height * 1.274f);
                        var height = Screen.PrimaryScreen.WorkingArea.Height;
                        WmEncoderHelper.Cam.Location = new Point(0, 0);
                        WmEncoderHelper.Cam.Size = new Size(width, height);
                        break;
                    }
                case 80:
                    {
                        ContextMenu.Pause();
                        break;
                    }
                case 82:
                    {
                        ContextMenu.Resume();
                        break;
                    }
                case 83:
                    {
                        ContextMenu.Stop();
                        break;
                    }
                case 131151:
                    Utils.OpenMediaFile();
                    break;
                case 131155:
                    ContextMenu.StartRecording();
                    break;
                case 131160:
                    {
                        ContextMenu.Exit();
                        break;
                    }
            }

            return false;
        }
    }
}
