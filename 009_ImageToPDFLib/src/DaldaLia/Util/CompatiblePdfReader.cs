/*
 * Opens a PDF file with PdfSharp and, when needed, falls back to a copy that iTextSharp rewrites
 * as PDF 1.4. The rewrite happens when PdfSharp throws PdfReaderException, or, when no password
 * provider is given, when the first page's crop box reaches past that page's width or height. The
 * copy gets a GUID name in the folder from PathHelper.GetTempPath, which
 * PathHelper.RemoveTempFiles deletes as a whole.
 */
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using System.IO;

namespace DaldaLia.Util
{
    public class CompatiblePdfReader
    {
        /// <summary>
        /// With no password provider, the file is opened once only to check the first page, then
        /// opened again. With a provider, it is opened directly and the crop-box check is skipped.
        /// A PdfReaderException from any open inside the try sends control to the rewrite, and the
        /// rewritten copy is always opened without the provider.
        /// </summary>
        public static PdfDocument Open(string sFilename, PdfDocumentOpenMode openMode = PdfDocumentOpenMode.Import, PdfPasswordProvider passwordProvider = null)
        {
            PdfDocument document = new PdfDocument();

            try
            {
                if (passwordProvider == null)
                {
                    document = PdfReader.Open(sFilename, openMode);
                    var page = document.Pages[0];
                    // A crop box past the page edge triggers the rewrite: for example, a page 612
                    // wide with CropBox.X2 at 620 is copied through iTextSharp.
                    if (page.CropBox.X2 > page.Width || page.CropBox.Y2 > page.Height)
                    {
                        var tmpFile = WriteCompatiblePdf(sFilename);
                        document = PdfReader.Open(tmpFile, openMode);
                    }
                    else
                    {
                        // Closing and reopening hands back a fresh document rather than the one
                        // whose first page was just read for the check.
                        document.Close();
                        document = PdfReader.Open(sFilename, openMode);
                    }
                }
                else
                {
                    document = PdfReader.Open(sFilename, openMode, passwordProvider);
                }
            }
            catch (PdfReaderException)
            {
                var tmpFile = WriteCompatiblePdf(sFilename);
                document = PdfReader.Open(tmpFile, openMode);
            }
            return document;
        }

        /// <summary>
        /// Copies every page into a new file, each new page taking the source page's rotated size,
        /// and returns the new file's path.
        /// </summary>
        private static string WriteCompatiblePdf(string sFilename)
        {
            string tempFile = Path.Combine(ImageToPDFLib.Util.PathHelper.GetTempPath(), System.Guid.NewGuid().ToString() + ".pdf");

            iTextSharp.text.pdf.PdfReader reader = new iTextSharp.text.pdf.PdfReader(sFilename);
            int numberOfPages = reader.NumberOfPages;

            iTextSharp.text.Document doc = new iTextSharp.text.Document(reader.GetPageSizeWithRotation(1));
            iTextSharp.text.pdf.PdfWriter writer = iTextSharp.text.pdf.PdfWriter.GetInstance(doc, new FileStream(tempFile, FileMode.Create));
            // The output is marked as PDF version 1.4.
            writer.SetPdfVersion(iTextSharp.text.pdf.PdfWriter.PdfVersion14);
            doc.Open();

            iTextSharp.text.pdf.PdfContentByte ctb = writer.DirectContent;
            iTextSharp.text.pdf.PdfImportedPage importedPage;
            int pageRotation;
            // The index is raised at the top of the loop, so it runs from 1 to numberOfPages,
            // matching iTextSharp's one-based page numbers: a three-page file uses 1, 2 and 3.
            for (int pageIndex = 0; pageIndex < numberOfPages; )
            {
                pageIndex++;

                // The size is set before NewPage so that the new page takes this page's size
                // rather than the previous page's.
                doc.SetPageSize(reader.GetPageSizeWithRotation(pageIndex));
                doc.NewPage();

                importedPage = writer.GetImportedPage(reader, pageIndex);
                pageRotation = reader.GetPageRotation(pageIndex);
                if (pageRotation == 90)
                {
                    // For 90 degrees the page is drawn through a clockwise quarter-turn matrix and
                    // shifted up by the rotated height, which keeps it inside the page.
                    ctb.AddTemplate(importedPage, 0, -1f,
                                  1f, 0, 0, reader.GetPageSizeWithRotation(pageIndex).Height);

                }
                else if (pageRotation == 270)
                {
                    // For 270 degrees the quarter turn goes the other way, shifted right by the
                    // rotated width.
                    ctb.AddTemplate(importedPage, 0, 1f,
                                  -1f, 0, reader.GetPageSizeWithRotation(pageIndex).Width, 0);
                }
                else if (pageRotation == 180)
                {
                    // For 180 degrees the page is turned over and shifted by its width and height.
                    ctb.AddTemplate(importedPage, -1f, 0, 0, -1f,
                                  reader.GetPageSizeWithRotation(pageIndex).Width, reader.GetPageSizeWithRotation(pageIndex).Height);
                }
                else
                {
                    // Any rotation other than 90, 180 or 270, including 0, draws the page with the
                    // identity matrix, unchanged.
                    ctb.AddTemplate(importedPage, 1, 0, 0, 1, 0, 0);
                }
            }
            // Closing the document finishes writing the file before its path is returned for
            // PdfSharp to open.
            doc.Close();

            return tempFile;
        }
    }
}
