using Settings.Core.Repository;

namespace Syvilin.Bat.Collector.Helpers
{
    /// <summary>
    /// The diagnostic settings: whether debug logging is on.
    /// </summary>
    public interface IDiagnosticSettingsManager
    {
        bool DebugMode { get; set; }
    }

    /// <summary>
    /// Keeps the diagnostic settings in DiagnosticSettings.json in the collector's settings folder.
    /// </summary>
    public class DiagnosticSettingsManager : IDiagnosticSettingsManager
    {
        private readonly JsonCoreEngine<DiagnosticSettings> storage;

        public DiagnosticSettingsManager(string fileName = "DiagnosticSettings.json")
        {
            storage = new JsonCoreEngine<DiagnosticSettings>(fileName);
        }

        public bool DebugMode
        {
            get => storage.Load()?.DebugMode ?? false;
            set => storage.Save(new DiagnosticSettings { DebugMode = value });
        }

        public class DiagnosticSettings
        {
            public bool DebugMode { get; set; }
        }
    }
}
