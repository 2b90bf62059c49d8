using System.Windows;
using ImageToPDFLib.Model;
using PdfSharp;

namespace ImageToPDFLib
{
    /// <summary>
    /// How images become a PDF. The defaults make one image per A4 portrait page with no margin, on white, at the
    /// images' own resolution.
    /// </summary>
    public class ImageToPDFParameter
    {
        public ImageToPDFParameter()
        {
            Columns = 1;
            Rows = 1;
            Dpi = 150;
            JpegQuality = 80;
            Margin = new Thickness(0);
            PageSize = PageSize.A4;
            PageOrientation = PageOrientation.Portrait;
            BackgroundColor = System.Drawing.Color.White;
            PageSizeMm = new Size(double.NaN, double.NaN);
        }

        public int Columns { get; set; }
        public int Rows { get; set; }
        public int Dpi { get; set; }
        public int JpegQuality { get; set; }

        /// <summary>Margins around each image, in millimetres.</summary>
        public Thickness Margin { get; set; }

        public PageSize PageSize { get; set; }
        public PageOrientation PageOrientation { get; set; }
        public System.Drawing.Color BackgroundColor { get; set; }
        public bool ShowHelpGrid { get; set; }
        public bool AdjustDpi { get; set; }
        public bool AdjustJpegQuality { get; set; }
        public bool CreateBookmarks { get; set; }
        public bool CreateOnePDFFilePerPage { get; set; }
        public bool ShowInViewer { get; set; }
        public bool PageSizeIsImageSize { get; set; }
        public PdfDocumentInfo PdfDocumentInfo { get; set; }

        /// <summary>A page size of its own, used when Width is a number.</summary>
        public Size PageSizeMm { get; set; }

        public string OwnerPassword { get; set; }
        public string UserPassword { get; set; }
    }
}
