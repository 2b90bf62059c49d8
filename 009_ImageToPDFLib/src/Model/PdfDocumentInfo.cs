using System;

namespace ImageToPDFLib.Model
{
    /// <summary>The metadata written into a PDF; a field left null is not written.</summary>
    [Serializable]
    public class PdfDocumentInfo
    {
        public string Title { get; set; }
        public string Author { get; set; }
        public string Subject { get; set; }
        public string Keywords { get; set; }

        public void Clear()
        {
            Title = null;
            Author = null;
            Subject = null;
            Keywords = null;
        }
    }
}
