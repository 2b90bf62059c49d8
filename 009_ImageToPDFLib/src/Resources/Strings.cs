/*
 * Fixed English texts for the library's progress dialog and error messages, plus the application
 * name. They do not change with the culture.
 */
namespace ImageToPDFLib.Resources
{
    /// <summary>The texts that the library shows.</summary>
    public static class Strings
    {
        public static string GeneratingPDFDocument { get { return "Generating PDF document"; } }
        public static string WaitWhileCancelling { get { return "Please wait while the generation is cancelled..."; } }
        public static string Generating { get { return "Generating..."; } }
        public static string ErrorOccured { get { return "An error occurred"; } }
        public static string Error { get { return "Error"; } }
    }

    public static class Definitions
    {
        /// <summary>
        /// A const is copied into calling assemblies when they are compiled, so a new value reaches
        /// them only after they are rebuilt.
        /// </summary>
        public const string ApplicationName = "Rallavex ImageToPDF";
    }
}
