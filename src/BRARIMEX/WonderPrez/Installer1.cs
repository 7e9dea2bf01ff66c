/*
 * Installer component run by the setup program. Before files are installed it records the
 * machine's network hardware address in the registry. It also offers the same string encryption as
 * CryptorEngine.
 */
using System;
using System.Collections;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;
namespace BRARIMEX.WonderPrez
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Configuration.Install;

    [RunInstaller(true)]
    public partial class Installer1 : Installer
    {
        public Installer1()
        {
            InitializeComponent();
        }

        protected override void OnBeforeInstall(IDictionary savedState)
        {
            var path = Context?.Parameters["assemblypath"];

            // The first interface whose status is Up is taken, in the order
            // GetAllNetworkInterfaces returns them; PhysicalAddress.ToString gives hex digits
            // without separators.
            string mac = NetworkInterface.GetAllNetworkInterfaces()
                .Where(nic => nic.OperationalStatus == OperationalStatus.Up)
                .Select(nic => nic.GetPhysicalAddress().ToString()).FirstOrDefault();

            // Stored as Base64 of the UTF-8 text, so "001122334455" becomes "MDAxMTIyMzM0NDU1";
            // this is an encoding that plain Base64 decoding reverses.
            byte[] data = Encoding.UTF8.GetBytes(mac);
            String encodedMac = Convert.ToBase64String(data);

            // CreateSubKey also opens a key that already exists, so a reinstall overwrites
            // MAddress.
            RegistryKey key = Registry.ClassesRoot.CreateSubKey("WOW6432Node\\CLSID\\{00989888-BB72-4e31-A7C6-5F819C24D2F7}\\InprocServer32");
            key.SetValue("MAddress", encodedMac);
            key.Close();

            // The base call comes after the write, so the value exists before the standard install
            // steps run.
            base.OnBeforeInstall(savedState);
        }

        public override void Install(IDictionary stateSaver)
        {
            base.Install(stateSaver);
        }

        public override void Uninstall(IDictionary savedState)
        {
            base.Uninstall(savedState);
        }

        /// <summary>
        /// The steps match CryptorEngine.Encrypt, so CryptorEngine.Decrypt reads its output back
        /// when both use the same SecurityKey setting and useHashing flag. Any failure returns an
        /// empty string.
        /// </summary>
        public static string Encrypt(string toEncrypt, bool useHashing)
        {
            byte[] encrypted = null;
            try
            {
                byte[] keyArray;

                byte[] toEncryptArray = Encoding.UTF8.GetBytes(toEncrypt);
                System.Configuration.AppSettingsReader settingsReader =
                                                    new System.Configuration.AppSettingsReader();
                //Get your key from config file to open the lock!
                string key = (string)settingsReader.GetValue("SecurityKey", typeof(string));

                if (useHashing)
                {
                    MD5CryptoServiceProvider hashmd5 = new MD5CryptoServiceProvider();
                    keyArray = hashmd5.ComputeHash(Encoding.UTF8.GetBytes(key));
                    hashmd5.Clear();
                }
                else
                    keyArray = Encoding.UTF8.GetBytes(key);
                TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
                tdes.Key = keyArray;
                tdes.Mode = CipherMode.ECB;
                tdes.Padding = PaddingMode.PKCS7;

                ICryptoTransform cTransform = tdes.CreateEncryptor();

                encrypted = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);

                tdes.Clear();
            }
            catch (Exception e)
            {
                string ex = e.ToString();
                encrypted = new byte[] { };
            }

            return Convert.ToBase64String(encrypted, 0, encrypted.Length);

        }
    }
}
