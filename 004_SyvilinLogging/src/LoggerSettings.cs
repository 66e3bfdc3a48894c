/*
 * Holds the folder names, file suffix, root path and limits that the logger configuration reads.
 * The constructor fills them with defaults, and SetDefault restores those values later. It does
 * not reset DefaultLevel or SentryDns.
 */
namespace Syvilin.Logging
{
    using Sentry;
    using Sentry.Extensibility;
    using NLog;

    public class LoggerSettings
    {
        /// <summary>
        /// Info by default, so Debug output stays off until SetDebugMode enables it. Only
        /// subclasses can change it.
        /// </summary>
        public LogLevel DefaultLevel { get; protected set; } = LogLevel.Info;

        public string SentryDns { get; set; }

        public int MaximumArchiveFiles { get; set; }

        public int MaximumInnerExceptionLevel { get; set; }

        public string BaseFolderName { get; set; }

        public string ArchiveFolderName { get; set; }

        public string LogSuffix { get; set; }

        public string Path { get; set; }

        public LoggerSettings()
        {
            SetDefault();
        }

        public void SetDefault()
        {
            MaximumArchiveFiles = 14;
            MaximumInnerExceptionLevel = 10;
            BaseFolderName = "Logs";
            ArchiveFolderName = "Archive";
            LogSuffix = ".log";
            Path = string.Empty;
        }
    }
}
