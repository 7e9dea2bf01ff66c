/*
 * Encrypts and decrypts strings with TripleDES in ECB mode, using a key read from the
 * "SecurityKey" app setting and passing ciphertext around as Base64 text. Encrypt and Decrypt
 * derive the key the same way, so a string round-trips only when both calls see the same setting
 * value and the same useHashing flag. Neither method lets an exception out; any failure yields an
 * empty string.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Configuration;
namespace EnCryptDecrypt
{
    public class CryptorEngine
    {
        public static string Encrypt(string toEncrypt, bool useHashing)
        {
            byte[] encrypted = null;
            try
            {
                byte[] keyArray;

                byte[] toEncryptArray = Encoding.UTF8.GetBytes(toEncrypt);
                System.Configuration.AppSettingsReader settingsReader =
                                                    new AppSettingsReader();
                //Get your key from config file to open the lock!
                string key = (string)settingsReader.GetValue("SecurityKey", typeof(string));

                // With hashing, MD5 turns key text of any length into 16 bytes, a two-key
                // TripleDES key. Without it, the UTF-8 key itself must be 16 or 24 bytes, or
                // assigning Key throws and the catch returns an empty string.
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

                // PKCS7 always adds padding: 5 input bytes become 8 and 8 become 16, giving Base64
                // strings of 12 and 24 characters.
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
        /// <summary>
        /// Reverses Encrypt. Bad Base64, a different key or a padding mismatch lands in the catch,
        /// whose empty array decodes to an empty string, so an empty result can mean either failure
        /// or an empty plaintext.
        /// </summary>
        public static string Decrypt(string cipherString, bool useHashing)
        {
            byte[] output = null;
            try
            {
                byte[] keyArray;
                byte[] toEncryptArray = Convert.FromBase64String(cipherString);

                System.Configuration.AppSettingsReader settingsReader = new AppSettingsReader();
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

                ICryptoTransform cTransform = tdes.CreateDecryptor();

                output = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);

                tdes.Clear();
            }
            catch (Exception e)
            {
                string ex = e.ToString();
                output = new byte[] { };
            }

            return Encoding.UTF8.GetString(output);
        }
    }
}
