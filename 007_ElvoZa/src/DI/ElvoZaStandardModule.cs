/*
 * Ninject module that maps each service interface to its concrete implementation. ServiceLocator's
 * kernel loads it, so adding a service means adding a Bind here. No scope is given, so Ninject's
 * default transient scope creates a new instance on each resolve.
 */
using ElvoZa.Service;
using Ninject.Modules;

namespace ElvoZa.DI
{
    public class ElvoZaStandardModule : NinjectModule
    {
        /// <summary>
        /// Loads the module into the kernel.
        /// https://github.com/ninject/ninject/wiki/Modules-and-Settings
        /// </summary>
        public override void Load()
        {
            Bind<IPasswordDialogService>().To<PasswordDialogService>();
            Bind<ILicenseService>().To<Service.Impl.LicenseService>();
            Bind<IRegistryService>().To<Service.Impl.RegistryService>();
            Bind<ISettingsService>().To<Service.Impl.SettingsService>();
            Bind<IProcessService>().To<Service.Impl.ProcessService>();
        }
    }
}
