using System.Collections.Generic;
using Settings.Core;
using Syvilin.Bat.Collector.Helpers;
using Syvilin.Wpf.Mvvm.Observable;

namespace Syvilin.Bat.Collector.ViewModels.Cloud.Settings
{
    /// <summary>
    /// The application settings page: debug logging on or off for every diagnostic source (this program and the
    /// service), kept in the diagnostic settings.
    /// </summary>
    public class ApplicationSettingsViewModel : ObservableObject
    {
        private readonly IDiagnosticSettingsManager settingsRepository;
        private readonly IEnumerable<IDiagnostic> diagObjects;
        private bool isDebugMode;

        public ApplicationSettingsViewModel(IDiagnosticSettingsManager settingsRepository, List<IDiagnostic> diagObjects)
        {
            this.settingsRepository = settingsRepository;
            this.diagObjects = diagObjects;
            isDebugMode = settingsRepository.DebugMode;
        }

        public bool IsDebugMode
        {
            get => isDebugMode;
            set
            {
                if (!SetProperty(ref isDebugMode, value))
                    return;
                foreach (var diagnostic in diagObjects)
                    diagnostic.SetDebugMode(value);
                settingsRepository.DebugMode = value;
            }
        }
    }
}
