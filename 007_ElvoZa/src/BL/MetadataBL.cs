/*
 * Writes a DocumentTemplate to an XML file with XmlSerializer, replacing any file already at that
 * path because the stream is opened with FileMode.Create.
 */
using System.IO;
using System.Xml.Serialization;
using ElvoZa.Model;

namespace ElvoZa.BL
{
    public class MetadataBL
    {
        public static void SaveMetadata(string filename, DocumentTemplate documentTemplate)
        {
            var serializer = new XmlSerializer(typeof (DocumentTemplate));
            using (var stream = new FileStream(filename, FileMode.Create))
            {
                serializer.Serialize(stream, documentTemplate);
            }
        }
    }
}
