/*
 * Creates an XML options file inside a folder under the user's application data directory. The
 * four command-line arguments supply two nested folder names, a version string and a culture name.
 * The folder and file are created when missing, and early failures end the program silently. An
 * XmlDocument is then built with a namespaced root element that holds one child element carrying a
 * type name and the culture, and it is written out with indentation.
 */
using System;
using System.IO;
using System.Xml;

namespace Localizer
{
    class Program
    {
        static void Main(string[] args)
        {
            // Fewer than four arguments ends the program without writing anything, because args[0]
            // through args[3] are all read below.
            if (args.Length < 4)
            {
                return;
            }

            // Variable definitions
            string fileName = "Peldevio.ApplicationFramework.Tools.Localization.LocalizationOptions.xml";
            // For example, arguments "A" and "B" give the ApplicationData folder, then subfolder
            // A, then subfolder B inside it.
            string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + Path.DirectorySeparatorChar + args[0] + Path.DirectorySeparatorChar + args[1];
            string toolsVersion = args[2];
            string cultureName = args[3];

            // Verify path existence
            string myPath = appDataPath + Path.DirectorySeparatorChar + fileName;

            if (!Directory.Exists(appDataPath))
            {
                try
                {
                    Directory.CreateDirectory(appDataPath);
                }
                catch
                {
                    return;
                }
            }

            StreamWriter file;
            // Both branches open the file for writing from its start, since a StreamWriter opened
            // on a path replaces any existing content.
            if (!File.Exists(myPath))
            {
                try
                {
                    file = new StreamWriter(File.Create(myPath));
                }
                catch
                {
                    return;
                }
            }
            else
            {
                file = new StreamWriter(myPath);
            }

            // XML Document construction
            XmlDocument myDoc = new XmlDocument();

            XmlElement root = myDoc.CreateElement("PeldevioItem");
            
            // Attributes for root
            XmlAttribute serializerAttribute = myDoc.CreateAttribute("Serializer", @"urn:Peldevio.ApplicationFramework.Serializer");
            serializerAttribute.Value = "Peldevio.ApplicationFramework.Tools.Serialization.ObjectSerializer";
            root.Attributes.Append(serializerAttribute);

            XmlAttribute schemaAttribute = myDoc.CreateAttribute("SchemaVersion", @"urn:Peldevio.ApplicationFramework.Serializer");
            schemaAttribute.Value = "1.0";
            root.Attributes.Append(schemaAttribute);

            myDoc.AppendChild(root);

            XmlNode item = myDoc.CreateElement("Object");

            // Attributes for Object
            XmlAttribute objectTypeAttribute = myDoc.CreateAttribute("type", @"urn:Peldevio.ApplicationFramework.Serializer");
            // The version argument goes into an assembly-qualified type name, so "2.0" yields
            // "..., ToolsIde, Version=2.0, Culture=neutral, PublicKeyToken=null".
            objectTypeAttribute.Value = "Peldevio.ApplicationFramework.Tools.Localization.LocalizationOptions, ToolsIde, Version=" + toolsVersion + ", Culture=neutral, PublicKeyToken=null";
            item.Attributes.Append(objectTypeAttribute);

            // Unlike the other attributes, CultureName is created without a namespace.
            XmlAttribute cultureNameAttribute = myDoc.CreateAttribute("CultureName");
            cultureNameAttribute.Value = cultureName;
            item.Attributes.Append(cultureNameAttribute);

            root.AppendChild(item);

            // Disposing the XmlTextWriter also closes the underlying StreamWriter, which flushes
            // the written XML to the file.
            using(XmlTextWriter myWriter = new XmlTextWriter(file))
            {
                // Formats XML text
                myWriter.Formatting = Formatting.Indented;
                // Any exception while writing is caught and ignored, so the program ends normally
                // either way.
                try
                {
                    // Writes XML to file
                    myDoc.WriteTo(myWriter);
                }
                catch(Exception)
                {
                }
            }

        }
    }
}
