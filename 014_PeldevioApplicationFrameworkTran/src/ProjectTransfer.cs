/*
 * Runs the transfer of a project from the PC output folder to a terminal, the upload of one file
 * from the terminal back to the PC, and the pushing of IP settings to a terminal, each as a chain
 * of asynchronous communication tasks. Each step builds a task, hooks a finished handler and
 * starts it through StartCommunicationTask. Each handler calls StopCommunicationTask, which ORs
 * the task result into m_SessionTaskState, and then either starts the next task or falls back to
 * SendStartProject. The project chain is: put the target in transfer state, read its info into
 * m_TerminalInfo, validate it, optionally run pre-transfer commands, send a file-time list and the
 * files, then run post-transfer commands, reboot, or start the project. FireTransferFinnished
 * returns the object to Idle and reports success only when no task in the session failed or
 * aborted; Init must run first because it captures the dispatcher and loads the keep-on-terminal
 * list.
 */
using Peldevio.ApplicationFramework.Common.Utilities;
using Peldevio.ApplicationFramework.Interfaces;
using Peldevio.ApplicationFramework.Interfaces.Events;
using Peldevio.ApplicationFramework.Resources.Texts;
using Peldevio.ApplicationFramework.Transfer.Interfaces;
using Peldevio.ApplicationFramework.Transfer.TargetDescription;
using Peldevio.ApplicationFramework.Transfer.Transfer.CommunicationTasks;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Linq;
using CommunicationServer.Interfaces;
using CommunicationServer.Protocols;
using CommunicationServer.Interfaces.Events;
using log4net;
using MessageBox = System.Windows.Forms.MessageBox;
using TerminalInfo = CommunicationServer.Protocols.TerminalInfo;

namespace Peldevio.ApplicationFramework.Transfer
{
    public class ProjectTransfer : IProjectTransfer, INotifyPropertyChanged, IDisposable
    {
        #region Member variables

        public const string UnicodeSeparatorString = ";unicode;";
        protected const string CabFileExtension = ".cab";
        protected const string ProjectTransferConfirmListName = "ProjectTransferConfirmList.xml";
        /// <summary>
        /// GetInterfaceName and CheckAndRenewConnection do nothing when the running OS major
        /// version is above this value.
        /// </summary>
        private const int OsMajorVersionXP = 5; // on XP the OsMajorVersion == 5
        /// <summary>
        /// True only when the executable name has a character above 127 and the target is Windows
        /// CE. SetTargetInDownloadState computes it, and both SetTargetInTransferState and
        /// StartTargetProject receive it.
        /// </summary>
        private bool m_UnicodeProjectFileName;
        private int m_ProgressPercent;
        /// <summary>
        /// Number of files queued for sending, recorded once the terminal has accepted the file
        /// list.
        /// </summary>
        private int m_Total;
        private string m_Status;
        private string m_OutputPath;
        private string m_CompressedProjectPassword;
        private bool m_IncludeCompressedProject;
        private string m_Address;
        /// <summary>
        /// Shared queue of file names. For an upload it holds the single name that BackupFile
        /// dequeues. For a project transfer PrepareAndSendFileList creates it empty,
        /// AddSendFilesToTransfer fills it with full lower-case PC paths, and TransferProjectFiles
        /// receives it by reference.
        /// </summary>
        protected Queue<string> m_Files = null;
        /// <summary>
        /// Read through the TransferState property, which raises PropertyChanged on every set.
        /// StartCommunicationTask moves it to Busy and FireTransferFinnished moves it back to Idle.
        /// </summary>
        private TransferState m_TransferState = TransferState.Idle;
        /// <summary>
        /// Decides where the chain goes after a reboot, a wait or a custom program finishes.
        /// PreTransferProcessing also stops OnGetTargetInfoForDownloadFinnished from starting the
        /// pre-transfer commands a second time.
        /// </summary>
        protected TransferMode m_TransferMode;
        /// <summary>
        /// Maps a file name to a description, loaded once in Init. A terminal file whose lower-case
        /// name is a key is offered in the keep-on-terminal confirmation, and its description is
        /// shown there.
        /// </summary>
        protected Dictionary<string, string> m_ConfirmedFilesToKeepOnTerminalOnTransfer = null;
        /// <summary>
        /// Lower-case bare file names that are always kept on the terminal, whatever their dates
        /// say. It is cleared at each successful SetTargetInDownloadState and gains the database
        /// file name when the terminal database matches the project.
        /// </summary>
        protected List<string> m_ForcedFilesToKeepOnTerminalOnTransfer = null;
        protected Dictionary<string, string> m_TransferSettings = null;
        /// <summary>
        /// Cabs installed on the terminal that are to be uninstalled. Every cab the project also
        /// ships is removed from it, and AddUninstallCabsToTransfer writes what is left into the
        /// request.
        /// </summary>
        private IList<string> m_CabsToUninstall = null;
        /// <summary>
        /// Cab files of the project that the terminal does not report as installed; these cabs are
        /// still transferred.
        /// </summary>
        private List<string> m_CabsToInstall = null;

        /// <summary>
        /// Pre-transfer commands run only against PC terminals, before the file list is sent.
        /// </summary>
        private List<TransferDeploymentCommand> m_PreTransferCommands = null;
        private List<TransferDeploymentCommand> m_PostTransferCommands = null;
        /// <summary>
        /// Working queue of commands for the current pre or post phase.
        /// ExecuteNextTransferCommandInQueue dequeues one command per step.
        /// </summary>
        private Queue<TransferDeploymentCommand> m_TransferCommandsQueue;
        /// <summary>
        /// Commands already run in the current phase. RunNextPostTransferCommand scans it for a
        /// "finished" argument before it is cleared.
        /// </summary>
        private Queue<TransferDeploymentCommand> m_ExecutedTransferCommandsQueue;

        /// <summary>
        /// Seconds still to wait for the current Wait command; the timer tick decrements it once
        /// per second.
        /// </summary>
        private int m_WaitSecondsLeft;
        /// <summary>
        /// Total seconds of the current Wait command, kept so that progress can be expressed as a
        /// percentage.
        /// </summary>
        private int m_WaitSeconds;
        /// <summary>
        /// Dispatcher of the thread that called Init. Command execution, wait ticks and the end of
        /// a wait are all invoked on it, so the queues are only touched from that thread.
        /// </summary>
        private Dispatcher m_Dispatcher;

        /// <summary>
        /// Optional override for the terminal folder. When it is null or empty, TargetPath derives
        /// the folder from the terminal type and the memory-card setting.
        /// </summary>
        private string m_TargetPath;

        private ILog m_Log = LogManager.GetLogger(typeof(ProjectTransfer));
        /// <summary>
        /// Ports and timeouts below are passed unchanged to the task constructors. The timeouts are
        /// in milliseconds, and subclasses may change them.
        /// </summary>
        protected int m_UdpSendPort = 9999;
        protected int m_TcpConnectToPort = 9999;
        protected int m_CloseProjectTimeout = 80000;
        protected int m_BackupFileTimeout = 180000;
        protected int m_RebootTargetListenPort = 9996;

        /// <summary>
        /// Starts as an empty parser and is replaced by the GetTargetInfo result. Later steps read
        /// the terminal type, cab list, file times and IME from it.
        /// </summary>
        protected CommandParser m_TerminalInfo = new CommandParser();
        /// <summary>
        /// The task most recently started and not yet stopped. Cancel aborts it.
        /// </summary>
        protected ICommunicationTask m_ActiveCommunicationTask = null;
        /// <summary>
        /// OR of every task state seen since the last Begin method reset it to Unknown. A Failed or
        /// Abort flag, once set, stays until the next reset.
        /// </summary>
        protected CommunicationTaskState m_SessionTaskState;
        /// <summary>
        /// Guards m_AbortPendingCommunicationTasks, which Cancel sets and StartCommunicationTask
        /// reads.
        /// </summary>
        private object m_AbortPendingCommunicationTasksSyncObject = new object();
        /// <summary>
        /// Once set by Cancel, every abortable task started afterwards is aborted instead of
        /// started, so the current chain ends quickly.
        /// </summary>
        private bool m_AbortPendingCommunicationTasks = false;
        /// <summary>
        /// Backing event for the explicit TransferFinished interface event; FireTransferFinnished
        /// raises it with the session outcome.
        /// </summary>
        private event EventHandler<TransferFinishedEvent> m_TransferFinished;
        private event EventHandler m_WaitFinished;
        /// <summary>
        /// Backing event for the explicit FileRecived interface event. It is raised with the backup
        /// result, or with null when the backup failed.
        /// </summary>
        protected event EventHandler<MessageEventArgs> m_FileReceived;
        /// <summary>
        /// Name of the network adapter that handed out the target's address. It is set only on
        /// Windows XP or older and is used by CheckAndRenewConnection after a reboot.
        /// </summary>
        private string m_InterfaceName = null;

        private event System.ComponentModel.PropertyChangedEventHandler m_PropertyChanged;
        #endregion Member variables

        #region IProjectTransfer implementation

        /// <summary>
        /// Prepares the object for transfers and must be called before any Begin method. It must
        /// run on the thread whose dispatcher will execute commands and wait timers.
        /// </summary>
        public virtual void Init()
        {
            m_Dispatcher = Dispatcher.CurrentDispatcher;
            m_TransferMode = TransferMode.DownloadProject;
            m_UnicodeProjectFileName = false;
            // Subscribed once here and removed in Dispose. The Wait command raises this event
            // either when its timer runs out or when its argument is not a number.
            m_WaitFinished += OnWaitFinished;
            // Created here because OnSetTargetInDownloadStateFinnished and ShouldKeepFileOnServer
            // use the list without a null check.
            m_ForcedFilesToKeepOnTerminalOnTransfer = new List<string>();
            m_ConfirmedFilesToKeepOnTerminalOnTransfer = LoadProjectTransferConfirmDictionary();
        }

        /// <summary>
        /// Reads every ProjectTransferConfirm element and keys the dictionary by its FileName
        /// attribute, with its Description as the value. A duplicate FileName makes Add throw
        /// ArgumentException, and a missing attribute throws on .Value.
        /// </summary>
        protected virtual Dictionary<string, string> LoadProjectTransferConfirmDictionary()
        {
            Dictionary<string, string> confirmDictionary = new Dictionary<string, string>();

            // Without the list file, no terminal file is offered for confirmation by name. Files
            // directly in a folder ending in "project files" are still offered.
            if (!File.Exists(ProjectTransferConfirmListPath))
                return confirmDictionary;

            // The file is parsed in full here, so malformed XML throws XmlException from Init.
            var projectTransferConfirmFile = XElement.Load(ProjectTransferConfirmListPath);

            // KeepOnTerminal is filled in, but only FileName and Description reach the dictionary.
            IEnumerable<ProjectTransferConfirmInfo> projectTransferConfirmList = projectTransferConfirmFile.Elements("ProjectTransferConfirm").Select(
                ProjectTransferItem =>
                        new ProjectTransferConfirmInfo
                        {
                            FileName = ProjectTransferItem.Attribute("FileName").Value,
                            Description = ProjectTransferItem.Attribute("Description").Value,
                            KeepOnTerminal = true,
                        });

            foreach (ProjectTransferConfirmInfo projectTransferConfirmInfo in projectTransferConfirmList)
            {
                // Keys are stored exactly as written. The lookups pass lower-case names, so an
                // entry only matches when it is written in lower case.
                confirmDictionary.Add(projectTransferConfirmInfo.FileName, projectTransferConfirmInfo.Description);
            }

            return confirmDictionary;

        }

        /// <summary>
        /// When this returns null, every dialog in the class falls back to the Windows Forms
        /// MessageBox.
        /// </summary>
        protected virtual IMessageBoxServiceCF MessageBoxService { get; }

        protected virtual IWindowService WindowService { get; }

        /// <summary>
        /// When this returns null, Address cannot be filled in from the stored socket client
        /// settings and stays empty.
        /// </summary>
        protected virtual IFileSettingsService FileSettingsService { get; }

        /// <summary>
        /// All optional values of the project, such as the executable name, brand IDs, database
        /// versions and paths, are read from this string map by key. An absent key means the
        /// default of each reader.
        /// </summary>
        public Dictionary<string, string> TransferSettings
        {
            get
            {
                // Created on first read, so a null assigned through the setter reads back as an
                // empty map.
                if (m_TransferSettings == null)
                    m_TransferSettings = new Dictionary<string, string>();

                return m_TransferSettings;
            }
            set
            {
                m_TransferSettings = value;
            }
        }

        /// <summary>
        /// Gets or sets the pre transfer commands.
        /// </summary>
        /// <value>
        /// The pre transfer commands.
        /// </value>
        public virtual List<TransferDeploymentCommand> PreTransferCommands
        {
            get
            {
                // Created on first read, so callers can add commands without a null check.
                if (m_PreTransferCommands == null)
                    m_PreTransferCommands = new List<TransferDeploymentCommand>();

                return m_PreTransferCommands;
            }
            set
            {
                if (m_PreTransferCommands == value)
                    return;

                m_PreTransferCommands = value;
            }

        }

        /// <summary>
        /// Gets or sets the post transfer commands.
        /// </summary>
        /// <value>
        /// The post transfer commands.
        /// </value>
        public virtual List<TransferDeploymentCommand> PostTransferCommands
        {
            get
            {
                // Created on first read; OnTransferProjectFilesFinnished counts it to decide
                // whether the post phase runs.
                if (m_PostTransferCommands == null)
                    m_PostTransferCommands = new List<TransferDeploymentCommand>();

                return m_PostTransferCommands;
            }
            set
            {
                if (m_PostTransferCommands == value)
                    return;

                m_PostTransferCommands = value;
            }

        }

        /// <summary>
        /// Gets or sets a flag indicating whether a unicode name is used for the project executable.
        /// </summary>
        /// <value>
        /// <c>true</c> if [project name contains unicode]; otherwise, <c>false</c>.
        /// </value>
        protected virtual bool ProjectNameContainsUnicode
        {

            get
            {
                // Without an executable name, no unicode handling is requested from the terminal.
                if (!TransferSettings.ContainsKey("ProjectExecutableName"))
                    return false;

                // Any character above 127 counts. For example, "Panel.exe" gives false, while a
                // name containing 'é' (233) gives true.
                return TransferSettings["ProjectExecutableName"].ToCharArray().Any(c => c > 127);
            }
        }

        /// <summary>
        /// Gets the path on the server where the project is to be installed.
        /// </summary>
        protected string ServerProjectPath
        {
            // This root has no trailing backslash, unlike the device paths of TargetPath.
            // GetRelativeFolderPath strips root length plus one separator, so a trailing backslash
            // here would cut off the first letter of every subfolder name.
            get
            {
                // PC
                if (m_TerminalInfo.TerminalInfo.IsPC)
                {
                    // The PC path is the terminal's reported default project path plus "Project";
                    // TargetPath builds the same value for PC terminals.
                    return Path.Combine(m_TerminalInfo.TerminalInfo.DefaultProjectPath, "Project");
                }

                // PPC
                if (UsingMemoryCard)
                    return  @"\Storage Card\Project";
                else
                    return  @"\FlashDrive\Project";
            }
        }

        protected virtual string ProjectTransferConfirmListPath
        {
            get
            {
                // Resolved against the current working directory, so it depends on where the
                // process was started.
                return Path.Combine(Directory.GetCurrentDirectory(), "TransferBinaries", ProjectTransferConfirmListName);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the target is a Windows CE terminal.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is target windows ce; otherwise, <c>false</c>.
        /// </value>
        public virtual bool IsTargetWindowsCE
        {
            get
            {
                if (!TransferSettings.ContainsKey("IsTargetWindowsCE"))
                    return false;

                // bool.Parse accepts only "true" or "false" in any case. Any other stored text
                // throws FormatException.
                return bool.Parse(TransferSettings["IsTargetWindowsCE"]);
            }
        }
        /// <summary>
        /// Gets or sets the target path on the terminal.
        /// </summary>
        /// <value>
        /// The target path.
        /// </value>
        protected string TargetPath
        {
            // The explicit override wins over the derived path.
            get
            {
                // Device paths end in a backslash. CreateFileTransferList passes the same
                // literals, and AddFilesToTransfer only sends files when TargetPath equals the
                // folder it is handling.
                if (!string.IsNullOrEmpty(m_TargetPath))
                    return m_TargetPath;

                // PC
                if (m_TerminalInfo.TerminalInfo.IsPC)
                {
                    return Path.Combine(m_TerminalInfo.TerminalInfo.DefaultProjectPath, "Project");
                }

                // PPC
                if (UsingMemoryCard)
                    return @"\Storage Card\Project\";
                else
                    return @"\FlashDrive\Project\";
            }

            set
            {
                m_TargetPath = value;
            }
        }

        /// <summary>
        /// Gets a flag indicating whether the project uses a memory card.
        /// </summary>
        /// <value>
        /// <c>true</c> if [using memory card]; otherwise, <c>false</c>.
        /// </value>
        protected virtual bool UsingMemoryCard
        {
            // PC terminals never use a memory card, whatever the settings say.
            get
            {
                // PC
                if (m_TerminalInfo.TerminalInfo.IsPC)
                    return false;

                // PPC
                return TransferSettings.ContainsKey("UsingMemoryCard") &&
                    bool.Parse(TransferSettings["UsingMemoryCard"]);
            }
        }

        /// <summary>
        /// Path to the XML file with the DependentFont of the project,
        /// e.g. "5433-0c0c0c0c-Dependent-(1252)Japanese-(1252)Japanese16.xml".
        /// </summary>
        protected virtual string DependentFontFile
        {
            get
            {
                // Passed to SetTargetInTransferState when the project is downloaded; an empty
                // string is passed when the key is absent.
                if (TransferSettings.ContainsKey("DependentFontFile"))
                    return TransferSettings["DependentFontFile"];

                return string.Empty;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the keyboard layout has IME.
        /// </summary>
        /// <value>
        /// <c>true</c> if [keyboard layout has ime]; otherwise, <c>false</c>.
        /// </value>
        private bool KeyboardLayoutHasIme
        {
            get
            {
                // Absent means false. Any stored value other than "true" or "false" throws
                // FormatException from bool.Parse.
                return TransferSettings.ContainsKey("KeyboardLayoutHasIme") && bool.Parse(TransferSettings["KeyboardLayoutHasIme"]);
            }
        }

        /// <summary>
        /// Gets the keyboard layout HKL.
        /// </summary>
        /// <value>
        /// The keyboard layout HKL.
        /// </value>
        private string KeyboardLayoutHkl
        {
            get
            {
                // An absent key yields an empty string, which AddDefaultIME writes as is and which
                // never equals a non-empty IME string in IsImeForDefaultLanguageActiveOnPanel.
                if (TransferSettings.ContainsKey("KeyboardLayoutHkl"))
                    return TransferSettings["KeyboardLayoutHkl"];

                return string.Empty;

            }
        }
        /// <summary>
        /// Gets path to database in target.
        /// </summary>
        /// <value>
        /// Path to database in target
        /// </value>
        protected virtual string DatabaseFilePath
        {
            get
            {
                // The database name is placed under TargetPath, so it depends on the terminal info
                // already being loaded.
                if (TransferSettings.ContainsKey("DatabaseFileName"))
                    return Path.Combine(TargetPath, TransferSettings["DatabaseFileName"]);

                return string.Empty;
            }
        }

        /// <summary>
        /// Gets database schema version of the project.
        /// </summary>
        /// <value>
        /// Database schema version of the project.
        /// </value>
        protected virtual long DatabaseSchemaVersion
        {
            get
            {
                // An absent key gives -1; text that is not a whole number throws FormatException
                // from long.Parse.
                if (TransferSettings.ContainsKey("DatabaseSchemaVersion"))
                    return long.Parse(TransferSettings["DatabaseSchemaVersion"]);

                // DatabasesDiffer compares this against the terminal's schema version, so a
                // missing setting only matches a terminal that also reports -1.
                return -1;
            }
        }

        /// <summary>
        /// Gets database data version of the project.
        /// </summary>
        /// <value>
        /// Database data version of the project.
        /// </value>
        protected virtual long DatabaseDataVersion
        {
            get
            {
                // Same parsing and default as the schema version, compared against the terminal's
                // data version.
                if (TransferSettings.ContainsKey("DatabaseDataVersion"))
                    return long.Parse(TransferSettings["DatabaseDataVersion"]);

                return -1;
            }
        }

        /// <summary>
        /// Gets GUID of the project.
        /// </summary>
        /// <value>
        /// GUID of the project.
        /// </value>
        protected virtual string ProjectGuid
        {
            get
            {
                // ProjectGuidDiffer compares this against the GUID the terminal reports for the
                // location where the project will go.
                if (TransferSettings.ContainsKey("ProjectGuid"))
                    return TransferSettings["ProjectGuid"];

                return string.Empty;
            }
        }

        /// <summary>
        /// Starts a project download. It clears any earlier cancel and resets the session state, so
        /// the next FireTransferFinnished reflects only this run.
        /// </summary>
        protected virtual void BeginSendProject()
        {
            AbortPendingCommunicationTasks = false;
            // Resetting here matters because StopCommunicationTask only ORs flags in, so a failure
            // from an earlier run would otherwise block the project start.
            m_SessionTaskState = CommunicationTaskState.Unknown;
            m_TransferMode = TransferMode.DownloadProject;
            // The rest of the download runs in task-finished handlers, so this returns as soon as
            // the first task is queued.
            SetTargetInDownloadState();
        }

        /// <summary>
        /// Starts the upload of one terminal file. The name is placed in a new queue, which
        /// BackupFile dequeues once the target info is known.
        /// </summary>
        protected virtual void BeginTransferFileFromPanel(string fileName, bool restartProgramOnTransfer)
        {
            AbortPendingCommunicationTasks = false;
            m_SessionTaskState = CommunicationTaskState.Unknown;
            m_TransferMode = TransferMode.UploadFile;
            // A fresh queue holding exactly one name, so BackupFile's single Dequeue always finds
            // it.
            m_Files = new Queue<string>();
            m_Files.Enqueue(fileName);
            TransferFileFromPanel(restartProgramOnTransfer);
        }

        /// <summary>
        /// Pushes IP settings to the terminal. A null argument leaves the object idle without
        /// raising TransferFinished.
        /// </summary>
        protected virtual void SetTargetIPSettings(TargetDescription.TerminalInfo terminalInfo)
        {
            AbortPendingCommunicationTasks = false;
            m_SessionTaskState = CommunicationTaskState.Unknown;

            // Returning here leaves TransferState unchanged and raises no TransferFinished.
            if (terminalInfo == null)
                return;

            SetTargetIP(terminalInfo);
        }

        /// <summary>
        /// Lazily loaded target address. A null or empty value is refilled from the stored settings
        /// on each read until one is found.
        /// </summary>
        protected virtual string Address
        {
            get
            {
                // The refill does not raise PropertyChanged; only the setter does.
                if (string.IsNullOrEmpty(m_Address))
                    m_Address = TryGetAddressFromSocketClientSettings();

                return m_Address;
            }
            set
            {
                // Assigning the same text again raises no PropertyChanged.
                if (m_Address == value)
                    return;

                m_Address = value;
                FirePropertyChanged("Address");
            }
        }

        protected virtual string CompressedProjectPassword
        {
            get
            {
                return m_CompressedProjectPassword;
            }
            set
            {
                if (m_CompressedProjectPassword == value)
                    return;

                m_CompressedProjectPassword = value;
                FirePropertyChanged("CompressedProjectPassword");
            }
        }

        protected virtual bool IncludeCompressedProject
        {
            get
            {
                return m_IncludeCompressedProject;
            }
            set
            {
                if (m_IncludeCompressedProject == value)
                    return;

                m_IncludeCompressedProject = value;
                FirePropertyChanged("IncludeCompressedProject");
            }
        }

        protected virtual string Status
        {
            get
            {
                return m_Status;
            }
            set
            {
                if (m_Status == value)
                    return;

                m_Status = value;
                FirePropertyChanged("Status");
            }
        }

        /// <summary>
        /// Gets or sets the progress percent.
        /// </summary>
        /// <value>
        /// The progress percent.
        /// </value>
        protected int ProgressPercent
        {
            get
            {
                return m_ProgressPercent;
            }
            set
            {
                if (m_ProgressPercent == value)
                    return;

                m_ProgressPercent = value;
                FirePropertyChanged("ProgressPercent");
            }
        }

        protected virtual string OutputPath
        {
            get
            {
                if (string.IsNullOrEmpty(m_OutputPath))
                {
                    // Without an OutputPath setting the value stays null, and CreateArrayOfFiles
                    // would then throw from Directory.GetDirectories.
                    if (TransferSettings.ContainsKey("OutputPath"))
                        m_OutputPath = Path.Combine(Directory.GetCurrentDirectory(), TransferSettings["OutputPath"]);
                }

                return m_OutputPath;
            }

            set
            {
                m_OutputPath = value;
            }
        }

        protected TransferState TransferState
        {
            get
            {
                return m_TransferState;
            }
            set
            {
                // Unlike the other setters, this raises PropertyChanged even when the value is
                // unchanged.
                m_TransferState = value;
                FirePropertyChanged("TransferState");
            }
        }

        /// <summary>
        /// Stops the running chain. The active task is aborted, and every task a handler starts
        /// afterwards is aborted too unless it is marked ShouldNotBeAborted.
        /// </summary>
        protected virtual void Cancel(string reason)
        {
            // The flag is set before the active task is touched, so a handler that runs as a
            // result of the abort cannot start a live follow-up task.
            AbortPendingCommunicationTasks = true;
            // The field is read once into a local, so the null check and the abort act on the same
            // task even if a handler clears the field in between.
            ICommunicationTask communicationTask = m_ActiveCommunicationTask;
            if (communicationTask != null)
                AbortCommunicationTask(communicationTask);

            // Status is changed last, so the reason replaces any status the aborted task reported.
            Status = reason;
        }

        /// <summary>
        /// Closing is a cancel with the abort-on-user-request text as the status.
        /// </summary>
        protected virtual void Close()
        {
            Cancel(TextsIde.AbortingOnUserRequest);
        }

        /// <summary>
        /// Only undoes the subscription made in Init. Tasks are disposed as they stop, not here.
        /// </summary>
        protected virtual void Dispose()
        {
            if (m_WaitFinished != null)
                m_WaitFinished -= this.OnWaitFinished;
        }

        #endregion IProjectTransfer implementation

        #region IProjectTransfer event definitions

        /// <summary>
        /// The interface spells the event FileRecived; it adds and removes handlers on
        /// m_FileReceived.
        /// </summary>
        event EventHandler<MessageEventArgs> IProjectTransfer.FileRecived
        {
            add { m_FileReceived += value; }
            remove { m_FileReceived -= value; }
        }

        event EventHandler<TransferFinishedEvent> IProjectTransfer.TransferFinished
        {
            add { m_TransferFinished += value; }
            remove { m_TransferFinished -= value; }
        }

        /// <summary>
        /// Explicit implementation, so PropertyChanged is only reachable through the interface;
        /// FirePropertyChanged raises it.
        /// </summary>
        event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
        {
            add { m_PropertyChanged += value; }
            remove { m_PropertyChanged -= value; }
        }

        #endregion IProjectTransfer event definitions

        #region Private methods

        #region File Transfer Methods

        /// <summary>
        /// With a restart, the project is closed, the file backed up and the project started again.
        /// Without one, the communication server is started, the file backed up and the server
        /// stopped.
        /// </summary>
        private void TransferFileFromPanel(bool restartProgramOnTransfer)
        {
            if (restartProgramOnTransfer)
                SetTargetInUploadState();
            else
                StartCommunicationServerOnTarget();
        }

        private void SetTargetInUploadState()
        {
            // Upload mode passes no unicode name and no font file, with 3000 ms values and the
            // close-project timeout.
            ICommunicationTask communicationTask = new SetTargetInTransferState(Address, m_UdpSendPort, false, string.Empty, 3000, 3000, m_CloseProjectTimeout);
            communicationTask.CommunicationTaskFinnished += this.OnSetTargetInUploadStateFinnished;
            StartCommunicationTask(communicationTask);
        }

        private void OnSetTargetInUploadStateFinnished(object sender, CommunicationTaskFinnishedEventArgs e)
        {
            // The task state is recorded first, so a failure here makes GetProjectFile return an
            // empty name for the restart below.
            StopCommunicationTask(sender as ICommunicationTask, e.State);

            // if required, prepare target to restart runtime after transfer
            if (e.State == CommunicationTaskState.Success)
            {
                // Only this success path reaches the backup; every other state goes straight to
                // restarting the project.
                GetTargetInfoForUpload(true, 180000);
            }
            else
            {
                // start the program on target
                SendStartProject();

                // An abort ends silently; only a failure shows a dialog.
                if (e.State == CommunicationTaskState.Failed)
                    ShowTransferFailed(TextsIde.TransferFailed, e.Message);
            }
        }

        private void StartCommunicationServerOnTarget()
        {
            // Asks the terminal to start its communication server without closing the running
            // project.
            ICommunicationTask communicationTask = new CommunicationServerAction(Address, CommunicationServerActionEnum.StartCommunicationServer, m_UdpSendPort, -1, 10000);
            communicationTask.CommunicationTaskFinnished += this.OnStartCommunicationServerFinnished;
            StartCommunicationTask(communicationTask);
        }

        private void OnStartCommunicationServerFinnished(object sender, CommunicationTaskFinnishedEventArgs e)
        {
            // Stopping first records the outcome and frees the active-task slot before the next
            // task is started.
            StopCommunicationTask(sender as ICommunicationTask, e.State);

            if (e.State == CommunicationTaskState.Success)
            {
                GetTargetInfoForUpload(false, 180000); // get terminal file list
            }
            else
            {
                // On failure or abort the server is still stopped, and OnStopCommunicationServer
                // ends the session.
                StopCommunicationServer();

                if (e.State == CommunicationTaskState.Failed)
                    ShowTransferFailed(TextsIde.TransferFailed, e.Message);
            }
        }

        /// <summary>
        /// Get terminal information, restart after upload required.
        /// </summary>
        protected void GetTargetInfoForUpload(bool restartProgramOnTransfer = true, int timeout = 180000)
        {
            // The flag selects the continuation. The restart handler ends with SendStartProject,
            // while the other ends with StopCommunicationServer.
            ICommunicationTask communicationTask = new GetTargetInfo(Address, m_TcpConnectToPort, timeout);

            if (restartProgramOnTransfer)
                communicationTask.CommunicationTaskFinnished += OnGetTargetInfoForUploadFinnishedRestartProject;
            else
                communicationTask.CommunicationTaskFinnished += OnGetTargetInfoForUploadFinnished;

            StartCommunicationTask(communicationTask);
        }

        protected virtual void OnGetTargetInfoForUploadFinnishedRestartProject(object sender, CommunicationTaskFinnishedEventArgs e)
        {
            var communicationTask = sender as ICommunicationTask;
            StopCommunicationTask(communicationTask, e.State);

            if (e.State == CommunicationTaskState.Success)
            {
                // The terminal info must be stored before BackupFile, because TargetPath reads the
                // PC flag and the memory card setting from it.
                m_TerminalInfo = communicationTask.Result as CommandParser;
                BackupFile(true);
            }
            else
            {
                // The task's message is shown as status before the project is restarted, so the
                // user sees why no backup happened.
                Status = e.Message;
                SendStartProject();

                if (e.State == CommunicationTaskState.Failed)
                    ShowTransferFailed(TextsIde.TransferFailed, e.Message);
            }
        }

        /// <summary>
        /// Get terminal information, no restart after upload required.
        /// </summary>
        protected virtual void OnGetTargetInfoForUploadFinnished(object sender, CommunicationTaskFinnishedEventArgs e)
        {
            // Same as the restart variant, except that a failure stops the communication server
            // instead of starting the project.
            var communicationTask = sender as ICommunicationTask;
            StopCommunicationTask(communicationTask, e.State);

            if (e.State == CommunicationTaskState.Success)
            {
                m_TerminalInfo = communicationTask.Result as CommandParser;
                BackupFile(false);
            }
            else
            {
                Status = e.Message;
                StopCommunicationServer();

                if (e.State == CommunicationTaskState.Failed)
                    ShowTransferFailed(TextsIde.TransferFailed, e.Message);
            }
        }

        /// <summary>
        /// Copies the queued file from the terminal folder given by TargetPath to the PC. The queue
        /// must hold a name: Dequeue on an empty Queue throws InvalidOperationException, and a null
        /// queue throws NullReferenceException.
        /// </summary>
        protected virtual void BackupFile(bool restartProgramOnTransfer = true)
        {
            ICommunicationTask communicationTask = new BackupFileFromTarget(Address, m_Files.Dequeue(), TargetPath, m_TcpConnectToPort, m_BackupFileTimeout);

            // The flag selects the handler and the status text. The restart path shows the
            // database backup text, and the other shows the upload text.
            if (restartProgramOnTransfer)
            {
                communicationTask.CommunicationTaskFinnished += OnBackupFileFromTargetFinnishedRestartProject;
                Status = TextsIde.StatusBackingUpDatabase;
            }
            else
            {
                communicationTask.CommunicationTaskFinnished += OnBackupFileFromTargetFinnished;
                Status = TextsIde.ProjectTransfer_StatusUploadingFile;
            }

            StartCommunicationTask(communicationTask);
        }

        /// <summary>
        /// Success hands the received file to FileReceived listeners and restarts the project. A
        /// failure reports null to them, and an abort reports nothing; both still restart.
        /// </summary>
        protected virtual void OnBackupFileFromTargetFinnishedRestartProject(object sender, CommunicationTaskFinnishedEventArgs e)
        {
            ICommunicationTask communicationTask = sender as ICommunicationTask;
            StopCommunicationTask(communicationTask, e.State);

            if (e.State == CommunicationTaskState.Success)
            {
                Status = string.Empty;
                // The result is passed on as MessageEventArgs; a result of another type reaches
                // listeners as null.
                MessageEventArgs result = communicationTask.Result as MessageEventArgs;
                FireFileReceived(result);
                SendStartProject();
            }
            else
            {
                Status = e.Message;
                SendStartProject();

                // Listeners see null only for Failed, so an abort leaves them without any file
                // event.
                if (e.State == CommunicationTaskState.Failed)
                    FireFileReceived(null);
            }
        }

        /// <summary>
        /// The server is stopped before the outcome is handled, whatever the outcome, and its
        /// handler raises TransferFinished.
        /// </summary>
        private void OnBackupFileFromTargetFinnished(object sender, CommunicationTaskFinnishedEventArgs e)
        {
            ICommunicationTask communicationTask = sender as ICommunicationTask;
            StopCommunicationTask(communicationTask, e.State);
            StopCommunicationServer();

            if (e.State == CommunicationTaskState.Success)
            {
                Status = string.Empty;
                MessageEventArgs result = communicationTask.Result as MessageEventArgs;
                FireFileReceived(result);
            }
            else
            {
                // On abort neither the status nor the listeners are touched.
                if (e.State == CommunicationTaskState.Failed)
                {
                    Status = e.Message;
                    FireFileReceived(null);
                }
            }
        }


        private void StopCommunicationServer()
        {
            // Stopping the server gets 40000 ms; its handler is the end of every non-restart
            // upload path.
            ICommunicationTask communicationTask = new CommunicationServerAction(Address, CommunicationServerActionEnum.StopCommunicationServer, m_UdpSendPort, -1, 40000);
            communicationTask.CommunicationTaskFinnished += this.OnStopCommunicationServer;
            StartCommunicationTask(communicationTask);
        }

        /// <summary>
        /// Ends an upload session or a failed server start. TransferFinished is raised before any
        /// error dialog, so listeners see Idle while the dialog is still open.
        /// </summary>
        private void OnStopCommunicationServer(object sender, CommunicationTaskFinnishedEventArgs e)
        {
            ICommunicationTask communicationTask = sender as ICommunicationTask;
            StopCommunicationTask(communicationTask, e.State);
            FireTransferFinnished();

            if (e.State != CommunicationTaskState.Success)
            {
                Status = e.Message;

                if (e.State == CommunicationTaskState.Failed)
                    ShowTransferFailed(TextsIde.TransferFailed, e.Message);
            }
        }

        #endregion

        #region Project Transfer Methods


        /// <summary>
        /// First task of a download. It is also called again after the last pre-transfer command,
        /// which repeats the target info step with the mode still set to PreTransferProcessing.
        /// </summary>
        private void SetTargetInDownloadState()
        {
            // Recomputed on each call from the current settings. SendStartProject later uses the
            // same value to launch the executable.
            m_UnicodeProjectFileName = (ProjectNameContainsUnicode && IsTargetWindowsCE);
            // The font file and 10000 ms timeouts differ from the upload variant.
            ICommunicationTask communicationTask = new SetTargetInTransferState(Address, m_UdpSendPort, m_UnicodeProjectFileName, DependentFontFile, 10000, 10000, m_CloseProjectTimeout);
            communicationTask.CommunicationTaskFinnished += OnSetTargetInDownloadStateFinnished;
            StartCommunicationTask(communicationTask);
        }

        protected virtual void OnSetTargetInDownloadStateFinnished(object sender, CommunicationTaskFinnishedEventArgs e)
        {
            // The state is recorded before branching, so a failure makes the later
            // SendStartProject call run with an empty project name.
            StopCommunicationTask(sender as ICommunicationTask, e.State);

            // if required, prepare target to restart runtime after transfer
            if (e.State == CommunicationTaskState.Success)
            {
                // reset
                m_ForcedFilesToKeepOnTerminalOnTransfer.Clear();
                // Cleared only after the target confirmed the transfer state, so forced keeps from
                // an earlier run cannot leak into this file list.
                GetTargetInfoForDownload(180000);
            }
            else
            {
                // Unlike most handlers, the dialog is shown before the project is restarted.
                if (e.State == CommunicationTaskState.Failed)
                    ShowTransferFailed(TextsIde.TransferFailed, e.Message);

                SendStartProject();
            }
        }

        protected void GetTargetInfoForDownload(int timeout = 180000)
        {
            // The reply holds the terminal type, project GUIDs, database info, file times, cabs
            // and IME, all used while the file list is built.
            ICommunicationTask communicationTask = new GetTargetInfo(Address, m_TcpConnectToPort, timeout);
            communicationTask.CommunicationTaskFinnished += OnGetTargetInfoForDownloadFinnished;
            StartCommunicationTask(communicationTask);
        }

        /// <summary>
        /// Validates the terminal and then picks between the pre-transfer phase and sending the
        /// file list. An invalid terminal restarts the project with an empty name.
        /// </summary>
        protected virtual void OnGetTargetInfoForDownloadFinnished(object sender, CommunicationTaskFinnishedEventArgs e)
        {
            var communicationTask = sender as ICommunicationTask;
            StopCommunicationTask(communicationTask, e.State);

            if (e.State == CommunicationTaskState.Success)
            {
                // Stored before validation, because the checks and the later file-list code read
                // the terminal info through this field.
                m_TerminalInfo = communicationTask.Result as CommandParser;
                // Each check may show a dialog, and the first one that fails skips the rest.
                if (IsCurrentPanelValidTarget(m_TerminalInfo))
                {
                    // If there is a pre transfer commands (e.g. Compile command)
                    if (m_TerminalInfo.TerminalInfo.IsPC && PreTransferCommands.Count > 0 && m_TransferMode != TransferMode.PreTransferProcessing)
                    {
                        // On the first pass the mode is DownloadProject and the queue is built. In
                        // any other mode except PreTransferProcessing, the existing queue is
                        // continued.
                        if (m_TransferMode == TransferMode.DownloadProject)
                        {
                            PrepareAndRunPreTransferCommands();
                            return;
                        }
                        RunNextPreTransferCommand();
                        return;
                    }

                    // After the pre-transfer phase the mode is PreTransferProcessing, so the
                    // second pass through this handler comes here.
                    PrepareAndSendFileList(180000);
                }
                else
                {
                    // Setting Abort makes GetProjectFile return an empty name and makes
                    // FireTransferFinnished report failure, although no task failed.
                    m_SessionTaskState |= CommunicationTaskState.Abort;
                    SendStartProject();
                }
            }
            else
            {
                Status = e.Message;
                SendStartProject();

                if (e.State == CommunicationTaskState.Failed)
                    ShowTransferFailed(TextsIde.TransferFailed, e.Message);
            }
        }

        /// <summary>
        /// Prepares the and run pre transfer commands.
        /// </summary>
        private void PrepareAndRunPreTransferCommands()
        {
            // The queues are new for each phase and are filled from a copy of the list's items, so
            // running the commands never changes PreTransferCommands.
            m_TransferCommandsQueue = new Queue<TransferDeploymentCommand>();
            m_ExecutedTransferCommandsQueue = new Queue<TransferDeploymentCommand>();
            foreach (var transferDeploymentCommand in PreTransferCommands)
            {
                m_TransferCommandsQueue.Enqueue(transferDeploymentCommand);
            }

            Status = TextsIde.ExecutingPreTransferCommands;
            // The mode is set before the first command, so the reboot, wait and custom-program
            // handlers route their completion back to RunNextPreTransferCommand.
            m_TransferMode = TransferMode.PreTransferProcessing;

            // Continue to the first command
            RunNextPreTransferCommand();
        }

        private void RunNextPreTransferCommand()
        {
            // An empty queue ends the phase by restarting the download handshake. The mode remains
            // PreTransferProcessing, so the commands are not queued again.
            if (m_TransferCommandsQueue.Count == 0)
            {
                SetTargetInDownloadState();
                // Cleared after the restart is queued; nothing in the pre phase reads the executed
                // commands.
                m_ExecutedTransferCommandsQueue.Clear();
                return;
            }

            ExecuteNextTransferCommandInQueue();
        }

        /// <summary>
        /// Checks if the target is valid for the project.
        /// </summary>
        protected virtual bool IsCurrentPanelValidTarget(CommandParser commandParser)
        {
            // The platform must match first; a wrong platform makes the brand and database checks
            // meaningless.
            if (!IsProjectAndTargetSame(commandParser.TerminalInfo))
                return false;

            if (!IsCurrentTerminalBrandValid(commandParser.TerminalInfo))
                return false;

            // The database check runs last and may ask the user a question, so it only happens for
            // a terminal that is otherwise accepted.
            if (ShouldAbortProjectTransferBecauseOfDatabaseDiff(commandParser.TerminalInfo))
                return false;

            return true;
        }

        private bool IsProjectAndTargetSame(TerminalInfo terminalInfo)
        {
            // Valid pairs are a PC terminal with a non-CE project, or a non-PC terminal with a CE
            // project; either other mix shows an error and stops.
            bool projectTargetIsSameAsTransferTarget = (terminalInfo.IsPC && !IsTargetWindowsCE) || (!terminalInfo.IsPC && IsTargetWindowsCE);
            if (projectTargetIsSameAsTransferTarget)
                return true;

            if (MessageBoxService != null)
                MessageBoxService.Show(TextsIde.TransferDialog_WrongTarget, TextsIde.Error, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            else
                MessageBox.Show(TextsIde.TransferDialog_WrongTarget, TextsIde.Error, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            
            return false;
        }

        /// <summary>
        /// A PC terminal running a non-CE project needs no brand or hardware check.
        /// </summary>
        private bool IsProjectPC(TerminalInfo terminalInfo)
        {
            return terminalInfo.IsPC && !IsTargetWindowsCE;
        }

        protected bool IsCurrentTerminalBrandValid(TerminalInfo terminalInfo)
        {
            // PC projects on PC terminals skip both the brand and the hardware checks.
            if (IsProjectPC(terminalInfo))
                return true;

            // A wrong brand is a hard stop. A known brand with an unlisted hardware ID only
            // produces a question.
            bool isValidBrand = IsValidBrand(terminalInfo.TerminalBrandID);
            if (!isValidBrand)
            {
                if (MessageBoxService != null)
                    MessageBoxService.Show(TextsIde.TransferDialog_WrongBrandInTerminal, TextsIde.Error, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                else
                    MessageBox.Show(TextsIde.TransferDialog_WrongBrandInTerminal, TextsIde.Error, MessageBoxButtons.OK, MessageBoxIcon.Hand);

                return false;
            }

            // A hardware ID not in the list still lets the user continue by answering Yes.
            bool isValidTerminal = IsValidTerminal(terminalInfo.TerminalHwID);
            if (!isValidTerminal)
            {
                string terminalBrandTypeName = terminalInfo.TerminalBrandName;
                string projectTerminalBrandTypeName = GetProjectTerminalBrandTypeName();

                string confirmMessage = GetWrongTerminalBrandWarning(projectTerminalBrandTypeName, terminalBrandTypeName);
                // The warning names the terminal's brand type first and the project's second.
                return ShouldContinueOnUserQuery(confirmMessage);
            }

            return true;
        }

        /// <summary>
        /// Needs an exact, case-sensitive match with the PanelBrandID setting. An empty ID or a
        /// missing setting means an invalid brand.
        /// </summary>
        protected virtual bool IsValidBrand(string terminalID)
        {
            if (string.IsNullOrEmpty(terminalID))
                return false;

            return TransferSettings.ContainsKey("PanelBrandID") &&
                TransferSettings["PanelBrandID"] == terminalID;
        }

        /// <summary>
        /// Accepts the ID when it equals one entry of the semicolon-separated PanelHardwareID
        /// setting. For example "A1;B2" accepts "B2" but not "b2" or "A".
        /// </summary>
        protected virtual bool IsValidTerminal(string terminalHwID)
        {
            if (string.IsNullOrEmpty(terminalHwID))
                return false;

            if (TransferSettings.ContainsKey("PanelHardwareID"))
            {
                // Empty entries from ";;" can never match, because an empty terminal ID was
                // rejected above.
                string[] validTerminalHwID = TransferSettings["PanelHardwareID"].Split(new[] { ';' });
                foreach (string hardwareid in validTerminalHwID)
                {
                    if (hardwareid == terminalHwID)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Falls back to an empty name, which only affects the text of the wrong-terminal warning.
        /// </summary>
        protected virtual string GetProjectTerminalBrandTypeName()
        {
            if (TransferSettings.ContainsKey("BrandTypeName"))
                return TransferSettings["BrandTypeName"];

            return "";
        }

        private string GetWrongTerminalBrandWarning(string projectTerminalBrandTypeName, string terminalBrandTypeName)
        {
            // Format slot 0 takes the terminal's name and slot 1 the project's; the continue
            // question follows on a new line.
            return string.Format(TextsIde.WrongTerminalBrandWarning, terminalBrandTypeName, projectTerminalBrandTypeName) + Environment.NewLine + TextsIde.DoYouWantToContinue;
        }

        /// <summary>
        /// Returns true only when the user declines after a database mismatch. Every other path
        /// lets the transfer go on.
        /// </summary>
        private bool ShouldAbortProjectTransferBecauseOfDatabaseDiff(TerminalInfo terminalInfo)
        {
            // A terminal holding another project is overwritten without any database question.
            if (ProjectGuidDiffer(terminalInfo))
                return false;

            // With no database on the terminal there is nothing to preserve.
            if (!DatabaseExists(terminalInfo))
                return false;

            // An identical database is kept by force, so ShouldKeepFileOnServer skips it whatever
            // the dates say.
            if (!DatabasesDiffer(terminalInfo))
            {
                // This fixed name is added whatever DatabaseFileName is set to, because the forced
                // list is keyed by bare lower-case file names.
                m_ForcedFilesToKeepOnTerminalOnTransfer.Add("Database.sdf".ToLower());
                return false;
            }

            // Answering No aborts the transfer; answering Yes sends the project database over the
            // terminal's.
            string databasesDifferWarning = GetDatabasesDifferWarningMessage();
            return !ShouldContinueOnUserQuery(databasesDifferWarning);

        }

        /// <summary>
        /// Asks a Yes/No warning question with No as the default button, so pressing Enter does not
        /// continue.
        /// </summary>
        protected bool ShouldContinueOnUserQuery(string warningMessage)
        {
            DialogResult result;
            if (MessageBoxService != null)
            {
                result = MessageBoxService.Show(warningMessage, TextsIde.Warning, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
                return result == DialogResult.Yes;
            } 
            
            result = MessageBox.Show(warningMessage, TextsIde.Warning, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
            return result == DialogResult.Yes;
        }

        /// <summary>
        /// Compares the project GUID with the one the terminal reports for where this project would
        /// be installed. That is the active project on a PC, and the storage card or the flash
        /// drive on a device.
        /// </summary>
        protected virtual bool ProjectGuidDiffer(TerminalInfo terminalInfo)
        {
            // string.Compare here is case-sensitive, so the same GUID in another letter case
            // counts as different.
            if (terminalInfo.IsPC)
                return !(string.Compare(terminalInfo.ActiveProjectProjectGuid, ProjectGuid) == 0);

            if (UsingMemoryCard)
                return !(string.Compare(terminalInfo.StorageCardProjectGuid, ProjectGuid) == 0);

            return !(string.Compare(terminalInfo.FlashDriveProjectGuid, ProjectGuid) == 0);
        }

        protected virtual bool DatabaseExists(TerminalInfo terminalInfo)
        {
            // An empty DatabaseFilePath always means no database. Otherwise, either database info
            // or a plain file entry for that path is enough.
            bool fileExists = !string.IsNullOrEmpty(DatabaseFilePath) &&
                             ((terminalInfo.GetDatabaseInfo(DatabaseFilePath) != null) ||
                              ((terminalInfo.GetFileFromXml(DatabaseFilePath) != null)));

            return fileExists;
        }

        /// <summary>
        /// A missing database info entry counts as a difference, as does any mismatch of schema or
        /// data version. For example, schema 3 against 3 with data 5 against 6 differs.
        /// </summary>
        protected virtual bool DatabasesDiffer(TerminalInfo terminalInfo)
        {
            bool result = false;
            if (!string.IsNullOrEmpty(DatabaseFilePath))
            {
                DatabaseInfo databaseInfo = terminalInfo.GetDatabaseInfo(DatabaseFilePath);
                // A missing version setting is -1 and only matches a terminal that also reports
                // -1.
                result = (databaseInfo == null) || (databaseInfo.SchemaVersion != DatabaseSchemaVersion) ||
                         (databaseInfo.DataVersion != DatabaseDataVersion);
            }

            return result;
        }

        protected virtual string GetDatabasesDifferWarningMessage()
        {
            return TextsIde.DatabasesDifferWarningMessage + Environment.NewLine + TextsIde.DoYouWantToContinue;
        }

        /// <summary>
        /// Builds the file-time request, which may open the confirmation dialog, and sends it to
        /// the terminal. The queue must be new here, because building the request enqueues the
        /// files to send.
        /// </summary>
        protected virtual void PrepareAndSendFileList(int timeOut = 180000)
        {
            // pass the file list to the terminal and let it send what it needs.
            m_Files = new Queue<string>();
            // This can throw FormatException from the file time comparison; that escapes to
            // whatever started this step.
            XmlDocument prepareTargetListDocument = CreateFileTransferList();
            ICommunicationTask communicationTask = new PrepareTargetForProject(Address, prepareTargetListDocument, m_TcpConnectToPort, timeOut);
            communicationTask.CommunicationTaskFinnished += OnPrepareTargetForProjectTaskFinnished;
            StartCommunicationTask(communicationTask);
        }

        protected virtual void OnPrepareTargetForProjectTaskFinnished(object sender, CommunicationTaskFinnishedEventArgs e)
        {
            // The sender is cast to the concrete type; any other sender type is treated as null,
            // so only the session state gets updated.
            StopCommunicationTask(sender as PrepareTargetForProject, e.State);

            if (e.State == CommunicationTaskState.Success)
            {
                // The queue was filled while the request was built; its count is recorded before
                // TransferProjectFiles starts draining it.
                m_Total = m_Files.Count;
                TransferProjectFilesToTarget(180000);
            }
            else
            {
                Status = e.Message;
                SendStartProject();

                if (e.State == CommunicationTaskState.Failed)
                    ShowTransferFailed(TextsIde.TransferFailed, e.Message);
            }
        }

        /// <summary>
        /// Builds one request listing, for each candidate terminal folder, the files to keep, plus
        /// cab uninstall nodes. On devices it also carries the default IME and any font link data.
        /// The files to send are queued on the side.
        /// </summary>
        protected virtual XmlDocument CreateFileTransferList()
        {
            var commandParser = new CommandParser();
            commandParser.CommandType = CommandTypes.Request;
            // Every file under OutputPath, including subfolders, as full PC paths.
            string[] allFiles = CreateArrayOfFiles(OutputPath);
            // A single collection command is used, and each AddFilesToTransfer call adds its own
            // Folder node beneath it.
            commandParser.AddCommand(CommandEnum.GetFileTimeCollection, CommandDataType.Unknown, "Name", CommandEnum.GetFileTimeCollection.ToString());

            // A PC has one project folder, while a device is checked in both flash and storage
            // card folders. Only the folder equal to TargetPath sends files, so in the other
            // folder only terminal files are kept.
            if (m_TerminalInfo.TerminalInfo.IsPC)
            {
                AddFilesToTransfer(commandParser, allFiles, Path.Combine(m_TerminalInfo.TerminalInfo.DefaultProjectPath,"Project"));
            }
            else
            {
                AddFilesToTransfer(commandParser, allFiles, @"\FlashDrive\Project\");
                AddFilesToTransfer(commandParser, allFiles, @"\Storage Card\Project\");

                // IME and font data are only added for devices; the base AddFontLinkData adds
                // nothing.
                AddDefaultIME(commandParser);
                AddFontLinkData(commandParser, null);
            }

            return commandParser.GetCommandDocument();
        }

        protected virtual void AddDefaultIME(CommandParser commandParser)
        {
            // Writes the project keyboard layout HKL under a SetDefaultIME node; an absent setting
            // writes an empty value.
            commandParser.AddNode(commandParser.RootNode, CommandEnum.SetDefaultIME.ToString(), "DefaultIME", KeyboardLayoutHkl);
        }

        /// <summary>
        /// Empty hook for subclasses that need to add font linking to the request.
        /// </summary>
        protected virtual void AddFontLinkData(CommandParser commandParser, IKeyboardLayoutInfo keyboardLayoutInfo)
        {
        }

        /// <summary>
        /// This method will add files in the given directory and all its subdirectories to a list.
        /// </summary>
        /// <param name="outputPath">Path to directory where files are to be added to list.</param>
        /// <returns>List with all files.</returns>
        protected string[] CreateArrayOfFiles(string outputPath)
        {
            // Files are listed depth first: the files of subdirectories come before the files of
            // their parent directory.
            List<string> fileList = new List<string>();

            // Add files in this directory and all it's subdirectories to a list while building this list
            fileList = AddFilesInDirectoryToList(outputPath, fileList);

            // A null or missing OutputPath throws from the directory calls, and the transfer stops
            // with that exception.
            return fileList.ToArray();
        }

        /// <summary>
        /// This method will actually call itself to get all files, not only those in the directory specified with
        /// directoryPath.
        /// </summary>
        /// <param name="directoryPath">Path to directory to be searched for files to add to list.</param>
        /// <param name="fileList">List to add files to.</param>
        /// <returns>List with all files.</returns>
        private List<string> AddFilesInDirectoryToList(string directoryPath, List<string> fileList)
        {
            // Recurses before adding this directory's own files. For Out with file a.txt and
            // subfolder Sub holding b.txt, the result is Sub\b.txt then a.txt.
            string[] subDirectoryPaths = Directory.GetDirectories(directoryPath);
            for (int i = 0; i < subDirectoryPaths.Length; i++)
            {
                fileList = AddFilesInDirectoryToList(subDirectoryPaths[i], fileList);
            }

            // Directory.GetFiles returns full paths when given a full path, and later code strips
            // OutputPath by length from them.
            string[] filesInDirectory = Directory.GetFiles(directoryPath);
            for (int i = 0; i < filesInDirectory.Length; i++)
            {
                fileList.Add(filesInDirectory[i]);
            }

            return fileList;
        }

        /// <summary>
        /// Sorts the project files for one terminal folder into keep and send lists by comparing
        /// file times and asking the user. It writes the keep list and cab uninstalls into the
        /// request and queues the files to send.
        /// </summary>
        private void AddFilesToTransfer(CommandParser commandParser, string[] filesWithFullPath, string targetPath)
        {
            // A PC terminal reports its project folder as "ActiveProject", while a device reports
            // folders by full path.
            string folderElementName = GetFolderElementName(targetPath);
            // The request always gets this Folder node, even when the terminal reports nothing for
            // the path.
            XmlElement folderElement = AddDirectoryInfo(commandParser, targetPath); // for polling server in correct path.
            // The same folder is looked up in the terminal's last reply, which holds its current
            // file times.
            XmlElement serverFolder = GetFolderElement(folderElementName);

            List<string> shouldKeepFileList = new List<string>();
            List<string> shouldBeSentFileList = new List<string>();
            List<string> newerFilesOnServer = new List<string>();
            List<string> pcRelativeFilesList = new List<string>();

            // Both cab lists restart on each call and are then filled by ShouldBeTransferred as
            // the files are checked.
            m_CabsToUninstall = GetCabsToUninstall();
            m_CabsToInstall = new List<string>();

            // A folder the terminal does not report gets no keep entries, no queued files and no
            // uninstall nodes.
            if (serverFolder == null)
                return;

            // An empty terminal folder means every project file is sent, with no time comparison
            // and no question.
            bool folderHasNoChildren = !serverFolder.HasChildNodes;

            // Files are only considered for the folder equal to TargetPath, so the loop skips
            // every file for the device's other storage location.
            foreach (string fileWithFullPath in filesWithFullPath)
            {
                // Transfer only files that belongs to the project
                if (TargetPath != targetPath || !ShouldBeTransferred(fileWithFullPath))
                {
                    continue;
                }

                // Builds three names for each file. For OutputPath C:\Out and file
                // C:\Out\Sub\A.TXT they are a.txt, c:\out\sub\a.txt and sub\a.txt.
                string fileFolderPath = Path.GetDirectoryName(fileWithFullPath);
                string lowerCaseFileName = Path.GetFileName(fileWithFullPath).ToLower(CultureInfo.InvariantCulture);
                string lowerCaseFullPathFileName = Path.Combine(fileFolderPath.ToLower(CultureInfo.InvariantCulture), lowerCaseFileName);
                // The relative folder is cut by length from OutputPath, so the lower-case path
                // still strips correctly.
                string lowerCaseFileNameWithPCFolderPath = Path.Combine(GetRelativeFolderPathToPCFile(lowerCaseFullPathFileName), lowerCaseFileName);

                // Collected so that terminal files which also exist on the PC are left out of the
                // confirmation.
                pcRelativeFilesList.Add(lowerCaseFileNameWithPCFolderPath);

                if (folderHasNoChildren)
                {
                    shouldBeSentFileList.Add(lowerCaseFullPathFileName);
                    continue;
                }

                // A file is kept when it is forced or its time matches within two seconds. Any
                // other comparison result sends it.
                if (ShouldKeepFileOnServer(serverFolder, fileWithFullPath))
                    shouldKeepFileList.Add(lowerCaseFileNameWithPCFolderPath);
                else
                    shouldBeSentFileList.Add(lowerCaseFullPathFileName);

                // Checked apart from the keep decision, so a file newer on the terminal is both
                // queued for sending and offered for keeping.
                if (NewerFileOnServer(serverFolder, fileWithFullPath))
                    newerFilesOnServer.Add(lowerCaseFileNameWithPCFolderPath);
            }

            if (folderHasNoChildren)
            {
                AddSendFilesToTransfer(shouldBeSentFileList, null);
                return;
            }

            // Lists every file in the terminal folder and its subfolders, relative to
            // ServerProjectPath and in lower case.
            var serverFiles = GetServerFilesList(serverFolder, string.Empty, new List<string>());

            List<string> silentlyKeepFiles;
            // Files under a "project files" subfolder are kept without asking.
            var remainingServerFilesAfterRemovingSilentlyKeepFiles = RemoveSilentlyKeepFiles(serverFiles, out silentlyKeepFiles);
            if (silentlyKeepFiles.Any())
                shouldKeepFileList.AddRange(silentlyKeepFiles);

            // Leaves the terminal-only files that are named in the confirm list or sit directly in
            // a "project files" folder.
            var remainingServerFilesAfterRemovingNoConfirmFiles = RemoveNoConfirmFiles(remainingServerFilesAfterRemovingSilentlyKeepFiles, pcRelativeFilesList);

            // Questions cover PC files that are newer on the terminal plus terminal-only files
            // worth keeping.
            var allFilesToTransfertSendAndQuestion = new List<string>();
            allFilesToTransfertSendAndQuestion.AddRange(newerFilesOnServer);
            allFilesToTransfertSendAndQuestion.AddRange(remainingServerFilesAfterRemovingNoConfirmFiles);

            List<string> newerFilesToKeepAfterConfirm = new List<string>();
            if (allFilesToTransfertSendAndQuestion.Any())
            {
                // The user is only asked about the active target. For the other storage location
                // every candidate is kept.
                if (TargetPath == targetPath)
                    newerFilesToKeepAfterConfirm = ShowConfirmationDialog(allFilesToTransfertSendAndQuestion);
                else
                    newerFilesToKeepAfterConfirm = allFilesToTransfertSendAndQuestion;

                if (newerFilesToKeepAfterConfirm.Any())
                {
                    shouldKeepFileList.AddRange(newerFilesToKeepAfterConfirm);
                    // A kept file must not also be sent, or it would overwrite the terminal copy
                    // the user chose to keep.
                    shouldBeSentFileList = RemoveCopyFromAnotherList(shouldBeSentFileList, newerFilesToKeepAfterConfirm);
                }
            }

            // Only bare file names are written, so a kept file in a subfolder appears as a File
            // node directly under the folder node.
            AddKeepFilesToTransfer(commandParser, folderElement, shouldKeepFileList, targetPath);

            // The kept list is passed again, so any send entry still matching a kept name is
            // filtered out when queued.
            AddSendFilesToTransfer(shouldBeSentFileList, newerFilesToKeepAfterConfirm);

            // The uninstall node is written even when no cab is left to uninstall.
            AddUninstallCabsToTransfer(commandParser);
        }

        /// <summary>
        /// Gets the folder name to use with the terminal.
        /// </summary>
        /// <param name="targetPath">The target path.</param>
        /// <returns></returns>
        private string GetFolderElementName(string targetPath)
        {
            // Devices name folders by full path and PCs by a fixed name, matching how each
            // terminal reports its folders.
            if (!m_TerminalInfo.TerminalInfo.IsPC)
                return targetPath;

            return "ActiveProject";
        }

        /// <summary>
        /// Gets the cabs to uninstall.
        /// </summary>
        /// <returns></returns>
        private IList<string> GetCabsToUninstall()
        {
            // No terminal info or no cab info means no cab is uninstalled.
            if (m_TerminalInfo == null)
                return new List<string>();

            if (m_TerminalInfo.TerminalInfo == null || !m_TerminalInfo.TerminalInfo.HasCabInfo)
                return new List<string>();

            return m_TerminalInfo.TerminalInfo.InstalledCabs;
        }


        /// <summary>
        /// Walks the reply's folder tree recursively and appends lower-case names relative to
        /// ServerProjectPath. For example, file Data.csv in folder \FlashDrive\Project\Project
        /// Files becomes project files\data.csv.
        /// </summary>
        protected List<string> GetServerFilesList(XmlElement folderElement, string relativeFolderPath, List<string> fileNameList)
        {
            XmlElement childElement;

            // parse all child elements and their sub elements
            foreach (XmlNode childNode in folderElement.ChildNodes)
            {
                // Text and comment nodes are skipped.
                childElement = childNode as XmlElement;
                if (childElement == null)
                {
                    continue;
                }

                // it's a dir?
                if (childElement.Name == "Folder")
                {
                    // A subfolder's Name is taken as a full terminal path, and ServerProjectPath
                    // is stripped from it. The path is not built from relativeFolderPath.
                    string newfolderPath = GetRelativeFolderPathToServerFolder(childElement.GetAttribute("Name"));
                    fileNameList = GetServerFilesList(childElement, newfolderPath, fileNameList);
                    continue;
                }

                // add filename
                string filename = childElement.GetAttribute("Name");
                // Entries without a Name are skipped.
                if (!string.IsNullOrEmpty(filename))
                    fileNameList.Add(Path.Combine(relativeFolderPath.ToLower(CultureInfo.InvariantCulture), filename.ToLower(CultureInfo.InvariantCulture)));
            }

            return fileNameList;
        }

        /// <summary>
        /// A file is sent unless a subclass blacklists it or it is a cab already installed on a CE
        /// target.
        /// </summary>
        protected bool ShouldBeTransferred(string file)
        {
            if (IsInBlacklist(file))
                return false;

            if (IsCabAndShouldBeSkippedOrUninstalled(file))
                return false;

            return true;
        }

        /// <summary>
        /// The base class blacklists nothing.
        /// </summary>
        protected virtual bool IsInBlacklist(string file)
        {
            return false;
        }

        /// <summary>
        /// Determines whether the given file is the same cab file as installed in WM or CE.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <returns></returns>
        protected virtual bool IsCabAndShouldBeSkippedOrUninstalled(string file)
        {
            // Only cab files on CE targets are examined. Anything else is transferred.
            if (Path.GetExtension(file).ToLower() != CabFileExtension)
                return false;

            // Cabs for non-CE targets are always transferred and never touch the cab lists.
            if (!IsTargetWindowsCE)
                return false;

            string filenameWithoutExtension = Path.GetFileNameWithoutExtension(file);

            bool cabFileIsInstalled = false;
            // Matching ignores case and compares the installed name with the cab file name without
            // its extension. For example, Driver.CAB matches an installed "driver".
            foreach (string installedCab in m_TerminalInfo.TerminalInfo.InstalledCabs)
            {
                if (installedCab.ToLower(CultureInfo.InvariantCulture) == filenameWithoutExtension.ToLower(CultureInfo.InvariantCulture))
                {
                    // A cab the project still ships is taken off the uninstall list, so it stays
                    // installed.
                    m_CabsToUninstall.Remove(installedCab);
                    cabFileIsInstalled = true;
                    break;
                }
            }

            // Cab file is not installed, we need it anyway
            if (!cabFileIsInstalled)
            {
                // A cab that is not installed is recorded in the install list and still
                // transferred.
                m_CabsToInstall.Add(file);
                return false;
            }

            return cabFileIsInstalled;
        }

        /// <summary>
        /// Decides from the forced list and the time comparison alone whether a project file stays
        /// on the terminal instead of being sent.
        /// </summary>
        private bool ShouldKeepFileOnServer(XmlElement folderElement, string file)
        {
            // If file should be kept by force, it does not matter what the dates say
            if (m_ForcedFilesToKeepOnTerminalOnTransfer.Contains(Path.GetFileName(file).ToLower(CultureInfo.InvariantCulture)))
                return true;

            // A newer PC file, a newer terminal file, a missing terminal file and a terminal
            // without file times all lead to sending.
            TransferCompareFileTimeResult compareDateResult;
            compareDateResult = CompareFileTimeOnServer(folderElement, file);

            if (compareDateResult == TransferCompareFileTimeResult.FileDateOnServerAndPCEqual)
                return true;

            return false;
        }

        /// <summary>
        /// Compares a PC file's last write time with the time the terminal reports, in UTC and with
        /// two seconds of tolerance.
        /// </summary>
        private TransferCompareFileTimeResult CompareFileTimeOnServer(XmlElement folderElement, string file)
        {
            // A terminal that reports no file times makes every file look different, so everything
            // is sent.
            if (!m_TerminalInfo.TerminalInfo.HasFileInfo)
                return TransferCompareFileTimeResult.TargetHasNoFileTimes;

            string lowerCaseFileName = Path.GetFileName(file).ToLower(CultureInfo.InvariantCulture);
            string pcFileTime = string.Empty;

            // Files in the output root are looked up in the given folder node; files in subfolders
            // are looked up by their full terminal folder path.
            string pcRelativeFolderPath = GetRelativeFolderPathToPCFile(file);
            string terminalFileTime = string.Empty;
            // The terminal subfolder path is TargetPath plus the PC's relative folder, for example
            // \FlashDrive\Project\ plus sub.
            string serverFolderPath = Path.Combine(TargetPath, pcRelativeFolderPath);

            if (string.IsNullOrEmpty(pcRelativeFolderPath))
            {
                terminalFileTime = m_TerminalInfo.GetNodeAttribute(folderElement, "File", "Name", lowerCaseFileName, "Date");
            }
            else
            {
                var serverFolderElement = GetFolderElement(serverFolderPath);
                if (serverFolderElement != null)
                {
                    terminalFileTime = m_TerminalInfo.GetNodeAttribute(serverFolderElement, "File", "Name", lowerCaseFileName, "Date");
                }
            }

            // No time on the terminal means the file is absent there.
            if (string.IsNullOrEmpty(terminalFileTime))
                return TransferCompareFileTimeResult.FileDoesNotExistOnServer;

            TransferCompareFileTimeResult result;
            try
            {
                // Convert both file datetime to UTC
                DateTime ts = Convert.ToDateTime(terminalFileTime).ToUniversalTime();
                // The PC time goes to text and back in the current culture, and Convert.ToDateTime
                // parses the terminal text the same way.
                pcFileTime = File.GetLastWriteTime(file).ToUniversalTime().ToString();
                DateTime lasttime = Convert.ToDateTime(pcFileTime);
                // Two seconds of tolerance on each side. Terminal 10:00:00 against PC 10:00:01 is
                // equal, PC 10:00:03 is newer on the PC, and terminal 10:00:05 against PC 10:00:02
                // is newer on the terminal.
                DateTime lasttimeup = lasttime.AddSeconds(2);
                DateTime timeup = ts.AddSeconds(2);
                if (timeup < lasttime)
                    result = TransferCompareFileTimeResult.File_PC_IsNewer;
                else if (ts > lasttimeup)
                    result = TransferCompareFileTimeResult.FileOnServerIsNewer;
                else
                    result = TransferCompareFileTimeResult.FileDateOnServerAndPCEqual;
            }
            catch (FormatException fe)
            {
                // The file and both times are logged before the exception is rethrown, which stops
                // the whole file list build.
                m_Log.Error(string.Format("File :{0}; Time:{1}; LastWriteTime:{2}", file, terminalFileTime, pcFileTime), fe);
                throw fe;
            }

            return result;
        }

        /// <summary>
        /// Only confirm-list files and files directly in a "project files" folder are checked. For
        /// those it reports whether the terminal copy is newer by more than two seconds.
        /// </summary>
        private bool NewerFileOnServer(XmlElement folderElement, string file)
        {
            // The confirm-list lookup uses the lower-case bare file name.
            bool shouldKeepFile = (m_ConfirmedFilesToKeepOnTerminalOnTransfer.ContainsKey(Path.GetFileName(file.ToLower(CultureInfo.InvariantCulture)))
                                  || IsInProjectFilesRootFolder(file));

            if (!shouldKeepFile)
                return false;

            if (CompareFileTimeOnServer(folderElement, file) == TransferCompareFileTimeResult.FileOnServerIsNewer)
                return true;

            return false;
        }

        /// <summary>
        /// True when the file's folder ends in "project files". For example, c:\out\project
        /// files\a.txt is true, while c:\out\project files\sub\a.txt is false.
        /// </summary>
        private bool IsInProjectFilesRootFolder(string file)
        {
            string folderPath = Path.GetDirectoryName(file.ToLower(CultureInfo.InvariantCulture));
            return folderPath.EndsWith("Project Files".ToLower(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Meant for relative names. For example, project files\logs\a.txt is true, while project
        /// files\a.txt is false because its folder does not go on with a backslash.
        /// </summary>
        private bool IsInProjectFilesSubFolder(string file)
        {
            string folderPath = Path.GetDirectoryName(file.ToLower(CultureInfo.InvariantCulture));
            return folderPath.StartsWith("Project Files".ToLower(CultureInfo.InvariantCulture) + @"\");
        }

        /// <summary>
        /// Queues full lower-case PC paths for sending. With a null kept list everything is queued;
        /// otherwise entries whose relative name is kept are skipped.
        /// </summary>
        protected void AddSendFilesToTransfer(List<string> shouldBeSentFileList, List<string> newerFilesToKeepAfterConfirm)
        {
            foreach (string lowerCaseFileNameWithPCFolderPath in shouldBeSentFileList)
            {
                // Will the file be send due to i nothing was answered by the user
                if (newerFilesToKeepAfterConfirm == null)
                {
                    m_Files.Enqueue(lowerCaseFileNameWithPCFolderPath);
                    continue;
                }

                // Er its true, but has the user confirm it
                string checkFileName = Path.Combine(GetRelativeFolderPathToPCFile(lowerCaseFileNameWithPCFolderPath), Path.GetFileName(lowerCaseFileNameWithPCFolderPath));
                // The relative name is rebuilt from the full path in the same way the kept names
                // were built, so both sides compare equal.
                if (!newerFilesToKeepAfterConfirm.Contains(checkFileName.ToLower(CultureInfo.InvariantCulture)))
                    m_Files.Enqueue(lowerCaseFileNameWithPCFolderPath);
            }
        }

        /// <summary>
        /// Splits the terminal files into those under a "project files" subfolder, returned through
        /// the out list, and the rest, which is returned.
        /// </summary>
        private List<string> RemoveSilentlyKeepFiles(List<string> serverFiles, out List<string> silentlyKeepFiles)
        {
            silentlyKeepFiles = new List<string>();
            var toBeHandled = new List<string>();
            foreach (string serverfile in serverFiles)
            {
                string lowerCheckFile = serverfile.ToLower();
                // The names are lower-cased here with the current culture, while other
                // lower-casing in the class uses the invariant culture.
                if (IsInProjectFilesSubFolder(lowerCheckFile))
                    silentlyKeepFiles.Add(lowerCheckFile);
                else
                    toBeHandled.Add(lowerCheckFile);
            }

            return toBeHandled;
        }

        /// <summary>
        /// Remove files if they not should be confirmed.
        /// Only confirm files that exists in the m-ConfirmedFilesToKeepOnTerminalOnTransfer list or is in the root of the project files folder.
        /// </summary>
        /// <param name="serverFiles"></param>
        /// <param name="PCFiles"></param>
        /// <returns></returns>
        private List<string> RemoveNoConfirmFiles(List<string> serverFiles, List<string> PCFiles)
        {
            // Builds the list of terminal-only files worth asking about: not on the PC, and either
            // named in the confirm list or directly in a "project files" folder.
            List<string> confirmFiles = new List<string>();

            foreach (string serverFile in serverFiles)
            {
                string lowerCheckFile = serverFile.ToLower(CultureInfo.InvariantCulture);
                // Files that also exist on the PC are handled by the time comparison, not by this
                // question.
                if (PCFiles.Contains(lowerCheckFile))
                    continue;

                // The confirm-list lookup uses the whole relative name, so a listed bare name only
                // matches a file in the project root.
                if (m_ConfirmedFilesToKeepOnTerminalOnTransfer.ContainsKey(lowerCheckFile) || IsInProjectFilesRootFolder(lowerCheckFile))
                    confirmFiles.Add(lowerCheckFile);
            }

            return confirmFiles;
        }

        /// <summary>
        /// Show confirmation dialog and return selected files
        /// </summary>
        /// <param name="fileNames"></param>
        /// <returns>Filenames</returns>
        protected virtual List<string> ShowConfirmationDialog(List<string> fileNames)
        {
            // Returns the names the user wants to keep on the terminal. The OverwriteFilesOnTarget
            // setting can answer without showing the dialog.
            if (TransferSettings.ContainsKey("OverwriteFilesOnTarget"))
            {
                // "All" overwrites everything, so nothing is kept.
                if (TransferSettings["OverwriteFilesOnTarget"] == "All")
                    return new List<string>();

                // "None" overwrites nothing, so every offered file is kept. Any other value falls
                // through to the dialog.
                if (TransferSettings["OverwriteFilesOnTarget"] == "None")
                    return fileNames;
            }

            // Every row starts checked for keeping, and the description comes from the confirm
            // list when the name is a key there.
            BindingList<IProjectTransferConfirmInfo> fileList = new BindingList<IProjectTransferConfirmInfo>();
            foreach (string fileName in fileNames)
            {
                string description = string.Empty;
                if (m_ConfirmedFilesToKeepOnTerminalOnTransfer.ContainsKey(fileName))
                    description = m_ConfirmedFilesToKeepOnTerminalOnTransfer[fileName];

                ProjectTransferConfirmInfo pi = new ProjectTransferConfirmInfo(fileName, description, true);
                fileList.Add(pi);
            }

            // The dialog is shown on top and bound directly to the rows, so unchecking a row
            // clears its KeepOnTerminal flag.
            var dialog = new ProjectTransferConfirmationDialogStandAlone
            {
                Topmost = true,
                FileNames = fileList,
            };

            // ShowDialog blocks until the dialog closes.
            bool? result = dialog.ShowDialog();

            // Only an explicit true result applies the user's choices.
            if (result == true)
            {
                var confirmFileNames = new List<string>();
                foreach (IProjectTransferConfirmInfo projectTransferConfirmInfo in fileList)
                {
                    if (projectTransferConfirmInfo.KeepOnTerminal)
                        confirmFileNames.Add(projectTransferConfirmInfo.FileName);
                }

                return confirmFileNames;
            }

            // Closing or cancelling the dialog keeps every offered file, the same as "None".
            return fileNames;
        }

        /// <summary>
        /// Changes removeList in place and also returns it. Each kept name removes at most one
        /// matching send entry.
        /// </summary>
        private List<string> RemoveCopyFromAnotherList(List<string> removeList, List<string> comparingList)
        {
            // Remove double files from file transfer list.
            int indexOfRemoveItem;
            foreach (string file in comparingList)
            {
                indexOfRemoveItem = -1;
                for (int i = 0; i < removeList.Count; i++)
                {
                    // The kept names are relative to the output folder, so each send entry is
                    // compared by its own relative name; only one entry per kept file is removed.
                    if (Path.Combine(GetRelativeFolderPathToPCFile(removeList[i]), Path.GetFileName(removeList[i])) == file)
                    {
                        indexOfRemoveItem = i;
                        break;
                    }
                }

                // A kept name with no matching send entry, such as a terminal-only file, removes
                // nothing.
                if (indexOfRemoveItem >= 0)
                    removeList.RemoveAt(indexOfRemoveItem);
            }
            return removeList;
        }

        /// <summary>
        /// Adds a File node for each kept name, followed by any forced names not already listed,
        /// under this folder's node in the request.
        /// </summary>
        private void AddKeepFilesToTransfer(CommandParser commandParser, XmlElement folderElement, List<string> shouldKeepFileList, string targetPath)
        {
            foreach (string file in shouldKeepFileList)
            {
                // The folder part is dropped, so sub\a.txt is written as a.txt.
                string lowerCaseFileName = Path.GetFileName(file).ToLower(CultureInfo.InvariantCulture);
                AddFileElement(commandParser, folderElement, lowerCaseFileName);
            }

            // Forced names are bare names, so one that already appears in the keep list as a bare
            // name is not written twice.
            foreach (string file in m_ForcedFilesToKeepOnTerminalOnTransfer)
            {
                if (!shouldKeepFileList.Contains(file))
                {
                    string lowerCaseFileName = Path.GetFileName(file).ToLower(CultureInfo.InvariantCulture);
                    AddFileElement(commandParser, folderElement, lowerCaseFileName);
                }
            }
        }

        /// <summary>
        /// Adds the uninstall cabs to transfer.
        /// </summary>
        /// <param name="commandParser">The command parser.</param>
        private void AddUninstallCabsToTransfer(CommandParser commandParser)
        {
            // A single Uninstall node with value Cab gets one child node per remaining installed
            // cab.
            XmlElement uninstallCabsRootNode = commandParser.AddNode(commandParser.RootNode, CommandEnum.Uninstall.ToString(), "Uninstall", "Cab");
            foreach(string cabToUninstall in m_CabsToUninstall)
            {
                    commandParser.AddNode(uninstallCabsRootNode, CommandEnum.Uninstall.ToString(), "Uninstall", cabToUninstall);
            }
        }

        /// <summary>
        /// Transfers the project files to target.
        /// </summary>
        /// <param name="timeOut">The time out.</param>
        protected void TransferProjectFilesToTarget(int timeOut = 180000)
        {
            // The queue is passed by reference, and the task drains it while copying files from
            // OutputPath to TargetPath.
            ICommunicationTask communicationTask = new TransferProjectFiles(Address, ref m_Files, OutputPath, TargetPath, m_TcpConnectToPort, timeOut);
            communicationTask.CommunicationTaskFinnished += OnTransferProjectFilesFinnished;
            StartCommunicationTask(communicationTask);
        }

        /// <summary>
        /// After a successful copy, the post-transfer commands run first. Otherwise the project is
        /// started directly when the IME already matches and no cab needs uninstalling, and the
        /// target is rebooted in every other case.
        /// </summary>
        protected virtual void OnTransferProjectFilesFinnished(object sender, CommunicationTaskFinnishedEventArgs e)
        {
            StopCommunicationTask(sender as ICommunicationTask, e.State);

            if (e.State == CommunicationTaskState.Success)
            {
                //run commands defined in the "post transfer operations" phase, or reboot the target if there are none
                if (PostTransferCommands.Count > 0 && m_TerminalInfo.TerminalInfo.IsPC) // only pc support postcommands
                {
                    // Post commands only run for PC terminals, even when some are defined.
                    PrepareAndRunPostTransferCommands();
                    return;
                }
                // A direct start is only enough when nothing needs a reboot. Any cab left to
                // uninstall forces the reboot path.
                if (IsImeForDefaultLanguageActiveOnPanel() && m_CabsToUninstall.Count == 0)
                {
                    SendStartProject();
                    return;
                }
                // The reboot asks for the project to start afterwards, with 3000 ms for the
                // acknowledgement, 600000 ms overall and 5000 ms for the IP timer.
                RebootTarget(true, 3000, 600000, 5000);
            }
            else
            {
                Status = e.Message;
                SendStartProject();

                // A failed copy uses the aborted header, unlike the other failure dialogs.
                if (e.State == CommunicationTaskState.Failed)
                    ShowTransferFailed(TextsIde.TransferAborted, e.Message);
            }
        }

        /// <summary>
        /// Prepares and runs the post transfer commands.
        /// </summary>
        private void PrepareAndRunPostTransferCommands()
        {
            //// Add the all the deployment commands to the queue.
            m_TransferCommandsQueue = new Queue<TransferDeploymentCommand>();
            m_ExecutedTransferCommandsQueue = new Queue<TransferDeploymentCommand>();
            foreach (var transferDeploymentCommand in PostTransferCommands)
            {
                m_TransferCommandsQueue.Enqueue(transferDeploymentCommand);
            }

            // The status names the phase until a command with its own display text replaces it.
            Status = TextsIde.ExecutingPostTransferCommands;
            // The mode is set before the first command so that completion handlers route back to
            // RunNextPostTransferCommand.
            m_TransferMode = TransferMode.PostTransferProcessing;

            // Continue to the first command
            RunNextPostTransferCommand();
        }

        /// <summary>
        /// Runs the next post command. When the queue is empty, the session ends without a project
        /// start if any executed command carried a "finished" argument, and with a project start
        /// otherwise.
        /// </summary>
        private void RunNextPostTransferCommand()
        {
            if (m_TransferCommandsQueue.Count == 0)
            {
                bool executedCommandsContainsFinnish = false;

                foreach (TransferDeploymentCommand transferDeploymentCommand in m_ExecutedTransferCommandsQueue)
                {
                    // This is a case-sensitive substring test on the arguments, and both spellings
                    // count.
                    if (transferDeploymentCommand.Arguments.Contains("finished") || transferDeploymentCommand.Arguments.Contains("finnished"))
                    {
                        executedCommandsContainsFinnish = true;
                        break;
                    }
                }
                m_ExecutedTransferCommandsQueue.Clear();

                // Such a command is taken to leave the project as it wants it, so the session ends
                // here without a project start.
                if (executedCommandsContainsFinnish)
                {
                    FireTransferFinnished();
                    return;
                }

                // Restart target if finnished was not found
                SendStartProject();
                return;
            }

            ExecuteNextTransferCommandInQueue();
        }

        /// <summary>
        /// This method is used to start project.
        /// </summary>
        protected void SendStartProject()
        {
            // The executable path is empty in upload mode or after any failure or abort in the
            // session.
            string projectFile = GetProjectFile();

            // A task that is queued after a cancel is aborted rather than started.
            ICommunicationTask communicationTask = new StartTargetProject(Address, projectFile, m_UnicodeProjectFileName, IsTargetWindowsCE, m_UdpSendPort, 40000, 180000);

            communicationTask.CommunicationTaskFinnished += this.OnStartTargetProjectFinnished;
            StartCommunicationTask(communicationTask);
        }

        /// <summary>
        /// Chooses the executable to launch. Upload sessions and sessions holding a Failed or Abort
        /// flag get an empty name; all others get the project executable path.
        /// </summary>
        private string GetProjectFile()
        {
            string projectFile = string.Empty;

            if (m_TransferMode == TransferMode.UploadFile)
                projectFile = string.Empty;
            else if ((m_SessionTaskState.HasFlag(CommunicationTaskState.Abort) || 
                    m_SessionTaskState.HasFlag(CommunicationTaskState.Failed)))
                projectFile = string.Empty;
            else
                projectFile = GetProjectExecutableNameAndPath();

            return projectFile;
        }

        /// <summary>
        /// Starting the project is the last step of most chains, so TransferFinished is always
        /// raised here. A dialog follows only for a failure.
        /// </summary>
        protected virtual void OnStartTargetProjectFinnished(object sender, CommunicationTaskFinnishedEventArgs e)
        {
            StopCommunicationTask(sender as ICommunicationTask, e.State);

            // Raised before any dialog, so listeners see the outcome at once.
            FireTransferFinnished();

            if (e.State == CommunicationTaskState.Failed || e.State == CommunicationTaskState.Abort)
            {
                if (e.State == CommunicationTaskState.Failed)
                    ShowTransferFailed(TextsIde.TransferFailed, e.Message);
            }
        }

        /// <summary>
        /// Before a reboot on Windows XP or older, it finds the adapter whose DHCP server address
        /// equals the target address. CheckAndRenewConnection can then renew that adapter's lease.
        /// </summary>
        private void GetInterfaceName(object sender)
        {
            // Cleared first, so a name from an earlier reboot is never reused.
            m_InterfaceName = null;
            if (sender == null)
                return;

            // The major version must be at most OsMajorVersionXP for the lookup to run.
            if (System.Environment.OSVersion.Version.Major > OsMajorVersionXP)
                return; // Only use this on Windows XP or older operativ systems

            try
            {
                // A target address that is not a literal IP makes Parse throw, and the empty catch
                // leaves the name null.
                IPAddress ipAddress = IPAddress.Parse((sender as ICommunicationTask).Address);

                NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
                foreach (NetworkInterface adapter in nics)
                {
                    IPInterfaceProperties properties = adapter.GetIPProperties();
                    // The target's address is compared with each adapter's DHCP server addresses,
                    // and the first adapter that matches wins.
                    foreach (IPAddress gatewayAddress in properties.DhcpServerAddresses)
                    {
                        if (gatewayAddress.Equals(ipAddress))
                        {
                            m_InterfaceName = adapter.Name;
                            return;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// This method is used to reboot a target, start project after reboot is default behaviour and can be changed with parameter.
        /// startProjectAfterReboot is false will send a command to the target that it shoud not restart.
        /// </summary>
        /// <param name="startProjectAfterReboot"> True if starting the project after reboot is required.</param>
        protected void RebootTarget(bool startProjectAfterReboot = true, int ackTimeout = 3000, int timeout = 600000, int getIpTimer = 5000)
        {
            // The task receives a flag that is true for non-CE targets, together with the listen
            // port for the reboot and the three timeouts.
            ICommunicationTask communicationTask = new RebootTarget(Address, startProjectAfterReboot, !IsTargetWindowsCE, m_UdpSendPort, m_RebootTargetListenPort, ackTimeout, timeout, getIpTimer);
            communicationTask.CommunicationTaskFinnished += OnRebootTargetFinnished;
            StartCommunicationTask(communicationTask);
            // The lookup runs after the task is queued and uses the task's address.
            GetInterfaceName(communicationTask);
        }

        /// <summary>
        /// On success the connection is checked, and the chain goes on according to the mode. A
        /// failure or abort restarts the project.
        /// </summary>
        protected virtual void OnRebootTargetFinnished(object sender, CommunicationTaskFinnishedEventArgs e)
        {
            StopCommunicationTask(sender as ICommunicationTask, e.State);

            // An abort is treated like a failure here: the status shows the failure text and the
            // project is started.
            if (e.State == CommunicationTaskState.Failed || e.State == CommunicationTaskState.Abort)
            {
                Status = TextsIde.TransferFailed;
                SendStartProject();
                return;
            }

            // In upload mode nothing follows a successful reboot.
            if (e.State == CommunicationTaskState.Success)
            {
                // This may block while pinging and renewing the adapter before the next step is
                // queued.
                CheckAndRenewConnection(sender);
                if (m_TransferMode == TransferMode.PreTransferProcessing)
                    RunNextPreTransferCommand();
                else if (m_TransferMode == TransferMode.PostTransferProcessing)
                    RunNextPostTransferCommand();
                else if (m_TransferMode == TransferMode.DownloadProject)
                    // Send start project only if its a project transfer
                    SendStartProject();
            }
        }

        /// <summary>
        /// On Windows XP or older, after a reboot, it pings the target and renews the recorded
        /// adapter's lease when the ping fails.
        /// </summary>
        private void CheckAndRenewConnection(object sender)
        {
            // Without a recorded adapter name there is nothing to renew.
            if (sender == null || m_InterfaceName == null)
                return;

            if (System.Environment.OSVersion.Version.Major > OsMajorVersionXP)
                return; // Only use this on Windows XP or older operativ systems

            var address = (sender as ICommunicationTask).Address;
            try
            {
                Ping pingSender = new Ping();
                // Ping.Send blocks until a reply arrives or the default timeout passes; any
                // exception is swallowed below.
                PingReply reply = pingSender.Send(address);

                if (reply.Status != IPStatus.Success)
                {
                    // Quotes are stripped from the adapter name before it is wrapped in quotes.
                    // For example, Local Area Connection gives /renew "Local Area Connection".
                    var args = "/renew \"" + m_InterfaceName.Replace("\"", string.Empty) + "\"";
                    ProcessStartInfo info = new ProcessStartInfo("ipconfig", args);
                    info.UseShellExecute = false;
                    info.CreateNoWindow = true;
                    var p = Process.Start(info);
                    // Blocks until ipconfig exits, so the reboot handler only goes on after the
                    // renewal.
                    p.WaitForExit();
                }
            }
            catch (Exception)
            {

            }
        }

        private void SetTargetIP(TargetDescription.TerminalInfo terminalInfo)
        {
            // Sends the settings with listen port 9996 and a 10000 ms timeout, both fixed here.
            ICommunicationTask communicationTask = new SetTargetIPSettings(Address, terminalInfo, m_UdpSendPort, 9996, 10000);
            communicationTask.CommunicationTaskFinnished += OnSetTargetIPSettingsFinnished;
            StartCommunicationTask(communicationTask);
        }

        /// <summary>
        /// On success the address the terminal now uses is taken over. TransferFinished is raised
        /// whatever the outcome.
        /// </summary>
        private void OnSetTargetIPSettingsFinnished(object sender, CommunicationTaskFinnishedEventArgs e)
        {
            var communicationTask = sender as ICommunicationTask;
            StopCommunicationTask(communicationTask, e.State);

            if (e.State == CommunicationTaskState.Success)
            {
                TargetDescription.TerminalInfo terminalInfo = communicationTask.Result as TargetDescription.TerminalInfo;
                // The result must be a TerminalInfo; the Address setter raises PropertyChanged
                // only when the address really changed.
                Address = terminalInfo.IpAddress;
            }
            else
            {

                if (e.State == CommunicationTaskState.Failed)
                    ShowTransferFailed(TextsIde.ProjectTransfer_TargetSettings, TextsIde.ProjectTransfer_FailedToApplySettings);
            }

            // Raised last, after any error dialog has been closed.
            FireTransferFinnished();
        }

        /// <summary>
        /// Mirrors the running task's status text into Status, which raises PropertyChanged.
        /// </summary>
        private void OnStatusChanged(object sender, EventArgs e)
        {
            var communicationTask = sender as ICommunicationTask;
            if (communicationTask != null)
            {
                Status = communicationTask.Status;
            }
        }

        /// <summary>
        /// Mirrors the running task's progress into ProgressPercent.
        /// </summary>
        private void OnProgressPercentChanged(object sender, EventArgs e)
        {
            var communicationTask = sender as ICommunicationTask;
            if (communicationTask != null)
            {
                ProgressPercent = communicationTask.ProgressPercent;
            }
        }

        /// <summary>
        /// Starts or aborts a task on the thread pool and makes it the active task. Once a cancel
        /// is pending, abortable tasks are aborted instead of started.
        /// </summary>
        private void StartCommunicationTask(ICommunicationTask communicationTask)
        {
            // Only the move from Idle to Busy is made here, so consecutive tasks do not raise
            // PropertyChanged again.
            if (TransferState == TransferState.Idle)
                TransferState = TransferState.Busy;

            // The events are hooked before the task is queued, so no status or progress change is
            // missed.
            HookCommunicationTaskEvents(ref communicationTask);
            m_ActiveCommunicationTask = communicationTask;
            // A task marked ShouldNotBeAborted still starts after a cancel.
            if (AbortPendingCommunicationTasks && !communicationTask.ShouldNotBeAborted)
                ThreadPoolHelperCF.QueueUserWorkItem(communicationTask, x => x.Abort());
            else
                ThreadPoolHelperCF.QueueUserWorkItem(communicationTask, x => x.Start());
        }

        /// <summary>
        /// Called first in every finished handler. It records the outcome, frees the active-task
        /// slot, and stops and disposes the task.
        /// </summary>
        protected void StopCommunicationTask(ICommunicationTask communicationTask, CommunicationTaskState taskState)
        {
            // Flags only accumulate. For example, Success and then Failed leave both flags set
            // until a Begin method resets the state.
            m_SessionTaskState |= taskState;
            m_ActiveCommunicationTask = null;
            if (communicationTask != null)
            {
                communicationTask.Stop();
                communicationTask.Dispose();
            }
        }

        /// <summary>
        /// Used by Cancel. Tasks marked ShouldNotBeAborted are neither aborted nor disposed,
        /// although the active-task slot is cleared.
        /// </summary>
        protected void AbortCommunicationTask(ICommunicationTask communicationTask)
        {
            m_ActiveCommunicationTask = null;
            if (communicationTask != null)
            {
                if (!communicationTask.ShouldNotBeAborted)
                {
                    communicationTask.Abort();
                    communicationTask.Dispose();
                }
            }
        }

        /// <summary>
        /// The handlers are never unhooked; the task is disposed in StopCommunicationTask or
        /// AbortCommunicationTask.
        /// </summary>
        private void HookCommunicationTaskEvents(ref ICommunicationTask communicationTask)
        {
            communicationTask.StatusChanged += OnStatusChanged;
            communicationTask.ProgressPercentChanged += OnProgressPercentChanged;
        }


        /// <summary>
        /// Shows the message with the header as caption, using the service when there is one.
        /// </summary>
        protected virtual void ShowTransferFailed(string header, string message)
        {
            if (MessageBoxService != null)
                MessageBoxService.Show(message, header, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            else
                MessageBox.Show(message, header, MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }

        /// <summary>
        /// Runs the next queued command on the Init dispatcher and waits for it there. Every branch
        /// either starts a task or a timer whose handler continues the queue, or raises
        /// m_WaitFinished at once.
        /// </summary>
        private void ExecuteNextTransferCommandInQueue()
        {
            m_Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                // The caller checks that the queue is not empty; Dequeue on an empty queue throws
                // InvalidOperationException.
                TransferDeploymentCommand transferDeploymentCommand = m_TransferCommandsQueue.Dequeue();
                // Recorded before it runs, so RunNextPostTransferCommand also sees commands whose
                // task failed.
                m_ExecutedTransferCommandsQueue.Enqueue(transferDeploymentCommand);

                switch (transferDeploymentCommand.CommandType.TransferCommand)
                {
                    case TransferCommandTypeEnum.Restart:
                        {
                            // Only a "true" argument in any case restarts the project after the
                            // reboot. An empty argument or any other text leaves it stopped.
                            bool startProjectAfterReboot = false;
                            if (!string.IsNullOrEmpty(transferDeploymentCommand.Arguments))
                            {
                                try
                                {
                                    // TryParse does not throw; unparsable text leaves the value
                                    // false.
                                    Boolean.TryParse(transferDeploymentCommand.Arguments, out startProjectAfterReboot);
                                }
                                catch (Exception) { startProjectAfterReboot = false; }
                            }

                            // The status is set after the task is queued, so the display text may
                            // replace a status the task reported right away.
                            RebootTarget(startProjectAfterReboot, 3000, 600000, 5000);
                            if (!string.IsNullOrEmpty(transferDeploymentCommand.DisplayText))
                                Status = transferDeploymentCommand.DisplayText;
                            break;
                        }
                    case TransferCommandTypeEnum.Wait:
                        {
                            // The argument is the wait in whole seconds.
                            string waitTime = transferDeploymentCommand.Arguments;
                            try
                            {
                                // int.Parse throws on empty or non-numeric text, which the catch
                                // turns into an immediate end of the wait.
                                m_WaitSecondsLeft = int.Parse(waitTime);
                                m_WaitSeconds = m_WaitSecondsLeft;

                                if (!string.IsNullOrEmpty(transferDeploymentCommand.DisplayText))
                                    Status = transferDeploymentCommand.DisplayText;
                                else
                                    Status = string.Format(TextsIde.WaitingSecondsFormatString, m_WaitSecondsLeft);

                                ProgressPercent = 0;

                                // The single-argument Timer constructor passes the timer itself as
                                // its state, and OnWaitTimerTick uses that to dispose it.
                                System.Threading.Timer timer = new System.Threading.Timer(OnWaitTimerTick);
                                // The first tick comes after one second and the next ones every
                                // second; nothing else holds the timer, and the last tick disposes
                                // it.
                                timer.Change(1000, 1000);
                            }
                            catch (Exception)
                            {
                                // A wait time that is not a number waits no time, so the queue
                                // goes on.
                                if (m_WaitFinished != null)
                                    m_WaitFinished(this, EventArgs.Empty);
                            }
                            break;
                        }
                    case TransferCommandTypeEnum.CustomProgram:
                        {
                            // A custom program also uses the project executable path.
                            ExecuteOnTarget(transferDeploymentCommand);
                            break;
                        }
                }
            }));
        }

        /// <summary>
        /// Runs one custom command on the target; the port and timeouts can be overridden by
        /// callers.
        /// </summary>
        protected void ExecuteOnTarget(TransferDeploymentCommand transferDeploymentCommand, int listenPort = 9996, int ackTimeout = 3000, int timeOut = 600000)
        {
            // The current executable path is passed along with the command.
            ICommunicationTask communicationTask = new ExecuteOnTarget(Address, transferDeploymentCommand, GetProjectExecutableNameAndPath(), m_UdpSendPort, listenPort, ackTimeout, timeOut);
            communicationTask.CommunicationTaskFinnished += OnExecuteOnTargetFinnished;
            StartCommunicationTask(communicationTask);
        }

        /// <summary>
        /// Success goes on in the current phase. A failure or abort ends the queue and starts the
        /// project, and any other state does nothing.
        /// </summary>
        protected virtual void OnExecuteOnTargetFinnished(object sender, CommunicationTaskFinnishedEventArgs e)
        {
            StopCommunicationTask(sender as ICommunicationTask, e.State);

            if (e.State == CommunicationTaskState.Success)
            {
                // Commands only chain during pre or post processing.
                if (m_TransferMode == TransferMode.PreTransferProcessing)
                    RunNextPreTransferCommand();
                else if (m_TransferMode == TransferMode.PostTransferProcessing)
                    RunNextPostTransferCommand();
            }
            else if (e.State == CommunicationTaskState.Failed || e.State == CommunicationTaskState.Abort)
            {
                Status = TextsIde.TransferFailed;
                // A failed or aborted custom program ends the command queue and starts the
                // project, which finishes the transfer.
                SendStartProject();
            }
        }

        /// <summary>
        /// Counts down once per second on the dispatcher. It raises progress and signals the end
        /// one tick after the count reaches zero.
        /// </summary>
        private void OnWaitTimerTick(object state)
        {
            m_Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                // If timer should be finished
                if (m_WaitSecondsLeft <= 0)
                {
                    // Reached at the tick after the count hit zero. A 3 second wait gives 33, 66
                    // and 100 percent, then finishes on the fourth tick; a wait of zero or less
                    // finishes on the first tick.
                    var timer = (System.Threading.Timer)state;
                    timer.Dispose();
                    if (m_WaitFinished != null)
                        m_WaitFinished(this, EventArgs.Empty);

                    return;
                }

                // m_WaitSeconds is above zero here, because a zero or negative wait ended above,
                // so the division below is safe.
                m_WaitSecondsLeft--;
                // For a 4 second wait with 1 second left, 3 seconds are done, giving (3 / 4) * 100
                // = 75 percent.
                int secondsComplete = m_WaitSeconds - m_WaitSecondsLeft;

                if (secondsComplete == 0)
                {
                    ProgressPercent = 100;
                    return;
                }

                // Calc percent left
                ProgressPercent = (int)(((double)secondsComplete / (double)m_WaitSeconds) * 100);
                return;
            }));
        }

        /// <summary>
        /// Continues the command queue of the current phase after a wait; in any other mode nothing
        /// happens.
        /// </summary>
        private void OnWaitFinished(object sender, EventArgs e)
        {
            m_Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                // The mode still says which phase the wait belongs to, because it only changes
                // when a phase starts.
                switch (m_TransferMode)
                {
                    case TransferMode.PreTransferProcessing:
                        RunNextPreTransferCommand();
                        break;

                    case TransferMode.PostTransferProcessing:
                        RunNextPostTransferCommand();
                        break;
                }
            }));
        }

        #endregion Project Transfer Methods

        /// <summary>
        /// Reads and writes go through a lock, since Cancel and the task handlers may run on
        /// different threads.
        /// </summary>
        private bool AbortPendingCommunicationTasks
        {
            get
            {
                lock (m_AbortPendingCommunicationTasksSyncObject)
                {
                    return m_AbortPendingCommunicationTasks;
                }
            }
            set
            {
                lock (m_AbortPendingCommunicationTasksSyncObject)
                {
                    m_AbortPendingCommunicationTasks = value;
                }
            }
        }

        /// <summary>
        /// Adds a Folder node with the target path as its Name under the GetFileTimeCollection
        /// command, so the terminal can report times for that folder.
        /// </summary>
        protected static XmlElement AddDirectoryInfo(CommandParser
 commandParser, string targetPath)
        {
            return commandParser.AddNode(CommandEnum.GetFileTimeCollection.ToString(), "Name", CommandEnum.GetFileTimeCollection.ToString(), "Folder", "Name", targetPath, false);
        }

        /// <summary>
        /// Looks up a Folder node by its Name attribute in the terminal's last reply; null when the
        /// terminal did not report it.
        /// </summary>
        protected XmlElement GetFolderElement(string targetPath)
        {
            return m_TerminalInfo.GetNode("Folder", "Name", targetPath, false);
        }

        /// <summary>
        /// Returns the part of the path between rootPath and the file name, or the part after
        /// rootPath for a folder. Only lengths are used, so the path must start with rootPath
        /// followed by one separator.
        /// </summary>
        private static string GetRelativeFolderPath(string path, string rootPath, bool isPathWithFile)
        {
            int relativeFilePartLength = 0;
            if (isPathWithFile)
            {
                // The two subtracted characters are the separator after the root and the separator
                // before the file name. For c:\out\sub\a.txt (16) with root C:\Out (6) that gives
                // 16-6-5-2 = 3, which is "sub".
                relativeFilePartLength = path.Length - rootPath.Length - Path.GetFileName(path).Length - 2;
            }
            else
            {
                // For a folder only the separator after the root is subtracted. For
                // \FlashDrive\Project\Sub (23) with root \FlashDrive\Project (19) that gives 3,
                // which is "Sub".
                relativeFilePartLength = path.Length - rootPath.Length - 1;
            }

            // A file directly in the root gives a negative length, for example 12-6-5-2 = -1 for
            // c:\out\a.txt, so the result is empty.
            if (relativeFilePartLength <= 0)
            {
                return string.Empty;
            }

            char[] relativeFilePartAsChars = new char[relativeFilePartLength];

            // The copy starts after the root and its separator.
            path.CopyTo(rootPath.Length + 1, relativeFilePartAsChars, 0, relativeFilePartLength);

            return new string(relativeFilePartAsChars);
        }

        /// <summary>
        /// The folder of a PC file relative to OutputPath, keeping the case of the file path.
        /// </summary>
        protected string GetRelativeFolderPathToPCFile(string filePath)
        {
            return GetRelativeFolderPath(filePath, OutputPath, true);
        }

        /// <summary>
        /// The folder of a terminal folder relative to ServerProjectPath.
        /// </summary>
        private string GetRelativeFolderPathToServerFolder(string folderPath)
        {
            return GetRelativeFolderPath(folderPath, ServerProjectPath, false);
        }

        /// <summary>
        /// Adds a File node named with the lower-case bare file name under the given folder node.
        /// </summary>
        private static void AddFileElement(CommandParser commandParser, XmlElement folderElement, string lowerCaseFileName)
        {
            commandParser.AddNode(folderElement, "File", "Name", lowerCaseFileName, false);
        }

        /// <summary>
        /// Reads the address from the stored socket client settings. An empty string comes back
        /// when the service or the settings are missing.
        /// </summary>
        private string TryGetAddressFromSocketClientSettings()
        {
            // With no settings service, Address stays empty until a caller sets it.
            if (FileSettingsService == null)
                return string.Empty;
                
            SocketClientSettings socketClientSettings = FileSettingsService.LoadUserSettings<SocketClientSettings>();
            if (socketClientSettings == null)
                return string.Empty;

            return socketClientSettings.Address;
        }

        /// <summary>
        /// Builds the executable path on the target from the part of ProjectExecutableName before
        /// its first dot plus ".exe". For example, My.App.exe becomes My.exe and Project1 becomes
        /// Project1.exe.
        /// </summary>
        protected virtual string GetProjectExecutableNameAndPath()
        {
            if (!TransferSettings.ContainsKey("ProjectExecutableName"))
                return string.Empty;

            // Only the first dot-separated part is used, so everything from the first dot onward
            // is replaced.
            string[] projectExeName = TransferSettings["ProjectExecutableName"].Split(new[] { '.' });
            string projectExeNameWithFileExt = string.Format("{0}.exe", projectExeName[0]);

            // The path is under TargetPath, so it follows the terminal type and the memory card
            // setting.
            return Path.Combine(TargetPath, projectExeNameWithFileExt);
        }

        #region IME detection for older machines

        /// <summary>
        /// Determines whether the current panel's IME (if any) corresponds to the project's keyboard layout.
        /// This method is used to decide whether a restart is required.
        /// </summary>
        /// <returns>true if there are no preloaded IMEs on the panel versus the project</returns>
        protected virtual bool IsImeForDefaultLanguageActiveOnPanel()
        {
            // if there is no ime on the panel, we're safe
            if (string.IsNullOrEmpty(m_TerminalInfo.TerminalInfo.ActiveIME)) return true;

            // if both are in the form "codepage (language name)", we can check directly
            if (!KeyboardLayoutHasIme && m_TerminalInfo.TerminalInfo.ActiveIME == "No preloaded IME")
                return true;

            // Otherwise the project HKL must equal the panel's active IME, ignoring case; an empty
            // HKL never matches a non-empty IME.
            bool sameIme = string.Compare(KeyboardLayoutHkl, m_TerminalInfo.TerminalInfo.ActiveIME, true) == 0;
            return sameIme;
        }

        #endregion IME detection for older machines

        /// <summary>
        /// Ends a session. TransferState returns to Idle, and listeners learn whether the session
        /// avoided every failure and abort.
        /// </summary>
        private void FireTransferFinnished()
        {
            // Idle is set before listeners run, so a listener can start a new transfer at once.
            TransferState = TransferState.Idle;
            // Success means neither the Failed nor the Abort flag was OR-ed in since the last
            // reset; an invalid target counts as aborted.
            bool isSuccessful = !m_SessionTaskState.HasFlag(CommunicationTaskState.Failed) && !m_SessionTaskState.HasFlag(CommunicationTaskState.Abort);

            if (m_TransferFinished != null)
                m_TransferFinished(this, new TransferFinishedEvent(isSuccessful));
        }

        /// <summary>
        /// Raises PropertyChanged with this object as sender, on the thread of the caller.
        /// </summary>
        private void FirePropertyChanged(string propertyName)
        {
            if (m_PropertyChanged == null)
                return;

            m_PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raises the event with a null sender; a null argument means the backup failed.
        /// </summary>
        protected virtual void FireFileReceived(MessageEventArgs e)
        {
            if (m_FileReceived != null)
                m_FileReceived(null, e);
        }

        #endregion Private methods

        #region IDisposable implementation

        /// <summary>
        /// IDisposable.Dispose forwards to the protected Dispose, which only removes the wait
        /// handler.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Peldevio.Common.Rules", "N2000:SuppressExplicitInterfaceImplementationRule", Justification="For IDisposable")]
        void IDisposable.Dispose()
        {
            Dispose();
        }

        #endregion IDisposable implementation

        #region Explicit electric boogaloory

        /// <summary>
        /// The explicit interface members below only forward to the protected members, so
        /// subclasses change behaviour by overriding those.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Peldevio.Common.Rules", "N2000:SuppressExplicitInterfaceImplementationRule", Justification = "For the interface")]
        [DebuggerStepThrough]
        void IProjectTransfer.BeginSendProject()
        {
            BeginSendProject();
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Peldevio.Common.Rules", "N2000:SuppressExplicitInterfaceImplementationRule", Justification = "For the interface")]
        void IProjectTransfer.BeginTransferFileFromPanel(string fileName, bool restartProgramOnTransfer)
        {
            BeginTransferFileFromPanel(fileName, restartProgramOnTransfer);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Peldevio.Common.Rules", "N2000:SuppressExplicitInterfaceImplementationRule", Justification = "For the interface")]
        void IProjectTransfer.SetTargetIPSettings(object terminalInfo)
        {
            // An argument that is not a TerminalInfo becomes null. SetTargetIPSettings then only
            // resets the session and returns without any task.
            SetTargetIPSettings(terminalInfo as TargetDescription.TerminalInfo);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Peldevio.Common.Rules", "N2000:SuppressExplicitInterfaceImplementationRule", Justification = "For the interface")]
        bool IProjectTransfer.IncludeCompressedProject
        {
            [DebuggerStepThrough]
            get
            {
                return IncludeCompressedProject;
            }
            [DebuggerStepThrough]
            set
            {
                IncludeCompressedProject = value;
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Peldevio.Common.Rules", "N2000:SuppressExplicitInterfaceImplementationRule", Justification = "For the interface")]
        string IProjectTransfer.CompressedProjectPassword
        {
            [DebuggerStepThrough]
            get 
            { 
                return CompressedProjectPassword;
            }
            [DebuggerStepThrough]
            set 
            { 
                CompressedProjectPassword = value;
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Peldevio.Common.Rules", "N2000:SuppressExplicitInterfaceImplementationRule", Justification = "For the interface")]
        string IProjectTransfer.Address
        {
            [DebuggerStepThrough]
            get
            {
                return Address;
            }
            [DebuggerStepThrough]
            set
            {
                Address = value;
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Peldevio.Common.Rules", "N2000:SuppressExplicitInterfaceImplementationRule", Justification = "For the interface")]
        string IProjectTransfer.Status
        {
            [DebuggerStepThrough]
            get
            {
                return Status;
            }
            [DebuggerStepThrough]
            set
            {
                Status = value;
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Peldevio.Common.Rules", "N2000:SuppressExplicitInterfaceImplementationRule", Justification = "For the interface")]
        int IProjectTransfer.ProgressPercent
        {
            [DebuggerStepThrough]
            get
            {
                return ProgressPercent;
            }
            [DebuggerStepThrough]
            set
            {
                ProgressPercent = value;
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Peldevio.Common.Rules", "N2000:SuppressExplicitInterfaceImplementationRule", Justification = "For the interface")]
        string IProjectTransfer.OutputPath
        {
            [DebuggerStepThrough]
            get
            {
                return OutputPath;
            }
            [DebuggerStepThrough]
            set
            {
                OutputPath = value;
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Peldevio.Common.Rules", "N2000:SuppressExplicitInterfaceImplementationRule", Justification = "For the interface")]
        TransferState IProjectTransfer.TransferState
        {
            [DebuggerStepThrough]
            get
            {
                return TransferState;
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Peldevio.Common.Rules", "N2000:SuppressExplicitInterfaceImplementationRule", Justification = "For the interface")]
        [DebuggerStepThrough]
        void IProjectTransfer.Cancel(string reason)
        {
            Cancel(reason);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Peldevio.Common.Rules", "N2000:SuppressExplicitInterfaceImplementationRule", Justification = "For the interface")]
        [DebuggerStepThrough]
        void IProjectTransfer.Close()
        {
            Close();
        }

        #endregion // Explicit electric boogaloory
    }
}
