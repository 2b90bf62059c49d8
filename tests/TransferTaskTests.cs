/*
 * Runs each transfer task against a local terminal simulation rooted in a temporary folder. Each
 * test checks both the task's reported state and what the terminal did: a server started or
 * stopped, files deleted or written, settings applied, a program started, or a reboot counted. A
 * new Terminal is built for each test and disposed afterwards. Tasks start on a thread-pool thread
 * and are awaited through their finished event. Terminal.Requests records each request as
 * key-value pairs, so the tests can check what a task sent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml;
using CommunicationServer.Interfaces;
using CommunicationServer.Interfaces.Events;
using CommunicationServer.Protocols;
using Peldevio.ApplicationFramework.Interfaces;
using Peldevio.ApplicationFramework.Transfer;
using Peldevio.ApplicationFramework.Transfer.Transfer.CommunicationTasks;
using TerminalStandIn;
using Xunit;
using TargetInfo = Peldevio.ApplicationFramework.Transfer.TargetDescription.TerminalInfo;

namespace Enterprise.Tests
{
    // The tasks as ProjectTransfer creates them, against the terminal stand-in on this machine
    // (UDP requests to 19999, replies to the tasks' port 9996, transfer connection on 19994).
    public class TransferTaskTests : IDisposable
    {
        private const string Address = "127.0.0.1";
        /// <summary>
        /// The ports are fixed, so each test's terminal must be disposed before the next one is
        /// built; xUnit runs the tests of one class one after another.
        /// </summary>
        private const int UdpPort = 19999, ReplyPort = 9996, TcpPort = 19994;
        private readonly string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly Terminal terminal;

        public TransferTaskTests()
        {
            // Each test gets its own terminal over its own random root folder, and Dispose
            // releases it so the next test can use the same ports.
            terminal = new Terminal(root, UdpPort, ReplyPort, TcpPort);
        }

        public void Dispose()
        {
            terminal.Dispose();
        }

        /// <summary>
        /// Subscribes before starting, so a task that finishes at once still signals. Start runs on
        /// a pool thread while the test thread waits at most 20 seconds. Result is read before the
        /// task is stopped and disposed. The finished arguments are returned for their State and
        /// Message.
        /// </summary>
        private static CommunicationTaskFinnishedEventArgs Run(ICommunicationTask task, out object result)
        {
            CommunicationTaskFinnishedEventArgs finished = null;
            ManualResetEvent done = new ManualResetEvent(false);
            task.CommunicationTaskFinnished += (sender, e) => { finished = e; done.Set(); };
            ThreadPool.QueueUserWorkItem(state => task.Start());
            Assert.True(done.WaitOne(20000), "the task did not finish");
            result = task.Result;
            task.Stop();
            task.Dispose();
            return finished;
        }

        /// <summary>
        /// Overload for tasks whose result the test does not need.
        /// </summary>
        private static CommunicationTaskFinnishedEventArgs Run(ICommunicationTask task)
        {
            object result;
            return Run(task, out result);
        }

        /// <summary>
        /// Reads under a lock on the list itself, so a request added at the same moment is not half
        /// seen. An empty list would make the index -1.
        /// </summary>
        private Dictionary<string, string> LastRequest()
        {
            lock (terminal.Requests)
            {
                return terminal.Requests[terminal.Requests.Count - 1];
            }
        }

        [Fact]
        public void CommunicationServerActionStartsAndStopsTheServerAndReportsAFailure()
        {
            Assert.Equal(CommunicationTaskState.Success, Run(new CommunicationServerAction(Address, CommunicationServerActionEnum.StartCommunicationServer, UdpPort, -1, 5000)).State);
            Assert.True(terminal.CommunicationServerRunning);
            Assert.Equal(CommunicationTaskState.Success, Run(new CommunicationServerAction(Address, CommunicationServerActionEnum.StopCommunicationServer, UdpPort, -1, 5000)).State);
            Assert.False(terminal.CommunicationServerRunning);

            // FailingRequests holds lower-case request names that the terminal answers with an
            // error; a failed start must leave the server stopped.
            terminal.FailingRequests.Add("startcommunicationserver");
            CommunicationTaskFinnishedEventArgs failed = Run(new CommunicationServerAction(Address, CommunicationServerActionEnum.StartCommunicationServer, UdpPort, -1, 5000));
            Assert.Equal(CommunicationTaskState.Failed, failed.State);
            Assert.False(terminal.CommunicationServerRunning);
        }

        [Fact]
        public void GetTargetInfoReturnsTheTerminalsDescription()
        {
            terminal.BrandId = "42";
            terminal.ProjectGuid = "guid-1";
            terminal.InstalledCabs.Add("fonts");
            Directory.CreateDirectory(terminal.LocalPath(@"\FlashDrive\Project"));
            File.WriteAllText(terminal.LocalPath(@"\FlashDrive\Project\Main.exe"), "exe");
            // GetTargetInfo connects on the TCP port, so the terminal is first set into transfer
            // state over UDP. The last test shows that this also starts its communication server.
            Assert.Equal(CommunicationTaskState.Success, Run(new SetTargetInTransferState(Address, UdpPort, false, string.Empty, 3000, 3000, 5000)).State);

            object result;
            Assert.Equal(CommunicationTaskState.Success, Run(new GetTargetInfo(Address, TcpPort, 10000), out result).State);
            CommandParser info = (CommandParser)result;
            Assert.Equal("42", info.TerminalInfo.TerminalBrandID);
            Assert.Equal("guid-1", info.TerminalInfo.FlashDriveProjectGuid);
            Assert.Equal(new[] { "fonts" }, info.TerminalInfo.InstalledCabs);
            // The file's Date is looked up by its lower-case name; a non-empty value shows the
            // listing came from the terminal's own folder.
            XmlElement folder = info.GetNode("Folder", "Name", @"\FlashDrive\Project\", false);
            Assert.NotEqual("", info.GetNodeAttribute(folder, "File", "Name", "main.exe", "Date"));
        }

        [Fact]
        public void PrepareAndTransferDeliverTheProjectFilesThatTheTerminalThenHolds()
        {
            // old.txt is on the terminal but missing from the list sent to
            // PrepareTargetForProject, while keep.txt is on it. Preparation is expected to delete
            // only the unlisted file, and the transfer leaves keep.txt as it was.
            Directory.CreateDirectory(terminal.LocalPath(@"\FlashDrive\Project"));
            File.WriteAllText(terminal.LocalPath(@"\FlashDrive\Project\old.txt"), "old");
            File.WriteAllText(terminal.LocalPath(@"\FlashDrive\Project\keep.txt"), "keep");
            string output = Path.Combine(root, "output");
            Directory.CreateDirectory(Path.Combine(output, "Sub"));
            File.WriteAllText(Path.Combine(output, "Main.exe"), "main");
            File.WriteAllText(Path.Combine(output, "Sub", "data.txt"), "data");
            Run(new CommunicationServerAction(Address, CommunicationServerActionEnum.StartCommunicationServer, UdpPort, -1, 5000));

            CommandParser list = new CommandParser { CommandType = CommandTypes.Request };
            list.AddCommand(CommandEnum.GetFileTimeCollection, CommandDataType.Unknown, "Name", CommandEnum.GetFileTimeCollection.ToString());
            XmlElement folder = list.AddNode(CommandEnum.GetFileTimeCollection.ToString(), "Name", CommandEnum.GetFileTimeCollection.ToString(), "Folder", "Name", @"\FlashDrive\Project\", false);
            list.AddNode(folder, "File", "Name", "keep.txt", false);
            Assert.Equal(CommunicationTaskState.Success, Run(new PrepareTargetForProject(Address, list.GetCommandDocument(), TcpPort, 10000)).State);
            Assert.False(File.Exists(terminal.LocalPath(@"\FlashDrive\Project\old.txt")));

            // TransferProjectFiles takes the queue by reference, and an empty queue afterwards
            // shows that both files were taken. Paths relative to output become paths under the
            // target folder, including Sub.
            Queue<string> files = new Queue<string>(new[] { Path.Combine(output, "Main.exe"), Path.Combine(output, "Sub", "data.txt") });
            Assert.Equal(CommunicationTaskState.Success, Run(new TransferProjectFiles(Address, ref files, output, @"\FlashDrive\Project\", TcpPort, 10000)).State);
            Assert.Equal("main", File.ReadAllText(terminal.LocalPath(@"\FlashDrive\Project\Main.exe")));
            Assert.Equal("data", File.ReadAllText(terminal.LocalPath(@"\FlashDrive\Project\Sub\data.txt")));
            Assert.Equal("keep", File.ReadAllText(terminal.LocalPath(@"\FlashDrive\Project\keep.txt")));
            Assert.Empty(files);
        }

        [Fact]
        public void BackupReceivesAFileTheTerminalHoldsAndAnErrorReplyFails()
        {
            Directory.CreateDirectory(terminal.LocalPath(@"\FlashDrive\Project"));
            File.WriteAllBytes(terminal.LocalPath(@"\FlashDrive\Project\Database.sdf"), new byte[] { 5, 6, 7 });
            Run(new CommunicationServerAction(Address, CommunicationServerActionEnum.StartCommunicationServer, UdpPort, -1, 5000));

            object result;
            // The backup result is a MessageEventArgs whose transferObject holds the file in
            // memory. MemoryStream.WriteTo copies the whole buffer regardless of position, which
            // is why the saved file has 3 bytes.
            Assert.Equal(CommunicationTaskState.Success, Run(new BackupFileFromTarget(Address, "Database.sdf", @"\FlashDrive\Project\", TcpPort, 10000), out result).State);
            ITransferMemoryStreamFile file = (ITransferMemoryStreamFile)((MessageEventArgs)result).transferObject;
            Assert.Equal(new byte[] { 5, 6, 7 }, file.FileInMemory.ToArray());
            string saved = Path.Combine(root, "saved.sdf");
            using (FileStream stream = File.Create(saved))
            {
                file.FileInMemory.WriteTo(stream);
            }
            Assert.Equal(3, new FileInfo(saved).Length);

            // A file the terminal does not hold is expected to end in Failed, with the file name
            // in the message.
            CommunicationTaskFinnishedEventArgs missing = Run(new BackupFileFromTarget(Address, "project.zip", @"\FlashDrive\Project\", TcpPort, 10000));
            Assert.Equal(CommunicationTaskState.Failed, missing.State);
            Assert.Contains("project.zip", missing.Message);
        }

        [Fact]
        public void SetTargetIPSettingsReturnsTheAppliedSettings()
        {
            // MacAddress is taken from the terminal so the request names it. The result is a
            // TerminalInfo compared by value with what was sent, and the terminal's own SubnetMask
            // shows it took the new mask.
            TargetInfo settings = new TargetInfo { MacAddress = terminal.MacAddress, Dhcp = false, IpAddress = "127.0.0.1", SubnetMask = "255.255.0.0", DefaultGateway = "127.0.0.2", Dns1 = "127.0.0.3", Dns2 = "" };
            object result;
            Assert.Equal(CommunicationTaskState.Success, Run(new SetTargetIPSettings(Address, settings, UdpPort, ReplyPort, 5000), out result).State);
            TargetInfo applied = (TargetInfo)result;
            Assert.Equal(settings, applied);
            Assert.Equal("255.255.0.0", terminal.SubnetMask);
        }

        [Fact]
        public void ProjectStartRebootCommandsAndTransferStateReachTheTerminal()
        {
            // LastRequest is read right after each task, so it shows the request that task sent,
            // with keys that reflect the arguments given, such as True for unicode and the font
            // file name.
            Assert.Equal(CommunicationTaskState.Success, Run(new SetTargetInTransferState(Address, UdpPort, true, "font.xml", 3000, 3000, 5000)).State);
            Assert.Equal("True", LastRequest()["unicode"]);
            Assert.Equal("font.xml", LastRequest()["fontfile"]);
            Assert.True(terminal.CommunicationServerRunning);

            Assert.Equal(CommunicationTaskState.Success, Run(new StartTargetProject(Address, @"\FlashDrive\Project\Main.exe", false, true, UdpPort, 3000, 5000)).State);
            Assert.Equal(@"\FlashDrive\Project\Main.exe", terminal.RunningProject);
            Assert.Equal("True", LastRequest()["ce"]);

            // A CustomProgram command is expected to send its command line unchanged under the
            // program key.
            TransferDeploymentCommand command = new TransferDeploymentCommand(TransferCommandTypeEnum.CustomProgram, @"\Windows\setup.exe /q", null);
            Assert.Equal(CommunicationTaskState.Success, Run(new ExecuteOnTarget(Address, command, @"\FlashDrive\Project\Main.exe", UdpPort, ReplyPort, 3000, 5000)).State);
            Assert.Equal(@"\Windows\setup.exe /q", LastRequest()["program"]);

            // The last recorded request is getip rather than the reboot itself, so the task asks
            // for the terminal's address after rebooting; Reboots counts exactly one.
            Assert.Equal(CommunicationTaskState.Success, Run(new RebootTarget(Address, true, false, UdpPort, ReplyPort, 3000, 10000, 200)).State);
            Assert.Equal(1, terminal.Reboots);
            Assert.Equal("getip", LastRequest()["command"]);

            // With execute on the failing list, the same command now ends Failed, here with an
            // empty project path.
            terminal.FailingRequests.Add("execute");
            Assert.Equal(CommunicationTaskState.Failed, Run(new ExecuteOnTarget(Address, command, "", UdpPort, ReplyPort, 3000, 5000)).State);
        }
    }
}
