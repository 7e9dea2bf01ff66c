/*
 * Turns key presses in the application into recording and webcam commands once installed as a
 * message filter. Each WM_KEYDOWN not aimed at a text box or combo box is combined with the
 * modifier keys held at that moment and matched against a fixed table. Shift+0 to Shift+3 resize
 * and place the webcam window, while single letters and Ctrl combinations call the shared CtxMenu.
 * The filter always returns false, so every message, matched or not, still reaches its window.
 */
using System.Drawing;
using System.Windows.Forms;

namespace BRARIMEX.WonderPrez.Classes
{
    public class KeystrokMessageFilter : IMessageFilter
    {
        /// <summary>
        /// One CtxMenu shared through a static field and created when the class is first used, so
        /// menu clicks and hotkeys act on the same item states.
        /// </summary>
        public static CtxMenu ContextMenu = new CtxMenu();


        public bool PreFilterMessage(ref Message m)
        {
            // Only a key press (WM_KEYDOWN; its release carries the same WParam) outside a text field is a
            // hotkey, so typing a name in a dialog pauses or stops nothing.
            var target = Control.FromChildHandle(m.HWnd);
            if (m.Msg != 0x0100 || target is TextBoxBase || target is ComboBox) return false;
            // Because held modifiers are ORed in, plain S stops while Ctrl+S starts, and S with
            // Shift or Alt held matches nothing; top-row and numpad digits are listed as equal
            // cases.
            switch ((Keys)(int)m.WParam | Control.ModifierKeys)
            {
                // The Shift+digit cases read WmEncoderHelper.Cam directly, size it from
                // Utils.WindowSizes and put its bottom-left corner at the primary screen's
                // bottom-left.
                case Keys.Shift | Keys.D0:
                case Keys.Shift | Keys.NumPad0:
                    {
                        WmEncoderHelper.Cam.Location = new Point(0, Screen.PrimaryScreen.Bounds.Height - Utils.WindowSizes[Utils.CamHeight.None].Height);
                        WmEncoderHelper.Cam.Size = Utils.WindowSizes[Utils.CamHeight.None];
                        break;
                    }
                case Keys.Shift | Keys.D1:
                case Keys.Shift | Keys.NumPad1:
                    {
                        // Placing CAM in small size.
                        WmEncoderHelper.Cam.Location = new Point(0, Screen.PrimaryScreen.Bounds.Height - Utils.WindowSizes[Utils.CamHeight.Small].Height);
                        WmEncoderHelper.Cam.Size = Utils.WindowSizes[Utils.CamHeight.Small];
                        break;
                    }
                case Keys.Shift | Keys.D2:
                case Keys.Shift | Keys.NumPad2:
                    {
                        // Placing CAM in medium size.
                        WmEncoderHelper.Cam.Location = new Point(0, Screen.PrimaryScreen.Bounds.Height - Utils.WindowSizes[Utils.CamHeight.Medium].Height);
                        WmEncoderHelper.Cam.Size = Utils.WindowSizes[Utils.CamHeight.Medium];
                        break;
                    }
                case Keys.Shift | Keys.D3:
                case Keys.Shift | Keys.NumPad3:
                    {
                        // Placing CAM in larg size.
                        var width = (int)(Screen.PrimaryScreen.WorkingArea.Height * 1.274f);
                        var height = Screen.PrimaryScreen.WorkingArea.Height;
                        WmEncoderHelper.Cam.Location = new Point(0, 0);
                        WmEncoderHelper.Cam.Size = new Size(width, height);
                        break;
                    }
                // P, R and S call the menu methods directly, so they act even when the matching
                // menu item is disabled.
                case Keys.P:
                    {
                        ContextMenu.Pause();
                        break;
                    }
                case Keys.R:
                    {
                        ContextMenu.Resume();
                        break;
                    }
                case Keys.S:
                    {
                        ContextMenu.Stop();
                        break;
                    }
                case Keys.Control | Keys.O:
                    Utils.OpenMediaFile();
                    break;
                case Keys.Control | Keys.S:
                    ContextMenu.StartRecording();
                    break;
                case Keys.Control | Keys.X:
                    {
                        ContextMenu.Exit();
                        break;
                    }
            }

            return false;
        }
    }
}
