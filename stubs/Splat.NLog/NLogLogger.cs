// Stand-in for Splat.NLog (not served here), with only what 024 uses:
// UseNLogWithWrappingFullLogger routes Splat's logging (this.Log()) to NLog, one NLog logger per
// class named by the class's full name.
using System;
using NLogLevel = NLog.LogLevel;
using NLogManager = NLog.LogManager;

namespace Splat.NLog
{
    public static class MutableDependencyResolverExtensions
    {
        public static void UseNLogWithWrappingFullLogger(this IMutableDependencyResolver instance)
        {
            if (instance == null) throw new ArgumentNullException(nameof(instance));
            var logManager = new FuncLogManager(type => new WrappingFullLogger(new NLogLogger(NLogManager.GetLogger(type.FullName))));
            instance.RegisterConstant(logManager, typeof(ILogManager));
        }
    }

    /// <summary>
    /// Writes Splat log entries to one NLog logger.
    /// </summary>
    internal sealed class NLogLogger : ILogger
    {
        private readonly global::NLog.Logger logger;

        public NLogLogger(global::NLog.Logger logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// The lowest level the NLog logger has enabled.
        /// </summary>
        public LogLevel Level =>
            logger.IsDebugEnabled ? LogLevel.Debug
            : logger.IsInfoEnabled ? LogLevel.Info
            : logger.IsWarnEnabled ? LogLevel.Warn
            : logger.IsErrorEnabled ? LogLevel.Error
            : LogLevel.Fatal;

        public void Write(string message, LogLevel logLevel) => logger.Log(Map(logLevel), message);

        public void Write(Exception exception, string message, LogLevel logLevel) => logger.Log(Map(logLevel), exception, message);

        public void Write(string message, Type type, LogLevel logLevel) => Write(message, logLevel);

        public void Write(Exception exception, string message, Type type, LogLevel logLevel) => Write(exception, message, logLevel);

        private static NLogLevel Map(LogLevel level)
        {
            switch (level)
            {
                case LogLevel.Debug: return NLogLevel.Debug;
                case LogLevel.Info: return NLogLevel.Info;
                case LogLevel.Warn: return NLogLevel.Warn;
                case LogLevel.Error: return NLogLevel.Error;
                default: return NLogLevel.Fatal;
            }
        }
    }
}
