/*
 * Keeps the editable list of Bat2 and Bat2Connect templates and tracks unsaved edits to the one
 * selected. On construction it loads both repositories on a pool thread and adds the view models
 * to `source` on the UI dispatcher; `Templates` mirrors `source` through a DynamicData binding.
 * Each new selection gets handlers on its nested notifying objects and a clone stored as
 * `OriginTemplate`, and each handler compares the live template with that clone to set
 * `IsTemplateChanged`. The selection setter detaches the old handlers before the pipeline attaches
 * the new ones. Saving, deleting and adding write the whole list back through `UpdateTemplates`,
 * and the commands also upload a Bat2 configuration to a memory module or export a Bat2Connect
 * configuration as JSON.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Navigation;

using Bat2.Module.Connection;
using DynamicData;
using DynamicData.Binding;

using ReactiveUI;

using Splat;

using Syvilin.Bat.Common;
using Syvilin.Bat.Drop.Extensions;
using Syvilin.Bat.Drop.Models;
using Syvilin.Bat.Drop.Properties;
using Syvilin.Bat.Drop.Repository.Models.Bat2;
using Syvilin.Bat.Drop.ViewModels.Helpers.Configuration;
using Syvilin.Bat.Drop.ViewModels.Template.Bat2Connect;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Microsoft.Win32;
using System.IO;
using Syvilin.Bat.Drop.Repository.Models.Bat2Connect;

namespace Syvilin.Bat.Drop.ViewModels.Template;

/// <summary>
/// Only one template is tracked at a time, and the navigation handler reads `IsTemplateChanged` to
/// decide whether to ask about unsaved edits before the page is left.
/// </summary>
public class TemplatesViewModel : BaseViewModel
{
    /// <summary>
    /// Read-only projection of `source` that the view binds to; it is updated on the main thread
    /// scheduler.
    /// </summary>
    private readonly ReadOnlyObservableCollection<IBat2Template> templates;
    /// <summary>
    /// Backing list that loading, adding, deleting and discarding change, and that
    /// `UpdateTemplates` reads when persisting.
    /// </summary>
    private readonly ObservableCollectionExtended<IBat2Template> source;
    private IBat2Template? selectedTemplate;
    /// <summary>
    /// Holds the clone of the selected template taken when it was selected; `CheckForChanges`
    /// compares against it and `DiscardChanges` restores from it.
    /// </summary>
    private readonly ObservableAsPropertyHelper<IBat2Template?> originTemplate;
    private bool isTemplateChanged;
    /// <summary>
    /// Milliseconds that `SaveTemplateChanges` keeps `IsTemplateChanged` true before clearing it.
    /// </summary>
    private const int SaveDelayTimeout = 1500;

    public TemplatesViewModel(Action showDetailAction,Action downloadConfigurationAction)
    {
        // Any navigation away from the frame runs the unsaved-changes prompt in
        // `Frame_Navigating`.
        NavigationService.Frame.Navigating += Frame_Navigating;
            
        source = new ObservableCollectionExtended<IBat2Template>();
        // The trailing `Subscribe` activates the pipeline; without it `templates` would stay
        // empty, because `Bind` only fills it while the change set is observed.
        source.ToObservableChangeSet()
            .ObserveOn(RxApp.MainThreadScheduler)
            .Bind(out templates)
            .Subscribe();

        // Only logs and calls the supplied callback; a null parameter does nothing, and the view
        // itself is opened by the caller's action.
        EditSelectedTemplateCommand = ReactiveCommand.Create<IBat2Template?>(o =>
        {
            if (o is null)
            {
                return;
            }

            LogHost.Log(this).Info("Show detail of template: " + o.Name);
            showDetailAction?.Invoke();
        });

        SaveConfigurationChangesCommand = ReactiveCommand.CreateFromTask(SaveTemplateChanges);
        DeleteSelectedTemplateCommand = ReactiveCommand.CreateFromTask(DeleteSelectedTemplateAsync);
            
        // Shows the dialog registered under this key; adding the result to the list happens
        // through `AddNewTemplate`.
        AddTemplateCommand = ReactiveCommand.CreateFromTask(
            async () =>
            {
                await ShowDialogAsync("AddTemplateChooseScaleDialog")
                    .ConfigureAwait(false);
            });
        DownloadConfigurationCommand = ReactiveCommand.Create(
            () =>
            {
                downloadConfigurationAction?.Invoke();
            });

        UploadSelectedConfigurationCommand = ReactiveCommand.CreateFromTask(UploadConfigurationToMemoryModuleAsync);
        SaveSelectedConfigurationToFileCommand = ReactiveCommand.Create(SaveConnectConfigurationToFile);

        // Null selections are filtered out, so clearing the selection leaves the previous clone in
        // `OriginTemplate`. For every non-null value, handlers are attached in `Do` before
        // `Select` clones it, and the clone then becomes the baseline.
        originTemplate = this.WhenAnyValue(x => x.SelectedTemplate)
            .Where(w => w != null)
            .Do(i =>
            {
                // A fresh selection matches its fresh clone, so it starts as unchanged.
                IsTemplateChanged = false;
                if (i is Bat2TemplateViewModel bat2TemplateViewModel)
                {
                    bat2TemplateViewModel.PropertyChanged += I_PropertyChanged;
                    bat2TemplateViewModel.Configuration.PropertyChanged += Configuration_PropertyChanged;
                    bat2TemplateViewModel.Configuration.Weighing.PropertyChanged += Weighing_PropertyChanged;
                    bat2TemplateViewModel.Configuration.Scale.PropertyChanged += Scale_PropertyChanged;
                    bat2TemplateViewModel.Configuration.Scale.Modbus.PropertyChanged +=
                        Modbus_PropertyChanged;
                    bat2TemplateViewModel.Configuration.Scale.Gsm.PropertyChanged +=
                        Gsm_PropertyChanged;
                    // Flocks present now are attached one by one, and `Flocks_CollectionChanged`
                    // attaches or detaches later additions and removals.
                    foreach (var flock in bat2TemplateViewModel.Configuration.Flocks)
                    {
                        flock.PropertyChanged += Flock_PropertyChanged;
                    }

                    bat2TemplateViewModel.Configuration.Flocks.CollectionChanged
                        += Flocks_CollectionChanged;
                }
                else if (i is Bat2ConnectTemplateViewModel bat2ConnectTemplateViewModel)
                {
                    bat2ConnectTemplateViewModel.PropertyChanged += B2ConnectVm_PropertyChanged;
                    bat2ConnectTemplateViewModel.Configuration.PropertyChanged +=
                        Configuration_PropertyChanged1;

                    bat2ConnectTemplateViewModel.Configuration.Scale.PropertyChanged += Scale_PropertyChanged1;

                    var weighingViewModel = bat2ConnectTemplateViewModel.Configuration.Weighing;
                    weighingViewModel.PropertyChanged += Weighing_PropertyChanged1;

                    // Curves and points present at selection time get property handlers. Curves or
                    // points added afterwards are noticed only through the collection-changed
                    // handlers, which run a comparison but attach nothing.
                    foreach (var curve in weighingViewModel.GrowthCurves)
                    {
                        curve.PropertyChanged += Curve_PropertyChanged1;
                        foreach (var point in curve.Points)
                        {
                            point.PropertyChanged += Point_PropertyChanged1;
                        }

                        curve.Points.CollectionChanged += Points_CollectionChanged1;
                    }

                    weighingViewModel.GrowthCurves.CollectionChanged += GrowthCurves_CollectionChanged1;

                    bat2ConnectTemplateViewModel.Configuration.GsmLte.PropertyChanged += GsmLte_PropertyChanged;
                    bat2ConnectTemplateViewModel.Configuration.Modbus.PropertyChanged += Modbus_PropertyChanged1;
                    bat2ConnectTemplateViewModel.Configuration.Ethernet.PropertyChanged += Ethernet_PropertyChanged;
                    bat2ConnectTemplateViewModel.Configuration.Wifi.PropertyChanged += Wifi_PropertyChanged;
                }
                else
                {
                    LogHost.Log(this).Error("Unsupported view model: i");
                }
            })
            .Select(s => s.Clone())
            .ToProperty(this, x => x.OriginTemplate);

        // Loading runs off the constructor's thread, and `SetData` marshals the list changes back
        // to the UI dispatcher.
        ThreadPool.QueueUserWorkItem(
            o =>
            {
                InitialLoadData();
            });
    }

    /// <summary>
    /// The handler removes itself while the message box is awaited, so a further `Navigating`
    /// raised meanwhile does not open a second prompt. It is re-added once the choice has been
    /// applied. `e.Cancel` is never set, so the navigation itself goes on.
    /// </summary>
    private async void Frame_Navigating(object? sender, NavigatingCancelEventArgs e)
    {
        if (IsTemplateChanged)
        {
            NavigationService.Frame.Navigating -= Frame_Navigating;
            var result = await DropMessageBox.ShowAsync(Resources.TemplateChangedTitle,
                Resources.TemplateChangedText).ConfigureAwait(false);
            if (result == MessageBoxResult.Yes)
            {
                await SaveTemplateChanges()
                    .ConfigureAwait(false);
            }
            else
            {
                DiscardChanges();
            }

            // Cleared after either choice, so the next navigation does not ask again.
            IsTemplateChanged = false;
            NavigationService.Frame.Navigating += Frame_Navigating;
        }
    }

    /// <summary>
    /// Keeps the flock handlers matched to the collection: Add attaches and Remove detaches, while
    /// Replace, Move and Reset are not handled.
    /// </summary>
    private void Flocks_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                foreach (FlockViewModel newItem in e.NewItems)
                {
                    newItem.PropertyChanged += Flock_PropertyChanged;
                }

                break;
            case NotifyCollectionChangedAction.Remove:
                foreach (FlockViewModel oldItem in e.OldItems)
                {
                    oldItem.PropertyChanged -= Flock_PropertyChanged;
                }

                break;
        }
    }

    /// <summary>
    /// This and the other one-line handlers below ignore which property changed: any change in the
    /// tracked tree triggers a full comparison against the clone.
    /// </summary>
    private void Flock_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        CheckForChanges();
    }

    private void Gsm_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        CheckForChanges();
    }

    private void Modbus_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        CheckForChanges();
    }

    private void Scale_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        CheckForChanges();
    }

    private void Weighing_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        CheckForChanges();
    }

    private void GrowthCurves_CollectionChanged1(object sender, NotifyCollectionChangedEventArgs e)
    {
        CheckForChanges();
    }

    private void Curve_PropertyChanged1(object? sender, PropertyChangedEventArgs e)
    {
        CheckForChanges();
    }

    private void Points_CollectionChanged1(object sender, NotifyCollectionChangedEventArgs e)
    {
        CheckForChanges();
    }

    private void Point_PropertyChanged1(object? sender, PropertyChangedEventArgs e)
    {
        CheckForChanges();
    }

    private void Configuration_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        CheckForChanges();
    }

    /// <summary>
    /// On the Bat2 template itself only firmware and type changes are compared, so other property
    /// changes, such as `UpdatedTimeStamp` being set during a save, do not set the flag.
    /// </summary>
    private void I_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName is nameof(Bat2TemplateViewModel.SelectedFirmware)
            or nameof(Bat2TemplateViewModel.SelectedType))
        {
            CheckForChanges();
        }

    }

    private void Wifi_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        CheckForChanges();
    }

    private void Ethernet_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        CheckForChanges();
    }

    private void Modbus_PropertyChanged1(object? sender, PropertyChangedEventArgs e)
    {
        CheckForChanges();
    }

    private void GsmLte_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        CheckForChanges();
    }

    private void Weighing_PropertyChanged1(object? sender, PropertyChangedEventArgs e)
    {
        CheckForChanges();
    }

    private void Scale_PropertyChanged1(object? sender, PropertyChangedEventArgs e)
    {
        CheckForChanges();
    }

    private void Configuration_PropertyChanged1(object? sender, PropertyChangedEventArgs e)
    {
        CheckForChanges();
    }

    private void B2ConnectVm_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        CheckForChanges();
    }

    /// <summary>
    /// Recomputes the flag by deep comparison with the baseline, cast to the same concrete type. A
    /// selection of any other type leaves the flag as it was.
    /// </summary>
    private void CheckForChanges()
    {
        if (SelectedTemplate is Bat2TemplateViewModel bat2t)
        {
            IsTemplateChanged = !bat2t.IsEqualTo(OriginTemplate as Bat2TemplateViewModel);
        } else if (SelectedTemplate is Bat2ConnectTemplateViewModel bat2c)
        {
            IsTemplateChanged = !bat2c.IsEqualTo(OriginTemplate as Bat2ConnectTemplateViewModel);
        }
    }

    #region Properties

    public ReadOnlyObservableCollection<IBat2Template> Templates => templates;

    /// <summary>
    /// The setter only detaches handlers; attaching is done by the `originTemplate` pipeline when
    /// the value changes.
    /// </summary>
    public IBat2Template? SelectedTemplate
    {
        get => selectedTemplate;
        set
        {
            // Selecting A and then B removes A's handlers here, and the pipeline adds B's.
            // Assigning the same reference skips the detach, and `RaiseAndSetIfChanged` then
            // raises nothing, so handlers are not attached twice. Assigning null detaches the
            // current handlers, and the pipeline ignores the null.
            if (selectedTemplate != null && !ReferenceEquals(selectedTemplate, value))
            {
                if (selectedTemplate is Bat2TemplateViewModel bat2)
                {
                    bat2.PropertyChanged -= I_PropertyChanged;
                    bat2.Configuration.PropertyChanged -= Configuration_PropertyChanged;
                    bat2.Configuration.Weighing.PropertyChanged -= Weighing_PropertyChanged;
                    bat2.Configuration.Scale.PropertyChanged -= Scale_PropertyChanged;
                    bat2.Configuration.Scale.Modbus.PropertyChanged -=
                        Modbus_PropertyChanged;
                    bat2.Configuration.Scale.Gsm.PropertyChanged -=
                        Gsm_PropertyChanged;
                    foreach (var flock in bat2.Configuration.Flocks)
                    {
                        flock.PropertyChanged -= Flock_PropertyChanged;
                    }

                    bat2.Configuration.Flocks.CollectionChanged
                        -= Flocks_CollectionChanged;
                }
                else if (selectedTemplate is Bat2ConnectTemplateViewModel bat2c)
                {
                    bat2c.PropertyChanged -= B2ConnectVm_PropertyChanged;
                    bat2c.Configuration.PropertyChanged -=
                        Configuration_PropertyChanged1;

                    bat2c.Configuration.Scale.PropertyChanged -= Scale_PropertyChanged1;

                    var weighingViewModel = bat2c.Configuration.Weighing;
                    weighingViewModel.PropertyChanged -= Weighing_PropertyChanged1;

                    foreach (var curve in weighingViewModel.GrowthCurves)
                    {
                        curve.PropertyChanged -= Curve_PropertyChanged1;
                        foreach (var point in curve.Points)
                        {
                            point.PropertyChanged -= Point_PropertyChanged1;
                        }

                        curve.Points.CollectionChanged -= Points_CollectionChanged1;
                    }

                    weighingViewModel.GrowthCurves.CollectionChanged -= GrowthCurves_CollectionChanged1;

                    bat2c.Configuration.GsmLte.PropertyChanged -= GsmLte_PropertyChanged;
                    bat2c.Configuration.Modbus.PropertyChanged -= Modbus_PropertyChanged1;
                    bat2c.Configuration.Ethernet.PropertyChanged -= Ethernet_PropertyChanged;
                    bat2c.Configuration.Wifi.PropertyChanged -= Wifi_PropertyChanged;
                }
            }

            // A change notification is raised only when the reference differs, and that
            // notification drives the `WhenAnyValue` pipeline.
            this.RaiseAndSetIfChanged(ref selectedTemplate, value);
        }
    }

    /// <summary>
    /// Null until a template has been selected.
    /// </summary>
    public IBat2Template? OriginTemplate => originTemplate.Value;

    public bool IsTemplateChanged
    {
        get => isTemplateChanged;
        set => this.RaiseAndSetIfChanged(ref isTemplateChanged, value);
    }

    #endregion

    #region Commands

    public ReactiveCommand<IBat2Template?, Unit> EditSelectedTemplateCommand { get; }
    public ReactiveCommand<Unit, Unit> SaveConfigurationChangesCommand { get; }
    public ReactiveCommand<Unit, Unit> DeleteSelectedTemplateCommand { get; }
    public ReactiveCommand<Unit, Unit> AddTemplateCommand { get; }
    public ReactiveCommand<Unit, Unit> DownloadConfigurationCommand { get; }
    public ReactiveCommand<Unit, Unit> UploadSelectedConfigurationCommand { get; }

    public ReactiveCommand<Unit, Unit> SaveSelectedConfigurationToFileCommand { get; }

    #endregion

    #region Public members

    /// <summary>
    /// Null is ignored. The add and the persist request run on the UI dispatcher, while
    /// `UpdateTemplates` writes in the background.
    /// </summary>
    public void AddNewTemplate(IBat2Template? viewModel)
    {
        if (viewModel is null)
        {
            return;
        }

        Application.Current.Dispatcher.Invoke(() =>
        {
            source.Add(viewModel);
            UpdateTemplates();
        });
    }

    #endregion

    #region Save

    /// <summary>
    /// Requires a selection, because `CheckTemplateName` dereferences it. Order: give a blank name
    /// a default, commit the flock curve edits, reselect so the pipeline re-clones the saved state
    /// as the new baseline, stamp the time, then show the flag as true for the delay before
    /// clearing it and persisting.
    /// </summary>
    private async Task SaveTemplateChanges()
    {
        CheckTemplateName();

        // The selection is captured here because it is set to null two lines below.
        var currentSelection = SelectedTemplate;
        if (SelectedTemplate is Bat2TemplateViewModel bat)
        {
            SaveCurveChanges(bat.Configuration.Flocks);
        }

        // Workaround for updating
        SelectedTemplate = null;
        SelectedTemplate = currentSelection;
        // The reselection has just reset the flag to false through the pipeline; setting it to
        // true here keeps it raised during the delay.
        IsTemplateChanged = true;

        SelectedTemplate!.UpdatedTimeStamp = DateTimeOffset.Now;
        // After `ConfigureAwait(false)` the rest of the method may run on a pool thread;
        // `UpdateTemplates` queues its own work item either way.
        await Task.Delay(SaveDelayTimeout)
            .ConfigureAwait(false);
        IsTemplateChanged = false;
        UpdateTemplates();

        LogHost.Log(this).Info($"Template: save changes for: {currentSelection?.Name}");
    }

    /// <summary>
    /// Example: with the resource prefix P and the last matching template named P3, a blank name
    /// becomes P4.
    /// </summary>
    private void CheckTemplateName()
    {
        if (string.IsNullOrWhiteSpace(SelectedTemplate!.Name))
        {
            var lastNumber = GetLastUsedNumberForUnknownTemplates();
            SelectedTemplate.Name = Resources.NoName + (++lastNumber);
        }
    }

    /// <summary>
    ///     Workaround for untranslated names for templates
    /// </summary>
    private int GetLastUsedNumberForUnknownTemplates()
    {
        // Only Bat2 templates are scanned, by `Configuration.Name`. The number kept is the one
        // from the last matching template in list order, not the largest: for P2, P7, P5 it
        // returns 5, and with no match it returns 0.
        var result = 0;
        var collection = Templates.OfType<Bat2TemplateViewModel>();
        var lowName = Resources.NoName;
        foreach (var template in collection)
        {
            var name = template.Configuration.Name;
            if (name != null && name.StartsWith(lowName,StringComparison.InvariantCulture))
            {

                // The suffix starts right after the prefix, so a name equal to the prefix gives an
                // empty string, `TryParse` fails, and that name is skipped.
                if (int.TryParse(name[lowName.Length..], out var parse))
                {
                    result = parse;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Replaces the edited instance in `source` with a clone of the baseline and clears the
    /// selection, so the edits are dropped. Does nothing when there is no selection or the
    /// selection is not in `source`.
    /// </summary>
    private void DiscardChanges()
    {
        if (selectedTemplate == null)
        {
            return;
        }

        var index = source.IndexOf(selectedTemplate);
        if (index >= 0)
        {
            // A new clone keeps the list item and the baseline as separate objects, so editing the
            // restored item later cannot change the baseline it is compared against.
            source[index] = OriginTemplate!.Clone();
            SelectedTemplate = null;
        }
    }

    /// <summary>
    /// Only flocks that report `IsCurveChanged` commit their curve changes.
    /// </summary>
    private static void SaveCurveChanges(IEnumerable<FlockViewModel> flocks)
    {
        foreach (var flock in flocks)
        {
            if (flock.IsCurveChanged)
            {
                flock.SaveCurveChanges();
            }
        }
    }
    #endregion

    #region Delete

    /// <summary>
    /// Returns at once with no selection. Only a Yes answer deletes; the removal, clearing the
    /// selection, navigating back and persisting all happen in one dispatcher call.
    /// </summary>
    private async Task DeleteSelectedTemplateAsync()
    {
        if (SelectedTemplate is null)
        {
            return;
        }

        var result = await DropMessageBox.ShowAsync(Resources.DeleteTemplate,
            Resources.DeleteTemplateConfirm,
            new MessageBoxSettings { UseCancelCommand = true }).ConfigureAwait(false);
        if (result == MessageBoxResult.Yes)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                source.Remove(SelectedTemplate);
                // The log line reads the name before the selection is cleared on the next line.
                LogHost.Log(this).Info($"Template: delete {SelectedTemplate!.Name}");
                SelectedTemplate = null;
                NavigateBack();
                UpdateTemplates();
            });
        }
    }

    #endregion

    #region Upload

    /// <summary>
    /// Only Bat2 templates can be uploaded; any other type, or no selection, is only logged. The
    /// `FlashManager` is disposed when the method exits, including after the early return.
    /// </summary>
    private async Task UploadConfigurationToMemoryModuleAsync()
    {
        if (SelectedTemplate is Bat2TemplateViewModel template)
        {
            LogHost.Log(this).Debug($"Template: {SelectedTemplate.Name}; upload to memory module: starts");

            using FlashManager flashManager = new();

            // With no module present, an OK-only message is shown and nothing is written.
            if (!flashManager.IsModulePresent())
            {
                LogHost.Log(this).Debug("Memory module is not connected!");

                var ms = new MessageBoxSettings
                {
                    ShowNoCommand = false,
                    UseCancelCommand = true,
                    YesButtonText = Resources.Ok
                };
                await DropMessageBox.ShowAsync(Resources.MemoryModuleNotConnectedTitle,
                    Resources.MemoryModuleNotConnectedText,
                    ms)
                    .ConfigureAwait(false);

                return;
            }

            // Maps the configuration view model to its model, then writes it; the returned flag
            // picks the success or failure text below.
            var uploaded = flashManager.WriteConfigSection(template.Configuration.MapFrom());

            LogHost.Log(this).Info($"Template: {SelectedTemplate.Name}; upload to memory module: finished");

            var mss = new MessageBoxSettings
            {
                ShowNoCommand = false,
                UseCancelCommand = true,
                YesButtonText = Resources.Ok
            };
            await DropMessageBox.ShowAsync(Resources.UploadConfiguration,
                uploaded ? Resources.UploadConfigurationOk : Resources.UploadConfigurationFail,
                mss)
                .ConfigureAwait(false);
        }
        else
        {
            LogHost.Log(this).Error($"Template: {SelectedTemplate?.Name} is not appropriate type - Bat2TemplateViewModel. Cannot upload to memory module");
        }
    }

    #endregion

    #region Data Context

    /// <summary>
    /// Runs on a pool thread and loads both repositories before handing the results to `SetData`.
    /// </summary>
    private void InitialLoadData()
    {
        IEnumerable<Repository.Models.Bat2.Template>? models = DataContext.Templates.Load();
        IEnumerable<Repository.Models.Bat2Connect.Template>? bat2ConnectModels = DataContext.Bat2ConnectTemplates.Load();
        SetData(models,bat2ConnectModels);
    }

    /// <summary>
    /// Mapping runs on the calling thread and the list changes on the UI dispatcher. Null or empty
    /// inputs are skipped, and Bat2 templates are added before Bat2Connect ones, which sets their
    /// order in the list.
    /// </summary>
    private void SetData(IEnumerable<Repository.Models.Bat2.Template>? models, IEnumerable<Repository.Models.Bat2Connect.Template>? bat2ConnectModels)
    {
        IEnumerable<Bat2TemplateViewModel>? viewModels = models?.MapTo();
        IEnumerable<Bat2ConnectTemplateViewModel>? b2ConnectViewModels = bat2ConnectModels?.MapTo();
        Application.Current.Dispatcher.Invoke(() =>
        {
            if (viewModels != null && viewModels.Any())
            {
                source.AddRange(viewModels);
            }

            if (b2ConnectViewModels != null && b2ConnectViewModels.Any())
            {
                source.AddRange(b2ConnectViewModels);
            }
        });
    }

    /// <summary>
    /// Each call writes the complete set of both kinds from `source`, not just the changed
    /// template, on a pool thread, saving Bat2 first and then Bat2Connect.
    /// </summary>
    public void UpdateTemplates()
    {
        ThreadPool.QueueUserWorkItem(
            o =>
            {
                DataContext.Templates.Save(GetBat2Data());
                DataContext.Bat2ConnectTemplates.Save(GetBat2ConnectData());
            });
    }

    private IEnumerable<Repository.Models.Bat2.Template> GetBat2Data()
    {
        return source.OfType<Bat2TemplateViewModel>().MapFrom();
    }
    private IEnumerable<Repository.Models.Bat2Connect.Template> GetBat2ConnectData()
    {
        return source.OfType<Bat2ConnectTemplateViewModel>().MapFrom();
    }
    #endregion

    #region Save to file
    /// <summary>
    /// Only a selected Bat2Connect template is exported; anything else returns silently. A
    /// cancelled dialog returns after a debug log, and a failed serialization or write is logged
    /// and not rethrown.
    /// </summary>
    private void SaveConnectConfigurationToFile()
    {
        if (SelectedTemplate == null || SelectedTemplate is not Bat2ConnectTemplateViewModel b2cModel)
        {
            return;
        }

        LogHost.Log(this).Info($"{nameof(SaveConnectConfigurationToFile)} - start");
        // The dialog suggests the template name with a prefix; a template named Barn is offered as
        // settings-Barn with the .b2s extension.
        SaveFileDialog saveFileDialog = new()
        {
            Filter = $"{Resources.Bat2Configuration} (*.b2s)|*.b2s",
            FileName = $"{"settings-"}{SelectedTemplate.Name}"
        };
        if (saveFileDialog.ShowDialog() != true)
        {
            LogHost.Log(this).Debug("Save file dialog was aborted.");
            return;
        }

        LogHost.Log(this).Debug($"Select file: {saveFileDialog.FileName}");
        try
        {
            // Enums are written by name, doubles go through `DoubleFormatConverter`, and the
            // output is one line with no indentation.
            string json = JsonConvert.SerializeObject(
                b2cModel.Configuration.MapFrom(),
                Formatting.None,
                new StringEnumConverter(),
                new DoubleFormatConverter()
            );
            File.WriteAllText(saveFileDialog.FileName, json);

            LogHost.Log(this).Info($"{nameof(SaveConnectConfigurationToFile)}: {b2cModel.Name} - done");
        }
        catch (Exception exception)
        {
            LogHost.Log(this).Error(exception,$"{nameof(SaveConnectConfigurationToFile)} exception!");
        }
    }
    #endregion
}
/// <summary>
/// A write-only converter that applies only to `double` values; because `CanRead` is false,
/// Newtonsoft reads doubles in its usual way.
/// </summary>
internal class DoubleFormatConverter : JsonConverter
{
    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof(double);
    }

    /// <summary>
    /// Invariant formatting always uses a dot as the decimal separator: 3.14159 becomes 3.14 and 2
    /// becomes 2.00. The text is written raw, so it appears as an unquoted number.
    /// </summary>
    public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
    {
        // Erzwinge das Format mit 2 Dezimalstellen
        writer.WriteRawValue(FormattableString.Invariant($"{value:0.00}"));
    }

    public override bool CanRead => false;
    public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
    {
        // Not called during deserialization, because `CanRead` returns false.
        throw new NotSupportedException();
    }
}
