using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using Microsoft.Win32;

namespace BRARIMEX.WonderPrez.Classes
{
    static class Utils
    {
        public enum CamHeight { None, Small, Medium }

        /// <summary>
        /// Webcam sizes, each about 1.274 times as wide as high. None leaves only the signal panel showing.
        /// </summary>
        public static readonly Dictionary<CamHeight, Size> WindowSizes = new Dictionary<CamHeight, Size>
        {
            { CamHeight.None, new Size(19, 15) },
            { CamHeight.Small, new Size(191, 150) },
            { CamHeight.Medium, new Size(382, 300) }
        };

        /// <summary>The address that Registration.License accepts for a licence.</summary>
        private const string FixedAddress = "E0CB4E4B43DB";

        public static bool isFixedKey;
        public static Timer TmrRcCounter;

        public static string GetConfigValue(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }

        /// <summary>The physical address of the first network interface that is up.</summary>
        public static string GetPhysicalAddress()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(nic => nic.OperationalStatus == OperationalStatus.Up)
                .Select(nic => nic.GetPhysicalAddress().ToString()).FirstOrDefault();
        }

        /// <summary>
        /// Decodes the code as btnOk_Click does (decrypt, reverse, first comma-separated field) and compares it with the
        /// fixed address.
        /// </summary>
        public static bool CheckFixedKey(string code)
        {
            var decoded = new string(EnCryptDecrypt.CryptorEngine.Decrypt(code, true).Reverse().ToArray());
            isFixedKey = decoded.Split(',')[0] == FixedAddress;
            return isFixedKey;
        }

        public static bool Authenticate(string address)
        {
            return address == GetPhysicalAddress();
        }

        /// <summary>The path an installed program is registered under in App Paths, or null.</summary>
        public static string GetInstallationDirectory(string exeName)
        {
            var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\" + exeName);
            return key == null ? null : (string)key.GetValue("");
        }

        public static void CopyBrarimexProfile(string fromDir, string toDir, string fileName)
        {
            File.Copy(fromDir + fileName, toDir + fileName, true);
        }

        /// <summary>Copies the encoder's recording to the place the user picks; Cancel saves nothing.</summary>
        public static void SaveRecording()
        {
            using (var dialog = new SaveFileDialog { Filter = "Windows Media Video (*.wmv)|*.wmv", Title = "Save Recording" })
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                    File.Copy(WmEncoderHelper.DesktopEncoder.File.LocalFileName, dialog.FileName, true);
            }
        }

        public static void OpenMediaFile()
        {
            using (var dialog = new OpenFileDialog { Filter = "Windows Media Video (*.wmv)|*.wmv", Title = "Open Recording" })
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                    OpenDocument(dialog.FileName);
            }
        }

        public static void OpenProfile(string path)
        {
            OpenDocument(path);
        }

        /// <summary>
        /// Hands a document or URL to the desktop. Mono's shell execute on Linux reaches no opener, so there the path,
        /// with its backslashes turned, goes to xdg-open.
        /// </summary>
        public static void OpenDocument(string target)
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                Process.Start("xdg-open", "\"" + target.Replace('\\', '/') + "\"");
            else
                Process.Start(target);
        }

        /// <summary>
        /// Deletes the GUID-named recordings that WmEncoderHelper.Start wrote to the temp folder since this run began.
        /// </summary>
        public static void RemoveTempData()
        {
            var runStart = Process.GetCurrentProcess().StartTime;
            foreach (var file in Directory.GetFiles(Path.GetTempPath(), "*.wmv"))
            {
                Guid guid;
                if (Guid.TryParse(Path.GetFileNameWithoutExtension(file), out guid) && File.GetLastWriteTime(file) >= runStart)
                    File.Delete(file);
            }
        }
    }
}
