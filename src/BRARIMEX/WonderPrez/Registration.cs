/*
 * Entry point and licensing gate. Main lets only one instance run, using a named mutex, and then
 * shows this form. The constructor works out today's date, a trial end 30 days ahead and a license
 * end 366 days ahead, then runs License before building any controls. License reads registry keys
 * under the current user and the classes root, and sets the static Trial and TrialActvieNOW flags
 * and the _registered field. When the form is shown, those values decide whether the main form
 * opens, this form stays up for a code, or an expiry message appears. The buttons open a
 * registration page carrying the encrypted hardware address, and accept a code that is checked,
 * saved to the config file, and followed by a restart.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using CommonMethods;
using Microsoft.Win32;
using BRARIMEX.WonderPrez.Classes;

namespace BRARIMEX.WonderPrez
{
    public class Registration : Form
    {
        /// <summary>
        /// Set by License when a trial is still running and the user chose not to activate now, or
        /// when a new trial has just started; Registration_Shown then opens the main form.
        /// </summary>
        public static bool Trial = false;
        /// <summary>
        /// Set when the user answers Yes to activating during the trial. Registration_Shown then
        /// does nothing, so this form stays open for a code.
        /// </summary>
        public static bool TrialActvieNOW = false;
        /// <summary>
        /// Created asking for initial ownership. Main's WaitOne with a zero timeout then reports
        /// whether this process holds the mutex, and a second process fails that test.
        /// </summary>
        private static readonly Mutex Singleton = new Mutex(true, "WonderPrez");
        private readonly IContainer components;
        private GroupBox groupBox1;
        private Button btnOk;
        private TextBox txtRegistrationCode;
        private Button btnRegister;
        private Label label1;
        /// <summary>
        /// True only when License finds a stored registration whose decoded address matches, whose
        /// saved hardware address equals the current one, and whose end date lies 1 to 366 days
        /// ahead.
        /// </summary>
        private bool _registered;
        /// <summary>
        /// These three are fixed at construction as yyyy-MM-dd strings: today, today plus 30 days
        /// for the trial end, and today plus 366 days for the license end. They are written to the
        /// registry when a trial starts or when a fixed-key registration is stored.
        /// </summary>
        private string currantSTARTDate;
        private string ENDDate;
        private string BRARIMEXLicenceEDDATE;
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(Registration));
            this.groupBox1 = new GroupBox();
            this.btnOk = new Button();
            this.txtRegistrationCode = new TextBox();
            this.btnRegister = new Button();
            this.label1 = new Label();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btnOk);
            this.groupBox1.Controls.Add(this.txtRegistrationCode);
            this.groupBox1.Location = new System.Drawing.Point(9, 146);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(237, 82);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Enter Your Registration Code";
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(9, 52);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(219, 23);
            this.btnOk.TabIndex = 3;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new EventHandler(this.btnOk_Click);
            // 
            // txtRegistrationCode
            // 
            this.txtRegistrationCode.Location = new System.Drawing.Point(9, 16);
            this.txtRegistrationCode.Multiline = true;
            this.txtRegistrationCode.Name = "txtRegistrationCode";
            this.txtRegistrationCode.PasswordChar = '*';
            this.txtRegistrationCode.Size = new System.Drawing.Size(219, 32);
            this.txtRegistrationCode.TabIndex = 2;
            // 
            // btnRegister
            // 
            this.btnRegister.Location = new System.Drawing.Point(18, 12);
            this.btnRegister.Name = "btnRegister";
            this.btnRegister.Size = new System.Drawing.Size(219, 23);
            this.btnRegister.TabIndex = 3;
            this.btnRegister.Text = "Register";
            this.btnRegister.UseVisualStyleBackColor = true;
            this.btnRegister.Click += new EventHandler(this.btnRegister_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(22, 42);
            this.label1.MaximumSize = new System.Drawing.Size(237, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(0, 13);
            this.label1.TabIndex = 4;
            // 
            // Registration
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(257, 235);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnRegister);
            this.Controls.Add(this.groupBox1);
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "Registration";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Registration";
            this.Load += new EventHandler(this.Registration_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// License runs before InitializeComponent, so its message boxes appear before this form is
        /// on screen, and the flags it sets are ready when Registration_Shown fires.
        /// </summary>
        public Registration()
        {
            components = null;
            _registered = false;
            currantSTARTDate = Convert.ToString(DateTime.Now.ToString("yyyy-MM-dd"));
            ENDDate = Convert.ToString(DateTime.Now.AddDays(30).ToString("yyyy-MM-dd"));
            BRARIMEXLicenceEDDATE = Convert.ToString(DateTime.Now.AddDays(366).ToString("yyyy-MM-dd"));
            License();

            InitializeComponent();
            Shown += Registration_Shown;
            label1.Text = "\r\nPlease click on the Register button to initiate the Registration process. \r\nAfter successfull Registration a Registration Code will be sent to your registered mail id. \r\nInsert the Registration Code in the Textbox below and click OK.";
        }

        [STAThread]
        private static void Main()
        {
            // The zero timeout makes this check immediate. If another process holds the mutex, the
            // user is told and this instance exits without showing any form.
            if (!Singleton.WaitOne(TimeSpan.Zero, true))
            {
                MessageBox.Show("WonderPrez is running already!", "WonderPrez", MessageBoxButtons.OK,
                                        MessageBoxIcon.Information);
                Application.Exit();
            }
            else
            {
                Application.Run(new Registration());
            }
        }

        /// <summary>
        /// Sends the hardware address reversed and then encrypted as a query value, so "ABC123"
        /// becomes "321CBA" before encryption. btnOk_Click and License undo a code the same way,
        /// decrypting first and reversing after.
        /// </summary>
        private void btnRegister_Click(object sender, EventArgs e)
        {
            string ActMAddress = Utils.GetPhysicalAddress();
            string reversedMAddress = new string(ActMAddress.ToCharArray().Reverse().ToArray());
            string encryptedMAddress = encrypt(reversedMAddress);
            Utils.OpenDocument("http://www.vendor-site.example/wonderprez.html?rme=" + encryptedMAddress + "#register");
        }

        /// <summary>
        /// Three outcomes. A code accepted by CheckFixedKey is saved and the app restarts. An empty
        /// box either prompts the user or, during evaluation, just restarts. Any other code is
        /// decrypted, reversed and split on commas, and its first field must pass Authenticate.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            if (Utils.CheckFixedKey(txtRegistrationCode.Text.Trim()))
            {
                // Registry values are written only when this subkey does not yet exist; an
                // existing subkey is left as it is, but the config file below is updated either
                // way.
                RegistryKey registrykeys = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\BRARIMEX\Lins_WPrez");
                if (registrykeys == null)
                {
                    RegistryKey rkey = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\BRARIMEX\Lins_WPrez");

                    // Decrypting and then reversing undoes the encoding done for the registration
                    // link, and the first comma-separated field is the address part.
                    string dedcrkey = new string(Decrypt(txtRegistrationCode.Text.Trim()).ToCharArray().Reverse().ToArray());
                    string[] strrDecrptedFromCryptKey = dedcrkey.Split(',');
                    string strrMAddress = strrDecrptedFromCryptKey[0];

                    string DecrMAddress = strrMAddress;
                    if (rkey != null)
                    {
                        // TSGKEY stores the code exactly as typed, not trimmed, and License
                        // decrypts it from there on later runs. The end date stored here is 366
                        // days from now.
                        rkey.SetValue(@"TSGKEY", txtRegistrationCode.Text);
                        rkey.SetValue(@"BRARIMEXLicenceSTDATE", currantSTARTDate);
                        rkey.SetValue(@"BRARIMEXLicenceEDDATE", BRARIMEXLicenceEDDATE);
                        rkey.Close();
                    }
                }
                Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                // The regkey entry must already exist in appSettings for this assignment to work.
                config.AppSettings.Settings["regkey"].Value = txtRegistrationCode.Text.Trim();
                config.Save(ConfigurationSaveMode.Modified);
                // RefreshSection makes the next ConfigurationManager read return the value just
                // saved instead of the cached one.
                ConfigurationManager.RefreshSection("appSettings");
                MessageBox.Show("Congratulation!! Registration successfull. Enjoy WonderPrez.", "WonderPrez", MessageBoxButtons.OK,
                                        MessageBoxIcon.Warning);
                Close();
                // Restart launches a new process and Environment.Exit ends this one at once. The
                // new instance runs Main and License again, reading the stored values.
                Application.Restart();
                Environment.Exit(0);
            }
            else
            {
                if (txtRegistrationCode.Text.Trim().Equals(string.Empty))
                {
                    // With an empty code outside evaluation the user is asked for a key; during
                    // evaluation the app simply restarts.
                    if (!Common.isInEvaluation)
                    {
                        MessageBox.Show("Please enter your Registration Key", "WonderPrez", MessageBoxButtons.OK,
                                        MessageBoxIcon.Information);
                    }
                    else
                    {
                        Close();
                        Application.Restart();
                        Environment.Exit(0);
                    }
                }
                else
                {
                    string dedcrkey = new string(Decrypt(txtRegistrationCode.Text.Trim()).ToCharArray().Reverse().ToArray());
                    string[] strrDecrptedFromCryptKey = dedcrkey.Split(',');

                    // Only the first field of the decoded code is authenticated; any further
                    // fields are not read.
                    if (Utils.Authenticate(strrDecrptedFromCryptKey[0]))
                    {
                        Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                        config.AppSettings.Settings["regkey"].Value = txtRegistrationCode.Text.Trim();
                        config.Save(ConfigurationSaveMode.Modified);
                        ConfigurationManager.RefreshSection("appSettings");
                        // During evaluation the license name selects the registry key type: 1 for
                        // HOME/PERSONAL and INSTITUITION, and 2 for COMMERCIAL. Any other name
                        // shows an error and writes no license keys. The success message and
                        // restart follow in every case.
                        if (Common.isInEvaluation)
                        {
                            if (Common.licenseName == "HOME/PERSONAL" || Common.licenseName == "INSTITUITION")
                            {
                                Common.CreateLicenseRegistryKeys(1, Common.licenseName, txtRegistrationCode.Text.Trim());
                                Common.UpdateEvaluationKeys(Common.licenseName, txtRegistrationCode.Text.Trim());
                            }
                            else if (Common.licenseName == "COMMERCIAL")
                            {
                                Common.CreateLicenseRegistryKeys(2, Common.licenseName, txtRegistrationCode.Text.Trim());
                                Common.UpdateEvaluationKeys(Common.licenseName, txtRegistrationCode.Text.Trim());
                            }
                            else
                            {
                                MessageBox.Show("Invalid License, Please Contact Customer Care on +10005550100.", "WonderPrez", MessageBoxButtons.OK,
                                     MessageBoxIcon.Error);
                            }
                        }
                        MessageBox.Show("Congratulation!! Registration successfull. Enjoy WonderPrez.", "WonderPrez", MessageBoxButtons.OK,
                                        MessageBoxIcon.Information);
                        Close();
                        Application.Restart();
                        Environment.Exit(0);
                    }
                    else
                    {
                        MessageBox.Show("Sorry, Wrong Registration Key", "WonderPrez", MessageBoxButtons.OK,
                                        MessageBoxIcon.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Acts only when the user did not ask to activate now. A running trial or a valid
        /// registration hides this form and opens the main form; otherwise the expiry message
        /// appears and this form stays up for a code.
        /// </summary>
        private void Registration_Shown(object sender, EventArgs e)
        {
            if (!TrialActvieNOW)
            {
                if (Trial)
                {
                    WonderPrez wp = new WonderPrez();
                    Hide();
                    wp.Show();
                }
                else if (_registered)
                {
                    WonderPrez wp = new WonderPrez();
                    Hide();
                    wp.Show();
                }
                else
                {
                    MessageBox.Show("Your trial period has been expired!\r\n                                  You need to purchase product to continue using it. \r\n                                  Please Contact Customer Care on +10005550100.", "WonderPrez", MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Two branches. When a stored registration exists, it decodes TSGKEY, reads the saved
        /// hardware address and the stored end date, and sets _registered only if all three checks
        /// pass. When none exists, it uses the trial key. An existing trial reports the days left
        /// or reports expiry, and a missing trial starts a new 30-day trial and saves the current
        /// hardware address.
        /// </summary>
        private void License()
        {
            var ActMAddress = Utils.GetPhysicalAddress();
            var mkey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\BRARIMEX\\Lins_WPrez");
            if (mkey != null)
            {
                string gttskey = Convert.ToString(mkey.GetValue("TSGKEY").ToString());
                string BRARIMEXLicenceEDDATE1 = Convert.ToString(mkey.GetValue("BRARIMEXLicenceEDDATE").ToString());
                DateTime endDate = Convert.ToDateTime(BRARIMEXLicenceEDDATE1);
                // Days left counts from today's midnight. An end date 10 days after today gives
                // 10, while an end date of today gives 0, which fails the greater-than-zero test.
                int daysLeft = Convert.ToInt32((endDate.Subtract(DateTime.Now.Date)).TotalDays);

                RegistryKey mkeyCLSIFID = Registry.ClassesRoot.OpenSubKey("WOW6432Node\\CLSID\\{00989888-BB72-4e31-A7C6-5F819C24D2F7}\\InprocServer32");

                // The address is stored as base64-encoded UTF-8, so decoding gives back the exact
                // string GetPhysicalAddress returned when the trial began, and any other address
                // will not match.
                string sctline11 = Convert.ToString(mkeyCLSIFID.GetValue("MAddress").ToString());
                byte[] data = Convert.FromBase64String(sctline11);
                var sctline1 = Encoding.UTF8.GetString(data);
                var jkkey = new string(Decrypt(gttskey).ToCharArray().Reverse().ToArray());
                var strrDecrptedFromCryptKey = jkkey.Split(',');
                var strrMAddress = strrDecrptedFromCryptKey[0];
                // All three must hold: the decoded first field equals the fixed value, the saved
                // address equals the current one, and the end date is 1 to 366 days away.
                if (strrMAddress == "E0CB4E4B43DB" && sctline1 == ActMAddress && daysLeft > 0 && daysLeft <= 366)
                {
                    _registered = true;
                }
                else
                {
                    _registered = false;
                }
            }
            else
            {
                var strline11 = encrypt(ActMAddress);
                var mkey1 = Registry.CurrentUser.OpenSubKey("SOFTWARE\\BrarimexTR_WPrez");

                if (mkey1 != null)
                {
                    var TSGSTARTDATE = Convert.ToString(mkey1.GetValue("TSGSTARTDATE").ToString());
                    var TSGENDDATE = Convert.ToString(mkey1.GetValue("TSGENDDATE").ToString());

                    var endDate = Convert.ToDateTime(TSGENDDATE);
                    var daysLeft = Convert.ToInt32((endDate.Subtract(DateTime.Now.Date)).TotalDays);
                    // With 1 to 30 days left, the user is asked whether to activate now. Yes sets
                    // TrialActvieNOW so this form stays up, and No sets Trial so the main form
                    // opens. Zero or fewer days, or more than 30, counts as expired.
                    if (daysLeft > 0 && daysLeft <= 30)
                    {

                        var confirmresult = MessageBox.Show(daysLeft + " days left in trial! You want to activate now?", "Confirm ",
                                                            MessageBoxButtons.YesNo);
                        if (confirmresult.Equals(DialogResult.Yes))
                        {
                            TrialActvieNOW = true;
                        }
                        else
                        {
                            Trial = true;
                        }
                    }
                    else
                    {
                        Trial = false;
                        MessageBox.Show("Your trial period has been expired!\r\n                                  You need to purchase product to continue using it. \r\n                                  Please Contact Customer Care on +10005550100.", "WonderPrez", MessageBoxButtons.OK,
                                        MessageBoxIcon.Error);
                    }
                }
                else
                {
                    // No trial key exists yet, so the trial starts today. Both dates are stored
                    // and Trial is set, so the main form opens at once.
                    Trial = true;
                    string gttskey = ConfigurationManager.AppSettings["regkey"];
                    RegistryKey mstartkeydt = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\BrarimexTR_WPrez");
                    mstartkeydt.SetValue(@"TSGSTARTDATE", currantSTARTDate);
                    mstartkeydt.SetValue(@"TSGENDDATE", ENDDate);
                    mstartkeydt.Close();

                    string firstMacAddress = NetworkInterface.GetAllNetworkInterfaces()
                        .Where(nic => nic.OperationalStatus == OperationalStatus.Up)
                        .Select(nic => nic.GetPhysicalAddress().ToString()).FirstOrDefault();
                    var ActAdr = ActMAddress;
                    var rgstr = firstMacAddress;

                    byte[] data = Encoding.UTF8.GetBytes(ActAdr);
                    var sav = Convert.ToBase64String(data);
                    // The current address goes base64-encoded under the classes root, so the
                    // registered branch above can compare it against the live address on later
                    // runs.
                    RegistryKey mkeyCLSID = Registry.ClassesRoot.CreateSubKey("WOW6432Node\\CLSID\\{00989888-BB72-4e31-A7C6-5F819C24D2F7}\\InprocServer32");
                    mkeyCLSID.SetValue(@"MAddress", sav);
                    mkeyCLSID.Close();

                    MessageBox.Show("PLEASE ENJOY A FREE, ONE-WEEK TRIAL!", "WonderPrez", MessageBoxButtons.OK,
                                        MessageBoxIcon.Error);
                }

            }
        }
        /// <summary>
        /// Thin wrappers over the shared CryptorEngine, each passing true as the second argument.
        /// btnRegister_Click, btnOk_Click and License all encode and decode codes through them.
        /// </summary>
        public string encrypt(string encryptString)
        {
            string encryptedString = EnCryptDecrypt.CryptorEngine.Encrypt(encryptString, true);
            return encryptedString;
        }
        public string Decrypt(string cipherText)
        {
            string decryptedString = EnCryptDecrypt.CryptorEngine.Decrypt(cipherText, true);
            return decryptedString;
        }

        private void Registration_Load(object sender, EventArgs e)
        {
        }
    }
}
