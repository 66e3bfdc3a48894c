using System.Reactive.Linq;
using Bat2.Module.Model.Enums;
using ReactiveUI;
using Syvilin.Bat.Drop.Extensions;
using Syvilin.Bat.Drop.Repository.Models;
using Syvilin.Bat.Drop.Repository.Models.Enums;
using Syvilin.Bat.Drop.Settings;
using Syvilin.Wpf.Localization;

namespace Syvilin.Bat.Drop.ViewModels.Settings;

/// <summary>
/// The program's own settings: language, display units and whether downloads include the weight
/// samples. They are read from DataContext.GeneralSettings (stored with defaults on the first
/// start) and saved there on every change; a new language is applied at once.
/// </summary>
public class GeneralSettingsViewModel : BaseViewModel
{
    private ApplicationLanguage language;
    private Unit displayUnits;
    private bool includeDataSamples;

    public GeneralSettingsViewModel()
    {
        var settings = SettingsManager.GetGeneralSettings();
        // On the first start, defaults are stored at once so later reads find a record.
        if (settings is null)
        {
            settings = new GeneralSettings { Language = ApplicationLanguage.English, DisplayUnits = Unit.Kg, IncludeDataSamples = false };
            DataContext.GeneralSettings.Save(new[] { settings });
        }

        language = settings.Language;
        displayUnits = settings.DisplayUnits;
        includeDataSamples = settings.IncludeDataSamples;
        // Applies the stored language directly, because the subscriptions below skip this initial
        // value.
        TranslationSource.Instance.Language = language.Map();

        // WhenAnyValue emits the current value on subscribe, and Skip(1) drops it. Without the
        // skip, loading would apply the language again.
        this.WhenAnyValue(x => x.Language).Skip(1).Subscribe(SettingsManager.ChangeApplicationLanguage);
        // A change to any of the three values rewrites the whole record. Skip(1) stops a save
        // right after loading.
        this.WhenAnyValue(x => x.Language, x => x.DisplayUnits, x => x.IncludeDataSamples).Skip(1).Subscribe(_ => Save());
    }

    /// <summary>
    /// Only these two languages are offered.
    /// </summary>
    public IEnumerable<ApplicationLanguage> Languages { get; } = new[] { ApplicationLanguage.English, ApplicationLanguage.DeDe };

    /// <summary>
    /// Only these two units are offered.
    /// </summary>
    public IEnumerable<Unit> Units { get; } = new[] { Unit.Kg, Unit.Lb };

    public ApplicationLanguage Language
    {
        get => language;
        set => this.RaiseAndSetIfChanged(ref language, value);
    }

    public Unit DisplayUnits
    {
        get => displayUnits;
        set => this.RaiseAndSetIfChanged(ref displayUnits, value);
    }

    public bool IncludeDataSamples
    {
        get => includeDataSamples;
        set => this.RaiseAndSetIfChanged(ref includeDataSamples, value);
    }

    private void Save()
    {
        // Saves one record that holds all three current values.
        DataContext.GeneralSettings.Save(new[]
        {
            new GeneralSettings { Language = Language, DisplayUnits = DisplayUnits, IncludeDataSamples = IncludeDataSamples }
        });
    }
}
