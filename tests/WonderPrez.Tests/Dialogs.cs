using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace BRARIMEX.WonderPrez.Tests
{
    /// <summary>
    /// Answers the modal dialogs that the code under test opens on this thread: each text shown is kept in Seen, and
    /// the dialog is answered with the next queued button (and file name), or its first button.
    /// </summary>
    static class Dialogs
    {
        public static readonly List<string> Seen = new List<string>();
        private static readonly Queue<Tuple<string, string>> Answers = new Queue<Tuple<string, string>>();
        /// <summary>
        /// The timer runs on a pool thread every 300 ms while the test thread sits in a modal loop,
        /// so closing is marshalled with BeginInvoke.
        /// </summary>
        private static readonly System.Threading.Timer Poller = new System.Threading.Timer(Poll, null, 300, 300);

        public static void Answer(string button, string fileName = null)
        {
            lock (Answers) Answers.Enqueue(Tuple.Create(button, fileName));
        }

        public static void Reset()
        {
            lock (Answers) Answers.Clear();
            Seen.Clear();
        }

        private static void Poll(object state)
        {
            var dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
            if (dialog != null)
                dialog.BeginInvoke(new Action(() => Close(dialog)));
        }

        private static IEnumerable<Control> All(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        private static void Close(Form dialog)
        {
            // A dialog can be queued twice before it closes. The second call must not take another
            // answer.
            if (!dialog.Visible) return;
            Tuple<string, string> answer;
            lock (Answers) answer = Answers.Count > 0 ? Answers.Dequeue() : null;
            // Message boxes hold their text in msgbox_text. Other dialogs are recorded by their
            // title.
            var message = dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            Seen.Add(message != null ? (string)message.GetValue(dialog) : dialog.Text);
            var buttons = All(dialog).OfType<Button>().ToList();
            // The file name goes into the first editable combo box.
            if (answer != null && answer.Item2 != null)
                All(dialog).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = answer.Item2;
            (answer == null ? buttons.First() : buttons.First(b => b.Text.Replace("&", "") == answer.Item1)).PerformClick();
        }
    }
}
