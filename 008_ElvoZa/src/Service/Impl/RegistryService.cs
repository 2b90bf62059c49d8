/*
 * Reads the license key from a per-user registry subkey. It returns null when the subkey or value
 * is missing or registry access throws.
 */
using Microsoft.Win32;
using System;

namespace ElvoZa.Service.Impl
{
    public class RegistryService : IRegistryService
    {
        public string GetLicenseKey()
        {
            string licenseKey = null;

            try {
                RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\\Rallavex Software\Rallavex PDF Numberer");
                if (registryKey != null)
                {
                    // The as cast gives null for a value that is not a string.
                    licenseKey = registryKey.GetValue("licensekey") as string;
                }
            }
            catch (Exception)
            {
            }

            return licenseKey;
        }
    }
}
