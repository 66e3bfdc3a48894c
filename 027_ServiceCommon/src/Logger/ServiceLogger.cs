/*
 * Configures NLog for a named service: a file target receiving Debug and above from all loggers,
 * and Sentry reporting of errors tagged through custom layout renderers. The constructor fills the
 * shared settings first and then installs the finished configuration as the global LogManager
 * configuration.
 */
using System;
using System.IO;
using NLog;
using NLog.Config;
using NLog.LayoutRenderers;
using NLog.Targets;
using Sentry.NLog;
using Settings.Core;
using Syvilin.HardwareId;
using Syvilin.Logging;
using LogLevel = NLog.LogLevel;

namespace ServiceCommon.Logger
{
    public class ServiceLogger : BaseLoggerConfiguration
    {
        private readonly string serviceName;

        public ServiceLogger(string name)
            : base(name, System.Reflection.Assembly.GetEntryAssembly()?.GetName().Version)
        {
            // Must be set before InitLoggerConfiguration, which uses it to build the main file
            // target.
            serviceName = name;
            // These settings are set before the configuration is built because the Sentry options
            // read SentryDns.
            Settings.Path = AppFolders.Data;
            Settings.SentryDns = "https://SENTRY_PUBLIC_KEY@sentry.example/0";
            LogManager.Configuration = InitLoggerConfiguration();
        }

        private LoggingConfiguration InitLoggerConfiguration()
        {
            // Renderers are registered before the targets and tags that use them, such as
            // ${appName} and ${osVersion}.
            RegisterRenderers();
            var config = new LoggingConfiguration();
            Target mainFileTarget = InitMainFileTarget(ref config, serviceName);
            // "*" matches every logger name, so all messages at Debug or above reach the file.
            var fileRule = new LoggingRule("*", LogLevel.Debug, mainFileTarget);
            config.LoggingRules.Add(fileRule);
            DebugRules.Add(fileRule);
            config.AddSentry(
                o =>
                {
                    o.Layout = "${message}";
                    o.BreadcrumbLayout = "${message}";
                    // Only Error and above become Sentry events or breadcrumbs; lower levels reach
                    // the file alone.
                    o.MinimumBreadcrumbLevel = LogLevel.Error;
                    o.MinimumEventLevel = LogLevel.Error;
                    o.Dsn = Settings.SentryDns;
                    o.Environment = "production";
                    o.AddTag("pid", "${processid}");
                    o.AddTag("application", "${appName}");
                    o.AddTag("version", "${appVersion}");
                    o.AddTag("os_version", "${osVersion}");
                    o.AddTag("system", "${system}");
                    o.AddTag("system_language", "${systemLang}");
                    o.AddTag("ui_language", "${uiLang}");
                });
            return config;
        }

        protected override void RegisterRenderers()
        {
            LayoutRenderer.Register("appName", logEvent => serviceName);
            LayoutRenderer.Register("osVersion", logEvent => Syvilin.Logging.SystemInfo.OsVersion);
            LayoutRenderer.Register("terminalId", logEvent => HwId.SystemId);
            base.RegisterRenderers();
        }
    }
}
