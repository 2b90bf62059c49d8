// Plain stand-in for the designer program's message texts (its resource assembly is not rebuilt): the texts that
// the transfer tool shows, in English.
namespace Peldevio.ApplicationFramework.Resources.Texts
{
    public static class TextsIde
    {
        public const string AbortingOnUserRequest = "Aborting on user request.";
        public const string BackupFileTimedOut = "Timed out while receiving the file from the target.";
        public const string ChooseATargetFromWhichYouWantToBackupTheDatabase = "Choose a target from which you want to back up the database.";
        public const string ChooseATargetFromWhichYouWantUploadTheProjectFrom = "Choose a target from which you want to upload the project.";
        public const string DatabaseFilesWithSdfExtension = "Database files (*.sdf)|*.sdf";
        public const string DatabasesDifferWarningMessage = "The database on the target differs from the database of the project and will be replaced.";
        public const string DoYouWantToContinue = "Do you want to continue?";
        public const string Error = "Error";
        public const string ExecutingPostTransferCommands = "Executing post-transfer commands...";
        public const string ExecutingPreTransferCommands = "Executing pre-transfer commands...";
        public const string FailedToBackupDatabase = "Failed to back up the database.";
        public const string FailedToStartTheTargetCommunicationServer = "Failed to start the communication server of the target.";
        public const string NoCompressedFileFoundInPanel = "No compressed project was found on the target.";
        public const string NoDatabaseOnTerminal = "There is no database on the target.";
        public const string NotFound = "Not found";
        public const string OperationNotSupported = "The target does not support this operation.";
        public const string ProjectTransfer_ChooseTarget = "Choose the target to download the project to.";
        public const string ProjectTransfer_Download = "Download";
        public const string ProjectTransfer_FailedToApplySettings = "Failed to apply the settings to the target.";
        public const string ProjectTransfer_StatusUploadingFile = "Uploading file...";
        public const string ProjectTransfer_TargetSettings = "Target settings";
        public const string ProjectTransfer_VerifyButtonToolTipOnDisabledButton = "The target does not support verification.";
        public const string ProjectTransfer_VerifyButtonToolTipOnEnabledButton = "Compare the project on the target with the open project.";
        public const string ProjectTransfer_VerifyDifferentResult = "The project on the target differs from the open project.";
        public const string ProjectTransfer_VerifyFileNotFoundResult = "No project was found on the target.";
        public const string ProjectTransfer_VerifyIdenticalResult = "The project on the target is identical to the open project.";
        public const string Result = "Result";
        public const string SaveDatabase = "Save database";
        public const string StatusBackingUpDatabase = "Backing up database...";
        public const string StatusDisconnected = "Disconnected";
        public const string StatusError = "Error";
        public const string StatusFinished = "Finished";
        public const string StatusSendingObject = "Sending ";
        public const string StatusStartedCommunicationServer = "Communication server started";
        public const string StatusStartingCommunicationServer = "Starting communication server...";
        public const string StatusStartingCommunicationServerFailed = "Starting the communication server failed";
        public const string StatusStoppedCommunicationServer = "Communication server stopped";
        public const string StatusStoppingCommunicationServer = "Stopping communication server...";
        public const string StatusStoppingCommunicationServerFailed = "Stopping the communication server failed";
        public const string TheTransferFileTimeoutFormatString = "Timed out while sending {0}.";
        public const string TransferAborted = "Transfer aborted";
        public const string TransferClientTool_DatabaseBackup = "Database Backup";
        public const string TransferClientTool_UploadFromTarget = "Upload from Target";
        public const string TransferDialog_WrongBrandInTerminal = "The target is of another brand than the project.";
        public const string TransferDialog_WrongTarget = "The project is not made for this kind of target.";
        public const string TransferFailed = "Transfer failed";
        public const string UploadTitle = "Upload";
        public const string VerifyTitle = "Verify";
        public const string WaitingSecondsFormatString = "Waiting {0} seconds...";
        public const string Warning = "Warning";
        public const string WrongTerminalBrandWarning = "The target is a {0}, but the project is made for a {1}.";
    }
}
