/*
 * Drives the home screen's download flow for two data sources: a memory module read through
 * FlashManager, and BAT2 Connect scale data read through UsbReader. DownloadScaleDataAsync picks
 * the route, then chains dialogs whose commands finish the job. On the memory module route, the
 * scale is read into the shared device field before CreateNewScaleCommand or
 * UpdateExistingScaleCommand run. On the BAT2 Connect route, the user selects a scale, then a
 * flock, and the routines load its daily statistics into a new or existing device. Each long
 * operation replaces cancelTokenSource, so CancelDownloadCommand only cancels the operation in
 * progress.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using Api.Common.Models;
using Bat2.Module.Connection;
using Bat2.Module.Model;
using Bat2Connect.Usb;
using Bat2Connect.Usb.Models;
using DynamicData;
using ReactiveUI;
using Sensors.Api.Models;
using Splat;
using Syvilin.Bat.Drop.Extensions;
using Syvilin.Bat.Drop.Models;
using Syvilin.Bat.Drop.Models.Enums;
using Syvilin.Bat.Drop.Repository.Models.Bat2;
using Syvilin.Bat.Drop.Repository.Models.Enums;
using Syvilin.Bat.Drop.Settings;
using Syvilin.Bat.Drop.ViewModels.Helpers;
using Resources = Syvilin.Bat.Drop.Properties.Resources;
using Flock = Bat2.Module.Model.Flock;

namespace Syvilin.Bat.Drop.ViewModels.Home.Download;

public class DownloadViewModel : BaseViewModel, INotifyDataErrorInfo, IDisposable
{
    /// <summary>
    /// Reset to 0 at the start of each download and then updated from FlashManager progress events.
    /// </summary>
    private int downloadProgress;
    private bool isProgressIndeterminate;

    private readonly HomeViewModel homeViewModel;

    /// <summary>
    /// Scale read from the memory module by the last download. It is null until a read succeeds and
    /// is reset at the start of each download; the create and update commands copy from it.
    /// </summary>
    private Bat2DeviceViewModel device;

    /// <summary>
    /// Replaced by InitCancelToken before each operation, so a cancel from an earlier run does not
    /// stop the next one.
    /// </summary>
    private CancellationTokenSource cancelTokenSource = new();

    private string newScaleName;

    private Bat2ConnectInfo selectedBat2ConnectInfo;

    private Bat2ConnectStatisticsInfo selectedBat2ConnectStatisticsInfo;

    private bool updateLastDownloadedDevice;

    /// <summary>
    /// Identifier later stored as IdentificationNumber on a new BAT2 Connect device and used to
    /// find an existing one. It falls back to the scale name when the serial number is blank.
    /// </summary>
    private string newScaleSerialNumber;

    /// <summary>
    /// Milliseconds the BAT2 Connect download dialog stays open, at minimum, even when loading
    /// finishes sooner.
    /// </summary>
    private const int MinimumDelayForDownloadDialog = 1500;

    public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

    public DownloadViewModel(HomeViewModel homeViewModel)
    {
        this.homeViewModel = homeViewModel ?? throw new ArgumentNullException(nameof(homeViewModel));
        // Keeps HasErrors in step with the name field: empty or whitespace input marks it invalid,
        // and GetErrors reports it.
        this.WhenAnyValue(x => x.NewScaleName)
            .Subscribe(i =>
            {
                HasErrors = string.IsNullOrWhiteSpace(i);
            });

        CancelDownloadCommand = ReactiveCommand.Create(() =>
        {
            cancelTokenSource?.Cancel();

            this.Log().Debug("Home: data downloading was canceled.");
        });
        CreateNewScaleCommand = ReactiveCommand.CreateFromTask(CreateNewScaleAsync);

        UpdateExistingScaleCommand = ReactiveCommand.CreateFromTask(UpdateExistingScaleAsync);

        // Closes the current dialog and waits before starting a memory module read, reusing the
        // update flag set by the last DownloadScaleDataAsync call.
        ReadMemoryModuleCommand = ReactiveCommand.CreateFromTask(async () =>
        {
            await CloseLastDialogAsync().ConfigureAwait(true);
            await Task.Delay(800);

            await DownloadMemoryModuleScaleDataAsync(updateLastDownloadedDevice);
        });

        ManualSelectBat2ConnectCommand = ReactiveCommand.CreateFromTask(ManualSelectBat2ConnectAsync);

        Bat2ConnectSelectFlockCommand = ReactiveCommand.CreateFromTask(AddBat2ConnectStepSelectFlockAsync);

        CreateNewBat2ConnectScaleCommand = ReactiveCommand.CreateFromTask(CreateNewBat2ConnectScaleRoutineAsync);

        UpdateBat2ConnectScaleCommand = ReactiveCommand.CreateFromTask(UpdateBat2ConnectScaleRoutineAsync);
    }

    public ReactiveCommand<Unit, Unit> CancelDownloadCommand { get; }

    public ReactiveCommand<Unit, Unit> CreateNewScaleCommand { get; }

    public ReactiveCommand<Unit, Unit> UpdateExistingScaleCommand { get; }

    public ReactiveCommand<Unit, Unit> ReadMemoryModuleCommand { get; }

    public ReactiveCommand<Unit, Unit> ManualSelectBat2ConnectCommand { get; }

    public ReactiveCommand<Unit, Unit> Bat2ConnectSelectFlockCommand { get; }

    public ReactiveCommand<Unit, Unit> CreateNewBat2ConnectScaleCommand { get; }

    public ReactiveCommand<Unit, Unit> UpdateBat2ConnectScaleCommand { get; }

    public int DownloadProgress
    {
        get => this.downloadProgress;
        set => this.RaiseAndSetIfChanged(ref this.downloadProgress, value);
    }

    public bool IsProgressIndeterminate
    {
        get => isProgressIndeterminate;
        set => this.RaiseAndSetIfChanged(ref this.isProgressIndeterminate, value);
    }

    public string NewScaleName
    {
        get => newScaleName;
        set => this.RaiseAndSetIfChanged(ref newScaleName, value);
    }

    public bool UpdateLastDownloadedDevice
    {
        get => updateLastDownloadedDevice;
        set => this.RaiseAndSetIfChanged(ref updateLastDownloadedDevice, value);
    }

    /// <summary>
    /// Names of devices that are not BAT2 Connect, offered as update targets for memory module
    /// data.
    /// </summary>
    public IEnumerable<string> ExistingMemoryModuleScaleNames => homeViewModel.Devices
        .Where(w => w.Configuration.Type != HardwareVersion.Bat2Connect).Select(s => s.Configuration.Name);

    #region Bat2Connect

    public IEnumerable<Bat2ConnectInfo> Bat2ConnectInfos { get; private set; }

    public Bat2ConnectInfo SelectedBat2ConnectInfo
    {
        get => selectedBat2ConnectInfo;
        set => this.RaiseAndSetIfChanged(ref selectedBat2ConnectInfo, value);
    }

    public IEnumerable<Bat2ConnectStatisticsInfo> Bat2ConnectStatisticInfos { get; private set; }

    public Bat2ConnectStatisticsInfo SelectedBat2ConnectStatisticInfo
    {
        get => selectedBat2ConnectStatisticsInfo;
        set => this.RaiseAndSetIfChanged(ref selectedBat2ConnectStatisticsInfo, value);
    }

    /// <summary>
    /// Builds one DailyStatistic per statistic of the first platform in the selected flock, filling
    /// only the female statistic. It reads from SelectedBat2ConnectStatisticInfo's path. Any
    /// exception, including an absent platform, is logged and gives an empty list.
    /// </summary>
    private List<DailyStatistic> LoadBat2ConnectStatistics(string fullPath, CancellationToken ct)
    {
        try
        {
            var sample = UsbReader.GetBat2ConnectFlockFullData(SelectedBat2ConnectStatisticInfo.FullPath, SelectedBat2ConnectInfo?.SerialNumber ?? string.Empty, ct).Platforms.FirstOrDefault();

            var statistics = new List<DailyStatistic>();
            foreach (var platformStat in sample!.Statistics)
            {
                // Raw samples are attached to the day whose calendar date matches, ignoring time
                // of day.
                var values = sample.Samples?
                    .Where(s => s.DateTime.Date == platformStat.DateOfTheDay.Date);
                statistics.Add(new()
                {
                    DayNumber = (ushort)platformStat.DayNumber,
                    TimeStamp = platformStat.DateOfTheDay,
                    FemaleStatistic = new Stat
                    {
                        Count = platformStat.Count,
                        Average = platformStat.Average,
                        Gain = platformStat.Gain,
                        Target = platformStat.Target,
                        Sigma = platformStat.Sigma,
                        Cv = platformStat.Cv,
                        Uniformity = (byte)Math.Round((double)platformStat.Uniformity, 0),
                        Histogram = values.CalculateHistogram()
                    }
                }
                );
                // Uniformity is rounded to a whole number before the byte cast, so 87.6 becomes
                // 88.
                if (values != null)
                    foreach (var value in values)
                    {
                        statistics.Last().FemaleStatistic.Samples.Add(new()
                        {
                            DateTime = value.DateTime,
                            Weight = (double)value.Weight
                        });
                    }
            }

            return statistics;
        }
        catch (Exception e)
        {
            this.Log().Error(e, "Load BAT2 Connect statistics exception!");
            return new();
        }
    }

    /// <summary>
    /// Second BAT2 Connect step, reached from the scale list or a manually chosen folder. It fills
    /// the name and serial, each falling back to the other; a scale with a blank name and serial X
    /// gets X for both. It then lists the scale's flocks and chooses the dialog.
    /// </summary>
    private async Task AddBat2ConnectStepSelectFlockAsync()
    {
        if (SelectedBat2ConnectInfo != null)
        {
            NewScaleName = !string.IsNullOrWhiteSpace(SelectedBat2ConnectInfo.ScaleName)
                ? SelectedBat2ConnectInfo.ScaleName
                : SelectedBat2ConnectInfo.SerialNumber;

            newScaleSerialNumber = !string.IsNullOrWhiteSpace(SelectedBat2ConnectInfo.SerialNumber)
                ? SelectedBat2ConnectInfo.SerialNumber
                : SelectedBat2ConnectInfo.ScaleName;
        }

        // The scale info is read here and then cleared, so the later routines rely only on
        // newScaleSerialNumber, NewScaleName and the selected flock.
        var flocksInfo = UsbReader.GetBat2ConnectFlocksInfo(SelectedBat2ConnectInfo, cancelTokenSource.Token);
        SelectedBat2ConnectInfo = null;
        // Flocks are listed newest first by start time, and the newest is preselected.
        Bat2ConnectStatisticInfos = flocksInfo.OrderByDescending(o => o.InitialTimeStamp);
        SelectedBat2ConnectStatisticInfo = Bat2ConnectStatisticInfos.FirstOrDefault();

        var device = homeViewModel.Devices.FirstOrDefault(f => f.Configuration.IdentificationNumber == newScaleSerialNumber);

        // When a device with this identifier already exists, selecting it on the home screen makes
        // it the target of UpdateBat2ConnectScaleRoutineAsync, which updates
        // homeViewModel.SelectedDevice.
        if (!updateLastDownloadedDevice && device != null)
        {
            homeViewModel.SelectedDevice = device;
        }
        // The update dialog opens when updating was requested or the scale is already known.
        // Otherwise the create flow starts from the flock selection dialog.
        if (updateLastDownloadedDevice || device != null)
        {
            await ShowDialogAsync(nameof(DialogNames.UpdateBat2ConnectFlockDialog)).ConfigureAwait(false);
        }
        else
        {
            await ShowDialogAsync(nameof(DialogNames.Bat2ConnectSelectFlockDialog)).ConfigureAwait(false);
        }

        this.RaisePropertyChanged(nameof(NewScaleName));
        this.RaisePropertyChanged(nameof(Bat2ConnectStatisticInfos));
        this.RaisePropertyChanged(nameof(SelectedBat2ConnectStatisticInfo));
    }

    #endregion Bat2Connect

    /// <summary>
    /// Opens the named dialog only when the module is present, so the progress dialog is up during
    /// the read that follows. If no module is present, it shows a message and returns false.
    /// </summary>
    private static async Task<bool> IsModuleConnectedAsync(FlashManager flashManager,
        string sourceDialogName)
    {
        if (!flashManager.IsModulePresent())
        {
            await DropMessageBox.ShowAsync(Resources.MemoryModuleNotConnectedTitle,
                Resources.MemoryModuleNotConnectedText,
                new MessageBoxSettings {ShowNoCommand = false, UseCancelCommand = true, YesButtonText = Resources.Ok})
                .ConfigureAwait(false);
            return false;
        }

        await ShowDialogAsync(sourceDialogName).ConfigureAwait(false);

        return true;
    }

    /// <summary>
    /// Settings flag choosing whether raw samples are read along with statistics. Any failure
    /// reading the settings falls back to statistics only.
    /// </summary>
    private static bool ReadRawSamples()
    {
        try
        {
            return SettingsManager.GetGeneralSettings().IncludeDataSamples;
        }
        catch
        {
        }

        return false;
    }

    /// <summary>
    /// Entry point of a download. A new download lists every BAT2 Connect scale found. Updating a
    /// BAT2 Connect device keeps only scales whose serial or name equals its IdentificationNumber.
    /// Any other device type goes straight to the memory module read.
    /// </summary>
    public async Task DownloadScaleDataAsync(bool updateSelectedDevice)
    {
        InitCancelToken();
        UpdateLastDownloadedDevice = updateSelectedDevice;
        IsProgressIndeterminate = false;
        DownloadProgress = 0;
        device = null;
        NewScaleName = string.Empty;

        await Task.Run(async () =>
        {
            var usbReader = new UsbReader();
            if (!updateSelectedDevice)
            {
                Bat2ConnectInfos = usbReader.GetBat2ConnectInfo(cancelTokenSource.Token);
                SelectedBat2ConnectInfo = Bat2ConnectInfos.FirstOrDefault();
            }
            else if (homeViewModel.SelectedDevice.Configuration.Type == HardwareVersion.Bat2Connect)
            {
                var bat2Scales = usbReader.GetBat2ConnectInfo(cancelTokenSource.Token);
                Bat2ConnectInfos = bat2Scales
                    .Where(w => w.SerialNumber == homeViewModel.SelectedDevice.Configuration.IdentificationNumber ||
                                w.ScaleName == homeViewModel.SelectedDevice.Configuration.IdentificationNumber);

                SelectedBat2ConnectInfo = Bat2ConnectInfos.FirstOrDefault();
            }
            else
            {
                await DownloadMemoryModuleScaleDataAsync(updateSelectedDevice);

                return;
            }

            await ShowDialogAsync(nameof(DialogNames.SelectDataForDownloadDialog)).ConfigureAwait(true);

            this.RaisePropertyChanged(nameof(Bat2ConnectInfos));
        }, cancelTokenSource.Token).ConfigureAwait(true);

        this.RaisePropertyChanged(nameof(Bat2ConnectInfos));
        this.RaisePropertyChanged(nameof(SelectedBat2ConnectInfo));
    }

    /// <summary>
    /// Reads the memory module with the progress dialog open, then closes it. After a cancel, a
    /// failed read or a declined empty scale, it stops. Otherwise it either merges into the
    /// selected device or asks whether to create or update.
    /// </summary>
    public async Task DownloadMemoryModuleScaleDataAsync(bool updateSelectedDevice)
    {
        InitCancelToken();
        IsProgressIndeterminate = false;
        DownloadProgress = 0;
        device = null;
        NewScaleName = string.Empty;

        await Task.Run(async () =>
        {
            using var flashManager = new FlashManager();

            if (!await IsModuleConnectedAsync(flashManager, nameof(DialogNames.DownloadDialog)).ConfigureAwait(true))
            {
                return;
            }

            // Subscribed only for the read, so progress events update DownloadProgress while the
            // dialog is open.
            flashManager.ProgressChanged += FlashManager_ProgressChanged;

            var scale = ReadScaleData(flashManager, cancelTokenSource.Token);

            flashManager.ProgressChanged -= FlashManager_ProgressChanged;

            await CloseLastDialogAsync().ConfigureAwait(true);

            if (cancelTokenSource.Token.IsCancellationRequested)
            {
                return; //Download was canceled.
            }

            if (!await CanSaveScaleAsync(scale).ConfigureAwait(true))
            {
                return;
            }

            device = CreateDevice(scale);

            if (updateSelectedDevice)
            {
                var selectedDevice = homeViewModel.SelectedDevice;
                if (selectedDevice == null)
                {
                    return;
                }

                // The selected device takes the downloaded configuration but keeps its own display
                // name.
                var name = homeViewModel.SelectedDevice.Configuration.Name;
                selectedDevice.Configuration = device.Configuration.DeepClone();
                selectedDevice.Configuration.Name = name;
                selectedDevice.DownloadTimeStamp = device.DownloadTimeStamp;
                selectedDevice.WeighingStatus = device.WeighingStatus;

                UpdateStatistics(selectedDevice.Statistics, device.Statistics);

                homeViewModel.UpdateScales();

                return;
            }

            // The Update choice is disabled when there are no devices to update.
            var anyDevices = homeViewModel.Devices.Any();

            var result = await DropMessageBox.ShowAsync(Resources.WhatToDoWithDownloadedData,
                string.Empty,
                new MessageBoxSettings { 
                    UseCancelCommand = true,
                    ShowNoCommand = true, 
                    YesButtonText = Resources.CreateNewScale, 
                    NoButtonText = Resources.UpdateScale, 
                    ShowCancelCommand = false, 
                    IsNoButtonEnabled = anyDevices,
                    ContentWidth = 350
                }).ConfigureAwait(true);

            if (result == MessageBoxResult.Cancel)
            {
                return;
            }

            await WhatToDoWithDownloadedDataAsync(result == MessageBoxResult.Yes).ConfigureAwait(true);
        }, cancelTokenSource.Token).ConfigureAwait(true);
    }

    private void InitCancelToken()
    {
        cancelTokenSource?.Dispose();
        cancelTokenSource = new();
    }

    public bool HasErrors { get; set; }

    /// <summary>
    /// Rejects a failed read with a message. It accepts a scale that has data, and asks the user
    /// before saving a scale with no daily data; answering No rejects it.
    /// </summary>
    private static async Task<bool> CanSaveScaleAsync(Bat2Scale scale)
    {
        if (scale == null)
        {
            await DropMessageBox.ShowAsync(Resources.DownloadFail,
                Resources.DownloadMemoryModuleFailDescription,
                new MessageBoxSettings {UseCancelCommand = true, ShowNoCommand = false, YesButtonText = Resources.Ok}).ConfigureAwait(true);

            return false;
        }

        if (scale.Data.Any())
        {
            return true;
        }

        var result = await DropMessageBox.ShowAsync(Resources.ScaleNodata,
                Resources.DoYouWantSaveScale,
                null)
            .ConfigureAwait(true);

        if (result == MessageBoxResult.No)
        {
            return false;
        }

        await Task.Delay(250);

        return true;
    }

    /// <summary>
    /// Wraps a downloaded scale in a device view model, stamped with the local time of download.
    /// </summary>
    private static Bat2DeviceViewModel CreateDevice(Bat2Scale scale) => new()
    {
        Configuration = scale.Config.MapTo(scale.GetFlocks()),
        DownloadTimeStamp = DateTimeOffset.Now,
        WeighingStatus = scale.Config.WeighingStart.MapTo(),
        Statistics = {scale.Data}
    };

    /// <summary>
    /// Opens the create or update dialog with a prefilled name. For update, it prefers an existing
    /// memory module scale of the same name and otherwise the first one, which is null when none
    /// exist.
    /// </summary>
    private async Task WhatToDoWithDownloadedDataAsync(bool createNewDevice)
    {
        NewScaleName = device!.Configuration.Name;

        var dialogName = nameof(DialogNames.CreateScaleDialog);
        if (!createNewDevice)
        {
            NewScaleName = ExistingMemoryModuleScaleNames.FirstOrDefault(f => f == device.Configuration.Name) ?? ExistingMemoryModuleScaleNames.FirstOrDefault();
            dialogName = nameof(DialogNames.UpdateScaleDialog);
        }

        await ShowDialogAsync(dialogName).ConfigureAwait(true);
    }

    /// <summary>
    /// Reads either the whole flash, including raw samples, or only statistics plus the
    /// configuration section, depending on the setting. It returns null when the flash or
    /// configuration read yields nothing.
    /// </summary>
    private Bat2Scale? ReadScaleData(FlashManager manager, CancellationToken ct)
    {
        if (ReadRawSamples())
        {
            var flash = manager.ReadFlash(ct);

            return flash == null
                ? null
                : FilterEmptyStatistics(flash.ConfigSection.Config, flash.ConfigSection.Flocks, flash.GetArchiveDailyInfos().MapTo(flash.ConfigSection));
        }

        var collection = manager.ReadStatistics(ct);

        var configSection = manager.ReadConfigSection();

        if (configSection == null)
        {
            this.Log().Info("Read memory module configuration failed.");
            return null;
        }

        this.Log().Info($"Read scale data, identification number: '{configSection.Config.IdentificationNumber}'");

        return FilterEmptyStatistics(configSection.Config, configSection.Flocks, collection.MapTo(configSection));
    }

    /// <summary>
    /// Keeps only days where females or males were weighed, newest first. A null male statistic
    /// compares as not greater than zero, so such a day needs a female count.
    /// </summary>
    private static Bat2Scale FilterEmptyStatistics(Config config, Flock[] flocks, IEnumerable<DailyStatistic> stats)
    {
        var data = stats
            .Where(x => x.FemaleStatistic.Count > 0 || x.MaleStatistic?.Count > 0)
            .OrderByDescending(o => o.TimeStamp);
        return new Bat2Scale(config, flocks, data);
    }

    private void FlashManager_ProgressChanged(object sender, Bat2.Module.Connection.ProgressChangedEventArgs e)
    {
        DownloadProgress = (int)e.Progress;
    }
    /// <summary>
    /// Runs from the create dialog. With no downloaded scale it just closes the dialog. With a
    /// blank name it raises ErrorsChanged and leaves the dialog open. Otherwise it adds a copy of
    /// the downloaded device under the entered name.
    /// </summary>
    private async Task CreateNewScaleAsync()
    {
        if (device == null)
        {
            await CloseLastDialogAsync().ConfigureAwait(true);
            return;
        }

        if (string.IsNullOrWhiteSpace(NewScaleName))
        {
            ErrorsChanged?.Invoke(this, new(nameof(NewScaleName)));
            return;
        }

        var newDevice = new Bat2DeviceViewModel
        {
            Configuration = device.Configuration.DeepClone(),
            DownloadTimeStamp = device.DownloadTimeStamp,
            Statistics = {device.Statistics},
            WeighingStatus = device.WeighingStatus
        };
        newDevice.Configuration.Name = NewScaleName;

        homeViewModel.AddDevice(newDevice);

        this.Log().Info("Home: A new scale was created from downloaded data: " + NewScaleName);

        await CloseLastDialogAsync().ConfigureAwait(true);
    }

    /// <summary>
    /// Runs from the update dialog: it overwrites the device whose name equals NewScaleName. With
    /// no downloaded scale or no matching name, it returns and leaves the dialog open.
    /// </summary>
    private async Task UpdateExistingScaleAsync()
    {
        if (device == null)
        {
            return;
        }

        var exist = homeViewModel.Devices.FirstOrDefault(f => f.Configuration.Name == NewScaleName);
        if (exist == null)
        {
            return;
        }

        exist.Configuration = device.Configuration.DeepClone();
        exist.Configuration.Name = NewScaleName;
        exist.DownloadTimeStamp = device.DownloadTimeStamp;
        exist.WeighingStatus = device.WeighingStatus;

        UpdateStatistics(exist.Statistics, device.Statistics);

        homeViewModel.UpdateScales();

        this.Log().Info("Home: Existing scale was updated from downloaded data: " + NewScaleName);

        await CloseLastDialogAsync().ConfigureAwait(true);
    }

    /// <summary>
    /// Merges days by calendar date: a matching day has its day number and statistics overwritten,
    /// and a new day is appended. If origin has days 10 and 11 and current has 11 and 12, day 11 is
    /// replaced, 12 is added, and the result is ordered 12, 11, 10.
    /// </summary>
    private static void UpdateStatistics(IList<DailyStatistic> origin, IEnumerable<DailyStatistic> current)
    {
        // We catch an exception CollectionView<DailyStatistic> is inconsistent.
        System.Windows.Application.Current.Dispatcher.Invoke(() =>
        {
            foreach (var statistic in current)
            {
                var date = statistic.TimeStamp.Date;
                var origStat = origin.FirstOrDefault(f => f.TimeStamp.Date == date);
                if (origStat == null)
                {
                    origin.Add(statistic);
                }
                else
                {
                    origStat.DayNumber = statistic.DayNumber;
                    origStat.FemaleStatistic = statistic.FemaleStatistic;
                    origStat.MaleStatistic = statistic.MaleStatistic;
                }
            }

            // Reordered in place, newest first, so the stored list itself is sorted.
            var sorted = origin.OrderByDescending(o => o.TimeStamp).ToList();
            origin.Clear();
            origin.AddRange(sorted);
        });
    }

    /// <summary>
    /// Creates a BAT2 Connect device from NewScaleName, newScaleSerialNumber and the selected
    /// flock's statistics. A cancel during loading closes the dialog without adding a device.
    /// </summary>
    private async Task CreateNewBat2ConnectScaleRoutineAsync()
    {
        await CloseLastDialogAsync().ConfigureAwait(true);
        // Waits briefly after closing the flock dialog before the download dialog opens.
        await Task.Delay(500);

        InitCancelToken();
        IsProgressIndeterminate = true;
        DownloadProgress = 0;
        
        await Task.Run(async () =>

        {
            await ShowDialogAsync(nameof(DialogNames.DownloadDialog)).ConfigureAwait(false);
            var timer = new Stopwatch();
            timer.Start();

            var newDevice = new Bat2DeviceViewModel
            {

                Configuration = null,
                DownloadTimeStamp = DateTimeOffset.Now,
                WeighingStatus = WeighingStatus.Idle
            };

            newDevice.Configuration = new Bat2ConfigurationViewModel
            {
                Name = NewScaleName,
                Type = HardwareVersion.Bat2Connect,
                IdentificationNumber = newScaleSerialNumber
            };


            var stats = LoadBat2ConnectStatistics(SelectedBat2ConnectStatisticInfo?.FullPath, cancelTokenSource.Token);
            if (cancelTokenSource.IsCancellationRequested)
            {
                await CloseLastDialogAsync().ConfigureAwait(true);
                return;
            }
            // Statistics are added newest first, matching the order used elsewhere.
            foreach (var stat in stats.OrderByDescending(o => o.TimeStamp))
            {
                newDevice.Statistics.Add(stat);
            }

            timer.Stop();
            // Pads the dialog time up to the minimum: a 400 ms load waits another 1100 ms.
            if (timer.ElapsedMilliseconds < MinimumDelayForDownloadDialog)
            {   
                await Task.Delay((int)(MinimumDelayForDownloadDialog - timer.ElapsedMilliseconds));
            }
            homeViewModel.AddDevice(newDevice);
            this.Log().Info("Home: A new scale (BAT2 Connect) was created from downloaded data: " + NewScaleName);
            SelectedBat2ConnectStatisticInfo = null;
            await CloseLastDialogAsync().ConfigureAwait(true);
        }, cancelTokenSource.Token).ConfigureAwait(true);

        IsProgressIndeterminate = false;
    }

    /// <summary>
    /// Adds the selected flock's days to homeViewModel.SelectedDevice, so that device must already
    /// be the intended target. Days whose timestamp matches exactly are skipped rather than
    /// overwritten, then the list is reordered newest first.
    /// </summary>
    private async Task UpdateBat2ConnectScaleRoutineAsync()
    {
        await CloseLastDialogAsync().ConfigureAwait(true);
        await Task.Delay(500);

        InitCancelToken();
        IsProgressIndeterminate = true;
        DownloadProgress = 0;
        await Task.Run(async () =>
        {
            await ShowDialogAsync(nameof(DialogNames.DownloadDialog)).ConfigureAwait(false);
            var timer = new Stopwatch();
            timer.Start();
            var updateDevice = homeViewModel.SelectedDevice;
            // The download time is stamped before loading, so it changes even if the load is
            // cancelled.
            updateDevice.DownloadTimeStamp = DateTimeOffset.Now;

            var stats = LoadBat2ConnectStatistics(SelectedBat2ConnectStatisticInfo?.FullPath, cancelTokenSource.Token);
            if (cancelTokenSource.IsCancellationRequested)
            {
                await CloseLastDialogAsync().ConfigureAwait(true);
                return;
            }
            // Statistics is modified on the UI thread because this code runs inside Task.Run.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                foreach (var stat in stats)
                {
                    if (updateDevice.Statistics.FirstOrDefault(f => f.TimeStamp == stat.TimeStamp) == null)
                    {
                        updateDevice.Statistics.Add(stat);
                    }
                }
                var newStat = updateDevice.Statistics.OrderByDescending(o => o.TimeStamp).ToList();
                updateDevice.Statistics.Clear();
                updateDevice.Statistics.AddRange(newStat);
                homeViewModel.UpdateScales();
            });
            timer.Stop();
            if (timer.ElapsedMilliseconds < MinimumDelayForDownloadDialog)
            {
                await Task.Delay((int)(MinimumDelayForDownloadDialog - timer.ElapsedMilliseconds));
            }
            this.Log().Info("Home: Update of the scale (BAT2 Connect) was successful: " + updateDevice.Configuration.Name);

            SelectedBat2ConnectStatisticInfo = null;
            await CloseLastDialogAsync().ConfigureAwait(true);
        }, cancelTokenSource.Token).ConfigureAwait(true);

        IsProgressIndeterminate = false;
    }

    /// <summary>
    /// Lets the user point at a BAT2 Connect folder by hand. A valid folder continues with the same
    /// flock selection step, and an invalid one shows a message. Cancelling the folder picker
    /// leaves the current dialog open.
    /// </summary>
    private async Task ManualSelectBat2ConnectAsync()
    {
        using var dialog = new FolderBrowserDialog()
        {
            Description = Resources.SelectBat2ConnectFolder,
            ShowNewFolderButton = false
        };
        if (dialog.ShowDialog() == DialogResult.OK)
        {
            await CloseLastDialogAsync().ConfigureAwait(true);

            if(UsbReader.TryGetBat2ConnectInfo(new DirectoryInfo(dialog.SelectedPath), out var bat2ConnectInfo))
            {
                SelectedBat2ConnectInfo = bat2ConnectInfo;
                await AddBat2ConnectStepSelectFlockAsync().ConfigureAwait(false);
            }
            else
            {
                await DropMessageBox.ShowAsync(Resources.Bat2ConnectBadFolderTitle,
                        Resources.Bat2ConnectBadFolder,
                        new MessageBoxSettings { ShowNoCommand = false, UseCancelCommand = true, YesButtonText = Resources.Ok })
                    .ConfigureAwait(false);
            }
        }
    }

    /// <summary>
    /// Reports the empty-name error only for NewScaleName, and only while HasErrors is set. It
    /// returns null for any other property.
    /// </summary>
    public IEnumerable GetErrors(string propertyName)
    {
        return !string.IsNullOrEmpty(propertyName) && HasErrors && propertyName == nameof(NewScaleName)
            ? new List<string> { Resources.NameEmpty }
            : null;
    }

    /// <summary>
    /// Releases the current cancellation source. No unmanaged state is held, so the disposing false
    /// path does nothing.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            cancelTokenSource?.Dispose();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
