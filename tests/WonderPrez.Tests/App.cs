using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BRARIMEX.WonderPrez.Classes;
using CommonMethods;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BRARIMEX.WonderPrez.Tests
{
    /// <summary>
    /// Runs the program's parts as WonderPrez joins them. The registry is the one .ci/run points HOME and
    /// MONO_REGISTRY_PATH at, with the encoder stand-in installed; xdg-open is a script that logs what it is given.
    /// </summary>
    static class App
    {
        public const string MAddressKey = @"WOW6432Node\CLSID\{00989888-BB72-4e31-A7C6-5F819C24D2F7}\InprocServer32";
        private static readonly string Dir = Path.Combine(Path.GetTempPath(), "wonderprez-tests-" + Guid.NewGuid());
        private static readonly string OpenedLog = Path.Combine(Dir, "opened");

        static App()
        {
            Directory.CreateDirectory(Dir);
            File.WriteAllText(Path.Combine(Dir, "xdg-open"), "#!/bin/sh\necho \"$1\" >> '" + OpenedLog + "'\n");
            Process.Start("chmod", "+x \"" + Path.Combine(Dir, "xdg-open") + "\"").WaitForExit();
            Environment.SetEnvironmentVariable("PATH", Dir + ":" + Environment.GetEnvironmentVariable("PATH"));
        }

        public static string TempFile(string name)
        {
            return Path.Combine(Dir, name);
        }

        /// <summary>What the action hands to the desktop's opener.</summary>
        public static string Opened(Action action)
        {
            Func<string[]> lines = () => File.Exists(OpenedLog) ? File.ReadAllLines(OpenedLog) : new string[0];
            var before = lines().Length;
            action();
            Assert.True(Pump(() => lines().Length > before, 3000));
            Pump(300);
            Assert.Equal(before + 1, lines().Length);
            return lines().Last();
        }

        /// <summary>A fresh registry and the licence gate's state as at a first start.</summary>
        public static void Reset()
        {
            Dialogs.Reset();
            Registration.Trial = Registration.TrialActvieNOW = false;
            Common.isInEvaluation = false;
            foreach (var key in new[] { @"SOFTWARE\BrarimexTR_WPrez", @"SOFTWARE\BRARIMEX", "WP", "WPZ" })
                Registry.CurrentUser.DeleteSubKeyTree(key, false);
            Registry.ClassesRoot.DeleteSubKeyTree(MAddressKey, false);
        }

        public static void WriteTrial(DateTime end)
        {
            var key = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\BrarimexTR_WPrez");
            key.SetValue("TSGSTARTDATE", end.AddDays(-30).ToString("yyyy-MM-dd"));
            key.SetValue("TSGENDDATE", end.ToString("yyyy-MM-dd"));
            key.Close();
        }

        public static bool Pump(Func<bool> until, int milliseconds)
        {
            var watch = Stopwatch.StartNew();
            while (!until() && watch.ElapsedMilliseconds < milliseconds)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return until();
        }

        public static void Pump(int milliseconds)
        {
            Pump(() => false, milliseconds);
        }

        /// <summary>Shows the registration form and waits for the splash it opens to hide itself and open the webcam.</summary>
        public static WonderPrez ShowAndAwaitSplash(Registration registration)
        {
            var before = Application.OpenForms.OfType<WonderPrez>().ToList();
            registration.Show();
            Assert.True(Pump(() => Application.OpenForms.OfType<WonderPrez>().Except(before).Any(f => f.Visible), 3000));
            Assert.False(registration.Visible);
            return AwaitCam(Application.OpenForms.OfType<WonderPrez>().Last());
        }

        public static WonderPrez AwaitCam(WonderPrez splash)
        {
            Assert.True(Pump(() => !splash.Visible && WmEncoderHelper.Cam != null, 9000));
            Pump(1000);
            return splash;
        }

        /// <summary>The running program: the newest splash window, started afresh after an exit.</summary>
        public static WonderPrez Program()
        {
            var program = Application.OpenForms.OfType<WonderPrez>().LastOrDefault();
            if (program != null && WmEncoderHelper.Cam != null && !WmEncoderHelper.Cam.IsDisposed)
                return program;
            WmEncoderHelper.Cam = null;
            program = new WonderPrez();
            program.Show();
            return AwaitCam(program);
        }

        /// <summary>A property of the encoder; its interop types cannot be named outside the program.</summary>
        public static object Encoder(string property)
        {
            return Get(typeof(WmEncoderHelper).GetField("DesktopEncoder").GetValue(null), property);
        }

        public static object Get(object owner, string property)
        {
            return owner.GetType().GetProperty(property).GetValue(owner);
        }

        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>A key pressed and released as the desktop sends it (WM_KEYDOWN, WM_KEYUP), through the program's hotkey filter.</summary>
        public static void Key(int keyWithModifiers, Control target = null)
        {
            var filter = new KeystrokMessageFilter();
            foreach (var msg in new[] { 0x0100, 0x0101 })
            {
                var message = new Message { Msg = msg, WParam = (IntPtr)keyWithModifiers, HWnd = target == null ? IntPtr.Zero : target.Handle };
                filter.PreFilterMessage(ref message);
            }
            Pump(200);
        }

        public static void Click(string menuItem)
        {
            KeystrokMessageFilter.ContextMenu.Items[menuItem].PerformClick();
            Pump(200);
        }
    }
}
