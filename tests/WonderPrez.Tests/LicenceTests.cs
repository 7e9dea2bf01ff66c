using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using BRARIMEX.WonderPrez.Classes;
using CommonMethods;
using EnCryptDecrypt;
using Microsoft.Win32;
using Xunit;

namespace BRARIMEX.WonderPrez.Tests
{
    public class LicenceTests
    {
        /// <summary>
        /// A prefix, matched with StartsWith.
        /// </summary>
        private const string Expired = "Your trial period has been expired!";

        /// <summary>
        /// xUnit builds a new instance for each test, so this reset runs before every test.
        /// </summary>
        public LicenceTests()
        {
            App.Reset();
        }

        /// <summary>A code as the vendor issues them, for another machine: encrypted, reversed "address,licence".</summary>
        private static string CodeFor(string address)
        {
            // "ab" becomes "LANOSREP/EMOH,ba" before encryption.
            return CryptorEngine.Encrypt(new string((address + ",HOME/PERSONAL").Reverse().ToArray()), true);
        }

        private static Control Find(Form form, string name)
        {
            // Single throws unless exactly one control has that name.
            return form.Controls.Find(name, true).Single();
        }

        /// <summary>The registration form as an expired trial leaves it open.</summary>
        private static Registration ShowExpired()
        {
            // A trial that ended yesterday.
            App.WriteTrial(DateTime.Now.AddDays(-1));
            var registration = new Registration();
            registration.Show();
            App.Pump(1000);
            return registration;
        }

        [Fact]
        public void FirstStart_BeginsTheTrial_ThenOpensTheSplash()
        {
            // The constructor alone runs the trial check. The dialog is seen before Show is
            // called.
            var registration = new Registration();

            Assert.Equal(new[] { "PLEASE ENJOY A FREE, ONE-WEEK TRIAL!" }, Dialogs.Seen);
            var trial = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\BrarimexTR_WPrez");
            Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), trial.GetValue("TSGSTARTDATE"));
            // The stored end is 30 days after the start.
            Assert.Equal(DateTime.Now.AddDays(30).ToString("yyyy-MM-dd"), trial.GetValue("TSGENDDATE"));
            var address = (string)Registry.ClassesRoot.OpenSubKey(App.MAddressKey).GetValue("MAddress");
            // MAddress holds the address as Base64 of its UTF-8 bytes.
            Assert.Equal(Utils.GetPhysicalAddress(), Encoding.UTF8.GetString(Convert.FromBase64String(address)));
            App.ShowAndAwaitSplash(registration);
        }

        [Fact]
        public void LaterStart_AsksToActivate_NoOpensTheSplash_YesKeepsTheForm()
        {
            App.WriteTrial(DateTime.Now.AddDays(10));
            // The answer must be queued first, because the question blocks this thread when it
            // appears.
            Dialogs.Answer("No");
            App.ShowAndAwaitSplash(new Registration());
            Assert.Equal(new[] { "10 days left in trial! You want to activate now?" }, Dialogs.Seen);

            // The first half changed the registry and statics, so the second half starts again
            // from a first-start state.
            App.Reset();
            App.WriteTrial(DateTime.Now.AddDays(10));
            Dialogs.Answer("Yes");
            // Counted beforehand to prove that Yes opens no splash.
            var splashes = Application.OpenForms.OfType<WonderPrez>().Count();
            var registration = new Registration();
            registration.Show();
            App.Pump(1000);
            Assert.True(registration.Visible);
            Assert.Equal(splashes, Application.OpenForms.OfType<WonderPrez>().Count());
            registration.Close();
        }

        [Fact]
        public void ExpiredTrial_ShowsTheExpiryMessage_AndKeepsTheForm()
        {
            var registration = ShowExpired();

            // One expired start shows the expiry message twice.
            Assert.Equal(2, Dialogs.Seen.Count(text => text.StartsWith(Expired)));
            Assert.True(registration.Visible);
            registration.Close();
        }

        [Fact]
        public void SecondInstance_IsTurnedAwayByTheMutex()
        {
            // This thread took the mutex when Registration was first used; Main on another thread cannot.
            new Registration().Close();
            // Main is private and static, so it is reached by reflection on an STA thread, as
            // Windows Forms needs.
            var main = new Thread(() => typeof(Registration).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null));
            main.SetApartmentState(ApartmentState.STA);
            main.Start();

            // Main must return within 10 s after its message instead of running the program.
            Assert.True(main.Join(10000));
            Assert.Contains("WonderPrez is running already!", Dialogs.Seen);
            App.Pump(500);
        }

        [Fact]
        public void Register_OpensTheRegistrationPage_WithTheEncryptedReversedAddress()
        {
            var registration = ShowExpired();

            var opened = App.Opened(((Button)Find(registration, "btnRegister")).PerformClick);

            var reversed = new string(Utils.GetPhysicalAddress().Reverse().ToArray());
            // The link carries only the reversed address, without the ",HOME/PERSONAL" part that
            // CodeFor adds.
            Assert.Equal("http://www.vendor-site.example/wonderprez.html?rme=" + CryptorEngine.Encrypt(reversed, true) + "#register", opened);
            registration.Close();
        }

        [Fact]
        public void Ok_RefusesAnEmptyAndAWrongCode()
        {
            var registration = ShowExpired();
            // This drops the expiry messages, so Seen holds only what the two Ok clicks show.
            Dialogs.Reset();

            ((Button)Find(registration, "btnOk")).PerformClick();
            // A well-formed code for another machine's address.
            Find(registration, "txtRegistrationCode").Text = CodeFor("001122334455");
            ((Button)Find(registration, "btnOk")).PerformClick();

            Assert.Equal(new[] { "Please enter your Registration Key", "Sorry, Wrong Registration Key" }, Dialogs.Seen);
            // A refused code creates no licence key.
            Assert.Null(Registry.CurrentUser.OpenSubKey(@"SOFTWARE\BRARIMEX\Lins_WPrez"));
            registration.Close();
        }

        [Fact]
        public void CheckFixedKeyAndAuthenticate_RefuseWrongCodesAndAddresses()
        {
            Assert.False(Utils.CheckFixedKey(""));
            Assert.False(Utils.CheckFixedKey("not a code"));
            Assert.False(Utils.CheckFixedKey(CodeFor("001122334455")));
            // A refused code leaves the isFixedKey flag unset.
            Assert.False(Utils.isFixedKey);
            Assert.False(Utils.Authenticate("001122334455"));
            // Only this machine's own address authenticates.
            Assert.True(Utils.Authenticate(Utils.GetPhysicalAddress()));
        }

        [Fact]
        public void InstallUtil_RunsInstaller1_WhichStoresTheMachineAddress()
        {
            // installutil.exe sits in the framework folder, beside the assembly that defines
            // object.
            var installUtil = Path.Combine(Path.GetDirectoryName(typeof(object).Assembly.Location), "installutil.exe");
            // installutil takes a path that starts with "/" for an option: it is given the exe's name in its folder.
            var run = new ProcessStartInfo("mono", "\"" + installUtil + "\" WonderPrez.exe") { UseShellExecute = false, WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory };
            Process.Start(run).WaitForExit();

            var address = (string)Registry.ClassesRoot.OpenSubKey(App.MAddressKey).GetValue("MAddress");
            Assert.Equal(Utils.GetPhysicalAddress(), Encoding.UTF8.GetString(Convert.FromBase64String(address)));
        }
    }

    public class CommonTests
    {
        /// <summary>
        /// These keys use MM/dd/yyyy, unlike the trial keys' yyyy-MM-dd.
        /// </summary>
        private static readonly string Today = Day(0);

        private static string Day(int fromToday)
        {
            return DateTime.Now.Date.AddDays(fromToday).ToString("MM/dd/yyyy");
        }

        public CommonTests()
        {
            App.Reset();
        }

        [Fact]
        public void CheckEvaluationRegistrySettings_ReadsTheEvaluation()
        {
            var key = Registry.CurrentUser.CreateSubKey(@"WP\EvaluationLicense");
            key.SetValue("StartDate", Today);
            // With an end 6 days from today, six days are left.
            key.SetValue("EndDate", Day(6));
            // A system date before the start date is what marks the evaluation as tampered.
            key.SetValue("SystemDate", Day(-1));
            key.SetValue("LicenseType", "COMMERCIAL");

            Common.CheckEvaluationRegistrySettings();

            Assert.True(Common.isEvaluationRegistryEntryPresent);
            Assert.True(Common.isInEvaluation);
            Assert.Equal(6, Common.daysLeftInEvaluation);
            Assert.Equal("COMMERCIAL", Common.licenseName);
            Assert.True(Common.isEvaluationSystemDateTampered);
            // Clears isInEvaluation and the keys now rather than leaving them to the next test.
            App.Reset();
        }

        [Fact]
        public void CheckLicenseRegistryKeys_ReadsTheLicence()
        {
            var key = Registry.CurrentUser.CreateSubKey(@"WPZ\License");
            key.SetValue("StartDate", Today);
            // With an end 20 days out, the message reads "20 days".
            key.SetValue("EndDate", Day(20));
            key.SetValue("SystemDate", Today);

            Common.CheckLicenseRegistryKeys();

            Assert.True(Common.isLicenseRegistryEntryPresent);
            Assert.True(Common.isInLicense);
            Assert.False(Common.isLicenseSystemDateTampered);
            Assert.Equal("License Expires in 20 days", Common.LicenseExpiresMessage);
        }

        [Fact]
        public void CreateLicenseRegistryKeys_WritesTheLicenceForItsYears()
        {
            Common.CreateLicenseRegistryKeys(2, "COMMERCIAL", "key");

            var key = Registry.CurrentUser.OpenSubKey(@"WPZ\License");
            Assert.Equal(Today, key.GetValue("StartDate"));
            // Two years from today, in the same format.
            Assert.Equal(DateTime.Now.Date.AddYears(2).ToString("MM/dd/yyyy"), key.GetValue("EndDate"));
            Assert.Equal("COMMERCIAL", key.GetValue("LicenseType"));
            Assert.Equal("key", key.GetValue("LicenseKey"));
        }

        [Fact]
        public void UpdateEvaluationKeys_EndsTheEvaluationToday()
        {
            // A far-off end that the update must replace with today.
            Registry.CurrentUser.CreateSubKey(@"WP\EvaluationLicense").SetValue("EndDate", "01/01/2099");

            Common.UpdateEvaluationKeys("COMMERCIAL", "key");

            Assert.Equal(Today, Registry.CurrentUser.OpenSubKey(@"WP\EvaluationLicense").GetValue("EndDate"));
        }
    }
}
