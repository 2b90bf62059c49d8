/*
 * Writes a received in-memory file to a local path, creating the file or overwriting an existing
 * one, and does nothing when the path is null or empty; the memory stream's whole contents are
 * written and the file is closed afterwards.
 */
using System.IO;
using CommunicationServer.Interfaces;

namespace Peldevio.ApplicationFramework.Transfer.Transfer.ExtensionMethods
{
    internal static class TransferMemoryStreamFileExtensions
    {
        public static void SaveToDisk(this ITransferMemoryStreamFile memoryStreamFile, string filePath)
        {

            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }
            
            using (var fs = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            {
                MemoryStream memoryStream = memoryStreamFile.FileInMemory;
                memoryStream.WriteTo(fs);
            }
        }
    }
}
