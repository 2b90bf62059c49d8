/*
 * Checks the transfer protocol's command documents and framing without a network. Commands and
 * files are written by TransferFraming to a memory stream and read back. CommandParser is used
 * both to build a request and to read a reply. The tests cover case-insensitive lookup of folders
 * and files, the terminal description parsed from a reply, and how a protocol version string and
 * value copying affect the target description's TerminalInfo.
 */
using System.IO;
using System.Xml;
using CommunicationServer.Interfaces;
using CommunicationServer.Protocols;
using ProtocolSupport = Peldevio.ApplicationFramework.Transfer.TargetDescription.ProtocolSupport;
using TerminalInfo = Peldevio.ApplicationFramework.Transfer.TargetDescription.TerminalInfo;
using Xunit;

namespace Enterprise.Tests
{
    public class TransferProtocolTests
    {
        /// <summary>
        /// Passes a document through the same framing a connection would use. The position must go
        /// back to 0 before reading, or Read would start at the end of what was just written.
        /// </summary>
        private static Command SendAndReceive(XmlDocument document)
        {
            MemoryStream stream = new MemoryStream();
            TransferFraming.Write(stream, new Command(document));
            stream.Position = 0;
            string target;
            return (Command)TransferFraming.Read(stream, out target);
        }

        [Fact]
        public void AFileListRequestRoundTripsAsTheDownloadBuildsIt()
        {
            // Builds the request the way a download does: a GetFileTimeCollection command holding
            // one folder with one file, a default input method node, and an Uninstall node with a
            // nested entry.
            CommandParser request = new CommandParser { CommandType = CommandTypes.Request };
            request.AddCommand(CommandEnum.GetFileTimeCollection, CommandDataType.Unknown, "Name", CommandEnum.GetFileTimeCollection.ToString());
            XmlElement folder = request.AddNode(CommandEnum.GetFileTimeCollection.ToString(), "Name", CommandEnum.GetFileTimeCollection.ToString(), "Folder", "Name", @"\FlashDrive\Project\", false);
            request.AddNode(folder, "File", "Name", "database.sdf", false);
            request.AddNode(request.RootNode, CommandEnum.SetDefaultIME.ToString(), "DefaultIME", "00000409");
            XmlElement uninstall = request.AddNode(request.RootNode, CommandEnum.Uninstall.ToString(), "Uninstall", "Cab");
            request.AddNode(uninstall, CommandEnum.Uninstall.ToString(), "Uninstall", "oldfonts");

            CommandParser received = new CommandParser(SendAndReceive(request.GetCommandDocument()).Document);

            Assert.Equal(CommandTypes.Request, received.CommandType);
            Assert.Single(received.RootNode.SelectNodes("GetFileTimeCollection"));
            // The last argument of GetNode selects case-insensitive matching, so the lower-case
            // path finds the folder only when it is true.
            XmlElement receivedFolder = received.GetNode("Folder", "Name", @"\flashdrive\project\", true);
            Assert.Null(received.GetNode("Folder", "Name", @"\flashdrive\project\", false));
            Assert.Equal("database.sdf", ((XmlElement)receivedFolder.FirstChild).GetAttribute("Name"));
            Assert.Equal("00000409", received.GetNode("SetDefaultIME", "DefaultIME", "00000409", false).GetAttribute("DefaultIME"));
            Assert.Equal("oldfonts", received.GetNode("Uninstall", "Uninstall", "Cab", false).FirstChild.Attributes["Uninstall"].Value);
            // A request carries no TerminalInfo element, so the parsed TerminalInfo stays null.
            Assert.Null(received.TerminalInfo);
        }

        [Fact]
        public void ATargetInfoReplyDescribesTheTerminalItsFilesAndDatabase()
        {
            XmlDocument reply = new XmlDocument();
            // The reply puts its Type, ResponseType and Success attributes on the Command element,
            // and holds a TerminalInfo block with cabs and a database plus a nested folder
            // listing.
            reply.LoadXml("<Command Type='Request' ResponseType='Request' Success='GetTargetInfo'>" +
                "<TerminalInfo IsPC='False' TerminalBrandID='7' TerminalHwID='HW2' TerminalBrandName='Brand' FlashDriveProjectGuid='G1' ActiveIME='No preloaded IME'>" +
                "<Cabs><Cab Name='fonts'/></Cabs><Database Path='\\FlashDrive\\Project\\Database.sdf' SchemaVersion='3' DataVersion='9'/></TerminalInfo>" +
                "<GetFileTimeCollection Name='GetFileTimeCollection'><Folder Name='\\FlashDrive\\Project\\'>" +
                "<File Name='database.sdf' Date='2024-01-02 03:04:05'/><Folder Name='\\FlashDrive\\Project\\Sub'><File Name='a.txt' Date='x'/></Folder>" +
                "</Folder></GetFileTimeCollection></Command>");

            CommandParser parser = new CommandParser(SendAndReceive(reply).Document);
            CommunicationServer.Protocols.TerminalInfo terminal = parser.TerminalInfo;

            Assert.Equal(CommandTypes.Request, parser.ResponseType);
            Assert.Equal("GetTargetInfo", parser.Success);
            Assert.Equal("", parser.Error);
            Assert.False(terminal.IsPC);
            // StorageCardProjectGuid is absent from the XML and is expected as an empty string,
            // not null.
            Assert.Equal(new[] { "7", "HW2", "Brand", "G1", "No preloaded IME", "" },
                new[] { terminal.TerminalBrandID, terminal.TerminalHwID, terminal.TerminalBrandName, terminal.FlashDriveProjectGuid, terminal.ActiveIME, terminal.StorageCardProjectGuid });
            Assert.True(terminal.HasCabInfo && terminal.HasFileInfo);
            Assert.Equal(new[] { "fonts" }, terminal.InstalledCabs);
            // The database lookup ignores case, so database.sdf matches Database.sdf, and it
            // returns null for a path that is not listed. The file lookup also reaches into the
            // nested Sub folder and ignores case there.
            DatabaseInfo database = terminal.GetDatabaseInfo(@"\FlashDrive\Project\database.sdf");
            Assert.Equal(3, database.SchemaVersion);
            Assert.Equal(9, database.DataVersion);
            Assert.Null(terminal.GetDatabaseInfo(@"\Storage Card\Project\Database.sdf"));
            Assert.NotNull(terminal.GetFileFromXml(@"\FlashDrive\Project\Sub\A.TXT"));
            Assert.Null(terminal.GetFileFromXml(@"\FlashDrive\Project\b.txt"));
            XmlElement folder = parser.GetNode("Folder", "Name", @"\FlashDrive\Project\", false);
            // GetNodeAttribute matches the file name without regard to case. It is expected to
            // search only the folder's direct children: a.txt sits in Sub, so its Date comes back
            // as an empty string rather than null.
            Assert.Equal("2024-01-02 03:04:05", parser.GetNodeAttribute(folder, "File", "Name", "DATABASE.SDF", "Date"));
            Assert.Equal("", parser.GetNodeAttribute(folder, "File", "Name", "a.txt", "Date"));
        }

        [Fact]
        public void FilesTravelWithTheirTargetFolderAndArriveInMemory()
        {
            string file = Path.GetTempFileName();
            File.WriteAllBytes(file, new byte[] { 1, 2, 3 });
            MemoryStream stream = new MemoryStream();
            // TransferFile pairs a local path with the terminal folder it goes to. Read reports
            // that folder through its out parameter and returns the file as an in-memory stream. A
            // second Read at the end of the stream returns null.
            TransferFraming.Write(stream, new TransferFile(file, @"\FlashDrive\Project\Sub"));
            stream.Position = 0;
            string target;
            ITransferMemoryStreamFile received = (ITransferMemoryStreamFile)TransferFraming.Read(stream, out target);
            Assert.Equal(Path.GetFileName(file), received.Name);
            Assert.Equal(@"\FlashDrive\Project\Sub", target);
            Assert.Equal(new byte[] { 1, 2, 3 }, received.FileInMemory.ToArray());
            Assert.Null(TransferFraming.Read(stream, out target));
        }

        [Fact]
        public void TheProtocolVersionSetsTheCommunicationServerFlags()
        {
            TerminalInfo terminal = new TerminalInfo();
            // Version "02" is expected to switch both communication-server flags on and "01" to
            // switch them off again, so each call sets the flags from the version rather than only
            // raising them.
            ProtocolSupport.UpdateProtocolSupportedFlags(terminal, "02");
            Assert.True(terminal.SupportsStartCommunicationServer && terminal.SupportsStopCommunicationServer);
            ProtocolSupport.UpdateProtocolSupportedFlags(terminal, "01");
            Assert.False(terminal.SupportsStartCommunicationServer || terminal.SupportsStopCommunicationServer);

            TerminalInfo copy = new TerminalInfo();
            terminal.IpAddress = "127.0.0.1";
            // AssignValues is expected to copy every compared field, including the IP address set
            // just before. Changing Dhcp afterwards breaks equality, so Equals compares values and
            // Dhcp is among them.
            copy.AssignValues(terminal);
            Assert.Equal(terminal, copy);
            copy.Dhcp = true;
            Assert.NotEqual(terminal, copy);
        }
    }
}
