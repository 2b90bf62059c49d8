/*
 * Plays the designer program's part before showing the transfer window. It registers message box,
 * project, project comparison and brand services in the shared container. It then fills a
 * ProjectTransfer from a key=value settings file and calls Init. Finally it runs a WPF application
 * whose window shows one of three views.
 */
using System;
using System.IO;
using System.Windows;
using Peldevio.ApplicationFramework.Common.Service;
using Peldevio.ApplicationFramework.Interfaces;
using Peldevio.ApplicationFramework.Transfer;
using Peldevio.ApplicationFramework.Transfer.Wizards.ProjectTransfer;
using Peldevio.ApplicationFramework.Transfer.Wizards.ProjectTransfer.Views;

namespace TransferHost
{
    /// <summary>
    /// Example host: does the designer program's part (registers its services, hands the project's transfer settings
    /// to the tool) and shows the transfer window with the download, upload or backup view.
    /// Usage: TransferHost [download|upload|backup] [settings file] [open project file]
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            string view = args.Length > 0 ? args[0] : "download";
            string settings = args.Length > 1 ? args[1] : "transfer.settings";

            ProjectManager projectManager = new ProjectManager();
            // A project given as the third argument is opened before the manager is registered.
            // The comparison service is built on that same instance.
            if (args.Length > 2)
            {
                projectManager.OpenProject(args[2]);
            }
            ServiceContainer.Instance.AddService<IMessageBoxService>(new MessageBoxService());
            ServiceContainer.Instance.AddService<IProjectManager>(projectManager);
            ServiceContainer.Instance.AddService<IProjectCompareService>(new ProjectCompareService(projectManager));
            ServiceContainer.Instance.AddService<IBrandServiceIde>(new BrandServiceIde(".peldevio"));

            ProjectTransfer transfer = new ProjectTransfer();
            // File.ReadAllLines throws if the settings file is missing, before any window exists.
            foreach (string line in File.ReadAllLines(settings))
            {
                // Splitting into at most two parts keeps later '=' signs in the value:
                // "Target=a=b" gives key "Target" and value "a=b".
                string[] pair = line.Split(new[] { '=' }, 2);
                // The '#' test looks at the raw line, so a comment with leading spaces is not
                // skipped when it contains '='.
                if (line.StartsWith("#") || pair.Length < 2)
                {
                    continue;
                }
                if (pair[0] == "PreTransferCommand" || pair[0] == "PostTransferCommand")
                {
                    // The value has the form "Type|argument|optional third part". The type must
                    // match an enum name exactly, otherwise Enum.Parse throws, and a value without
                    // '|' fails on parts[1].
                    string[] parts = pair[1].Split('|');
                    TransferDeploymentCommand command = new TransferDeploymentCommand(
                        (TransferCommandTypeEnum)Enum.Parse(typeof(TransferCommandTypeEnum), parts[0]), parts[1], parts.Length > 2 ? parts[2] : null);
                    (pair[0] == "PreTransferCommand" ? transfer.PreTransferCommands : transfer.PostTransferCommands).Add(command);
                    continue;
                }
                // If a key appears more than once, the last line wins.
                transfer.TransferSettings[pair[0]] = pair[1];
            }
            // Init runs only after every setting and command has been added.
            transfer.Init();

            Application application = new Application();
            ProjectTransferWindow window = new ProjectTransferWindow(transfer);
            // Any first argument other than "upload" or "backup" gives the download view.
            if (view == "upload")
            {
                window.SetView(new UploadFromTargetTransferView(window));
            }
            else if (view == "backup")
            {
                window.SetView(new BackupDatabaseTransferView(window));
            }
            else
            {
                window.SetView(new DownloadToTargetTransferView(window));
            }
            application.Run(window);
        }
    }
}
