/*
 * Returns the program's localized texts from a resource table embedded in the assembly, looked up
 * by key in the culture held in Culture. Each property asks the resource manager again on every
 * read, so a new value in Culture changes every text returned from then on, with no reload. A key
 * missing in that culture falls back to the neutral resources, and a key missing everywhere gives
 * null.
 */
using System.Globalization;
using System.Resources;

namespace ElvoZa.Resources
{
    /// <summary>The program's texts (Strings.resx, German in Strings.de-DE.resx), in the culture set in Culture.</summary>
    public static class Strings
    {
        /// <summary>
        /// The base name must match the embedded resource's namespace and file name; if it does
        /// not, the first read of any property throws MissingManifestResourceException.
        /// </summary>
        private static readonly ResourceManager resourceManager = new ResourceManager("ElvoZa.Resources.Strings", typeof(Strings).Assembly);

        /// <summary>
        /// One setting for the whole process. While it is null, each lookup uses the calling
        /// thread's CurrentUICulture.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        /// <summary>
        /// Each key must match a resource name exactly, case included.
        /// </summary>
        public static string ApplicationName { get { return resourceManager.GetString("ApplicationName", Culture); } }
        public static string DocumentsSuccessfullySaved { get { return resourceManager.GetString("DocumentsSuccessfullySaved", Culture); } }
        public static string Error { get { return resourceManager.GetString("Error", Culture); } }
        public static string ErrorOccured { get { return resourceManager.GetString("ErrorOccured", Culture); } }
        public static string ErrorOpeningFileInReader { get { return resourceManager.GetString("ErrorOpeningFileInReader", Culture); } }
        public static string ErrorWhileDeletingTempFiles { get { return resourceManager.GetString("ErrorWhileDeletingTempFiles", Culture); } }
        public static string ErrorWhileProcessing { get { return resourceManager.GetString("ErrorWhileProcessing", Culture); } }
        public static string ErrorWhileProcessingGeneral { get { return resourceManager.GetString("ErrorWhileProcessingGeneral", Culture); } }
        public static string ErrorWhileReadingFile { get { return resourceManager.GetString("ErrorWhileReadingFile", Culture); } }
        public static string FileAlreadyInList { get { return resourceManager.GetString("FileAlreadyInList", Culture); } }
        public static string FreewareMaxFileCountHint { get { return resourceManager.GetString("FreewareMaxFileCountHint", Culture); } }
        public static string HorizontalAlignmentCenter { get { return resourceManager.GetString("HorizontalAlignmentCenter", Culture); } }
        public static string HorizontalAlignmentLeft { get { return resourceManager.GetString("HorizontalAlignmentLeft", Culture); } }
        public static string HorizontalAlignmentRight { get { return resourceManager.GetString("HorizontalAlignmentRight", Culture); } }
        public static string Information { get { return resourceManager.GetString("Information", Culture); } }
        public static string MetadataFiles { get { return resourceManager.GetString("MetadataFiles", Culture); } }
        public static string NumberingTypeNumber { get { return resourceManager.GetString("NumberingTypeNumber", Culture); } }
        public static string NumberingTypeRomanNumbersLarge { get { return resourceManager.GetString("NumberingTypeRomanNumbersLarge", Culture); } }
        public static string NumberingTypeRomanNumbersSmall { get { return resourceManager.GetString("NumberingTypeRomanNumbersSmall", Culture); } }
        public static string OwnerPasswordRequired { get { return resourceManager.GetString("OwnerPasswordRequired", Culture); } }
        public static string VerticalAlignmentBottom { get { return resourceManager.GetString("VerticalAlignmentBottom", Culture); } }
        public static string VerticalAlignmentCenter { get { return resourceManager.GetString("VerticalAlignmentCenter", Culture); } }
        public static string VerticalAlignmentTop { get { return resourceManager.GetString("VerticalAlignmentTop", Culture); } }
        /// <summary>
        /// This key begins with a lower-case letter, so the resource entry has to as well.
        /// </summary>
        public static string fileIsPasswordProtected { get { return resourceManager.GetString("fileIsPasswordProtected", Culture); } }
    }
}
