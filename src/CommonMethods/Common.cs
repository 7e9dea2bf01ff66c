/*
 * Tracks a trial period and a paid license through dates stored under the current user's registry
 * hive, and publishes the results as shared static flags for callers to read. Either check method
 * must run before its flags mean anything. The evaluation keys are read by
 * CheckEvaluationRegistrySettings and ended early by UpdateEvaluationKeys. The license keys are
 * written by CreateLicenseRegistryKeys and read by CheckLicenseRegistryKeys. Dates are written as
 * MM/dd/yyyy text and parsed back with Convert.ToDateTime.
 */
using System;
using Microsoft.Win32;

namespace CommonMethods
{
    public static class Common
    {
       
        /// <summary>
        /// Each license text takes two format arguments after the word Price.
        /// </summary>
        public const string HOME_LICENSE_TEXT = "This License is Valid for One Year. Price: {0} {1}";
        public const string INSTITUITION_LICENSE_TEXT = "This License is Valid for One Year. Price: {0} {1}";
        public const string COMMERCIAL_LICENSE_TEXT = "This License is Valid for Two Years. Price: {0} {1}";
        public const string PROFESSIONAL_LICENSE_TEXT = "This License is Valid for Three Years. Price: {0} {1}";
        public const string LICENSE_HOME_OR_PERSONAL = "HOME/PERSONAL";
        public const string LICENSE_INSTITUITION = "INSTITUITION";
        public const string LICENSE_COMMERCIAL = "COMMERCIAL";      

        public const int EVALUATION_PERIOD = 15;
        public const int HOME_INSTITUTION_LICENSE_PERIOD = 1;
        public const int COMMERCIAL_LICENSE_PERIOD = 2;
        public static bool isEvaluationRegistryEntryPresent = false;
        public static bool isLicenseRegistryEntryPresent = false;
        public static bool isInEvaluation = false;
        public static bool isInLicense = false;
        public static string LicenseExpiresMessage = "License Expires in {0} days";
        public static bool isEvaluationSystemDateTampered = false;
        public static bool isLicenseSystemDateTampered = false;       
        /// <summary>
        /// Stays -1 until an evaluation check finds an end date other than today.
        /// </summary>
        public static int daysLeftInEvaluation = -1;
        public static int promptPeriod = 3;
        public static string licenseName = string.Empty;
      


        public static void CheckEvaluationRegistrySettings()
        {
            RegistryKey rk = Registry.CurrentUser;

            try
            {
                // A missing key makes OpenSubKey return null, and a missing value makes GetValue
                // return null, so the calls below throw and control jumps to the catch.
                RegistryKey rk1 = rk.OpenSubKey("WP");

                rk1 = rk1.OpenSubKey("EvaluationLicense");

                 string startDate = rk1.GetValue("StartDate").ToString();

                 string endDate = rk1.GetValue("EndDate").ToString();

                 string systemdate = rk1.GetValue("SystemDate").ToString();
                
                licenseName = rk1.GetValue("LicenseType").ToString();

                // Whole days from today to EndDate, for example an EndDate 15 days ahead gives 15,
                // and a past date gives a negative count.
                int daysLeftInEval = Convert.ToInt32(Convert.ToDateTime(endDate).Subtract(DateTime.Now.Date).TotalDays);
              
                 if (!string.IsNullOrWhiteSpace(startDate) && !string.IsNullOrWhiteSpace(endDate))
                 {
                    isEvaluationRegistryEntryPresent = true;

                 }
                 
                 // Any end date other than today, including one already passed, counts as in
                 // evaluation, so callers must also check daysLeftInEvaluation.
                 if (!(Convert.ToDateTime(endDate).Equals(DateTime.Now.Date)))
                 {
                     daysLeftInEvaluation = daysLeftInEval;
                     isInEvaluation = true;
                 }
                else
                {
                    isInEvaluation = false;
                }

                 // Flags tampering when the stored SystemDate is earlier than today's date.
                 if (!(Convert.ToDateTime(systemdate) >= DateTime.Now.Date))
                 {
                     isEvaluationSystemDateTampered = true;  
                                      
                 }
                 else
                 {
                     isEvaluationSystemDateTampered = false;
                 }


            }
            catch (Exception)
            {
                // Only the presence flag is reset here, so the other evaluation flags keep their
                // earlier values.
                isEvaluationRegistryEntryPresent = false;             
            }
                      
 
        }

        public static void CheckLicenseRegistryKeys()
        {
            RegistryKey rk = Registry.CurrentUser;

            try
            {
                RegistryKey rk1 = rk.OpenSubKey("WPZ");

                rk1 = rk1.OpenSubKey("License");

                string startDate = rk1.GetValue("StartDate").ToString();

                string endDate = rk1.GetValue("EndDate").ToString();

                string systemdate = rk1.GetValue("SystemDate").ToString();


                // Measures the span from StartDate to EndDate rather than from today, so a license
                // written with one year of validity gives 365 or 366.
                int daysLeftInLicense = Convert.ToInt32(Convert.ToDateTime(endDate).Subtract(Convert.ToDateTime(startDate)).TotalDays);


                if (daysLeftInLicense > 0)
                {
                    isInLicense = true;
                }

                // Only this message uses today's date, filling the template with the days left
                // until EndDate.
                LicenseExpiresMessage = string.Format(LicenseExpiresMessage,Convert.ToInt32(Convert.ToDateTime(endDate).Subtract(DateTime.Now.Date).TotalDays));
                

                if (!string.IsNullOrWhiteSpace(startDate) && !string.IsNullOrWhiteSpace(endDate))
                {
                    isLicenseRegistryEntryPresent = true;
                    
                }
                              

                if (!(Convert.ToDateTime(systemdate) >= DateTime.Now.Date))
                {
                    isLicenseSystemDateTampered = true;

                }
                else
                {
                    isLicenseSystemDateTampered = false;
                }


            }
            catch 
            {
                // Any missing key or value, or an unparsable date, lands here and leaves the other
                // license flags unchanged.
                isLicenseRegistryEntryPresent = false;
            }
        }

        public static void CreateLicenseRegistryKeys(int validity,string licenseType,string licenseKey)
        {
            RegistryKey rk = Registry.CurrentUser;

            // CreateSubKey opens the key if it exists or creates it, and returns it writable, so
            // existing values are overwritten.
            RegistryKey rk1 = rk.CreateSubKey("WPZ");

            rk1 = rk1.CreateSubKey("License");

            rk1.SetValue("StartDate", DateTime.Now.Date.ToString("MM/dd/yyyy"));

            // With validity 2, a license written today ends on the same date two years later.
            rk1.SetValue("EndDate", DateTime.Now.Date.AddYears(validity).ToString("MM/dd/yyyy"));

            rk1.SetValue("LicenseType", licenseType);

            rk1.SetValue("LicenseKey", licenseKey);

            // Stores today as the reference date that CheckLicenseRegistryKeys compares against.
            rk1.SetValue("SystemDate", DateTime.Now.Date.ToString("MM/dd/yyyy"));

            rk1.Flush();

            rk.Flush();

            rk1.Dispose();

            rk.Dispose();
        }

        public static void UpdateEvaluationKeys(string licenseType, string licenseKey)
        {
            RegistryKey rk = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.CurrentUser, Microsoft.Win32.RegistryView.Default);

            // Opened writable because of the true argument; without it SetValue would fail.
            RegistryKey rk1 = rk.OpenSubKey("WP\\EvaluationLicense",true);

             // Setting EndDate to today makes the next CheckEvaluationRegistrySettings report
             // isInEvaluation as false.
             rk1.SetValue("EndDate", DateTime.Now.Date.ToString("MM/dd/yyyy"));

             rk1.Flush();

             rk.Flush();

             rk1.Dispose();

             rk.Dispose();
        }
    }
}
