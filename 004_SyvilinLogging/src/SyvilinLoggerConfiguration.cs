/*
 * Produces the application's complete NLog configuration. It sets up one catch-all rule that sends
 * DefaultLevel and above to the async file target and registers that rule for debug toggling. It
 * also adds a Sentry target for errors, tagged with process, app and machine details.
 */
namespace Syvilin.Logging
{
    using NLog;
    using NLog.Targets;
    using System;
    using NLog.Config;
    using NLog.Layouts;
    using Sentry.NLog;

    public class SyvilinLoggerConfiguration : BaseLoggerConfiguration
    {
        public SyvilinLoggerConfiguration(string path, string sentryDns, string appName, Version appVersion)
            : base(appName, appVersion)
        {
            Settings.Path = path;
            Settings.SentryDns = sentryDns;
        }

        /// <summary>
        /// Until this runs, DebugRules is empty and SetDebugMode has no effect. The returned
        /// configuration is not applied to LogManager here.
        /// </summary>
        public LoggingConfiguration InitConfiguration()
        {
            RegisterRenderers();

            var syvilinLoggingConfiguration = new LoggingConfiguration();

            // The file is named after AppName, for example Shop.log.
            var defaultTarget = InitMainFileTarget(ref syvilinLoggingConfiguration, AppName);

            var rule = new LoggingRule("*", Settings.DefaultLevel, defaultTarget);
            syvilinLoggingConfiguration.LoggingRules.Add(rule);
            DebugRules.Add(rule);

            // Sentry
            syvilinLoggingConfiguration.AddSentry(o =>
            {
                o.Layout = "${message}";

                o.BreadcrumbLayout = "${message}";

                // Both thresholds are Error, so lower levels never reach Sentry, even as
                // breadcrumbs.
                o.MinimumBreadcrumbLevel = LogLevel.Error;

                o.MinimumEventLevel = LogLevel.Error;

                o.Dsn = Settings.SentryDns;
                o.Environment = "production";
                // Tag values are NLog layouts. Custom names such as ${appName} resolve only
                // because RegisterRenderers ran at the start of this method.
                o.AddTag("pid", "${processid}");
                o.AddTag("application", "${appName}");
                o.AddTag("version", "${appVersion}");
                o.AddTag("system", "${system}");
                o.AddTag("system_language", "${systemLang}");
                o.AddTag("ui_language", "${uiLang}");
                o.AddTag("terminal_id", "${terminalId}");
            });

            return syvilinLoggingConfiguration;
        }
    }
}
