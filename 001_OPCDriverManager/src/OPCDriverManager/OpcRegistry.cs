using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace OPCDriverManager
{
    /// <summary>
    /// Reads the OPC servers and drivers registered as COM classes under HKEY_CLASSES_ROOT\CLSID.
    /// A class is an OPC server when its "Implemented Categories" key names an OPC Data Access category;
    /// it is a driver of this product when it also has a "Driver" key describing it.
    /// </summary>
    internal static class OpcRegistry
    {
        /// <summary>OPC Data Access 1.0, 2.0 and 3.0 server categories.</summary>
        private static readonly string[] OpcServerCategories =
        {
            "{63D5F430-CFE4-11D1-B2C8-0060083BA1FB}",
            "{63D5F432-CFE4-11D1-B2C8-0060083BA1FB}",
            "{CC603642-66D7-48F1-B69A-B625E73652D7}"
        };

        internal const string DriverKeyName = "Driver";

        /// <summary>Calls <paramref name="read"/> with the CLSID and key of every registered OPC server.</summary>
        internal static List<T> ReadServers<T>(Func<Guid, RegistryKey, T> read) where T : class
        {
            List<T> result = new List<T>();
            using (RegistryKey classes = Registry.ClassesRoot.OpenSubKey("CLSID"))
            {
                if (classes == null)
                {
                    return result;
                }
                foreach (string name in classes.GetSubKeyNames())
                {
                    Guid clsid;
                    if (!Guid.TryParse(name, out clsid))
                    {
                        continue;
                    }
                    using (RegistryKey key = classes.OpenSubKey(name))
                    using (RegistryKey categories = key.OpenSubKey("Implemented Categories"))
                    {
                        if (categories == null || !categories.GetSubKeyNames().Any(c => OpcServerCategories.Contains(c, StringComparer.OrdinalIgnoreCase)))
                        {
                            continue;
                        }
                        T item = read(clsid, key);
                        if (item != null)
                        {
                            result.Add(item);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>The default value of a subkey, or null.</summary>
        internal static string SubKeyDefault(RegistryKey key, string subKeyName)
        {
            using (RegistryKey subKey = key.OpenSubKey(subKeyName))
            {
                return subKey == null ? null : subKey.GetValue("") as string;
            }
        }

        /// <summary>A REG_DWORD value as uint, or null when it is missing.</summary>
        internal static ValueType Flags(RegistryKey key, string name)
        {
            object value = key.GetValue(name);
            return value == null ? null : (ValueType)unchecked((uint)Convert.ToInt32(value));
        }
    }

    public partial class ServerManager
    {
        /// <summary>
        /// Lists the registered OPC servers: Name is the class's description (its ProgID when it has none),
        /// ProgId the default value of its ProgID key.
        /// </summary>
        private ServerInfo[] FillServerInfoList()
        {
            return OpcRegistry.ReadServers((clsid, key) =>
            {
                ServerInfo server = new ServerInfo();
                server.ProgId = OpcRegistry.SubKeyDefault(key, "ProgID");
                server.Name = key.GetValue("") as string ?? server.ProgId;
                return server;
            }).OrderBy(s => s.Name, StringComparer.OrdinalIgnoreCase).ToArray();
        }
    }

    public partial class DriverManager
    {
        /// <summary>
        /// Lists the registered OPC servers as drivers. A server with a "Driver" key is one of this product's
        /// drivers and brings DriverName, Version, BrandName, ProtocolName and the AppFlags, PlatformFlags and
        /// ComFlags (REG_DWORD) from it; with ShowOnlyBeppDrivers only those are listed. A non-zero AppFlags
        /// keeps only the drivers whose AppFlags share a bit with it.
        /// </summary>
        private DriverInfo[] FillDriverInfoList()
        {
            return OpcRegistry.ReadServers((clsid, key) =>
            {
                using (RegistryKey driverKey = key.OpenSubKey(OpcRegistry.DriverKeyName))
                {
                    if (driverKey == null && m_ShowOnlyBeppDrivers)
                    {
                        return null;
                    }
                    DriverInfo driver = new DriverInfo();
                    driver.Clsid = clsid;
                    driver.ProgId = OpcRegistry.SubKeyDefault(key, "ProgID");
                    driver.Name = key.GetValue("") as string ?? driver.ProgId;
                    driver.FileName = OpcRegistry.SubKeyDefault(key, "InprocServer32") ?? OpcRegistry.SubKeyDefault(key, "LocalServer32");
                    driver.DriverName = driver.Name;
                    if (driverKey != null)
                    {
                        driver.DriverName = driverKey.GetValue("DriverName") as string ?? driver.Name;
                        driver.Version = driverKey.GetValue("Version") as string;
                        driver.BrandName = driverKey.GetValue("BrandName") as string;
                        driver.ProtocolName = driverKey.GetValue("ProtocolName") as string;
                        driver.AppFlags = OpcRegistry.Flags(driverKey, "AppFlags");
                        driver.PlatformFlags = OpcRegistry.Flags(driverKey, "PlatformFlags");
                        driver.ComFlags = OpcRegistry.Flags(driverKey, "ComFlags");
                    }
                    if (m_AppFlags != 0 && (driver.AppFlags == null || ((uint)driver.AppFlags & m_AppFlags) == 0))
                    {
                        return null;
                    }
                    return driver;
                }
            }).OrderBy(d => d.DriverName, StringComparer.OrdinalIgnoreCase).ToArray();
        }
    }
}
