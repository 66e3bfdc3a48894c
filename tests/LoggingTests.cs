using System;
using System.IO;
using NLog;
using Syvilin.Logging;
using Xunit;

namespace Syvilin.Tests
{
    public class LoggingTests
    {
        [Fact]
        public void ConfigurationWritesToTheApplicationLogFile()
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            var configuration = new SyvilinLoggerConfiguration(folder, string.Empty, "App", new Version(8, 1));
            LogManager.Configuration = configuration.InitConfiguration();
            try
            {
                var logger = LogManager.GetLogger("test");
                // Logged before debug mode is on, so the test expects it never to reach the file.
                logger.Debug("hidden line");
                logger.Info("first line");
                configuration.SetDebugMode(true);
                logger.Debug("debug line");
                // Writes may still be buffered, so the log is flushed before App.log is read.
                LogManager.Flush();

                var text = File.ReadAllText(Path.Combine(folder, "Logs", "App.log"));
                Assert.Contains("|INFO|first line", text);
                Assert.Contains("|DEBUG|debug line", text);
                Assert.DoesNotContain("hidden line", text);
            }
            finally
            {
                // The NLog configuration is process-wide; it is cleared so later tests don't log
                // into the deleted folder.
                LogManager.Configuration = null;
                Directory.Delete(folder, true);
            }
        }
    }
}
