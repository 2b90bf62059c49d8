/*
 * Stores license state in application settings: a plain license key string and an encrypted trial
 * start time. Each method creates its own Settings instance, so the values one call saves are the
 * ones the next call reads.
 */
using ElvoZa.Properties;
using SoftwareProtection.Crypt;
using System;

namespace ElvoZa.Service.Impl
{

    public class SettingsService : ISettingsService
    {
        public string GetLicenseKey()
        {
            Settings settings = new Settings();
            return settings.LicenseType;
        }

        public void SaveLicenseKey(string licenseKey)
        {
            Settings settings = new Settings();
            settings.LicenseType = licenseKey;
            settings.Save();
        }

        public string GetTrialLicenseKey()
        {
            Settings settings = new Settings();
            return settings.TrialLicense;
        }

        public void SaveTrialStartDate()
        {
            Settings settings = new Settings();
            SimpleAES simpleAES = new SimpleAES();

            var ticks = DateTime.Now.Ticks;
            // LicenseService.GetExpiredDays removes this ten-character prefix again before it
            // parses the ticks.
            string timeString = "1234567890" + ticks.ToString();
            var encryptedLicense = simpleAES.EncryptToString(timeString);

            settings.TrialLicense = encryptedLicense;
            settings.Save();
        }

        public void GetTrialStartDate()
        {

        }
    }
}
