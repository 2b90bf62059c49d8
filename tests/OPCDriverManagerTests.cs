/*
 * Registers COM classes under HKEY_CLASSES_ROOT in a temporary registry folder and checks that
 * ServerManager and DriverManager find them. Servers are found by a category key; drivers also
 * carry the values of a Driver subkey, can be filtered by flags, and are cached after the first
 * read. Each test instance registers three classes whose names end in a random tag and keeps only
 * results with that tag, so entries left by other instances do not interfere. A last test checks
 * how PropertySheetWrapper asks a COM-visible object for its property pages.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using OPCDriverManager;
using Peldevio.ApplicationFramework.Interop.OPCDriverManager;
using Xunit;

namespace Enterprise.Tests
{
    // Mono keeps HKEY_CLASSES_ROOT in its machine store and reads MONO_REGISTRY_PATH once, at the first use of any
    // registry key in the process: every test class that touches the registry names this folder first.
    internal static class TemporaryRegistry
    {
        internal static readonly string Folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        static TemporaryRegistry()
        {
            // Only the variable is set here; nothing in this class creates the folder, so the
            // ClassesRoot check in the test constructor expects the registry to create it on first
            // write.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Folder);
        }
    }

    public class OPCDriverManagerTests
    {
        /// <summary>
        /// Reading Folder runs TemporaryRegistry's static constructor, which sets
        /// MONO_REGISTRY_PATH.
        /// </summary>
        private static readonly string RegistryFolder = TemporaryRegistry.Folder;

        /// <summary>
        /// xUnit builds a new instance for every test, so each test registers three classes of its
        /// own under fresh CLSIDs and an eight-character tag.
        /// </summary>
        private readonly Guid driverClsid = Guid.NewGuid(), serverClsid = Guid.NewGuid(), otherClsid = Guid.NewGuid();
        private readonly string tag = Guid.NewGuid().ToString("N").Substring(0, 8);

        public OPCDriverManagerTests()
        {
            // Only the first class gets a Driver subkey. The second has the category key but no
            // Driver subkey, and the third lacks the category key, so it is expected in neither
            // list.
            RegistryKey driver = Register(driverClsid, "Modbus driver " + tag, "Product.Modbus." + tag, true).CreateSubKey("Driver");
            driver.SetValue("DriverName", "Modbus " + tag);
            driver.SetValue("Version", "2.1.0");
            driver.SetValue("BrandName", "Generic");
            driver.SetValue("ProtocolName", "Modbus TCP");
            // AppFlags 3 has bits 1 and 2 set, so the filter test finds this driver with AppFlags
            // = 2 but not with 8.
            driver.SetValue("AppFlags", 3, RegistryValueKind.DWord);
            driver.SetValue("PlatformFlags", 1, RegistryValueKind.DWord);
            driver.SetValue("ComFlags", 4, RegistryValueKind.DWord);
            Register(serverClsid, "Vendor server " + tag, "Vendor.Server." + tag, true);
            Register(otherClsid, "Not OPC " + tag, "Other." + tag, false);
            Assert.True(Directory.Exists(Path.Combine(RegistryFolder, "ClassesRoot")));
        }

        /// <summary>
        /// Creates CLSID\{guid} with the name as its default value, a ProgID subkey, and an
        /// InprocServer32 default that becomes the driver's FileName. The Implemented Categories
        /// subkey is added only when opcServer is true, and that key is what the managers select
        /// on. Returns the class key so the caller can add a Driver subkey.
        /// </summary>
        private static RegistryKey Register(Guid clsid, string name, string progId, bool opcServer)
        {
            RegistryKey key = Registry.ClassesRoot.CreateSubKey(@"CLSID\" + clsid.ToString("B"));
            key.SetValue("", name);
            key.CreateSubKey("ProgID").SetValue("", progId);
            key.CreateSubKey("InprocServer32").SetValue("", progId + ".dll");
            if (opcServer)
            {
                key.CreateSubKey(@"Implemented Categories\{63D5F432-CFE4-11D1-B2C8-0060083BA1FB}");
            }
            return key;
        }

        /// <summary>
        /// Keeps only the drivers whose name ends with this instance's tag, hiding classes that
        /// other tests registered in the same folder.
        /// </summary>
        private DriverInfo[] Mine(DriverInfo[] drivers)
        {
            return drivers.Where(d => d.Name.EndsWith(tag)).ToArray();
        }

        [Fact]
        public void ListsTheRegisteredOpcServersWithNameAndProgId()
        {
            ServerInfo[] servers = new ServerManager().GetServers().Where(s => s.Name.EndsWith(tag)).ToArray();
            Assert.Equal(new[] { "Modbus driver " + tag, "Vendor server " + tag }, servers.Select(s => s.ToString()));
            Assert.Equal(new[] { "Product.Modbus." + tag, "Vendor.Server." + tag }, servers.Select(s => s.ProgId));
        }

        [Fact]
        public void ListsDriversWithTheFieldsTheirRegistrationGives()
        {
            DriverInfo[] drivers = Mine(new DriverManager().GetDrivers());
            Assert.Equal(2, drivers.Length);
            DriverInfo modbus = drivers.Single(d => d.ProgId == "Product.Modbus." + tag);
            // For a driver, ToString is expected to give DriverName from the Driver subkey, while
            // Name is the class's default value.
            Assert.Equal("Modbus " + tag, modbus.ToString());
            Assert.Equal("Modbus driver " + tag, modbus.Name);
            Assert.Equal(driverClsid, (Guid)modbus.Clsid);
            Assert.Equal("Product.Modbus." + tag + ".dll", modbus.FileName);
            // DWord values are expected back as unsigned ints, hence 3u, 1u and 4u; a boxed int 3
            // would not compare equal to a boxed uint 3.
            Assert.Equal(new object[] { "2.1.0", "Generic", "Modbus TCP", 3u, 1u, 4u },
                new object[] { modbus.Version, modbus.BrandName, modbus.ProtocolName, modbus.AppFlags, modbus.PlatformFlags, modbus.ComFlags });
            // The class without a Driver subkey falls back to its class name for DriverName and
            // reports null flags.
            DriverInfo vendor = drivers.Single(d => d.ProgId == "Vendor.Server." + tag);
            Assert.Equal("Vendor server " + tag, vendor.DriverName);
            Assert.Null(vendor.AppFlags);
        }

        [Fact]
        public void ShowOnlyBeppDriversAndAppFlagsFilterTheList()
        {
            // ShowOnlyBeppDrivers is expected to drop the class without a Driver subkey. AppFlags
            // = 2 keeps the driver because 2 shares a bit with its 3, while 8 shares none.
            Assert.Equal(new[] { "Product.Modbus." + tag },
                Mine(new DriverManager { ShowOnlyBeppDrivers = true }.GetDrivers()).Select(d => d.ProgId));
            Assert.Equal(new[] { "Product.Modbus." + tag },
                Mine(new DriverManager { AppFlags = 2 }.GetDrivers()).Select(d => d.ProgId));
            Assert.Empty(Mine(new DriverManager { AppFlags = 8 }.GetDrivers()));
        }

        [Fact]
        public void TheListsAreReadOnceAndCached()
        {
            DriverManager drivers = new DriverManager();
            ServerManager servers = new ServerManager();
            DriverInfo[] firstDrivers = drivers.GetDrivers();
            ServerInfo[] firstServers = servers.GetServers();
            // The late registration and the filter change both come after the first reads. Getting
            // the same arrays back shows that neither took effect, while a new DriverManager sees
            // all three tagged classes.
            Register(Guid.NewGuid(), "Late server " + tag, "Late." + tag, true);
            drivers.ShowOnlyBeppDrivers = true;

            Assert.Same(firstDrivers, drivers.GetDrivers());
            Assert.Same(firstServers, servers.GetServers());
            Assert.Equal(3, Mine(new DriverManager().GetDrivers()).Length);
        }

        /// <summary>
        /// Counts GetPages calls in Asked and returns one entry in a 16-byte block from the COM
        /// task allocator, the size of one GUID.
        /// </summary>
        [ComVisible(true)]
        public class PagedDriver : ISpecifyPropertyPages
        {
            public int Asked;

            public void GetPages(out CAUUID pages)
            {
                Asked++;
                pages.cElems = 1;
                pages.pElems = Marshal.AllocCoTaskMem(16);
            }
        }

        [Fact]
        public void ShowModalShowsTheDriversPropertyPagesThroughTheStandIn()
        {
            PagedDriver driver = new PagedDriver();
            using (PropertySheetWrapper sheet = new PropertySheetWrapper { Driver = driver, DriverName = "Modbus" })
            {
                sheet.ShowModal();
            }
            Assert.Equal(1, driver.Asked);

            // An object that does not implement ISpecifyPropertyPages is expected to make
            // ShowModal throw InvalidCastException.
            using (PropertySheetWrapper sheet = new PropertySheetWrapper { Driver = new object(), DriverName = "None" })
            {
                Assert.Throws<InvalidCastException>(() => sheet.ShowModal());
            }
        }
    }
}
