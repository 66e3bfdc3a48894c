/*
 * Keeps the home screen's list of Bat2 device view models. It loads the list from storage on a
 * pool thread when constructed, and saves it again when a device is added or removed or when the
 * selected device's name changes. Every change to the source collection runs through the WPF
 * dispatcher, and DynamicData copies those changes into the bound Devices collection on the main
 * thread scheduler. Name edits go through a restartable 1200 ms timer, so a burst of edits ends in
 * one save. The three commands set the selected device's preview or call the navigation callbacks
 * passed to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Timers;
using System.Windows;
using DynamicData;
using DynamicData.Binding;
using ReactiveUI;
using Splat;
using Syvilin.Bat.Drop.Extensions;
using Syvilin.Bat.Drop.Models.Enums;
using ElapsedEventArgs = System.Timers.ElapsedEventArgs;
using Timer = System.Timers.Timer;

namespace Syvilin.Bat.Drop.ViewModels.Home
{
  public class HomeViewModel : BaseViewModel, IDisposable
  {
    /// <summary>
    /// Read-only mirror of source, filled by the Bind call in the constructor.
    /// </summary>
    private readonly ReadOnlyObservableCollection<Bat2DeviceViewModel> devices;

    /// <summary>
    /// The editable list; the code shown here changes it only inside Dispatcher.Invoke.
    /// </summary>
    private readonly ObservableCollectionExtended<Bat2DeviceViewModel> source;

    private Bat2DeviceViewModel? selectedDevice;


    #region timer update devices

    /// <summary>
    /// Delay in milliseconds between the last name change and the save it triggers.
    /// </summary>
    private const int UpdateDeviceThrottleInterval = 1200;
    private readonly Timer updateDeviceThrottleTimer = new(UpdateDeviceThrottleInterval);

    #endregion



    public HomeViewModel(Action? showDetailAction, Action? downloadDataAction)
    {
      source = new ObservableCollectionExtended<Bat2DeviceViewModel>();
      // Bind assigns devices, and the subscription keeps it in step with source.
      _ = source
        .ToObservableChangeSet()
        .ObserveOn(RxApp.MainThreadScheduler)
        .Bind(out devices)
        .Subscribe();

      ShowSelectedStatisticsCommand = ReactiveCommand.Create<Bat2DeviceViewModel>(_ =>
      {
        this.Log().Debug($"Home: selected device: {SelectedDevice?.Configuration.Name}; select: {ScalePreview.Statistics.ToString().ToUpper()}");

        // The command parameter is ignored; the preview is set on SelectedDevice instead.
        SelectedDevice!.SelectedPreview = ScalePreview.Statistics;
        showDetailAction?.Invoke();
      });

      ShowSelectedConfigurationCommand = ReactiveCommand.Create<Bat2DeviceViewModel>(_ =>
      {
        this.Log().Debug($"Home: selected device: {SelectedDevice?.Configuration.Name}; select: {ScalePreview.Configuration.ToString().ToUpper()}");

        SelectedDevice!.SelectedPreview = ScalePreview.Configuration;
        showDetailAction?.Invoke();
      });

      ShowDownloadCommand = ReactiveCommand.Create(() => { downloadDataAction?.Invoke(); });

      // Attaches the name watcher to each newly selected non-null device. The setter detaches it
      // from the previous device. RaiseAndSetIfChanged does not notify when the same device is set
      // again, so the handler is not attached twice.
      _ = this
        .WhenAnyValue(x => x.SelectedDevice)
        .Where(w => w != null)
        .Do(i => { i!.Configuration.PropertyChanged += Configuration_PropertyChanged; })
        .Subscribe();


      #region timer update devices

      updateDeviceThrottleTimer.Elapsed += UpdateDeviceThrottleTimer_Elapsed;

      #endregion


      // The storage read runs off the UI thread; SetData sends the insert back to the dispatcher.
      _ = ThreadPool.QueueUserWorkItem(_ =>
      {
        InitialLoadData();
      });
    }

    public ReadOnlyObservableCollection<Bat2DeviceViewModel> Devices => devices;

    public Bat2DeviceViewModel? SelectedDevice
    {
      get => selectedDevice;
      set
      {
        #region Remove configuration property changed event if exists

        // if actual exists on local device view model but is not same as new one
        if (selectedDevice != null && selectedDevice != value)
        {
          selectedDevice.Configuration.PropertyChanged -= Configuration_PropertyChanged;
        }

        #endregion


        _ = this.RaiseAndSetIfChanged(ref selectedDevice, value);
      }
    }

    /// <summary>
    /// Command to show the statistics preview
    /// </summary>
    #region ShowSelectedStatisticsCommand

    public ReactiveCommand<Bat2DeviceViewModel, Unit> ShowSelectedStatisticsCommand { get; }

    #endregion


    /// <summary>
    /// Command to show the configurations preview
    /// </summary>
    #region ShowSelectedConfigurationCommand

    public ReactiveCommand<Bat2DeviceViewModel, Unit> ShowSelectedConfigurationCommand { get; }

    #endregion

    /// <summary>
    /// Command to show the download preview
    /// </summary>
    #region ShowDownloadCommand

    public ReactiveCommand<Unit, Unit> ShowDownloadCommand { get; }

    #endregion


    #region ICRUD: methods

    public void AddDevice(Bat2DeviceViewModel? device)
    {
      if (device is null)
      {
        return;
      }

      // Invoke is synchronous. UpdateScales calls Dispatcher.Invoke again, which runs at once
      // because this code is already on the dispatcher thread.
      Application.Current.Dispatcher.Invoke(() =>
      {
        source.Add(device);
        UpdateScales();
      });
    }

    public void DeleteDevice(Bat2DeviceViewModel? device)
    {
      if (device is null)
      {
        return;
      }

      Application.Current.Dispatcher.Invoke(() =>
      {
        // A device that is not in the list is skipped, so nothing is logged or saved.
        if (!source.Contains(device))
        {
          return;
        }

        this.Log().Info($"Delete device: {device.Configuration.Name}");

        _ = source.Remove(device);
        UpdateScales();
      });
    }

    #endregion


    #region private: methods

    private void UpdateDeviceThrottleTimer_Elapsed(object? sender, ElapsedEventArgs e)
    {
      // The timer would fire again on its own, so stopping it here gives one save for each
      // restart.
      updateDeviceThrottleTimer.Stop();
      UpdateScales();
    }

    private void Configuration_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
      // Only a Name change leads to a save; other configuration properties are ignored.
      if (e.PropertyName == "Name")
      {
        UpdateDeviceRequest();
      }
    }

    private void UpdateDeviceRequest()
    {
      // Stopping and starting resets the countdown. For example, names changed at 0 ms and at 800
      // ms give one save at about 2000 ms.
      if (updateDeviceThrottleTimer.Enabled)
      {
        updateDeviceThrottleTimer.Stop();
      }

      updateDeviceThrottleTimer.Start();
    }

    private void InitialLoadData()
    {
      var data = DataContext.Devices.Load();

      // A null or empty result leaves the list empty and triggers no save.
      if (data is null || !data.Any())
      {
        return;
      }

      SetData(data);
    }

    private void SetData(IEnumerable<Repository.Models.Bat2.Device> models)
    {
      // The mapping runs on the pool thread; only AddRange runs on the UI thread.
      var viewModels = models.MapTo();
      Application.Current.Dispatcher.Invoke(() =>
      {
        source.AddRange(viewModels);
      });
    }

    /// <summary>
    /// Called on the UI thread from AddDevice and DeleteDevice, and on a timer thread from the
    /// elapsed handler.
    /// </summary>
    public void UpdateScales()
    {
      // The list is copied on the UI thread, where it is changed. The save runs on a pool thread,
      // so the caller does not wait for storage.
      var data = Application.Current.Dispatcher.Invoke(() => GetData().ToList());
      _ = ThreadPool.QueueUserWorkItem(_ =>
      {
        DataContext.Devices.Save(data);
      });
    }

    private IEnumerable<Repository.Models.Bat2.Device> GetData()
    {
      // Converts the current view models back into repository Device models for saving.
      return source.MapFrom();
    }

    #endregion

    #region dispose

    protected virtual void Dispose(bool disposing)
    {
      // Only the timer is released, whatever the value of disposing.
      updateDeviceThrottleTimer?.Dispose();
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    #endregion
  }
}
