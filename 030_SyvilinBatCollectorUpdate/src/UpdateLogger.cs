/*
 * Configures NLog for the updater. A main file target takes everything from Debug up, and a Sentry
 * target sends only Error events, tagged through layout renderers. The constructor assigns the
 * result to LogManager.Configuration, so creating an instance replaces any earlier logging setup.
 * Custom renderers are registered before the configuration is built so the tag layouts can resolve
 * them.
 */
using Sentry;
using System;
using NLog;
using NLog.Config;
using NLog.LayoutRenderers;
using NLog.Targets;
using Sentry.NLog;
using Syvilin.HardwareId;
using Syvilin.Logging;

namespace Syvilin.Bat.Collector.Update
{
    public class UpdateLogger : BaseLoggerConfiguration
    {
        private readonly string name;

        public UpdateLogger(string name)
            : base(name, System.Reflection.Assembly.GetEntryAssembly()?.GetName().Version)
        {
            this.name = name;
            Settings.Path = global::Settings.Core.AppFolders.Data;
            // Both settings must be filled before InitLoggerConfiguration runs, since the Sentry
            // options read the DSN from Settings.
            this.Settings.SentryDns = "https://00000000000000000000000000000000@sentry.example/0";

            LogManager.Configuration = InitLoggerConfiguration();
        }
        private LoggingConfiguration InitLoggerConfiguration()
        {
            RegisterRenderers();

            var config = new LoggingConfiguration();
            Target file = base.InitMainFileTarget(ref config, this.name);

            var rule = new LoggingRule("*", LogLevel.Debug, file);
            config.LoggingRules.Add(rule);
            DebugRules.Add(rule);

            config.AddSentry(o =>
            {
                o.Layout = "${message}";
                o.BreadcrumbLayout = "${message}";
                // Breadcrumbs and events both start at Error, so lower levels reach only the file
                // target.
                o.MinimumBreadcrumbLevel = LogLevel.Error;
                o.MinimumEventLevel = LogLevel.Error;
                o.Dsn = this.Settings.SentryDns;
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
            // appName resolves to the name given to the constructor, for example
            // "Collector.Update" from Program.
            LayoutRenderer.Register("appName", (logEvent) => name);
            LayoutRenderer.Register("osVersion", (logEvent) => SystemInfo.OsVersion);
            LayoutRenderer.Register("terminalId", (logEvent) => HwId.SystemId);

            base.RegisterRenderers();
        }
    }
}
