namespace PdfSplitAndMergeWPF.Enumerations
{
    /// <summary>The views of the main window.</summary>
    public enum EView
    {
        ImageView,
        FileListView,
        PageView,
        PDFOptions
    }
}
