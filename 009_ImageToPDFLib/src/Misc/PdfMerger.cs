using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using DaldaLia.Util;
using ImageToPDFLib.Util;
using Microsoft.Win32;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PdfSharp.Pdf.Security;
using PdfSharp.Snippets.Font;
using Document = iTextSharp.text.Document;
using PdfCopy = iTextSharp.text.pdf.PdfCopy;
using PdfReader = iTextSharp.text.pdf.PdfReader;
using PRAcroForm = iTextSharp.text.pdf.PrAcroForm;
using SimpleBookmark = iTextSharp.text.pdf.SimpleBookmark;

namespace ImageToPDFLib.Misc
{
    /// <summary>
    /// based on sample code from http://www.pdfsharp.de/
    /// created 18.12.2012
    /// </summary>
    public class PdfMerger
    {
        private static string passwordFile;
        private static string currentPassword;

        /// <summary>
        /// PDFsharp finds fonts only where it is told to: Windows' own fonts on Windows, else the fonts that come
        /// with PDFsharp (its fail-safe resolver). This runs once, before the first font is made.
        /// </summary>
        static PdfMerger()
        {
            GlobalFontSettings.UseWindowsFontsUnderWindows = true;
            GlobalFontSettings.FallbackFontResolver = new FailsafeFontResolver();
        }

        /// <summary>
        /// Merges images and page ranges of PDF files into a single PDF file.
        /// </summary>
        /// <param name="sources">image and pdf to merge</param>
        /// <param name="destFilename">target filename</param>
        /// <param name="addNumbering">parameter is not used</param>
        /// <param name="numberingFont">parameter is not used</param>
        /// <param name="jpgQuality"></param>
        /// <param name="createBookmarks">adds a bookmark to the first page of each merged PDF</param>
        public static void MergePDFs(List<MergingSource> sources, string destFilename, bool addNumbering, Font numberingFont, byte jpgQuality, bool createBookmarks)
        {
            // Every re-encoded JPEG and its temporary file are kept until the document is saved.
            List<string> temporaryJpegFilenames = new List<string>();
            List<Image> localImages = new List<Image>();

            // Create a new PDF document
            PdfDocument outputDocument = new PdfDocument();
            outputDocument.Info.Creator = "Rallavex PDF Merge Console";
            outputDocument.PageLayout = PdfPageLayout.SinglePage;

            //X-Pdf specific
            XPdfFontOptions options = new XPdfFontOptions(PdfFontEmbedding.Automatic);
            XFont numberingFontX = new XFont(numberingFont.Name, numberingFont.Size, (XFontStyleEx)numberingFont.Style, options);
            XStringFormat numberingStringXFormat = new XStringFormat();
            numberingStringXFormat.Alignment = XStringAlignment.Center;
            numberingStringXFormat.LineAlignment = XLineAlignment.Far;

            foreach (MergingSource source in sources)
            {
                var extension = Path.GetExtension(source.filename);
                if (extension.Equals(".jpg", StringComparison.InvariantCultureIgnoreCase) ||
                    extension.Equals(".bmp", StringComparison.InvariantCultureIgnoreCase) ||
                    extension.Equals(".gif", StringComparison.InvariantCultureIgnoreCase) ||
                    extension.Equals(".jpeg", StringComparison.InvariantCultureIgnoreCase) ||
                    extension.Equals(".tif", StringComparison.InvariantCultureIgnoreCase) ||
                    extension.Equals(".tiff", StringComparison.InvariantCultureIgnoreCase) ||
                    extension.Equals(".png", StringComparison.InvariantCultureIgnoreCase))
                {
                    //inspired by http://forums.pdfsharp.net/viewtopic.php?f=2&t=5580
                    Console.WriteLine("Processing '" + source.filename + "'");
                    PdfPage page = outputDocument.AddPage();
                    page.Orientation = PageOrientation.Portrait;
                    double height = page.Height;
                    double width = page.Width;

                    double aspectRatioPage = width / height;
                    if (extension.Equals(".jpg", StringComparison.InvariantCultureIgnoreCase) ||
                        extension.Equals(".jpeg", StringComparison.InvariantCultureIgnoreCase))
                    {
                        Image img = Image.FromFile(source.filename);
                        // Redraws the decoded JPEG onto a fresh 24-bit RGB bitmap so it can be
                        // saved again through the JPEG encoder at the chosen quality, whatever
                        // pixel format the source had.
                        var imgCopyBmp = new Bitmap(img.Width, img.Height, PixelFormat.Format24bppRgb);
                        string temporaryJpegFilename = Path.GetTempFileName();
                        temporaryJpegFilenames.Add(temporaryJpegFilename);
                        Graphics gBmpOutJpg = System.Drawing.Graphics.FromImage(imgCopyBmp);
                        gBmpOutJpg.DrawImage(img, new Rectangle(0, 0, img.Width, img.Height));
                        gBmpOutJpg.Dispose();
                        img.Dispose();
                        // Quality is passed as a long because the GDI+ quality parameter expects
                        // that type; the byte value keeps it within 0 to 255.
                        var encoderParam = new EncoderParameter(Encoder.Quality, (long)jpgQuality);
                        var encoderInfo = GetEncoderInfo("image/jpeg");
                        var encoderParams = new EncoderParameters(1);
                        encoderParams.Param[0] = encoderParam;
                        imgCopyBmp.Save(temporaryJpegFilename, encoderInfo, encoderParams);
                        imgCopyBmp.Dispose();
                        // The re-encoded file is loaded back so the PDF embeds the image at the
                        // chosen quality instead of the original bytes.
                        localImages.Add(Image.FromFile(temporaryJpegFilename));
                        var image = XImage.FromFile(temporaryJpegFilename);
                        // The image is fitted to the page by comparing aspect ratios. For example,
                        // on a 595 x 842 point page (ratio 0.707), a 4000 x 3000 pixel image
                        // (ratio 1.333) is wider, so the width stays 595 and the height becomes
                        // 595 / 1.333 = 446.25.
                        var imageAspectRatio = image.PixelWidth * 1.0 / image.PixelHeight;
                        if (imageAspectRatio > aspectRatioPage)
                        {
                            height = width / imageAspectRatio;
                        }

                        else
                        {
                            width = imageAspectRatio * height;
                        }

                        // ReSharper disable once PossibleLossOfFraction
                        double leftOffset = 1 * (page.Width - width) / 2;

                        // Centres the image vertically. In the example above, (842 - 446.25) / 2 =
                        // 197.9 points from the top.
                        double topOffset = 1 * (page.Height - height) / 2;

                        var gfx = XGraphics.FromPdfPage(page);
                        // The height is derived from the fitted width again, which keeps the drawn
                        // image at its own aspect ratio.
                        gfx.DrawImage(image, leftOffset, topOffset, width, width / imageAspectRatio);
                    }
                    else
                    {
                        // Non-JPEG images are embedded as read from the file, with the same
                        // fit-and-centre rule as the JPEG branch.
                        XImage image = XImage.FromFile(source.filename);
                        var imageAspectRatio = image.PixelWidth * 1.0 / image.PixelHeight;
                        if (imageAspectRatio > aspectRatioPage)
                        {
                            height = width / imageAspectRatio;
                        }
                        else
                        {
                            width = imageAspectRatio * height;
                        }

                        // ReSharper disable once PossibleLossOfFraction
                        double leftOffset = 1 * (page.Width - width) / 2;

                        double topOffset = 1 * (page.Height - height) / 2;

                        var gfx = XGraphics.FromPdfPage(page);
                        gfx.DrawImage(image, leftOffset, topOffset, width, width / imageAspectRatio);
                    }
                }
                else if (Path.GetExtension(source.filename).Equals(".pdf", StringComparison.InvariantCultureIgnoreCase))
                {
                    PdfDocument inputDocument = null;
                    try
                    {
                        // Import mode is needed so pages can be copied into another document.
                        inputDocument = CompatiblePdfReader.Open(source.filename, PdfDocumentOpenMode.Import, null);
                    }
                    catch (Exception ex)
                    {
                        ShowMessage(ex.Message);
                        return;
                    }

                    // Page numbers in the source are 1-based and inclusive at both ends, while the
                    // Pages collection is 0-based, hence idx - 1 below.
                    for (int idx = source.startPage; idx <= source.endPage; idx++)
                    {
                        PdfPage inputPage = inputDocument.Pages[idx - 1];
                        PdfPage page = outputDocument.AddPage(inputPage);
                        // Only the first copied page of each source gets the bookmark, so every
                        // merged file appears once in the outline.
                        if (idx == source.startPage)
                        {
                            if (createBookmarks)
                            {
                                outputDocument.Outlines.Add(Path.GetFileName(source.filename), page, false);
                            }
                        }

                        // Copies the size of the source page so mixed page formats keep their own
                        // size in the output.
                        page.Width = inputPage.Width;
                        page.Height = inputPage.Height;
                    }
                }
            }

            try
            {
                // Saving happens before the temporary JPEGs are released, because the image data is
                // read from those files while the document is written.
                outputDocument.Save(destFilename);
            }
            catch (IOException ex)
            {
                ShowMessage(ex.Message);
            }
            finally
            {
                foreach (Image localImage in localImages)
                {
                    localImage.Dispose();
                }

                // The list is empty when no JPEG was processed, so nothing is deleted in that case.
                foreach (string temporaryJpegFilename in temporaryJpegFilenames)
                {
                    if (File.Exists(temporaryJpegFilename))
                    {
                        File.Delete(temporaryJpegFilename);
                    }
                }
            }
        }

        // Kept apart from MergePDFs: the message box is WPF's, which only Windows has, and merging runs elsewhere too.
        private static void ShowMessage(string message)
        {
            MessageBox.Show(message);
        }

        /// <summary>
        /// based on http://support.microsoft.com/kb/311221/de
        /// </summary>
        /// <param name="mimeType"></param>
        /// <returns></returns>
        public static ImageCodecInfo GetEncoderInfo(String mimeType)
        {
            // Returns the first installed encoder whose MIME type matches exactly, or null when
            // none does.
            ImageCodecInfo[] encoders = ImageCodecInfo.GetImageEncoders();
            for (int j = 0; j < encoders.Length; ++j)
            {
                if (encoders[j].MimeType == mimeType)
                    return encoders[j];
            }

            return null;
        }

        /// <summary>
        /// based on sample code from http://www.pdfsharp.de/
        /// </summary>
        /// <param name="filename"></param>
        /// <returns>number of pages, -1 if fails</returns>
        public static int GetPageCountOld(string filename)
        {
            PdfDocument inputDocument = null;
            // -1 stays the result when the file cannot be opened.
            var numberOfPages = -1;
            try
            {
                // Information-only mode is enough to read the page count without importing pages.
                inputDocument = CompatiblePdfReader.Open(filename, PdfDocumentOpenMode.InformationOnly, null);
                numberOfPages = inputDocument.PageCount;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            return numberOfPages;
        }

        /// <summary>
        /// based of iTextSharp, which works for PDF/A
        /// #128, #124
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static int GetPageCount(string filename)
        {
            // Reads the count with iTextSharp, which also handles files that the PdfSharp path
            // cannot open.
            var reader = new PdfReader(filename);
            reader.ConsolidateNamedDestinations();
            int pages = reader.NumberOfPages;
            reader.Close();
            return pages;
        }

        /// <summary>
        /// Takes a list of PDF Files and merges all their pages into a new PDF file, optionally with bookmarks and document information.
        /// </summary>
        /// <param name="fileNames">filenames of PDF files</param>
        /// <param name="outFile">filename of the merged PDF file that will be generated</param>
        /// <param name="addBookmarks">adds a bookmark with the file name for each merged file</param>
        /// <param name="addBookmarksWithFullPath">adds a bookmark with the full path for each merged file</param>
        /// <param name="addBookmarksWithDirectoryName">adds a bookmark with directory and file name for each merged file</param>
        /// <param name="documentTitle">optional document title</param>
        /// <param name="documentAuthor">optional document author</param>
        /// <param name="documentSubject">optional document subject</param>
        /// <param name="documentKeywords">optional document keywords</param>
        /// <returns></returns>
        public static bool CombineMultiplePDFs(
            List<MergingSource> fileNames,
            string outFile,
            bool addBookmarks,
            bool addBookmarksWithFullPath,
            bool addBookmarksWithDirectoryName,
            string documentTitle = null,
            string documentAuthor = null,
            string documentSubject = null,
            string documentKeywords = null)
        {
            bool returnValue = true;

            //we'll need a Document and a PdfCopyClass to work with.

            //keep a count of total no of pages in all documents combined.
            int totalPageCount = 0;

            int count = 0;
            Document doc = null;
            PdfCopy writer = null;

            List<MyBookmark> bookmarks = new List<MyBookmark>();


            string tempTocFilename = PathHelper.GetTempFileNameWithExtension(".xml");

            //now we get each file and process
            for (count = 0; count < fileNames.Count; count++)
            {
                var file = fileNames[count].filename;
                Console.WriteLine("Merging file " + file);
                // Bookmark page numbers below are 1-based positions in the merged output, taken
                // before this file's pages are added to the total.
                PdfReader thisReader = new PdfReader(file);
                //needed for processing bookmarks
                thisReader.ConsolidateNamedDestinations();

                // The directory-name bookmark can be added alongside one of the other two kinds,
                // so a file may get two bookmarks.
                if (addBookmarksWithDirectoryName)
                {
                    string parentname = Path.GetFileName(Path.GetDirectoryName(file));
                    string childname = Path.GetFileName(file);
                    string combinedname = string.Concat(parentname, " - ", childname);
                    Debug.Print(combinedname);
                    bookmarks.Add(new MyBookmark(combinedname, totalPageCount + 1));
                }

                // The full-path bookmark replaces the file-name bookmark when both options are
                // set.
                if (addBookmarksWithFullPath)
                {
                    bookmarks.Add(new MyBookmark(file, totalPageCount + 1));
                }
                else
                {
                    if (addBookmarks)
                    {
                        bookmarks.Add(new MyBookmark(Path.GetFileName(file), totalPageCount + 1));
                    }
                }

                //if pdf / a error in GetPageCount
                int n = thisReader.NumberOfPages;
                totalPageCount += n;
                // The first file sets the page size of the output document and creates the writer,
                // so the writer is null only until then.
                if (count == 0)
                {
                    //for the first file we want to keep its page size, etc.  so we import this - the basic setup.
                    doc = new Document(thisReader.GetPageSizeWithRotation(1));

                    //setup our writer
                    writer = new PdfCopy(doc, new FileStream(outFile, FileMode.Create));
                    doc.Open(); //open our doc for writing
                }

                int currentPageNumber = 0;

                // export ALL pages of current pdf; #129
                while (currentPageNumber < n)
                {
                    currentPageNumber++;
                    // The writer is always created on the first pass, so this check only guards
                    // the case where it was not.
                    if (writer != null)
                    {
                        //This assumes that we have found PDFs - otherwise there's no point adding pages from this PDF
                        var importedPage = writer.GetImportedPage(thisReader, currentPageNumber);

                        //add the page to our new document
                        writer.AddPage(importedPage);
                    }
                }
                //Finished with this file - move on to the next

                PRAcroForm form = thisReader.AcroForm;
                // Form fields are copied per source file after all of its pages are added.
                if (form != null && writer != null)
                {
                    //preserve the values in any fillin form fields
                    writer.CopyAcroForm(thisReader);
                }
            }

            // Outlines are set after all pages are added, so every bookmark page number refers to
            // an existing page.
            if (writer != null)
            {
                if (addBookmarks || addBookmarksWithFullPath || addBookmarksWithDirectoryName)
                {
                    // The bookmarks go through a temporary XML file because SimpleBookmark imports
                    // outlines from that format.
                    WriteXml(tempTocFilename, bookmarks);
                    using (
                        TextReader tocReader = new StreamReader(tempTocFilename))
                    {
                        writer.Outlines = SimpleBookmark.ImportFromXml(tocReader);
                    }
                }
            }

            if (doc != null)
            {
                // Null metadata values are left out of the document information, while empty
                // strings are still written.
                if (documentTitle != null)
                {
                    doc.AddTitle(documentTitle);
                }

                if (documentAuthor != null)
                {
                    doc.AddAuthor(documentAuthor);
                }

                if (documentSubject != null)
                {
                    doc.AddSubject(documentSubject);
                }

                if (documentKeywords != null)
                {
                    doc.AddKeywords(documentKeywords);
                }

                doc.AddCreator("Rallavex Merge PDF Command Line");
                // Closing the document finishes the output file; the writer is never closed
                // separately.
                doc.Close(); //close document
            }

            // Removes the temporary bookmark file whether or not it was written.
            if (File.Exists(tempTocFilename))
            {
                File.Delete(tempTocFilename);
            }

            return returnValue; //we're done in our first goal i.e. make merged PDF
        }

        private static void WriteXml(string filename)
        {
            var xtw = new System.Xml.XmlTextWriter(filename, System.Text.Encoding.ASCII);
            xtw.WriteStartDocument();
            xtw.WriteStartElement("Bookmark");

            /* Chapter 1 */
            xtw.WriteStartElement("Title");
            xtw.WriteAttributeString("Page", "1 Fit");
            xtw.WriteAttributeString("Action", "GoTo");
            xtw.WriteString("Test");
            xtw.WriteEndElement();

            /* Chapter 2*/
            xtw.WriteStartElement("Title");
            xtw.WriteAttributeString("Page", "2 Fit");
            xtw.WriteAttributeString("Action", "GoTo");
            xtw.WriteString("Seite 2");
            xtw.WriteEndElement();


            xtw.WriteEndElement();
            xtw.WriteEndDocument();
            xtw.Close();
        }

        private static void WriteXml(string filename, List<MyBookmark> bookmarks)
        {
            // ASCII encoding turns characters outside that range in file names into replacement
            // characters in the bookmark titles.
            var xtw = new System.Xml.XmlTextWriter(filename, System.Text.Encoding.ASCII);
            xtw.WriteStartDocument();
            xtw.WriteStartElement("Bookmark");

            foreach (MyBookmark bookmark in bookmarks)
            {
                xtw.WriteStartElement("Title");
                // The value "N Fit" makes the bookmark open page N scaled to fit the window.
                xtw.WriteAttributeString("Page", bookmark.PageNo + " Fit");
                xtw.WriteAttributeString("Action", "GoTo");
                xtw.WriteString(bookmark.Name);
                xtw.WriteEndElement();
            }

            xtw.WriteEndElement();
            xtw.WriteEndDocument();
            xtw.Close();
        }
    }
}
