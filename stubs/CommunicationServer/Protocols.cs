// Replacement for the maker's communication library (CommunicationServer.Protocols), which cannot be had: the
// command documents that the transfer tool and a terminal exchange, the objects sent over a transfer
// connection, the terminal's description read from a GetTargetInfo reply, and the one framing of all of them
// on a stream.
//
// A command document: <Command Type="Request|Backup|TransferReady|..." ResponseType=".." Success=".." Error="..">
// with one element per command (<Name DataType="String" Folder=".."/>), nodes added under the root or under
// other nodes, and, in a GetTargetInfo reply, a <TerminalInfo> element and the terminal's
// <GetFileTimeCollection> of <Folder Name="full path"><File Name="x" Date=".."/></Folder> elements.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using CommunicationServer.Interfaces;

namespace CommunicationServer.Protocols
{
    public enum CommandTypes
    {
        Unknown,
        Request,
        Backup,
        TransferObject,
        TransferReady
    }

    public enum CommandEnum
    {
        Name,
        GetTargetInfo,
        GetFileTimeCollection,
        SetDefaultIME,
        Uninstall
    }

    public enum CommandDataType
    {
        Unknown,
        String
    }

    /// <summary>Builds a command document, or reads a received one.</summary>
    public class CommandParser
    {
        private readonly XmlDocument m_Document;

        public CommandParser()
        {
            m_Document = new XmlDocument();
            m_Document.AppendChild(m_Document.CreateElement("Command"));
        }

        public CommandParser(XmlDocument document)
        {
            m_Document = document;
            XmlElement terminal = RootNode.SelectSingleNode("TerminalInfo") as XmlElement;
            if (terminal != null)
            {
                TerminalInfo = new TerminalInfo(terminal, RootNode.SelectSingleNode(CommandEnum.GetFileTimeCollection.ToString()) != null);
            }
        }

        public XmlElement RootNode
        {
            get { return m_Document.DocumentElement; }
        }

        public CommandTypes CommandType
        {
            get { return ReadType("Type"); }
            set { RootNode.SetAttribute("Type", value.ToString()); }
        }

        /// <summary>In a reply, the type of the command it answers.</summary>
        public CommandTypes ResponseType
        {
            get { return ReadType("ResponseType"); }
            set { RootNode.SetAttribute("ResponseType", value.ToString()); }
        }

        /// <summary>In a reply, what succeeded; empty when nothing did.</summary>
        public string Success
        {
            get { return RootNode.GetAttribute("Success"); }
            set { RootNode.SetAttribute("Success", value); }
        }

        /// <summary>In a reply, why the command failed; empty when it did not.</summary>
        public string Error
        {
            get { return RootNode.GetAttribute("Error"); }
            set { RootNode.SetAttribute("Error", value); }
        }

        /// <summary>The terminal described by a GetTargetInfo reply, or null.</summary>
        public TerminalInfo TerminalInfo { get; private set; }

        private CommandTypes ReadType(string attribute)
        {
            CommandTypes type;
            return Enum.TryParse(RootNode.GetAttribute(attribute), out type) ? type : CommandTypes.Unknown;
        }

        public XmlDocument GetCommandDocument()
        {
            return m_Document;
        }

        /// <summary>Adds a command element: <c>&lt;Name DataType="String" Folder="value"/&gt;</c>.</summary>
        public XmlElement AddCommand(CommandEnum command, CommandDataType dataType, string attributeName, string value)
        {
            XmlElement element = m_Document.CreateElement(command.ToString());
            element.SetAttribute("DataType", dataType.ToString());
            element.SetAttribute(attributeName, value);
            RootNode.AppendChild(element);
            return element;
        }

        /// <summary>Adds an element with one attribute under <paramref name="parent"/>.</summary>
        public XmlElement AddNode(XmlElement parent, string name, string attributeName, string attributeValue)
        {
            return AddNode(parent, name, attributeName, attributeValue, false);
        }

        /// <summary>
        /// Adds an element with one attribute under <paramref name="parent"/>; with <paramref name="reuseExisting"/> an
        /// element of that name and attribute value already there is returned instead.
        /// </summary>
        public XmlElement AddNode(XmlElement parent, string name, string attributeName, string attributeValue, bool reuseExisting)
        {
            if (reuseExisting)
            {
                XmlElement existing = FindChild(parent, name, attributeName, attributeValue, false);
                if (existing != null)
                {
                    return existing;
                }
            }
            XmlElement element = m_Document.CreateElement(name);
            element.SetAttribute(attributeName, attributeValue);
            parent.AppendChild(element);
            return element;
        }

        /// <summary>
        /// Adds a child element under the root element of that name and attribute value (creating that element when
        /// missing), and returns the child.
        /// </summary>
        public XmlElement AddNode(string name, string attributeName, string attributeValue,
            string childName, string childAttributeName, string childAttributeValue, bool reuseExisting)
        {
            XmlElement parent = AddNode(RootNode, name, attributeName, attributeValue, true);
            return AddNode(parent, childName, childAttributeName, childAttributeValue, reuseExisting);
        }

        /// <summary>The first element anywhere in the document with that name and attribute value, or null.</summary>
        public XmlElement GetNode(string name, string attributeName, string attributeValue, bool ignoreCase)
        {
            return m_Document.GetElementsByTagName(name).OfType<XmlElement>()
                .FirstOrDefault(e => string.Equals(e.GetAttribute(attributeName), attributeValue,
                    ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal));
        }

        /// <summary>An attribute of the child of <paramref name="parent"/> that has the given name and key attribute; empty when none.</summary>
        public string GetNodeAttribute(XmlElement parent, string childName, string attributeName, string attributeValue, string wantedAttribute)
        {
            XmlElement child = FindChild(parent, childName, attributeName, attributeValue, true);
            return child == null ? string.Empty : child.GetAttribute(wantedAttribute);
        }

        private static XmlElement FindChild(XmlElement parent, string name, string attributeName, string attributeValue, bool ignoreCase)
        {
            return parent.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.Name == name &&
                string.Equals(e.GetAttribute(attributeName), attributeValue, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal));
        }
    }

    /// <summary>A command document sent as one transfer object.</summary>
    public class Command : ITransferObject
    {
        public Command(XmlDocument document)
        {
            Document = document;
        }

        public XmlDocument Document { get; private set; }

        public string Name
        {
            get { return Document.DocumentElement.GetAttribute("Type"); }
        }
    }

    /// <summary>A file on this computer to be written into a folder of the terminal.</summary>
    public class TransferFile : ITransferObject
    {
        public TransferFile(string localFile, string targetDirectory)
        {
            LocalFile = localFile;
            TargetDirectory = targetDirectory;
        }

        public string LocalFile { get; private set; }

        public string TargetDirectory { get; private set; }

        public string Name
        {
            get { return Path.GetFileName(LocalFile); }
        }
    }

    /// <summary>A file carried in memory.</summary>
    public class TransferMemoryStreamFile : ITransferMemoryStreamFile
    {
        public TransferMemoryStreamFile(string name, byte[] content)
        {
            Name = name;
            FileInMemory = new MemoryStream(content, 0, content.Length, false, true);
        }

        public string Name { get; private set; }

        public MemoryStream FileInMemory { get; private set; }
    }

    /// <summary>A database on the terminal and its versions.</summary>
    public class DatabaseInfo
    {
        public long SchemaVersion { get; set; }

        public long DataVersion { get; set; }
    }

    /// <summary>The terminal as a GetTargetInfo reply describes it.</summary>
    public class TerminalInfo
    {
        private readonly XmlElement m_Element;

        internal TerminalInfo(XmlElement element, bool hasFileInfo)
        {
            m_Element = element;
            HasFileInfo = hasFileInfo;
            XmlElement cabs = element.SelectSingleNode("Cabs") as XmlElement;
            HasCabInfo = cabs != null;
            InstalledCabs = cabs == null ? new List<string>() : cabs.ChildNodes.OfType<XmlElement>().Select(c => c.GetAttribute("Name")).ToList();
        }

        public bool IsPC { get { return bool.Parse(Read("IsPC", "False")); } }
        public string DefaultProjectPath { get { return Read("DefaultProjectPath", string.Empty); } }
        public string ActiveIME { get { return Read("ActiveIME", string.Empty); } }
        public string TerminalBrandID { get { return Read("TerminalBrandID", string.Empty); } }
        public string TerminalHwID { get { return Read("TerminalHwID", string.Empty); } }
        public string TerminalBrandName { get { return Read("TerminalBrandName", string.Empty); } }
        public string ActiveProjectProjectGuid { get { return Read("ActiveProjectProjectGuid", string.Empty); } }
        public string StorageCardProjectGuid { get { return Read("StorageCardProjectGuid", string.Empty); } }
        public string FlashDriveProjectGuid { get { return Read("FlashDriveProjectGuid", string.Empty); } }
        public bool HasCabInfo { get; private set; }
        public bool HasFileInfo { get; private set; }

        /// <summary>The cabinet packages installed on the terminal; the transfer takes those to keep off it.</summary>
        public List<string> InstalledCabs { get; private set; }

        private string Read(string attribute, string fallback)
        {
            return m_Element.HasAttribute(attribute) ? m_Element.GetAttribute(attribute) : fallback;
        }

        /// <summary>The versions of the database at that path on the terminal, or null.</summary>
        public DatabaseInfo GetDatabaseInfo(string databasePath)
        {
            XmlElement database = m_Element.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.Name == "Database" &&
                string.Equals(e.GetAttribute("Path"), databasePath, StringComparison.OrdinalIgnoreCase));
            if (database == null)
            {
                return null;
            }
            return new DatabaseInfo { SchemaVersion = long.Parse(database.GetAttribute("SchemaVersion")), DataVersion = long.Parse(database.GetAttribute("DataVersion")) };
        }

        /// <summary>The file element of that full path in the reply's file list, or null.</summary>
        public XmlElement GetFileFromXml(string filePath)
        {
            // Terminal paths are Windows paths whatever this computer's own separator is.
            int separator = filePath.LastIndexOfAny(new[] { '\\', '/' });
            string folder = separator < 0 ? string.Empty : filePath.Substring(0, separator);
            string name = filePath.Substring(separator + 1);
            return m_Element.OwnerDocument.GetElementsByTagName("Folder").OfType<XmlElement>()
                .Where(f => string.Equals(f.GetAttribute("Name").TrimEnd('\\', '/'), folder.TrimEnd('\\', '/'), StringComparison.OrdinalIgnoreCase))
                .SelectMany(f => f.ChildNodes.OfType<XmlElement>())
                .FirstOrDefault(e => e.Name == "File" && string.Equals(e.GetAttribute("Name"), name, StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>
    /// The one framing of transfer objects on a stream: a kind byte (1 command, 2 file, 3 file in memory), the
    /// name, the target folder, then the length and bytes of the content (a command's XML in UTF-8, or the file).
    /// </summary>
    public static class TransferFraming
    {
        private const byte CommandKind = 1, FileKind = 2, MemoryFileKind = 3;

        public static void Write(Stream stream, ITransferObject transferObject)
        {
            byte kind;
            string target = string.Empty;
            byte[] content;
            Command command = transferObject as Command;
            TransferFile file = transferObject as TransferFile;
            ITransferMemoryStreamFile memoryFile = transferObject as ITransferMemoryStreamFile;
            if (command != null)
            {
                kind = CommandKind;
                content = Encoding.UTF8.GetBytes(command.Document.OuterXml);
            }
            else if (file != null)
            {
                kind = FileKind;
                target = file.TargetDirectory ?? string.Empty;
                content = File.ReadAllBytes(file.LocalFile);
            }
            else if (memoryFile != null)
            {
                kind = MemoryFileKind;
                content = memoryFile.FileInMemory.ToArray();
            }
            else
            {
                throw new ArgumentException("Cannot send " + transferObject);
            }
            using (MemoryStream buffer = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(buffer, Encoding.UTF8))
            {
                writer.Write(kind);
                writer.Write(transferObject.Name ?? string.Empty);
                writer.Write(target);
                writer.Write(content.Length);
                writer.Write(content);
                writer.Flush();
                buffer.WriteTo(stream);
                stream.Flush();
            }
        }

        /// <summary>The next object on the stream, or null when the stream has ended. A received file is held in memory.</summary>
        public static ITransferObject Read(Stream stream, out string targetDirectory)
        {
            targetDirectory = null;
            int kind = stream.ReadByte();
            if (kind < 0)
            {
                return null;
            }
            BinaryReader reader = new BinaryReader(stream, Encoding.UTF8);
            string name = reader.ReadString();
            targetDirectory = reader.ReadString();
            byte[] content = reader.ReadBytes(reader.ReadInt32());
            if (kind == CommandKind)
            {
                XmlDocument document = new XmlDocument();
                document.LoadXml(Encoding.UTF8.GetString(content));
                return new Command(document);
            }
            return new TransferMemoryStreamFile(name, content);
        }
    }
}
