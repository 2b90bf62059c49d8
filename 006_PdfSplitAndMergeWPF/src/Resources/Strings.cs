using System.Globalization;
using System.Resources;

namespace PdfSplitAndMergeWPF.Resources
{
    /// <summary>The program's texts (Strings.resx), in the culture set in Culture.</summary>
    public static class Strings
    {
        private static readonly ResourceManager resourceManager = new ResourceManager("PdfSplitAndMergeWPF.Resources.Strings", typeof(Strings).Assembly);

        public static CultureInfo Culture { get; set; }

        public static string AskOverwriteExistingFile { get { return resourceManager.GetString("AskOverwriteExistingFile", Culture); } }
        public static string AskRemoveAllImages { get { return resourceManager.GetString("AskRemoveAllImages", Culture); } }
        public static string CurrentOutputPath { get { return resourceManager.GetString("CurrentOutputPath", Culture); } }
        public static string DayLeft { get { return resourceManager.GetString("DayLeft", Culture); } }
        public static string DaysLeft { get { return resourceManager.GetString("DaysLeft", Culture); } }
        public static string DocumentsFolderNameImage { get { return resourceManager.GetString("DocumentsFolderNameImage", Culture); } }
        public static string Error { get { return resourceManager.GetString("Error", Culture); } }
        public static string ErrorOccured { get { return resourceManager.GetString("ErrorOccured", Culture); } }
        public static string ErrorWhileOpeningMetadataFile { get { return resourceManager.GetString("ErrorWhileOpeningMetadataFile", Culture); } }
        public static string FileFormatNotSupported { get { return resourceManager.GetString("FileFormatNotSupported", Culture); } }
        public static string Filesize { get { return resourceManager.GetString("Filesize", Culture); } }
        public static string FreewareForNonCommercialPurposes { get { return resourceManager.GetString("FreewareForNonCommercialPurposes", Culture); } }
        public static string FreewareMaxFileCountHintImageToPDF { get { return resourceManager.GetString("FreewareMaxFileCountHintImageToPDF", Culture); } }
        public static string Information { get { return resourceManager.GetString("Information", Culture); } }
        public static string MetadataFiles { get { return resourceManager.GetString("MetadataFiles", Culture); } }
        public static string OptimizationFailed { get { return resourceManager.GetString("OptimizationFailed", Culture); } }
        public static string OptimizationFailedDPI { get { return resourceManager.GetString("OptimizationFailedDPI", Culture); } }
        public static string OptimizationFailedJPEG { get { return resourceManager.GetString("OptimizationFailedJPEG", Culture); } }
        public static string OptimizationFinished { get { return resourceManager.GetString("OptimizationFinished", Culture); } }
        public static string OptimizationFinishedDPIMessage { get { return resourceManager.GetString("OptimizationFinishedDPIMessage", Culture); } }
        public static string OptimizationFinishedJPEGMessage { get { return resourceManager.GetString("OptimizationFinishedJPEGMessage", Culture); } }
        public static string OptimizationRunning { get { return resourceManager.GetString("OptimizationRunning", Culture); } }
        public static string PDFFiles { get { return resourceManager.GetString("PDFFiles", Culture); } }
        public static string PurchaseNowQuestionImageToPDF { get { return resourceManager.GetString("PurchaseNowQuestionImageToPDF", Culture); } }
        public static string RecomputingPDFSize { get { return resourceManager.GetString("RecomputingPDFSize", Culture); } }
        public static string TrialForCommercialPurposes { get { return resourceManager.GetString("TrialForCommercialPurposes", Culture); } }
        public static string TrialLicenseExpired { get { return resourceManager.GetString("TrialLicenseExpired", Culture); } }
        public static string question { get { return resourceManager.GetString("question", Culture); } }
    }

    /// <summary>Texts that are not translated.</summary>
    public static class Strings2
    {
        public const string ApplicationName = "Rallavex ImageToPDF";
    }

    public static class Definitions
    {
        /// <summary>File limit for the free edition.</summary>
        public const int FreewareMaxFileCount = 5;
    }
}
