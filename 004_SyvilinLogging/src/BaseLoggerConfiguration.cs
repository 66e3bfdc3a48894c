/*
 * Builds the shared parts of an NLog setup. It registers custom layout renderers for app and
 * machine details, and creates a daily-archived UTF-8 file target wrapped in an async wrapper,
 * with paths taken from Settings. Rules that a subclass adds to DebugRules can later have their
 * Debug level switched on or off through SetDebugMode.
 */
namespace Syvilin.Logging
{
    using NLog;
    using System;
    using System.Collections.Generic;
    using System.Text;
    using NLog.Targets;
    using NLog.Layouts;
    using NLog.LayoutRenderers;
    using NLog.Targets.Wrappers;
    using System.IO;
    using NLog.Config;
    using Syvilin.HardwareId;
    using Sentry.NLog;
    using Sentry;

    public abstract class BaseLoggerConfiguration
    {
        protected Layout SentryLayout;

        /// <summary>
        /// Only rules listed here react to SetDebugMode; rules added to the configuration but not
        /// to this list keep their levels.
        /// </summary>
        protected ICollection<LoggingRule> DebugRules { get; set; }

        protected BaseLoggerConfiguration(string appName, Version appVersion)
        {
            Settings = new LoggerSettings();
            DebugRules = new List<LoggingRule>();

            AppName = appName;
            AppVersion = appVersion;
        }

        public LoggerSettings Settings { get; set; }

        public string AppName { get; private set; }

        public Version AppVersion { get; private set; }

        /// <summary>
        /// Changes only the Debug level on each collected rule and leaves the other levels alone.
        /// ReconfigExistingLoggers is needed because loggers that already exist keep their old
        /// level filtering until they are refreshed.
        /// </summary>
        public void SetDebugMode(bool enable)
        {
            var debugLogLevel = LogLevel.Debug;

            foreach (var rule in DebugRules)
            {
                if (enable)
                {
                    rule.EnableLoggingForLevel(debugLogLevel);
                }
                else
                {
                    rule.DisableLoggingForLevel(debugLogLevel);
                }
            }

            LogManager.ReconfigExistingLoggers();
        }

        /// <summary>
        /// Registration is process-wide in NLog. Each lambda runs when an event is rendered, so
        /// values such as the UI language are read at logging time.
        /// </summary>
        protected virtual void RegisterRenderers()
        {
            LayoutRenderer.Register("appName", logEvent => AppName);
            LayoutRenderer.Register("appVersion", logEvent => AppVersion);
            LayoutRenderer.Register("system", logEvent => SystemInfo.SystemType);
            LayoutRenderer.Register("systemLang", logEvent => SystemInfo.SystemLanguage);
            LayoutRenderer.Register("uiLang", logEvent => SystemInfo.UiLanguage);
            LayoutRenderer.Register("terminalId", logEvent => HwId.SystemId);
        }

        /// <summary>
        /// Returns the async wrapper rather than the file target, so rules built on the result
        /// write to the file off the logging thread. Both targets are added to the configuration.
        /// </summary>
        protected Target InitMainFileTarget(ref LoggingConfiguration config, string name)
        {
            var fileTargetName = $"log{name}";

            var fileTarget = new FileTarget(fileTargetName);
            config.AddTarget(fileTargetName, fileTarget);

            var asyncTargetWrapper = new AsyncTargetWrapper($"asyncTarget{name}Target", fileTarget);
            config.AddTarget(asyncTargetWrapper);

            fileTarget.CreateDirs = true;
            // With the defaults, an empty Path and a name of Shop, this gives Logs\Shop.log, a
            // path relative to no fixed root.
            fileTarget.FileName = Path.Combine(Settings.Path, Settings.BaseFolderName, $"{name}{Settings.LogSuffix}");
            fileTarget.Encoding = Encoding.UTF8;
            // The timestamp escapes its colons so the layout parser does not split on them. A tab
            // separates the message from the exception, whose Data is included and whose inner
            // exceptions are rendered down to the configured depth.
            fileTarget.Layout = $"[${{date:format=yyyy-MM-ddTHH\\:mm\\:ss.fffK}}]|${{uppercase:${{level}}}}|${{message}}\t${{exception:format=toString,Data:maxInnerExceptionLevel={Settings.MaximumInnerExceptionLevel}}}";
            // ${shortdate} stays an NLog renderer here, so each day's archive is named from its
            // date, for example Logs\Archive\<date>-Shop.log.
            fileTarget.ArchiveFileName = Path.Combine(Settings.Path, Settings.BaseFolderName, Settings.ArchiveFolderName, $"${{shortdate}}-{name}{Settings.LogSuffix}");
            fileTarget.MaxArchiveFiles = Settings.MaximumArchiveFiles;
            fileTarget.ArchiveEvery = FileArchivePeriod.Day;

            return asyncTargetWrapper;
        }
    }
}
