namespace ElvoZa.Service
{
    /// <summary>Asks the user for a PDF's password; null when the user cancels.</summary>
    public interface IPasswordDialogService
    {
        string ShowOwnerPasswordDialog(string filename);
        string ShowPasswordDialog(string filename);
    }

    /// <summary>Which licence the program runs under.</summary>
    public interface ILicenseService
    {
        Model.LicenseType GetLicenseType();
        long? GetExpiredDays();
    }

    /// <summary>The licence key that the installer wrote into the registry.</summary>
    public interface IRegistryService
    {
        string GetLicenseKey();
    }

    /// <summary>The licence and trial data kept in the user settings.</summary>
    public interface ISettingsService
    {
        string GetLicenseKey();
        void SaveLicenseKey(string licenseKey);
        string GetTrialLicenseKey();
        void SaveTrialStartDate();
        void GetTrialStartDate();
    }

    /// <summary>Opens files and web addresses with their programs.</summary>
    public interface IProcessService
    {
        void StartProcess(string path);
    }
}
