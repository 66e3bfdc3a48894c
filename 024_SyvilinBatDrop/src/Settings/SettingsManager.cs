/*
 * Switches the application's language and culture, refreshes the main window's menu texts, and
 * reads the stored general settings record. The language change first sets the translation source.
 * It then copies the resulting culture onto the process-wide defaults and the current thread.
 * Finally it re-raises change notifications on the main view model while keeping its two selection
 * indices.
 */
namespace Syvilin.Bat.Drop.Settings;

using System.Linq;
using NLog;
using Drop.Extensions;
using Drop.ViewModels;
using Repository.Models;
using Repository.Models.Enums;
using Wpf.Localization;
using ReactiveUI;
using Splat;

public static class SettingsManager
{
    private static readonly Logger logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Change application language
    /// </summary>
    /// <param name="language">Language</param>
    public static void ChangeApplicationLanguage(ApplicationLanguage language)
    {
        logger.Info($"Change App language to: {language}");
        // CurrentCulture is read only after this assignment, so the four culture lines below must
        // stay after it.
        TranslationSource.Instance.Language= language.Map();
        System.Globalization.CultureInfo.DefaultThreadCurrentCulture= TranslationSource.Instance.CurrentCulture;
        System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = TranslationSource.Instance.CurrentCulture;
        System.Threading.Thread.CurrentThread.CurrentCulture = TranslationSource.Instance.CurrentCulture;
        System.Threading.Thread.CurrentThread.CurrentUICulture = TranslationSource.Instance.CurrentCulture;

        // Both indices are captured before the menu collections are re-notified and written back
        // afterwards, so the user's selection stays where it was.
        var vm = Locator.Current.GetService<MainWindowViewModel>();
        var menuIndex = vm.SelectedOptionIndex;
        var optionIndex = vm.SelectedIndex;
        vm.RaisePropertyChanged(nameof(MainWindowViewModel.MainMenuItems));
        vm.RaisePropertyChanged(nameof(MainWindowViewModel.MainMenuOptionItems));
        vm.SelectedOptionIndex = menuIndex;
        vm.SelectedIndex = optionIndex;
    }
        
    
    /// <summary>
    /// Get general settings from DB
    /// </summary>
    /// <returns>General settings</returns>
    public static GeneralSettings GetGeneralSettings()
    {
        var settings = BaseViewModel.DataContext.GeneralSettings.Load();
        // Returns null when Load yields null or no rows; if there are several rows, only the first
        // is used.
        return settings?.FirstOrDefault();
    }

    /// <summary>
    /// Contact email
    /// </summary>
    public static string ContactMail => "info@vendor.example";
}
