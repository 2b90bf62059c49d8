// Plain stand-in for an HMI terminal, which is a device and is not rebuilt. It listens on this machine only and
// answers the transfer tool as a terminal would: UDP requests "command=NAME;key=value" (values URI-escaped) with
// "reply=NAME;status=ack" and then "status=succeeded" (or "failed" for the requests named in FailingRequests), and
// "getip" with its network description; and, while its communication server runs, the TCP transfer connection:
// GetTargetInfo, the file list of a download (files not listed as kept are removed), project files (kept under
// Root), TransferReady and Backup (the file is sent back, or an Error reply). Terminal paths such as
// \FlashDrive\Project\a.txt are kept under Root.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using CommunicationServer.Interfaces;
using CommunicationServer.Protocols;

namespace TerminalStandIn
{
    public class Terminal : IDisposable
    {
        private readonly UdpClient m_Udp;
        private TcpListener m_Tcp;
        private volatile bool m_Disposed;
        private DateTime m_OfflineUntil = DateTime.MinValue;

        public Terminal(string root, int udpPort, int replyPort, int tcpPort)
        {
            Root = root;
            ReplyPort = replyPort;
            TcpPort = tcpPort;
            Requests = new List<Dictionary<string, string>>();
            FailingRequests = new List<string>();
            InstalledCabs = new List<string>();
            MacAddress = "00-0D-48-00-00-01";
            IpAddress = "127.0.0.1";
            SubnetMask = "255.0.0.0";
            DefaultGateway = "127.0.0.1";
            Description = "Stand-in terminal";
            TerminalType = "T15-CE";
            ProtocolVersion = "02";
            BrandId = "1";
            HardwareId = "T15";
            BrandName = "Stand-in";
            RebootMilliseconds = 500;
            m_Udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, udpPort));
            new Thread(ReceiveRequests) { IsBackground = true, Name = "Terminal UDP" }.Start();
        }

        public string Root { get; private set; }
        public int ReplyPort { get; private set; }
        public int TcpPort { get; private set; }

        // What the terminal reports about itself.
        public string MacAddress { get; set; }
        public bool Dhcp { get; set; }
        public string IpAddress { get; set; }
        public string SubnetMask { get; set; }
        public string DefaultGateway { get; set; }
        public string Dns1 { get; set; }
        public string Dns2 { get; set; }
        public string Description { get; set; }
        public string TerminalType { get; set; }
        public string ProtocolVersion { get; set; }
        public bool IsPC { get; set; }
        public string BrandId { get; set; }
        public string HardwareId { get; set; }
        public string BrandName { get; set; }
        public string ProjectGuid { get; set; }
        public string ActiveIME { get; set; }
        public List<string> InstalledCabs { get; private set; }
        public long DatabaseSchemaVersion { get; set; }
        public long DatabaseDataVersion { get; set; }

        /// <summary>The project executable running, or null.</summary>
        public string RunningProject { get; private set; }
        public bool CommunicationServerRunning { get { return m_Tcp != null; } }
        public int Reboots { get; private set; }

        /// <summary>How long a reboot keeps the terminal from answering.</summary>
        public int RebootMilliseconds { get; set; }

        /// <summary>Every UDP request received, as its key/value pairs ("command" holds its name).</summary>
        public List<Dictionary<string, string>> Requests { get; private set; }

        /// <summary>Names of the requests that the terminal answers with "failed".</summary>
        public List<string> FailingRequests { get; private set; }

        /// <summary>Where a terminal path is kept on this computer.</summary>
        public string LocalPath(string terminalPath)
        {
            string path = terminalPath.Length > 1 && terminalPath[1] == ':' ? terminalPath.Substring(2) : terminalPath;
            string[] parts = path.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
            return Path.Combine(new[] { Root }.Concat(parts).ToArray());
        }

        public void Dispose()
        {
            m_Disposed = true;
            m_Udp.Close();
            StopCommunicationServer();
        }

        private void ReceiveRequests()
        {
            while (!m_Disposed)
            {
                try
                {
                    IPEndPoint sender = new IPEndPoint(IPAddress.Any, 0);
                    string text = Encoding.ASCII.GetString(m_Udp.Receive(ref sender));
                    if (DateTime.Now < m_OfflineUntil)
                    {
                        continue;
                    }
                    Dictionary<string, string> request = text.Split(';').Select(p => p.Split(new[] { '=' }, 2))
                        .ToDictionary(p => p[0], p => p.Length > 1 ? Uri.UnescapeDataString(p[1]) : string.Empty);
                    lock (Requests)
                    {
                        Requests.Add(request);
                    }
                    Answer(request, sender.Address);
                }
                catch (Exception)
                {
                    if (m_Disposed)
                    {
                        return;
                    }
                }
            }
        }

        private void Reply(IPAddress to, string reply)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(reply);
            m_Udp.Send(bytes, bytes.Length, new IPEndPoint(to, ReplyPort));
        }

        private void Answer(Dictionary<string, string> request, IPAddress sender)
        {
            string name = request["command"];
            if (name == "getip")
            {
                Reply(sender, "reply=getip;" + NetworkDescription() + ";desc=" + Description + ";brand=" + BrandName + ";terminal=" + TerminalType +
                    ";project=" + Path.GetFileName(RunningProject ?? string.Empty) + ";protocolversion=" + ProtocolVersion);
                return;
            }
            Reply(sender, "reply=" + name + ";status=ack");
            if (FailingRequests.Contains(name))
            {
                Reply(sender, "reply=" + name + ";status=failed;error=" + Uri.EscapeDataString(name + " failed on the terminal"));
                return;
            }
            switch (name)
            {
                case "startcommunicationserver":
                    StartCommunicationServer();
                    break;
                case "stopcommunicationserver":
                    StopCommunicationServer();
                    break;
                case "settransferstate":
                    RunningProject = null;
                    StartCommunicationServer();
                    break;
                case "startproject":
                    StopCommunicationServer();
                    // Only the executable name is recorded in this stub; no program is started,
                    // whereas a terminal runs the project it is told to start.
                    RunningProject = string.IsNullOrEmpty(request["exe"]) ? null : request["exe"];
                    break;
                // A reboot in this stub restarts nothing. It counts the request, stops the
                // communication server, and sends only the ack, never a "succeeded" reply. For
                // RebootMilliseconds afterwards it reads and drops every UDP request without
                // adding it to Requests. RunningProject, InstalledCabs and the files under Root
                // stay as they were, whereas a real terminal restarts its system.
                case "reboot":
                    Reboots++;
                    StopCommunicationServer();
                    m_OfflineUntil = DateTime.Now.AddMilliseconds(RebootMilliseconds);
                    return;
                // The new network settings are only stored and sent back in the reply. Both
                // sockets stay bound to the loopback address whatever IpAddress now says, whereas
                // a terminal that applies such settings is then reached at its new address.
                case "setip":
                    Dhcp = request["dhcp"] == "Yes";
                    IpAddress = request["ip"];
                    SubnetMask = request["mask"];
                    DefaultGateway = request["gateway"];
                    Dns1 = request["dns1"];
                    Dns2 = request["dns2"];
                    Reply(sender, "reply=setip;status=succeeded;" + NetworkDescription());
                    return;
            }
            Reply(sender, "reply=" + name + ";status=succeeded");
        }

        private string NetworkDescription()
        {
            return "mac=" + MacAddress + ";dhcp=" + (Dhcp ? "Yes" : "No") + ";ip=" + IpAddress + ";mask=" + SubnetMask +
                ";gateway=" + DefaultGateway + ";dns1=" + Dns1 + ";dns2=" + Dns2;
        }

        private void StartCommunicationServer()
        {
            if (m_Tcp != null)
            {
                return;
            }
            TcpListener listener = new TcpListener(IPAddress.Loopback, TcpPort);
            listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Start();
            m_Tcp = listener;
            new Thread(() => Accept(listener)) { IsBackground = true, Name = "Terminal TCP" }.Start();
        }

        private void StopCommunicationServer()
        {
            TcpListener listener = m_Tcp;
            m_Tcp = null;
            if (listener != null)
            {
                listener.Stop();
            }
        }

        private void Accept(TcpListener listener)
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true, Name = "Terminal connection" }.Start();
                }
            }
            catch (Exception)
            {
                // The listener was stopped.
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                try
                {
                    string target;
                    ITransferObject received;
                    while ((received = TransferFraming.Read(stream, out target)) != null)
                    {
                        ITransferObject answer = received is Command ? AnswerCommand(new CommandParser(((Command)received).Document)) : Store((ITransferMemoryStreamFile)received, target);
                        TransferFraming.Write(stream, answer);
                    }
                }
                catch (IOException)
                {
                    // The tool closed the connection.
                }
            }
        }

        private ITransferObject Store(ITransferMemoryStreamFile file, string targetDirectory)
        {
            CommandParser reply = Reply(CommandTypes.TransferObject);
            try
            {
                string folder = LocalPath(targetDirectory);
                Directory.CreateDirectory(folder);
                File.WriteAllBytes(Path.Combine(folder, file.Name), file.FileInMemory.ToArray());
                reply.Success = file.Name;
            }
            catch (Exception e)
            {
                reply.Error = e.Message;
            }
            return new Command(reply.GetCommandDocument());
        }

        private static CommandParser Reply(CommandTypes answers)
        {
            return new CommandParser { CommandType = answers, ResponseType = answers };
        }

        private ITransferObject AnswerCommand(CommandParser request)
        {
            switch (request.CommandType)
            {
                case CommandTypes.Backup:
                    string folder = request.RootNode.ChildNodes.OfType<XmlElement>().Select(e => e.GetAttribute("Folder")).First(v => v != string.Empty);
                    string name = request.RootNode.ChildNodes.OfType<XmlElement>().Select(e => e.GetAttribute("Name")).First(v => v != string.Empty);
                    string file = Directory.Exists(LocalPath(folder)) ? Directory.GetFiles(LocalPath(folder)).FirstOrDefault(f => string.Equals(Path.GetFileName(f), name, StringComparison.OrdinalIgnoreCase)) : null;
                    if (file == null)
                    {
                        CommandParser missing = Reply(CommandTypes.Backup);
                        missing.Error = "The file " + name + " is not on the terminal.";
                        return new Command(missing.GetCommandDocument());
                    }
                    return new TransferMemoryStreamFile(Path.GetFileName(file), File.ReadAllBytes(file));
                case CommandTypes.TransferReady:
                    CommandParser ready = Reply(CommandTypes.TransferReady);
                    ready.Success = "TransferReady";
                    return new Command(ready.GetCommandDocument());
            }
            CommandParser reply = Reply(CommandTypes.Request);
            if (request.RootNode.SelectSingleNode(CommandEnum.GetTargetInfo.ToString()) != null)
            {
                reply.Success = CommandEnum.GetTargetInfo.ToString();
                DescribeTerminal(reply);
            }
            else
            {
                reply.Success = "PrepareTargetForProject";
                Prepare(request);
            }
            return new Command(reply.GetCommandDocument());
        }

        /// <summary>Applies a download's file list: in each listed folder only the listed files stay.</summary>
        private void Prepare(CommandParser request)
        {
            foreach (XmlElement folder in request.RootNode.GetElementsByTagName("Folder"))
            {
                string local = LocalPath(FolderPath(folder.GetAttribute("Name")));
                Directory.CreateDirectory(local);
                HashSet<string> keep = new HashSet<string>(folder.ChildNodes.OfType<XmlElement>().Select(f => f.GetAttribute("Name")), StringComparer.OrdinalIgnoreCase);
                foreach (string file in Directory.GetFiles(local).Where(f => !keep.Contains(Path.GetFileName(f))))
                {
                    File.Delete(file);
                }
            }
            foreach (XmlElement uninstall in request.RootNode.GetElementsByTagName(CommandEnum.Uninstall.ToString()).OfType<XmlElement>().Where(e => e.ParentNode != request.RootNode))
            {
                InstalledCabs.Remove(uninstall.GetAttribute("Uninstall"));
            }
            XmlElement ime = request.RootNode.SelectSingleNode(CommandEnum.SetDefaultIME.ToString()) as XmlElement;
            if (ime != null)
            {
                ActiveIME = ime.GetAttribute("DefaultIME");
            }
        }

        private string ActiveProjectPath
        {
            get { return @"C:\Terminal\Project"; }
        }

        // A PC terminal names its project folder "ActiveProject"; a CE terminal names the folder by its path.
        private string FolderPath(string folderName)
        {
            return folderName == "ActiveProject" ? ActiveProjectPath : folderName;
        }

        private void DescribeTerminal(CommandParser reply)
        {
            XmlElement info = reply.AddNode(reply.RootNode, "TerminalInfo", "IsPC", IsPC.ToString());
            info.SetAttribute("DefaultProjectPath", IsPC ? @"C:\Terminal" : string.Empty);
            info.SetAttribute("TerminalBrandID", BrandId);
            info.SetAttribute("TerminalHwID", HardwareId);
            info.SetAttribute("TerminalBrandName", BrandName);
            info.SetAttribute("ActiveIME", ActiveIME ?? string.Empty);
            info.SetAttribute(IsPC ? "ActiveProjectProjectGuid" : "FlashDriveProjectGuid", ProjectGuid ?? string.Empty);
            XmlElement cabs = reply.AddNode(info, "Cabs", "Count", InstalledCabs.Count.ToString(CultureInfo.InvariantCulture));
            foreach (string cab in InstalledCabs)
            {
                reply.AddNode(cabs, "Cab", "Name", cab);
            }
            XmlElement collection = reply.AddNode(reply.RootNode, CommandEnum.GetFileTimeCollection.ToString(), "Name", CommandEnum.GetFileTimeCollection.ToString());
            foreach (string folder in IsPC ? new[] { "ActiveProject" } : new[] { @"\FlashDrive\Project\", @"\Storage Card\Project\" })
            {
                DescribeFolder(reply, info, collection, folder, FolderPath(folder).TrimEnd('\\'));
            }
        }

        private void DescribeFolder(CommandParser reply, XmlElement info, XmlElement parent, string name, string terminalPath)
        {
            XmlElement folder = reply.AddNode(parent, "Folder", "Name", name);
            string local = LocalPath(terminalPath);
            if (!Directory.Exists(local))
            {
                return;
            }
            foreach (string file in Directory.GetFiles(local))
            {
                XmlElement element = reply.AddNode(folder, "File", "Name", Path.GetFileName(file).ToLowerInvariant());
                element.SetAttribute("Date", File.GetLastWriteTime(file).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
                if (Path.GetExtension(file).Equals(".sdf", StringComparison.OrdinalIgnoreCase))
                {
                    XmlElement database = reply.AddNode(info, "Database", "Path", terminalPath + "\\" + Path.GetFileName(file));
                    database.SetAttribute("SchemaVersion", DatabaseSchemaVersion.ToString(CultureInfo.InvariantCulture));
                    database.SetAttribute("DataVersion", DatabaseDataVersion.ToString(CultureInfo.InvariantCulture));
                }
            }
            foreach (string sub in Directory.GetDirectories(local))
            {
                string subPath = terminalPath + "\\" + Path.GetFileName(sub);
                DescribeFolder(reply, info, folder, subPath, subPath);
            }
        }
    }
}
