using System.Collections.Generic;

namespace Peldevio.ApplicationFramework.Transfer
{
    /// <summary>What a transfer session is doing.</summary>
    public enum TransferMode
    {
        DownloadProject,
        UploadFile,
        PreTransferProcessing,
        PostTransferProcessing
    }

    /// <summary>How a project file's time compares with the terminal's copy.</summary>
    public enum TransferCompareFileTimeResult
    {
        TargetHasNoFileTimes,
        FileDoesNotExistOnServer,
        File_PC_IsNewer,
        FileOnServerIsNewer,
        FileDateOnServerAndPCEqual
    }

    /// <summary>The kinds of commands run before or after a project download.</summary>
    public enum TransferCommandTypeEnum
    {
        /// <summary>Reboot the terminal; Arguments "true" starts the project afterwards.</summary>
        Restart,
        /// <summary>Wait; Arguments is the number of seconds.</summary>
        Wait,
        /// <summary>Run a program on the terminal; Arguments is its command line.</summary>
        CustomProgram
    }

    public class TransferCommandType
    {
        public TransferCommandType(TransferCommandTypeEnum transferCommand)
        {
            TransferCommand = transferCommand;
        }

        public TransferCommandTypeEnum TransferCommand { get; private set; }
    }

    /// <summary>A command run before or after a project download.</summary>
    public class TransferDeploymentCommand
    {
        public TransferDeploymentCommand(TransferCommandTypeEnum commandType, string arguments, string displayText)
        {
            CommandType = new TransferCommandType(commandType);
            Arguments = arguments ?? string.Empty;
            DisplayText = displayText;
        }

        public TransferCommandType CommandType { get; private set; }

        public string Arguments { get; private set; }

        /// <summary>The status shown while the command runs; empty for the default text.</summary>
        public string DisplayText { get; private set; }
    }

    /// <summary>A file on the terminal that the user may keep instead of overwriting.</summary>
    public interface IProjectTransferConfirmInfo
    {
        string FileName { get; }
        string Description { get; }
        bool KeepOnTerminal { get; set; }
    }

    public class ProjectTransferConfirmInfo : IProjectTransferConfirmInfo
    {
        public ProjectTransferConfirmInfo()
        {
        }

        public ProjectTransferConfirmInfo(string fileName, string description, bool keepOnTerminal)
        {
            FileName = fileName;
            Description = description;
            KeepOnTerminal = keepOnTerminal;
        }

        public string FileName { get; set; }
        public string Description { get; set; }
        public bool KeepOnTerminal { get; set; }
    }
}
