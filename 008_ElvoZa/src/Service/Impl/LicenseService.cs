/*
 * Works out the license type from a registry value, three stored key strings and the license key
 * kept in application settings, and for trials counts the days since an encrypted start time.
 * GetLicenseType can write to settings as a side effect, storing a key and, for a new or upgraded
 * trial, a fresh start time. GetExpiredDays reads back the encrypted value that
 * SettingsService.SaveTrialStartDate writes, decrypts it and turns the ticks after its first ten
 * characters into a date.
 */
using ElvoZa.DI;
using ElvoZa.Model;
using SoftwareProtection.Crypt;
using Ninject;
using System;

namespace ElvoZa.Service.Impl
{
    public class LicenseService : ILicenseService
    {
        [Inject]
        public IRegistryService RegistryService { get; set; }

        [Inject]
        public ISettingsService SettingsService { get; set; }

        private string privateLicense = "fJXFU9AB4xGrLPkOYohwmw==";
        private string commercialTrial = "UFNLbtAB4xGCmSQPYohwmw==";
        private string commercialPaid = "dPyNsxOE4RGRGP/zRyQBmw==";

        public LicenseService()
        {
            // The shared kernel fills the injected properties here, so they can be used as soon as
            // construction finishes.
            ServiceLocator.Kernel.Inject(this);
        }

        public LicenseType GetLicenseType()
        {
            var licenseType = LicenseType.Undefined;

            var registryLicenseKey = RegistryService.GetLicenseKey();

            if (registryLicenseKey != null && registryLicenseKey.Equals(this.commercialPaid))
            {
                licenseType = LicenseType.PaidCommercial;
            }
            else if (registryLicenseKey != null && registryLicenseKey.Equals(this.commercialTrial))
            {
                // The first time a trial key is seen with nothing stored in settings, it records
                // the trial key and starts the trial clock.
                if (string.IsNullOrEmpty(SettingsService.GetLicenseKey()))
                {
                    licenseType = LicenseType.CommercialTrial;
                    SettingsService.SaveLicenseKey(this.commercialTrial);
                    SettingsService.SaveTrialStartDate();
                }
                else if(SettingsService.GetLicenseKey().Equals(privateLicense))
                {
                    licenseType = LicenseType.CommercialTrial;
                    SettingsService.SaveLicenseKey(this.commercialTrial);
                    SettingsService.SaveTrialStartDate();
                }
                else
                {
                    // Any other stored value keeps the existing start time, so the trial is not
                    // restarted.
                    licenseType = LicenseType.CommercialTrial;
                }
            }
            else if (registryLicenseKey != null && registryLicenseKey.Equals(this.privateLicense))
            {
                if (string.IsNullOrEmpty(SettingsService.GetLicenseKey()))
                {
                    licenseType = LicenseType.Freeware;
                    SettingsService.SaveLicenseKey(this.privateLicense);
                }
                else if (SettingsService.GetLicenseKey().Equals(commercialTrial))
                {
                    licenseType = LicenseType.CommercialTrial;
                }
                else
                {
                    licenseType = LicenseType.Freeware;
                }
            }
            else if (SettingsService.GetLicenseKey().Equals(commercialTrial))
            {
                licenseType = LicenseType.CommercialTrial;
            }
            else
            {
                licenseType = LicenseType.Undefined;
            }
            
            if (licenseType == LicenseType.CommercialTrial)
            {
                var expiredDays = this.GetExpiredDays();
                // Null means the stored start time could not be decrypted or parsed.
                if (expiredDays == null)
                {
                    licenseType = LicenseType.Undefined;
                }
                else
                {
                    // For example, 30 elapsed days gives expired and 29 does not; a negative
                    // count, where the start lies in the future, is also expired.
                    if (expiredDays >= 30 || expiredDays < 0)
                    {
                        licenseType = LicenseType.CommercialTrialExpired;
                    }
                    else
                    {
                        licenseType = LicenseType.CommercialTrial;
                    }
                }
            }

            return licenseType;
        }

        public long? GetExpiredDays()
        {
            long? expiredDays = null;
            try
            {
                // If the decrypted text has ten or fewer characters, this value stays, and Now
                // minus MaxValue gives a large negative day count, which GetLicenseType treats as
                // expired.
                DateTime trialStartDate = DateTime.MaxValue;
                var trialString = this.SettingsService.GetTrialLicenseKey();
                SimpleAES simpleAES = new SimpleAES();

                var trialLicenseString = simpleAES.DecryptString(trialString);
                if (trialLicenseString != null && trialLicenseString.Length > 10)
                {
                    // The first ten characters are the fixed prefix added by SaveTrialStartDate,
                    // and the rest is a tick count.
                    string saveTimeAsString = trialLicenseString.Substring(10);
                    var saveTimeAsLong = Int64.Parse(saveTimeAsString);
                    trialStartDate = new DateTime(saveTimeAsLong);
                }

                // Days truncates toward zero, so 29.9 elapsed days count as 29.
                expiredDays = (Int64)((TimeSpan)(DateTime.Now - trialStartDate)).Days;
            }
            catch (Exception)
            {
            }

            // An exception thrown while decrypting or parsing is swallowed, so the method returns
            // null.
            return expiredDays;
        }
    }
}
