/*
 * Starts the WPF application as a single instance per logon session and brings the first
 * instance's window to the front when the program is launched again. Only the first instance calls
 * base.OnStartup, so only it raises the Startup event. Application_Startup sets up logging, the
 * heartbeat, resources, the service locator and culture, and then shows the main window. A pool
 * thread then checks the USB drivers, asks the user through a Yes/No dialog and installs what is
 * missing. On exit, shutdownEvent ends the watcher thread before the events, the heartbeat and the
 * bootstrapper are disposed.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Common.Drivers.Installer.Models;
using Calvolor.Drivers.Installer;
using Calvolor.Drivers.Installer.Models;
using NLog;
using NLog.Config;
using Splat;
using Splat.NLog;
using Syvilin.Bat.Drop.Core;
using Syvilin.Bat.Drop.Core.Diagnostics;
using Syvilin.Bat.Drop.Core.Heartbeat;
using Syvilin.Bat.Drop.IoC;
using Syvilin.Bat.Drop.Properties;
using Syvilin.Bat.Drop.Settings;
using Syvilin.Bat.Drop.ViewModels;
using Syvilin.Logging;
using Syvilin.Wpf;
using Syvilin.Wpf.Helpers;
using Syvilin.Wpf.Localization;

namespace Syvilin.Bat.Drop;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class App : IDisposable, IEnableLogger
{
    /// <summary>
    /// Name of the named event that all instances share; the "Local\" prefix keeps it inside the
    /// current logon session, so instances in other sessions do not find each other.
    /// </summary>
    private const string ApplicationGuid = "800ff58b-f665-40c8-bf77-adab2aae2e42";
    /// <summary>
    /// Unnamed event that OnExit sets to end the watcher loop; it is created only in the first
    /// instance and stays null in any later one.
    /// </summary>
    private EventWaitHandle shutdownEvent;
    /// <summary>
    /// The first instance creates this named event and waits on it; a later instance opens the same
    /// event and sets it to ask the first one to come to the front.
    /// </summary>
    private EventWaitHandle startupEvent;
    /// <summary>
    /// Created on a pool thread in ActivateHeartbeat, so it can still be null when Dispose runs.
    /// </summary>
    private Agent heartbeat;

    protected override void OnStartup(StartupEventArgs e)
    {
        DispatcherHelper.Initialize();
        // Hooked before the instance check so that exceptions raised during startup are also
        // logged and shown.
        AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        this.EnsureSingleInstance(e);
    }

    private void EnsureSingleInstance(StartupEventArgs e)
    {
        var createdNew = false;
        // createdNew is true only in the process that created the named event, which makes it the
        // first instance. The event starts unsignalled and is manual-reset, so a signal stays set
        // until the watcher resets it.
        this.startupEvent = new EventWaitHandle(false, EventResetMode.ManualReset, @"Local\" + ApplicationGuid, out createdNew);

        if (createdNew)
        {
            this.shutdownEvent = new EventWaitHandle(false, EventResetMode.ManualReset);
            // Watcher on a pool thread: WaitAny returns 0 when another instance sets startupEvent
            // and 1 when shutdownEvent is set, which ends the loop. For example, a second launch
            // returns 0, the window is brought forward, the event is reset and the wait starts
            // again.
            ThreadPool.QueueUserWorkItem(
                o =>
                {
                    while (WaitHandle.WaitAny(new WaitHandle[] { this.startupEvent, this.shutdownEvent }) == 0)
                    {
                        this.SetForeground();
                        // Needed because the event is manual-reset; without the reset WaitAny
                        // would keep returning 0 straight away and the loop would spin.
                        this.startupEvent.Reset();
                    }

                    this.startupEvent.Dispose();
                    this.shutdownEvent.Dispose();
                });

            base.OnStartup(e);
        }
        else
        {
            // Wakes the first instance's watcher; this process then exits with code 0 and never
            // reaches the startup handlers.
            this.startupEvent.Set();
            Environment.Exit(0);
        }
    }

    private void SetForeground()
    {
        // Runs on the watcher's pool thread, so the window work is posted to the UI dispatcher;
        // BeginInvoke does not wait for it. A minimized window is restored before it is activated.
        Current
            .Dispatcher
            .BeginInvoke(
                new Action(
                    () =>
                    {
                        if (this.MainWindow.WindowState == WindowState.Minimized)
                        {
                            this.MainWindow.WindowState = WindowState.Normal;
                        }

                        this.MainWindow.Activate();
                    }));
    }

    private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs args)
    {
        var exception = (Exception)args.ExceptionObject;

        this.Log().Fatal(exception, $"Unhandled exception");

        // The localized text is formatted with the contact mail from the settings as its only
        // argument.
        MessageBox.Show(string.Format(Syvilin.Bat.Drop.Properties.Resources.ExceptionUnhandled, SettingsManager.ContactMail), Syvilin.Bat.Drop.Properties.Resources.ExceptionUnhandledTitle);
    }

    private void Application_Startup(object? sender, StartupEventArgs e)
    {
        // The logger comes first so that every later step can log; RegisterParts must fill the
        // locator before MainWindow and its view model are resolved below.
        this.InitLogger();
        this.ActivateHeartbeat();
        Setup.InitResources();
        this.LogAppInfo();
        AppBootstrapper.RegisterParts(Locator.CurrentMutable);
        SetCulture();

        var window = Locator.Current.GetService<MainWindow>()!;
        // Assigned to Application.MainWindow so that SetForeground can reach the window later.
        this.MainWindow = window;
        var model = Locator.Current.GetService<MainWindowViewModel>()!;
        // Puts the view model on index 0 before the window is first shown.
        model.SelectionChanged(0, false);

        window.Show();

        // The driver check runs off the UI thread so the window stays responsive. The pool thread
        // takes the culture of the translation source, so that resource texts such as the dialog
        // strings use the chosen language.
        ThreadPool.QueueUserWorkItem(
            async o =>
            {
                Thread.CurrentThread.CurrentCulture = TranslationSource.Instance.CurrentCulture;
                Thread.CurrentThread.CurrentUICulture = TranslationSource.Instance.CurrentCulture;
                try
                {
                    await this.CheckDrivers().ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    // Escaping this async void work item would end the program; the check is only logged as failed.
                    this.Log().Error(ex, "Drivers check failed!");
                }
            });
    }

    private void ActivateHeartbeat()
    {
        // Set up on a pool thread so that the heartbeat does not delay the window; Init runs
        // before EnableHeartbeat.
        ThreadPool.QueueUserWorkItem(
            o =>
            {
                try
                {
                    this.heartbeat = new Agent();
                    this.heartbeat.Init();
                    this.heartbeat.EnableHeartbeat();
                }
                catch (Exception e)
                {
                    // Rethrown on a pool thread this would end the program; the heartbeat is only left off.
                    this.Log().Error(e, "Heartbeat failed!");
                }
            });

    }

    /// <summary>
    /// Creates a report, logs it, and returns early when nothing is missing or when the user
    /// declines. Otherwise it passes the same report and manager on to the install step.
    /// </summary>
    private async Task CheckDrivers()
    {
        var manager = new CalvolorManager();

        var report = await manager.CreateReportAsync().ConfigureAwait(false);
        this.LogDriverStatus(report);

        // Returns without any dialog when all drivers are present and the USB driver is recent
        // enough.
        if (IsDrivingMissing(report) == false)
        {
            return;
        }

        // A Yes/No dialog with the Cancel button hidden.
        var settings = new MessageBoxSettings
        {
            ShowNoCommand = true,
            ShowCancelCommand = false,
            YesButtonText = Syvilin.Bat.Drop.Properties.Resources.Yes,
            NoButtonText = Syvilin.Bat.Drop.Properties.Resources.No
        };

        var result = await DropMessageBox.ShowAsync(Syvilin.Bat.Drop.Properties.Resources.MissingCalvolorDriversTitle, Syvilin.Bat.Drop.Properties.Resources.MissingCalvolorDriversText, settings).ConfigureAwait(false);
        // Any answer other than Yes skips the install and is only logged.
        if (result != MessageBoxResult.Yes)
        {
            this.Log().Info("User doesn't want to install FTDIT drivers.");
            return;
        }

        await this.InstallMissingDriversAsync(report, manager).ConfigureAwait(false);
    }

    /// <summary>
    /// Missing means the USB or legacy driver is absent, or the newest USB driver is below
    /// MinimumCalvolorDriverVersion (e.g. 2.12.28 &lt; 2.12.36). An empty driver list yields null and
    /// is not treated as outdated.
    /// </summary>
    private static bool IsDrivingMissing(CalvolorReport report)
    {
        if (report.IsCalvolorUsbDriverInstalled == false)
        {
            return true;
        }

        if (report.IsLegacyUsbDriverInstalled == false)
        {
            return true;
        }

        var maxVersion = report.GetCalvolorUsbDrivers().OrderByDescending(o => o.Version).FirstOrDefault();
        if (maxVersion is not null && maxVersion.Version < MinimumCalvolorDriverVersion)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Each installed driver's DateAndVersion is joined with "||", so two drivers give "A||B". A
    /// driver kind that is not installed, or a null list, logs an empty string, and the legacy
    /// driver is logged only as a flag.
    /// </summary>
    private void LogDriverStatus(CalvolorReport report)
    {
        var calvolorUsbInfo = report.IsCalvolorUsbDriverInstalled
            ? report.GetCalvolorUsbDrivers()?.Select(s => s.DateAndVersion)
            : default;

        var usbInfo = calvolorUsbInfo is null 
            ? string.Empty 
            : string.Join("||", calvolorUsbInfo);

        var calvolorComInfo = report.IsCalvolorComDriverInstalled
            ? report.GetCalvolorComDrivers()?.Select(s => s.DateAndVersion)
            : default;

        var comInfo = calvolorComInfo is null
            ? string.Empty
            : string.Join("||", calvolorComInfo);

        this.Log().Info("=== CALVOLOR drivers status ===");
        this.Log().Info($"USB installed: {report.IsCalvolorUsbDriverInstalled} \t\t{usbInfo}");
        this.Log().Info($"USB legacy installed: {report.IsLegacyUsbDriverInstalled}");
        this.Log().Info($"COM installed: {report.IsCalvolorComDriverInstalled} \t\t{comInfo}");
    }

    private async Task InstallMissingDriversAsync(CalvolorReport report, CalvolorManager manager)
    {
        // The legacy driver is installed when it is missing, as IsDrivingMissing prompted for it.
        var option = report.IsLegacyUsbDriverInstalled ? default(CalvolorDrivers) : CalvolorDrivers.UsbLegacy;
        // Adds the USB flag when the driver is absent or its newest version is below the minimum,
        // the same test as IsDrivingMissing, so the install matches what the prompt was about.
        if (report.IsCalvolorUsbDriverInstalled == false)
        {
            option |= CalvolorDrivers.Usb;
        }
        else
        {
            var maxVersion = report.GetCalvolorUsbDrivers().OrderByDescending(o => o.Version).FirstOrDefault();
            if (maxVersion is not null && maxVersion.Version < MinimumCalvolorDriverVersion)
            {
                option |= CalvolorDrivers.Usb;
            }
        }

        // Skips the install when no flag was added.
        if (option > default(CalvolorDrivers))
        {
            this.Log().Info($"Install drivers option: {(int)option}");
            await manager.InstallDriverAsync(option).ConfigureAwait(false);
            // A new report is taken after the install so that the log shows the resulting state;
            // it is not checked again.
            report = await manager.CreateReportAsync().ConfigureAwait(false);

            this.LogDriverStatus(report);
        }
    }

    private void LogAppInfo()
    {
        var version = typeof(App).Assembly.GetName().Version;

        this.Log().Info("======================");
        this.Log().Info("Application is started");
        this.Log().Info($"Program version: {version}");
        this.Log().Info($"Terminal ID: {SystemInfoExtended.TerminalId}");
        this.Log().Info($"OS version: {SystemInfoExtended.WindowsVersionNumber}");
        this.Log().Info($"System: " + SystemInfoExtended.SystemType);
        this.Log().Info($"System Language: " + SystemInfoExtended.SystemLanguage);
        this.Log().Info($"Data path: " + DataHelper.DataPath);
        this.Log().Info("======================");
    }

    private void InitLogger()
    {
        // Builds the logger configuration from the data directory, the application name and the
        // assembly version.
        var configuration = new SyvilinLoggerConfiguration(
            DataHelper.DataPath,
            @"https://SENTRY_PUBLIC_KEY@sentry.io/SENTRY_PROJECT_ID",
            "BatDrop",
            GetType().Assembly.GetName().Version);
        // The configuration is installed as NLog's global configuration before debug mode is
        // switched on.
        LoggerSetup(configuration.InitConfiguration());
        configuration.SetDebugMode(true);

        // Routes Splat's Log() calls, which this class makes through IEnableLogger, to NLog.
        Locator.CurrentMutable.UseNLogWithWrappingFullLogger();
    }

    private static void LoggerSetup(LoggingConfiguration configuration)
    {
        LogManager.Configuration = configuration;
    }

    private static void SetCulture()
    {
        // Points the translation source at the application's resource strings.
        TranslationSource.ResManager = Syvilin.Bat.Drop.Properties.Resources.ResourceManager;
    }

    protected override void OnExit(ExitEventArgs e)
    {
        // Set first so the watcher thread leaves its loop; in a later instance this field is null.
        this.shutdownEvent?.Set();
        base.OnExit(e);
        this.Dispose();
    }

    /// <summary>
    /// When disposing is false it returns at once and touches no managed objects; otherwise it
    /// disposes both events, the heartbeat, and a new AppBootstrapper instance.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing == false)
        {
            return;
        }

        this.shutdownEvent?.Dispose();
        this.startupEvent?.Dispose();
        this.heartbeat?.Dispose();
        new AppBootstrapper().Dispose();
    }

    /// <inheritdoc />
    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Shared threshold for IsDrivingMissing and InstallMissingDriversAsync, for example 2.12.28 is
    /// below it. It is static readonly because a Version cannot be a const.
    /// </summary>
    private static readonly Version MinimumCalvolorDriverVersion = new(2, 12, 36);
}
