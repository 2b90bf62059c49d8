namespace ImageToPDFLib
{
    /// <summary>
    /// Utility class wrapping the NLog logger of this library
    /// </summary>
    public class NLogger
    {
        /// <summary>
        /// Logger instance 
        /// </summary>
        public static NLogger Instance
        {
            // The instance is created on first access and then reused.
            get
            {
                if (instance == null)
                {
                    instance = new NLogger();
                }
                return instance;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        private NLogger()
        {
        }

        /// <summary>
        /// Logs a message with the specific log type
        /// </summary>
        /// <param name="text">The text to log</param>
        /// <param name="logLevel">The log level</param>
        public void Log(string text, LogType logLevel = LogType.DEBUG)
        {
            // A LogType outside the four listed values logs nothing.
            switch (logLevel)
            {
                case LogType.DEBUG:
                    nLogger.Debug(text);
                    break;

                case LogType.ERROR:
                    nLogger.Error(text);
                    break;

                case LogType.INFO:
                    nLogger.Info(text);
                    break;

                case LogType.WARN:
                    nLogger.Warn(text);
                    break;
            }
        }

        /// <summary>
        /// Logger instance
        /// </summary>
        private static readonly NLog.Logger nLogger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// the Logger instance 
        /// </summary>
        private static NLogger instance;

        /// <summary>
        /// the path and file name of logfile
        /// </summary>
        private string logFile;
    }
}
