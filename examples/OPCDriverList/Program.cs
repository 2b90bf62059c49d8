using System;
using System.Runtime.InteropServices;
using OPCDriverManager;
using Peldevio.ApplicationFramework.Interop.OPCDriverManager;

namespace OPCDriverList
{
    /// <summary>
    /// Example caller: prints the OPC drivers and servers registered on this machine, then shows the
    /// configuration of the driver whose ProgID is given (default: the first driver).
    /// Options: --only-product-drivers, --app-flags N.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            DriverManager drivers = new DriverManager();
            string progId = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--only-product-drivers") drivers.ShowOnlyBeppDrivers = true;
                else if (args[i] == "--app-flags") drivers.AppFlags = uint.Parse(args[++i]);
                else progId = args[i];
            }

            Console.WriteLine("Drivers:");
            DriverInfo chosen = null;
            foreach (DriverInfo d in drivers.GetDrivers())
            {
                Console.WriteLine("  {0} | {1} | {2} | brand {3} | protocol {4} | version {5} | {6} | {7} | app 0x{8:X} platform 0x{9:X} com 0x{10:X}",
                    d, d.Name, d.ProgId, d.BrandName, d.ProtocolName, d.Version, d.Clsid, d.FileName, d.AppFlags ?? 0u, d.PlatformFlags ?? 0u, d.ComFlags ?? 0u);
                if (chosen == null && (progId == null || d.ProgId == progId)) chosen = d;
            }
            Console.WriteLine("Servers:");
            foreach (ServerInfo s in new ServerManager().GetServers())
            {
                Console.WriteLine("  {0} | {1}", s, s.ProgId);
            }
            if (chosen == null)
            {
                return;
            }

            Console.WriteLine("Configuration of {0}:", chosen);
            using (PropertySheetWrapper sheet = new PropertySheetWrapper())
            {
                sheet.Driver = CreateDriver((Guid)chosen.Clsid);
                sheet.DriverName = chosen.DriverName;
                sheet.ShowModal();
            }
            Console.WriteLine("  configuration closed");
        }

        // The host creates the driver's COM object; where COM activation is not available (as on Linux) a
        // stand-in object with one property page takes its place.
        static object CreateDriver(Guid clsid)
        {
            try
            {
                return Activator.CreateInstance(Type.GetTypeFromCLSID(clsid, true));
            }
            catch (Exception e)
            {
                Console.WriteLine("  COM activation unavailable ({0}): using a stand-in driver object", e.GetType().Name);
                return new StandInDriver();
            }
        }
    }

    [ComVisible(true)]
    public class StandInDriver : ISpecifyPropertyPages
    {
        public void GetPages(out CAUUID pages)
        {
            pages.cElems = 1;
            pages.pElems = Marshal.AllocCoTaskMem(16);
            Marshal.Copy(Guid.NewGuid().ToByteArray(), 0, pages.pElems, 16);
            Console.WriteLine("  driver asked for its property pages: 1");
        }
    }
}
