/*
 * Stamps a text label, such as a page number, onto a chosen range of pages of a PDF using
 * iTextSharp. The constructor stores the layout and numbering settings and fills in defaults on
 * the shared formatted-text object. InsertNumbering opens the source with a PdfReader and writes a
 * stamped copy through a PdfStamper. For each selected page it fills the placeholders in the label
 * text, computes an anchor point from the page size, margins and alignment, and draws the phrase.
 * The two-argument overload writes to a temporary file and then replaces the source with it.
 */
using RennoVo.Misc;
using RennoVo.Resources;
using RennoVo.Util;
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using WatermarkCreator.Model;

namespace RennoVo.BL
{
    public class PdfNumbering
    {
        private const string DEFAULT_NUMBERING_FORMAT = "{pagenumber}/{pagecount}";

        /// <summary>
        /// The constructor changes the passed-in RallavexFormattedText when its text or font size
        /// is unset, so the caller's object receives the defaults as well.
        /// </summary>
        public PdfNumbering(RallavexFormattedText pFormattedText, 
                            HorizontalAlignment pHorizontalAlignment,
                            VerticalAlignment pVerticalAlignment,
                            float pMarginX,
                            float pMarginY,
                            int pStartPage,
                            int pEndPage,
                            int pNumberingOffset,
                            int pNumberingInterval,                            
                            bool pRomanNumbers,
                            bool pRomanNumbersSmallSize
                           )
        {
            this.FormattedText = pFormattedText;
            this.HorizontalAlignment = pHorizontalAlignment;
            this.VerticalAlignment = pVerticalAlignment;
            this.MarginX = pMarginX;
            this.MarginY = pMarginY;
            this.StartPage = pStartPage;
            this.EndPage = pEndPage;
            this.NumberingOffset = pNumberingOffset;
            this.NumberingInterval = pNumberingInterval;
            this.RomanNumbers = pRomanNumbers;
            this.RomanNumbersSmallSize = pRomanNumbersSmallSize;

            // A null text becomes DEFAULT_NUMBERING_FORMAT, whose tokens match Definitions, so
            // page 3 of a 10-page file shows "3/10". An empty string is kept as it is.
            if (this.FormattedText.Text == null)
            {
                this.FormattedText.Text = DEFAULT_NUMBERING_FORMAT;
            }
            // A font size of 0 would give an invisible label, so 12 points is used instead.
            if (this.FormattedText.FontSize == 0)
            {
                this.FormattedText.FontSize = 12;
            }

        }

        public RallavexFormattedText FormattedText { get; private set; }
        public HorizontalAlignment HorizontalAlignment { get; private set; }
        public VerticalAlignment VerticalAlignment { get; private set; }
        public float MarginX { get; private set; }
        public float MarginY { get; private set; }
        public int StartPage { get; private set; }
        public int EndPage { get; private set; }
        public int NumberingOffset { get; private set; }
        public int NumberingInterval { get; private set; }
        public bool RomanNumbers { get; private set; }
        public bool RomanNumbersSmallSize { get; private set; }



        /// <summary>
        /// Inserts page numbering (footer) into a PDF and OVERWRITES the original file 
        /// </summary>
        /// <param name="sourceFile">Input PDF file</param>
        internal void InsertNumbering(String sourceFile, string password)
        {
            // create temp file
            string destinationFile = PathHelper.GetTempFileNameWithExtension(".pdf");

            // The stamped copy goes to a separate path because the reader still has the source
            // open while the stamper writes.
            this.InsertNumbering(sourceFile, destinationFile, password);

            // File.Move cannot overwrite an existing file, so the original is deleted first and
            // the temporary file then takes its name.
            if (File.Exists(destinationFile))
            {
                // if insertion was works file will be there
                // delete original
                File.Delete(sourceFile);
                // move temp file to original file
                File.Move(destinationFile, sourceFile);
            }
            else
                throw new Exception("Numbering failed. An unexpected error occured.");
        }
        /// <summary>
        /// Inserts page numbering (footer) into a PDF
        /// </summary>
        /// <param name="sourceFile">Input PDF file</param>
        /// <param name="destinationFile">Output PDF file with numbering</param>
        public void InsertNumbering(String sourceFile, String destinationFile, string password, string title = "", string author = "", string subject = "", string keywords = "")
        {
            
            Console.WriteLine("\r\nAdding page numbering");

            // ToShortDateString and ToLongDateString below follow this culture, so the date
            // placeholders are formatted for the current thread's locale.
            var currentCulture = Thread.CurrentThread.CurrentCulture;
            Console.WriteLine("CurrentCulture: " + currentCulture);

            iTextSharp.text.pdf.PdfReader pdfReader = null;
            // The password is encoded as ASCII bytes, so any non-ASCII character becomes '?'. A
            // null or empty password opens the file without one.
            byte[] userpass = new byte[0];
            if (!String.IsNullOrEmpty(password))
            {
                userpass = new ASCIIEncoding().GetBytes(password);
                pdfReader = new iTextSharp.text.pdf.PdfReader(sourceFile, userpass);
            }
            else
            {
                pdfReader = new iTextSharp.text.pdf.PdfReader(sourceFile);
            }
            // The output stream is owned by the stamper and released by Close at the end. When an
            // exception comes first, the finally block releases the stream and the reader.
            System.IO.FileStream destinationStream = new System.IO.FileStream(destinationFile, FileMode.Create, FileAccess.ReadWrite);
            try
            {
                iTextSharp.text.pdf.PdfStamper pdfStamper = new iTextSharp.text.pdf.PdfStamper(pdfReader, destinationStream);

                iTextSharp.text.Font font = CreateITextEmbeddedFont(this.FormattedText);

                // pageCount is the real number of pages and fills {pagecount}. lastPageNumber
                // shifts it by the offset for {lastpage}. For example, 10 pages with offset 2 give
                // {pagecount} = 10 and {lastpage} = 12.
                int pageCount = pdfReader.NumberOfPages;
                int lastPageNumber = pageCount + this.NumberingOffset;

                // If StartPage lies beyond the document, no page is stamped, but the stamper is
                // still closed, so the destination is written as an unchanged copy.
                if (this.StartPage <= pageCount)
                {
                    // The label number advances by the same interval as the loop index, so it
                    // stays equal to i, and the printed number is i + NumberingOffset.
                    int lastAppliedPageNumber = StartPage;
                    // An EndPage past pageCount is taken as the last page, so GetOverContent and
                    // GetPageSize always find the page.
                    int endPage = (this.EndPage == 0 || this.EndPage > pageCount ? pageCount : this.EndPage);
                    // Pages are visited from StartPage in steps of NumberingInterval. For example,
                    // StartPage 3, interval 2 and offset -2 stamp pages 3, 5 and 7 with the
                    // numbers 1, 3 and 5. If StartPage is greater than endPage, no page is
                    // visited.
                    for (int i = this.StartPage; i <= endPage; i += this.NumberingInterval)
                    {
                        iTextSharp.text.pdf.PdfContentByte cb = pdfStamper.GetOverContent(i);                    
                        iTextSharp.text.Rectangle rect = pdfReader.GetPageSize(i);
                        int rotation = pdfReader.GetPageRotation(i);
                        float width = rect.Width;
                        float height = rect.Height;
                        // For pages turned a quarter or three quarters, the width and height are
                        // taken as the page appears, so the margins and alignment refer to the
                        // displayed edges.
                        if (rotation == 90 || rotation == 270)
                        {
                            // Swap width and height if the page is rotated
                            width = rect.Height;
                            height = rect.Width;
                        }
                        // create text
                        string text = this.FormattedText.Text;

                        int realPagenumber = lastAppliedPageNumber + this.NumberingOffset;
                        // Only the page-number, page-count and last-page tokens go through the
                        // Roman conversion. Title, author, subject and keywords are inserted as
                        // given and default to "", so unused tokens disappear from the label.
                        text = text.Replace(Definitions.PageNumberPlaceholder, ConvertPageNumberToString(realPagenumber));
                        text = text.Replace(Definitions.PageCountPlaceholder, ConvertPageNumberToString(pageCount));
                        text = text.Replace(Definitions.LastPagePlaceholder, ConvertPageNumberToString(lastPageNumber));
                        text = text.Replace(Definitions.TitlePlaceholder, title);
                        text = text.Replace(Definitions.AuthorPlaceholder, author);
                        text = text.Replace(Definitions.SubjectPlaceholder, subject);
                        text = text.Replace(Definitions.KeywordsPlaceholder, keywords);

                        // date fields
                        text = text.Replace(Definitions.CreationDate, File.GetCreationTime(sourceFile).ToShortDateString());
                        text = text.Replace(Definitions.CreationDateLong, File.GetCreationTime(sourceFile).ToLongDateString());

                        text = text.Replace(Definitions.ModificationDate, File.GetLastWriteTime(sourceFile).ToShortDateString());
                        text = text.Replace(Definitions.ModificationDateLong, File.GetLastWriteTime(sourceFile).ToLongDateString());

                        text = text.Replace(Definitions.CurrentDate, DateTime.Now.ToShortDateString());
                        text = text.Replace(Definitions.CurrentDateLong, DateTime.Now.ToLongDateString());

                        // misc
                        text = text.Replace(Definitions.FilenamePlaceholder, Path.GetFileName(sourceFile));

                        // The phrase uses the single font built before the loop, so every page
                        // shares the same font, size, style and colour.
                        iTextSharp.text.Phrase phrase = new iTextSharp.text.Phrase(text, font);

                        // Both coordinates use the possibly swapped width and height and are
                        // measured from the bottom-left origin of the page.
                        float x = ComputeXPosition(width, this.MarginX, this.HorizontalAlignment);
                        float y = ComputeYPosition(height, this.MarginY, this.VerticalAlignment);
                        int adjustedHorizontalAlignment = ConvertAlignment(this.HorizontalAlignment);

                        // ShowTextAligned draws one line with its baseline at y. The alignment
                        // decides whether x is the left end, the centre or the right end of the
                        // text. The last argument gives no rotation.
                        iTextSharp.text.pdf.ColumnText.ShowTextAligned(cb, adjustedHorizontalAlignment, phrase, x, y, 0);

                        lastAppliedPageNumber += this.NumberingInterval;

                    }
                }

                // close Documents
                pdfStamper.Close();
            }
            finally
            {
                // This runs whether or not stamping succeeded. After a successful
                // pdfStamper.Close() it is a second close on a stream the stamper has already
                // released.
                destinationStream.Close();
                pdfReader.Close();
            }
        }

        /// <summary>
        /// The small-size flag only matters when RomanNumbers is set. Otherwise the number is
        /// written in decimal, including negative values produced by a negative offset.
        /// </summary>
        private string ConvertPageNumberToString(int pageNumber)
        {
            string resultString = pageNumber.ToString();
            if (RomanNumbers && RomanNumbersSmallSize)
            {
                resultString = RomanNumbersUtil.ToRomanSmall(pageNumber);
            }
            else if (RomanNumbers)
            {
                resultString = RomanNumbersUtil.ToRoman(pageNumber);
            }
            return resultString;
        }

        /// <summary>
        /// Writes the number and then one backspace per digit, which returns the cursor to where it
        /// started. The next number written is then printed over it. For example, 12 is followed by
        /// two backspaces.
        /// </summary>
        private static void ConsoleLogPageNumber(int i)
        {
            Console.Write(i.ToString());
            for (int counter = 0; counter < i.ToString().Length; counter++)
            {
                Console.Write("\b");
            }
        }

        /// <summary>
        /// PDF y values grow upward from the bottom edge. Bottom puts the baseline marginY above
        /// the bottom, and Top puts it marginY below the top. For example, a height of 842 with a
        /// margin of 20 gives 822. Center ignores the margin. Stretch and any other value fall back
        /// to the bottom position.
        /// </summary>
        private float ComputeYPosition(float height, float marginY, VerticalAlignment verticalAlignment)
        {
            float result = marginY;

            switch (verticalAlignment)
            {
                case VerticalAlignment.Bottom:
                    result = marginY;
                    break;
                case VerticalAlignment.Center:
                    result = (float)(height * 0.5);
                    break;
                case VerticalAlignment.Stretch:
                    result = marginY;
                    break;
                case VerticalAlignment.Top:
                    result = height - marginY;
                    break;
                default:
                    result = marginY;
                    break;
            }


            return result;
        }

        /// <summary>
        /// Returns the iText alignment that matches the WPF value. It works together with
        /// ComputeXPosition, so the anchor point and the text's alignment agree. Stretch and
        /// unknown values are centred.
        /// </summary>
        private int ConvertAlignment(HorizontalAlignment horizontalAlignment)
        {
            // mapping translation
            // http://download.oracle.com/javase/1.4.2/docs/api/constant-values.html
            //ALIGN_CENTER = 1
            //ALIGN_LEFT = 0
            //ALIGN_RIGHT = 2
            //ALIGN_UNDEFINED = -1

            // WPF alignment types
            // http://msdn.microsoft.com/en-us/library/system.windows.horizontalalignment.aspx

            // iText alignment types
            // http://api.itextpdf.com/iTextSharp/itextsharp/text/Element.html#ALIGN_UNDEFINED
            // http://api.itextpdf.com/iTextSharp/itextsharp/text/pdf/ColumnText.html#showTextAligned(com.lowagie.text.pdf.PdfContentByte, int, com.lowagie.text.Phrase, float, float, float)

            // iText:
            // int	ALIGN_CENTER	= 1;
            // int	ALIGN_JUSTIFIED = 3;
            // int	ALIGN_JUSTIFIED_ALL = 8;
            // int	ALIGN_LEFT	= 0;
            // int	ALIGN_RIGHT	= 2;
            // int	ALIGN_UNDEFINED	= -1;

            int result = iTextSharp.text.Element.ALIGN_LEFT;

            switch (horizontalAlignment)
            {
                case HorizontalAlignment.Center:
                    result = iTextSharp.text.Element.ALIGN_CENTER;
                    break;
                case HorizontalAlignment.Left:
                    result = iTextSharp.text.Element.ALIGN_LEFT;
                    break;
                case HorizontalAlignment.Right:
                    result = iTextSharp.text.Element.ALIGN_RIGHT;
                    break;
                case HorizontalAlignment.Stretch:
                    result = iTextSharp.text.Element.ALIGN_CENTER;
                    break;
                default:
                    result = iTextSharp.text.Element.ALIGN_CENTER;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Left puts the anchor marginX from the left edge, and Right puts it marginX from the
        /// right edge. For example, a width of 595 with a margin of 30 gives 565, where
        /// right-aligned text ends. Center, Stretch and unknown values use the middle of the page
        /// and ignore the margin.
        /// </summary>
        private static float ComputeXPosition(float pageWidth, float marginX, HorizontalAlignment horizontalAlignment)
        {
            float result = (float)(pageWidth * 0.5);

            switch (horizontalAlignment)
            {
                case HorizontalAlignment.Center:
                    result = (float)(pageWidth * 0.5);
                    break;
                case HorizontalAlignment.Left:
                    result = marginX;
                    break;
                case HorizontalAlignment.Right:
                    result = pageWidth - marginX;
                    break;

                case HorizontalAlignment.Stretch:
                    result =(float) (pageWidth * 0.5);
                    break;
                default:
                    result =(float) (pageWidth * 0.5);
                    break;
            }

            return result;
        }

        /// <summary>
        /// Builds the font that InsertNumbering uses. The family is looked up by name among the
        /// fonts found in the registered system directories, with Cp1252 encoding and embedding
        /// enabled.
        /// </summary>
        private static iTextSharp.text.Font CreateITextEmbeddedFont(RallavexFormattedText formattedText)
        {
            int fontStyle = iTextSharp.text.Font.NORMAL;

            // Italic and bold are checked together first so that the combined BOLDITALIC flag wins
            // over either single flag.
            if (formattedText.FontStyle == FontStyles.Italic &&
                formattedText.FontWeight == FontWeights.Bold)
            {
                fontStyle = iTextSharp.text.Font.BOLDITALIC;
            }
            else if (formattedText.FontStyle == FontStyles.Italic)
            {
                fontStyle = iTextSharp.text.Font.ITALIC;
            }
            else if (formattedText.FontWeight == FontWeights.Bold)
            {
                fontStyle = iTextSharp.text.Font.BOLD;
            }


            if (formattedText.Underline == true)
            {
                // UNDERLINE is a separate bit, so adding it keeps the bold and italic bits already
                // set.
                fontStyle += iTextSharp.text.Font.UNDERLINE;
            }

            // Only the red, green and blue channels are copied, so any transparency in the
            // foreground colour is lost.
            iTextSharp.text.BaseColor underlyingFontColor = new iTextSharp.text.BaseColor(formattedText.ForegroundColor.R, formattedText.ForegroundColor.G, formattedText.ForegroundColor.B);

            // RegisterDirectories scans the system font folders, and this happens each time a font
            // is built. After that, GetFont can resolve installed font families by their name.
            iTextSharp.text.FontFactory.RegisterDirectories();
            return iTextSharp.text.FontFactory.GetFont(formattedText.FontFamily, "Cp1252", true, (float)formattedText.FontSize, fontStyle, underlyingFontColor);
        }

        /// <summary>
        /// Maps the family name, compared without case, onto one of the built-in standard PDF
        /// fonts. Times, Symbol, ZapfDingbats and Courier are matched by name, and any other name
        /// falls back to Helvetica. The bold and italic choice selects the matching variant of that
        /// font.
        /// </summary>
        private static iTextSharp.text.Font CreateITextFont(RallavexFormattedText formattedText)
        {
            iTextSharp.text.pdf.BaseFont baseFont = null;
            // http://api.itextpdf.com/iTextSharp/itextsharp/text/FontFactory.html

            if (formattedText.FontFamily.Equals("Times", StringComparison.CurrentCultureIgnoreCase))
            {
                // This Times Roman font is replaced in every branch below. The final else picks
                // the same font again.
                baseFont = iTextSharp.text.pdf.BaseFont.CreateFont(iTextSharp.text.pdf.BaseFont.TIMES_ROMAN, iTextSharp.text.pdf.BaseFont.CP1252, iTextSharp.text.pdf.BaseFont.EMBEDDED);
                
                if (formattedText.FontStyle == FontStyles.Italic &&
                    formattedText.FontWeight == FontWeights.Bold)
                {
                    // times bold italic
                    baseFont = iTextSharp.text.pdf.BaseFont.CreateFont(iTextSharp.text.pdf.BaseFont.TIMES_BOLDITALIC, iTextSharp.text.pdf.BaseFont.CP1252, iTextSharp.text.pdf.BaseFont.EMBEDDED);
                }
                else if (formattedText.FontStyle == FontStyles.Italic)
                {
                    baseFont = iTextSharp.text.pdf.BaseFont.CreateFont(iTextSharp.text.pdf.BaseFont.TIMES_ITALIC, iTextSharp.text.pdf.BaseFont.CP1252, iTextSharp.text.pdf.BaseFont.EMBEDDED);
                }
                else if (formattedText.FontWeight == FontWeights.Bold)
                {
                    baseFont = iTextSharp.text.pdf.BaseFont.CreateFont(iTextSharp.text.pdf.BaseFont.TIMES_BOLD, iTextSharp.text.pdf.BaseFont.CP1252, iTextSharp.text.pdf.BaseFont.EMBEDDED);
                }
                else
                {
                    baseFont = iTextSharp.text.pdf.BaseFont.CreateFont(iTextSharp.text.pdf.BaseFont.TIMES_ROMAN, iTextSharp.text.pdf.BaseFont.CP1252, iTextSharp.text.pdf.BaseFont.EMBEDDED);
                }
            }
            else if (formattedText.FontFamily.Equals("Symbol", StringComparison.CurrentCultureIgnoreCase))
            {
                // Symbol and ZapfDingbats have no bold or italic variants, so the style only
                // reaches them through the style flags set below.
                baseFont = iTextSharp.text.pdf.BaseFont.CreateFont(iTextSharp.text.pdf.BaseFont.SYMBOL, iTextSharp.text.pdf.BaseFont.CP1252, iTextSharp.text.pdf.BaseFont.EMBEDDED);
            }
            else if (formattedText.FontFamily.Equals("ZapfDingbats", StringComparison.CurrentCultureIgnoreCase))
            {
                baseFont = iTextSharp.text.pdf.BaseFont.CreateFont("ZapfDingbats", iTextSharp.text.pdf.BaseFont.CP1252, iTextSharp.text.pdf.BaseFont.EMBEDDED);
            }
            else if (formattedText.FontFamily.Equals("Courier", StringComparison.CurrentCultureIgnoreCase))
            {
                if (formattedText.FontStyle == FontStyles.Italic &&
                    formattedText.FontWeight == FontWeights.Bold)
                {
                    baseFont = iTextSharp.text.pdf.BaseFont.CreateFont(iTextSharp.text.pdf.BaseFont.COURIER_BOLDOBLIQUE, iTextSharp.text.pdf.BaseFont.CP1252, iTextSharp.text.pdf.BaseFont.EMBEDDED);
                }
                else if (formattedText.FontStyle == FontStyles.Italic)
                {
                    baseFont = iTextSharp.text.pdf.BaseFont.CreateFont(iTextSharp.text.pdf.BaseFont.COURIER_OBLIQUE, iTextSharp.text.pdf.BaseFont.CP1252, iTextSharp.text.pdf.BaseFont.EMBEDDED);
                }
                else if (formattedText.FontWeight == FontWeights.Bold)
                {
                    baseFont = iTextSharp.text.pdf.BaseFont.CreateFont(iTextSharp.text.pdf.BaseFont.COURIER_BOLD, iTextSharp.text.pdf.BaseFont.CP1252, iTextSharp.text.pdf.BaseFont.EMBEDDED);
                }
                else
                {
                    baseFont = iTextSharp.text.pdf.BaseFont.CreateFont(iTextSharp.text.pdf.BaseFont.COURIER, iTextSharp.text.pdf.BaseFont.CP1252, iTextSharp.text.pdf.BaseFont.EMBEDDED);
                }
            }
            else
            {
                if (formattedText.FontStyle == FontStyles.Italic &&
                    formattedText.FontWeight == FontWeights.Bold)
                {
                    baseFont = iTextSharp.text.pdf.BaseFont.CreateFont(iTextSharp.text.pdf.BaseFont.HELVETICA_BOLDOBLIQUE, iTextSharp.text.pdf.BaseFont.CP1252, iTextSharp.text.pdf.BaseFont.EMBEDDED);
                }
                else if (formattedText.FontStyle == FontStyles.Italic)
                {
                    baseFont = iTextSharp.text.pdf.BaseFont.CreateFont(iTextSharp.text.pdf.BaseFont.HELVETICA_OBLIQUE, iTextSharp.text.pdf.BaseFont.CP1252, iTextSharp.text.pdf.BaseFont.EMBEDDED);
                }
                else if (formattedText.FontWeight == FontWeights.Bold)
                {
                    baseFont = iTextSharp.text.pdf.BaseFont.CreateFont(iTextSharp.text.pdf.BaseFont.HELVETICA_BOLD, iTextSharp.text.pdf.BaseFont.CP1252, iTextSharp.text.pdf.BaseFont.EMBEDDED);
                }
                else
                {
                    baseFont = iTextSharp.text.pdf.BaseFont.CreateFont(iTextSharp.text.pdf.BaseFont.HELVETICA, iTextSharp.text.pdf.BaseFont.CP1252, iTextSharp.text.pdf.BaseFont.EMBEDDED);
                }
            }



            // The style flags are applied on top of a base font that may already be bold or
            // italic, just as in CreateITextEmbeddedFont.
            int fontStyle = iTextSharp.text.Font.NORMAL;

            if (formattedText.FontStyle == FontStyles.Italic &&
                formattedText.FontWeight == FontWeights.Bold)
            {
                fontStyle = iTextSharp.text.Font.BOLDITALIC;
            }
            else if (formattedText.FontStyle == FontStyles.Italic)
            {
                fontStyle = iTextSharp.text.Font.ITALIC;
            }
            else if (formattedText.FontWeight == FontWeights.Bold)
            {
                fontStyle = iTextSharp.text.Font.BOLD;
            }

            if (formattedText.Underline == true)
            {
                fontStyle += iTextSharp.text.Font.UNDERLINE;
            }

            iTextSharp.text.BaseColor underlyingFontColor = new iTextSharp.text.BaseColor(formattedText.ForegroundColor.R, formattedText.ForegroundColor.G, formattedText.ForegroundColor.B);

            // The font is built directly from the chosen base font, so no system font lookup takes
            // place.
            return new iTextSharp.text.Font(baseFont, (float)formattedText.FontSize, fontStyle, underlyingFontColor);
        }
    }
}
