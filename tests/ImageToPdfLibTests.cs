/*
 * Tests the PDF and image helpers: page-range parsing, the file-size format provider,
 * CompatiblePdfReader, merging with PdfMerger, and skew measurement. Input PDFs of blank pages
 * come from MakePdf with PDFsharp, and results are read back with PDFsharp or iTextSharp, whose
 * reader is aliased to tell the two apart. The rotation test uses Shown to compare where a point
 * lands on a source page and on its rewritten copy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using DaldaLia.Util;
using ImageToPDFLib.Misc;
using ImageToPDFLib.Util;
using iTextSharp.text.pdf;
using PdfSharp.Pdf.IO;
using PdfPage = PdfSharp.Pdf.PdfPage;
using PdfRectangle = PdfSharp.Pdf.PdfRectangle;
using PdfReader = iTextSharp.text.pdf.PdfReader;
using Xunit;

namespace Enterprise.Tests
{
    public class ImageToPdfLibTests
    {
        // A PDF of blank pages made with PDFsharp; a crop box larger than the page and a rotation when asked.
        private static string MakePdf(int pages, bool oversizedCropBox = false, int rotate = 0)
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".pdf");
            using (PdfSharp.Pdf.PdfDocument document = new PdfSharp.Pdf.PdfDocument())
            {
                for (int i = 0; i < pages; i++)
                {
                    PdfPage page = document.AddPage();
                    page.Rotate = rotate;
                    if (oversizedCropBox)
                    {
                        // The crop box is 100 points wider and taller than the page, so it reaches
                        // past the page.
                        page.CropBox = new PdfRectangle(new PdfSharp.Drawing.XRect(0, 0, page.Width.Point + 100, page.Height.Point + 100));
                    }
                }
                document.Save(path);
            }
            return path;
        }

        [Fact]
        public void RangeParserExpandsRangesAndSkipsWhatItCannotRead()
        {
            // From 1 to 9: 3-5 gives 3, 4, 5, and the open 7- runs to the maximum, giving 7, 8, 9.
            Assert.Equal(new[] { 1, 3, 4, 5, 7, 8, 9 }, RangeParser.Parse("1,3-5,7-", 1, 9));
            // -2 starts at the minimum, giving 1, 2; x is skipped, the reversed 5-3 gives nothing,
            // and spaces and semicolons separate like commas.
            Assert.Equal(new[] { 1, 2, 6 }, RangeParser.Parse("-2; x 5-3 6", 1, 9));
            // ToList forces the enumeration, so the OverflowException for a number too big for int
            // is raised inside the assertion even if Parse yields lazily.
            Assert.Throws<OverflowException>(() => RangeParser.Parse("99999999999", 1, 9).ToList());
        }

        [Fact]
        public void FileSizeFormatProviderShowsKilobytesOnlyForTheFsFormat()
        {
            FileSizeFormatProvider provider = new FileSizeFormatProvider();
            // 1536 bytes, which is 1.5 KB, must show as 2 KB, and the expected text uses the same
            // n0 format so it follows the current culture. Without fs, or for a string, the value
            // prints as usual.
            Assert.Equal(string.Format("{0:n0} KB", 2m), string.Format(provider, "{0:fs}", 1536));
            Assert.Equal("1536", string.Format(provider, "{0}", 1536));
            Assert.Equal("text", string.Format(provider, "{0:fs}", "text"));
        }

        [Fact]
        public void CompatiblePdfReaderOpensPlainAndRewrittenPdfs()
        {
            Assert.Equal(3, CompatiblePdfReader.Open(MakePdf(3), PdfDocumentOpenMode.Import).PageCount);
            // The oversized crop box must still give both pages and a FullPath on disk, which the
            // rotation test reopens with iTextSharp.
            PdfSharp.Pdf.PdfDocument rewritten = CompatiblePdfReader.Open(MakePdf(2, true), PdfDocumentOpenMode.Import);
            Assert.Equal(2, rewritten.PageCount);
            Assert.NotNull(rewritten.FullPath);
        }

        // Where the point (x, y) of the page's own content is seen on page 1 as shown: the content's matrices
        // ("a b c d e f cm", the last one first), then the page's rotation.
        private static double[] Shown(PdfReader reader, double x, double y)
        {
            foreach (Match cm in Regex.Matches(Encoding.ASCII.GetString(reader.GetPageContent(1)), @"((?:-?[\d.]+ ){6})cm").Cast<Match>().Reverse())
            {
                double[] m = cm.Groups[1].Value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
                // The map is x' = a·x + c·y + e and y' = b·x + d·y + f; the new x is kept apart
                // because y still needs the old one. With 2 0 0 2 5 5 cm, (10, 20) goes to (25,
                // 45).
                double shownX = m[0] * x + m[2] * y + m[4];
                y = m[1] * x + m[3] * y + m[5];
                x = shownX;
            }
            iTextSharp.text.Rectangle box = reader.GetPageSize(1);
            // GetPageSize gives the unrotated box, which the rotation then turns. At 90 degrees,
            // (x, y) shows at (y, width − x), so with no matrices (10, 20) lands at (20, width −
            // 10).
            switch (reader.GetPageRotation(1))
            {
                case 90: return new[] { y, box.Width - x };
                case 180: return new[] { box.Width - x, box.Height - y };
                case 270: return new[] { box.Height - y, x };
                default: return new[] { x, y };
            }
        }

        [Fact]
        public void ARewrittenRotatedPageShowsItsContentWhereTheSourceDid()
        {
            foreach (int rotate in new[] { 90, 180, 270 })
            {
                string source = MakePdf(1, true, rotate);
                PdfReader rewritten = new PdfReader(CompatiblePdfReader.Open(source, PdfDocumentOpenMode.Import).FullPath);

                // For each rotation the copy must show the content point (10, 20) where the source
                // does, to one decimal place.
                double[] expected = Shown(new PdfReader(source), 10, 20), actual = Shown(rewritten, 10, 20);
                Assert.Equal(expected[0], actual[0], 1);
                Assert.Equal(expected[1], actual[1], 1);
            }
        }

        [Fact]
        public void CombineMultiplePdfsAddsAPageRunAndABookmarkPerFile()
        {
            string first = MakePdf(2), second = MakePdf(3), output = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".pdf");
            List<MergingSource> sources = new[] { first, second }.Select(f => new MergingSource { filename = f, startPage = 1, endPage = PdfMerger.GetPageCount(f) }).ToList();

            Assert.True(PdfMerger.CombineMultiplePDFs(sources, output, true, false, false, "Combined", "Tester"));

            Assert.Equal(5, PdfMerger.GetPageCount(output));
            PdfReader reader = new PdfReader(output);
            var bookmarks = SimpleBookmark.GetBookmark(reader).Cast<IDictionary<string, object>>().ToList();
            Assert.Equal(new[] { Path.GetFileName(first), Path.GetFileName(second) }, bookmarks.Select(b => (string)b["Title"]));
            // Each bookmark is an iTextSharp dictionary whose Page entry begins with the page
            // number, so 3 marks the second file, just after the first file's two pages.
            Assert.StartsWith("3 ", (string)bookmarks[1]["Page"]);
            Assert.Equal("Combined", reader.Info["Title"]);
            reader.Close();
        }

        [Fact]
        public void MergePdfsPutsEachImageOnAPageAndAddsThePageRangeOfAPdf()
        {
            List<MergingSource> sources = new List<MergingSource>();
            foreach (System.Drawing.Imaging.ImageFormat format in new[] { System.Drawing.Imaging.ImageFormat.Jpeg, System.Drawing.Imaging.ImageFormat.Png })
            {
                // The extension is the format's name in lower case, jpeg or png.
                string image = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + "." + format.ToString().ToLowerInvariant());
                using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(200, 100))
                {
                    bitmap.Save(image, format);
                }
                sources.Add(new MergingSource { filename = image });
            }
            // Each image gives one page and pages 2 to 3 of the four-page PDF add two more, so the
            // output has 4.
            sources.Add(new MergingSource { filename = MakePdf(4), startPage = 2, endPage = 3 });
            string output = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".pdf");

            PdfMerger.MergePDFs(sources, output, false, new System.Drawing.Font("Arial", 10), 90, true);

            Assert.Equal(4, PdfMerger.GetPageCount(output));
        }

        [Fact]
        public void SkewOfTiltedLinesIsMeasuredOnTheEightBitCopy()
        {
            using (System.Drawing.Bitmap page = new System.Drawing.Bitmap(400, 300))
            {
                using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(page))
                {
                    graphics.Clear(System.Drawing.Color.White);
                    graphics.RotateTransform(3);
                    // Thirteen bars of 340 by 6 pixels, at y = 20 to 260, are drawn under a
                    // 3-degree rotation.
                    for (int y = 20; y < 280; y += 20)
                    {
                        graphics.FillRectangle(System.Drawing.Brushes.Black, 20, y, 340, 6);
                    }
                }
                using (System.Drawing.Bitmap grey = ImageToPDFLib.ImageUtilities.BitmapTo8Bpp(page, 200, 150))
                {
                    Assert.Equal(System.Drawing.Imaging.PixelFormat.Format8bppIndexed, grey.PixelFormat);
                    // The skew is measured on the 8-bit indexed copy and must be within 0.6
                    // degrees of the drawn 3.
                    Assert.InRange(ImageToPDFLib.ImageUtilities.GetSkewAngle(grey), 2.4, 3.6);
                }
            }
        }
    }
}
