/*
 * Brings configurations into the template list from three sources: a memory module read through
 * FlashManager, non-empty .b2s JSON files found in drive root folders, and a .b2s file the user
 * picks by hand. The module path stores the mapped result in the configuration field, asks whether
 * to create or update a template, and opens a named dialog. The create and update commands bound
 * to that dialog later copy the field into templatesVm. DownloadConfigurationAsync scans drives
 * for up to two seconds and preselects the first file, and the Bat2Connect commands deserialize
 * the selected file into a new template. DownloadTemplateName drives HasErrors, which GetErrors
 * reports through INotifyDataErrorInfo.
 */
namespace Syvilin.Bat.Drop.ViewModels.Template.Download
{
    using System;
    using System.Collections;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Reactive;
    using System.Reactive.Linq;
    using System.Reactive.Subjects;
    using System.Threading;
    using System.Threading.Tasks;
    using Bat2.Module.Connection;
    using Microsoft.Win32;
    using Newtonsoft.Json;
    using ReactiveUI;
    using Repository.Models.Bat2Connect;
    using Repository.Models.Enums;
    using Splat;
    using Syvilin.Bat.Drop.Extensions;
    using Syvilin.Bat.Drop.Repository.Models;
    using Syvilin.Bat.Drop.ViewModels.Helpers;
    using Syvilin.Bat.Drop.ViewModels.Template.Bat2Connect;

    public class DownloadConfigurationViewModel : BaseViewModel, INotifyDataErrorInfo
    {
        /// <summary>
        /// Milliseconds the caller of GetBat2ConnectSettings waits before it cancels and returns
        /// whatever files were collected by then.
        /// </summary>
        private const int SearchOverHardDriveTimeout = 2000;

        /// <summary>
        /// Used as the drive search pattern and the open-file filter, and stripped from file names
        /// by ParseConfigurationName.
        /// </summary>
        private const string Bat2ConnectConfigurationFileSuffix = ".b2s";

        private readonly TemplatesViewModel templatesVm;

        private string downloadTemplateName;

        /// <summary>
        /// Set only by DownloadMemoryModuleConfigurationAsync; the create and update commands
        /// return early while it is still null.
        /// </summary>
        private Bat2ConfigurationViewModel configuration;

        private FileInfo selectedBat2ConnectConfiguration;

        public DownloadConfigurationViewModel(TemplatesViewModel templatesVm)
        {
            this.templatesVm = templatesVm ?? throw new ArgumentNullException(nameof(templatesVm));
            // WhenAnyValue also emits the current value on subscription, so a fresh instance with
            // a null name starts with HasErrors true.
            this.WhenAnyValue(x => x.DownloadTemplateName).Subscribe(i =>
            {
                this.HasErrors = string.IsNullOrWhiteSpace(i);
            });

            this.CreateNewTemplateCommand = ReactiveCommand.CreateFromTask(this.CreateNewConfigurationAsync);
            this.UpdateExistingTemplateCommand = ReactiveCommand.CreateFromTask(this.UpdateExistingConfigurationAsync);
            this.DownloadMemoryModuleCommand = ReactiveCommand.CreateFromTask(this.DownloadMemoryModuleConfigurationAsync);

            this.ManualSelectBat2ConnectCommand = ReactiveCommand.CreateFromTask(this.ManualSelectBat2ConnectAsync);

            this.Bat2ConnectCreateConfigurationCommand = ReactiveCommand.CreateFromTask(this.CreateBat2ConnectConfigurationAsync);
        }

        /// <summary>
        /// Raised only by CreateNewConfigurationAsync when the name is blank.
        /// </summary>
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public ReactiveCommand<Unit, Unit> CreateNewTemplateCommand { get; }

        public ReactiveCommand<Unit, Unit> UpdateExistingTemplateCommand { get; }

        public ReactiveCommand<Unit, Unit> DownloadMemoryModuleCommand { get; }

        public ReactiveCommand<Unit, Unit> ManualSelectBat2ConnectCommand { get; }

        public ReactiveCommand<Unit, Unit> Bat2ConnectCreateConfigurationCommand { get; }

        public string DownloadTemplateName
        {
            get => this.downloadTemplateName;
            set => this.RaiseAndSetIfChanged(ref this.downloadTemplateName, value);
        }

        /// <summary>
        /// Reads the names from templatesVm on every access, so the list reflects templates added
        /// after the dialog opened.
        /// </summary>
        public IEnumerable<string> ExistingTemplatesNames => this.templatesVm.Templates.Select(s => s.Name);

        /// <summary>
        /// A plain auto-property, so changing it raises no PropertyChanged; bindings learn about
        /// the error through ErrorsChanged.
        /// </summary>
        public bool HasErrors { get; set; }

        /// <summary>
        /// The private setter raises no notification, so DownloadConfigurationAsync raises
        /// PropertyChanged by name after filling the list.
        /// </summary>
        public IEnumerable<FileInfo> Bat2ConnectConfigurations { get; private set; }

        public FileInfo SelectedBat2ConnectConfiguration
        {
            get => this.selectedBat2ConnectConfiguration;
            set => this.RaiseAndSetIfChanged(ref this.selectedBat2ConnectConfiguration, value);
        }

        public async Task DownloadMemoryModuleConfigurationAsync()
        {
            // flashManager is disposed on every exit path, including each of the early returns
            // below.
            using var flashManager = new FlashManager();
            if (!await IsMemoryModuleConnectedAsync(flashManager).ConfigureAwait(true))
            {
                return;
            }

            // A null section means the read failed: the user gets an OK box, and the configuration
            // field keeps its earlier value.
            var section = flashManager.ReadConfigSection();
            if (section == null)
            {
                await DropMessageBox.ShowAsync(
                    Syvilin.Bat.Drop.Properties.Resources.DownloadFail,
                    Syvilin.Bat.Drop.Properties.Resources.DownloadMemoryModuleFailDescription,
                    new MessageBoxSettings { UseCancelCommand = true, ShowNoCommand = false, YesButtonText = Syvilin.Bat.Drop.Properties.Resources.Ok }).ConfigureAwait(true);

                return;
            }

            this.configuration = section.Config.MapTo(section.Flocks);

            // When the type reads as NoModule, the user picks one in a box that receives the
            // mapped firmware version. A NoModule answer aborts, but the field stays set to the
            // read data.
            if (this.configuration.Type == HardwareVersion.NoModule)
            {
                var newType = await SelectHwTypeMessageBox.ShowAsync(this.configuration.FirmwareVersion.MapVersion()).ConfigureAwait(true);
                if (newType == HardwareVersion.NoModule)
                {
                    return;
                }

                this.configuration.Type = newType;
            }

            // The update button is enabled only when at least one template exists to update.
            var showNo = this.templatesVm.Templates.Any();
            var result = await DropMessageBox.ShowAsync(
                            Syvilin.Bat.Drop.Properties.Resources.WhatToDoWithDownloadedData,
                            string.Empty,
                            new MessageBoxSettings
                            {
                                UseCancelCommand = true,
                                ShowNoCommand = true,
                                YesButtonText = Syvilin.Bat.Drop.Properties.Resources.CreateNewTemplate,
                                NoButtonText = Syvilin.Bat.Drop.Properties.Resources.UpdateTemplate,
                                ShowCancelCommand = false,
                                IsNoButtonEnabled = showNo,
                                ContentWidth = 380,
                            }).ConfigureAwait(true);

            // A None result returns without opening a dialog; otherwise Yes selects create and any
            // other result selects update.
            if (result == MessageBoxResult.None)
            {
                return;
            }

            await this.WhatToDoWithDownloadedConfiguraitonAsync(result == MessageBoxResult.Yes).ConfigureAwait(true);
        }

        /// <summary>
        /// Returns the NameEmpty message only for DownloadTemplateName while HasErrors is true; any
        /// other property name, or a null or empty one, gets null.
        /// </summary>
        public IEnumerable GetErrors(string propertyName)
        {
            if (!string.IsNullOrEmpty(propertyName) && (this.HasErrors && propertyName == nameof(this.DownloadTemplateName)))
            {
                return new List<string> { Syvilin.Bat.Drop.Properties.Resources.NameEmpty };
            }

            return null;
        }

        /// <summary>
        /// Task.Run keeps the blocking drive scan off the calling thread. The awaited task
        /// completes only after the dialog task completes, and then the list and the selection are
        /// announced again.
        /// </summary>
        public async Task DownloadConfigurationAsync()
        {
            await Task.Run(async () =>
            {
                this.Bat2ConnectConfigurations = this.GetBat2ConnectSettings();
                this.SelectedBat2ConnectConfiguration = this.Bat2ConnectConfigurations.FirstOrDefault();
                await ShowDialogAsync("SelectTemplateForDownloadDialog").ConfigureAwait(true);
                this.RaisePropertyChanged("Bat2ConnectConfigurations");
            });
            this.RaisePropertyChanged("Bat2ConnectConfigurations");
            this.RaisePropertyChanged("SelectedBat2ConnectConfiguration");
        }

        /// <summary>
        /// Shows an OK box and returns false when IsModulePresent is false; otherwise it returns
        /// true without any dialog.
        /// </summary>
        private static async Task<bool> IsMemoryModuleConnectedAsync(FlashManager flashManager)
        {
            if (!flashManager.IsModulePresent())
            {
                await DropMessageBox.ShowAsync(
                    Syvilin.Bat.Drop.Properties.Resources.MemoryModuleNotConnectedTitle,
                    Syvilin.Bat.Drop.Properties.Resources.MemoryModuleNotConnectedText,
                    new MessageBoxSettings { ShowNoCommand = false, UseCancelCommand = true, YesButtonText = Syvilin.Bat.Drop.Properties.Resources.Ok }).ConfigureAwait(false);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Create prefills the configuration's own name. Update instead preselects the existing
        /// template with that name, or the first template if none matches. Example: a configuration
        /// named "A" with templates "B" and "A" preselects "A"; with only "B" it preselects "B".
        /// </summary>
        private async Task WhatToDoWithDownloadedConfiguraitonAsync(bool createNewTemplate)
        {
            this.DownloadTemplateName = this.configuration.Name;
            var templateId = "CreateTemplateDialog";
            if (!createNewTemplate)
            {
                this.DownloadTemplateName = this.ExistingTemplatesNames.FirstOrDefault(f => f == this.configuration.Name) ?? this.ExistingTemplatesNames.FirstOrDefault();
                templateId = "UpdateTemplateDialog";
            }

            await ShowDialogAsync(templateId).ConfigureAwait(true);
        }

        /// <summary>
        /// With no downloaded configuration the dialog is closed. With a blank name, ErrorsChanged
        /// is raised and the dialog stays open so a name can be typed.
        /// </summary>
        private async Task CreateNewConfigurationAsync()
        {
            this.Log().Debug($"Template: create new configuration: starts");
            if (this.configuration == null)
            {
                this.Log().Debug("Downloaded configuration is null!");
                await CloseLastDialogAsync().ConfigureAwait(true);
                return;
            }

            if (string.IsNullOrWhiteSpace(this.DownloadTemplateName))
            {
                this.Log().Debug("Downloaded configuration: name for configuration is empty!");
                this.ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(nameof(this.DownloadTemplateName)));
                return;
            }

            // One timestamp is used for both fields, so a new template starts with equal created
            // and updated times.
            var time = DateTimeOffset.Now;
            var template = new Bat2TemplateViewModel
            {
                Configuration = this.configuration.DeepClone(),
                CreatedTimeStamp = time,
                UpdatedTimeStamp = time,
                SelectedFirmware = this.configuration.FirmwareVersion.MapVersion(),
                SelectedType = this.configuration.Type.MapDeviceType(),
            };

            // The name is set on the clone after the initializer, so the configuration field keeps
            // its downloaded name.
            template.Configuration.Name = this.DownloadTemplateName;
            this.templatesVm.AddNewTemplate(template);
            this.Log().Info("Template: create new configuration finished: " + this.DownloadTemplateName);
            await CloseLastDialogAsync().ConfigureAwait(true);
        }

        /// <summary>
        /// Matches the target by exact name among Bat2TemplateViewModel entries only. When no
        /// configuration was downloaded or no name matches, it returns and leaves the dialog open.
        /// </summary>
        private async Task UpdateExistingConfigurationAsync()
        {
            this.Log().Debug($"Template: update configuration: starts");
            if (this.configuration == null)
            {
                this.Log().Debug("Downloaded configuration is null!");
                return;
            }

            var update = this.templatesVm.Templates.OfType<Bat2TemplateViewModel>().FirstOrDefault(f => f.Name == this.DownloadTemplateName);
            if (update == null)
            {
                this.Log().Debug("Downloaded configuration: name for configuration is empty!");
                return;
            }

            // Replaces the whole configuration with a fresh clone but keeps CreatedTimeStamp;
            // UpdateTemplates is called only after every field is set.
            update.Configuration = this.configuration.DeepClone();
            update.Configuration.Name = this.DownloadTemplateName;
            update.UpdatedTimeStamp = DateTimeOffset.Now;
            update.SelectedFirmware = this.configuration.FirmwareVersion.MapVersion();
            update.SelectedType = this.configuration.Type.MapDeviceType();

            this.templatesVm.UpdateTemplates();
            this.Log().Info("Template: update configuration finished: " + this.DownloadTemplateName);
            await CloseLastDialogAsync().ConfigureAwait(true);
        }

        /// <summary>
        /// A pool thread lists the root folder of each ready drive in parallel, without subfolders,
        /// and adds matching files to a thread-safe bag. The calling thread waits at most
        /// SearchOverHardDriveTimeout, then cancels and returns the bag. If the scan is slower, the
        /// bag holds only what was found so far.
        /// </summary>
        private ConcurrentBag<FileInfo> GetBat2ConnectSettings()
        {
            var drivers = DriveInfo.GetDrives();
            var files = new ConcurrentBag<FileInfo>();
            if (drivers == null)
            {
                return files;
            }

            var cancelToken = new CancellationTokenSource();
            var waitHandler = new AutoResetEvent(false);

            try
            {
                ThreadPool.QueueUserWorkItem(async o =>
                {
                    var result = Parallel.ForEach(drivers, driveInfo =>
                    {
                        try
                        {
                            // Cancellation is checked only before a drive starts, so a drive
                            // already being listed runs to completion.
                            if (cancelToken.IsCancellationRequested || !driveInfo.IsReady)
                            {
                                return;
                            }

                            var bat2Files = driveInfo.RootDirectory.GetFiles($"*{Bat2ConnectConfigurationFileSuffix}", SearchOption.TopDirectoryOnly);
                            if (bat2Files == null || bat2Files.Length == 0)
                            {
                                return;
                            }

                            foreach (var bat2File in bat2Files)
                            {
                                // Zero-byte files are left out of the result.
                                if (bat2File.Length == 0)
                                {
                                    continue;
                                }

                                files.Add(bat2File);
                            }
                        }
                        catch (Exception e)
                        {
                            // A drive that throws is logged and skipped, and the other drives go
                            // on.
                            this.Log().Warn(e, "Read BAT2 Connect drives info exception.");
                        }
                    });

                    // Parallel.ForEach blocks until every drive is handled, so this loop normally
                    // sees IsCompleted on its first pass and signals the waiting caller.
                    while (true)
                    {
                        if (cancelToken.IsCancellationRequested)
                        {
                            return;
                        }

                        if (result.IsCompleted)
                        {
                            try
                            {
                                cancelToken?.Cancel();
                                waitHandler?.Set();
                            }
                            catch (ObjectDisposedException)
                            {
                                // The caller has already stopped waiting and released both objects.
                            }

                            return;
                        }

                        await Task.Delay(200);
                    }
                });

                // Continues after the signal or after 2000 ms, whichever comes first; the Cancel
                // that follows stops drives that have not started yet.
                waitHandler.WaitOne(DownloadConfigurationViewModel.SearchOverHardDriveTimeout);
                cancelToken.Cancel();
                cancelToken.Dispose();
                return files;
            }
            finally
            {
                waitHandler?.Dispose();
            }
        }

        /// <summary>
        /// A cancelled dialog returns with nothing changed. A chosen file becomes the selection and
        /// is imported immediately through the same method the Bat2Connect create command uses.
        /// </summary>
        private async Task ManualSelectBat2ConnectAsync()
        {
            var openFileDialog = new OpenFileDialog
            {
                Filter = $"Configuration (*{Bat2ConnectConfigurationFileSuffix})|*{Bat2ConnectConfigurationFileSuffix}",
                Title = Syvilin.Bat.Drop.Properties.Resources.SelectBat2ConnectConfiguration,
            };

            if (openFileDialog.ShowDialog() != true)
            {
                return;
            }

            this.Log().Info($"Manually selected Bat2 Connect configuration: {openFileDialog.FileName}");
            var newSelectedConfiguration = new FileInfo(openFileDialog.FileName);
            this.SelectedBat2ConnectConfiguration = newSelectedConfiguration;
            await this.CreateBat2ConnectConfigurationAsync();
        }

        private async Task CreateBat2ConnectConfigurationAsync()
        {
            if (this.SelectedBat2ConnectConfiguration == null)
            {
                this.Log().Debug("CreateBat2ConnectConfiguration: no configuration selected.");
                return;
            }

            this.Log().Info($"CreateBat2ConnectConfiguration for: {this.SelectedBat2ConnectConfiguration.FullName}");
            // Reads the whole file as JSON into the repository Configuration model. Each missing
            // section is then filled with an empty one, so the later mapping sees no null section.
            var config = JsonConvert.DeserializeObject<Repository.Models.Bat2Connect.Configuration>(File.ReadAllText(this.SelectedBat2ConnectConfiguration.FullName));
            config.Weighing ??= new Weighing();
            config.GsmLte ??= new GsmLte();
            config.Scale ??= new Scale();
            config.Modbus ??= new Modbus();
            config.Ethernet ??= new Ethernet();
            config.Wifi ??= new Wifi();
            var timeStamp = DateTime.Now;
            // The template name comes from the file name, and FirmwareVersion is fixed to None for
            // file imports.
            var template = new Template
            {
                Configuration = config,
                Name = ParseConfigurationName(this.SelectedBat2ConnectConfiguration.Name),
                FirmwareVersion = Bat2ConnectVersion.None,
                CreatedTimeStamp = timeStamp,
                UpdatedTimeStamp = timeStamp,
            };

            this.Log().Debug($"CreateBat2ConnectConfiguration - name: {template.Name}");
            var vm = template.MapTo();
            this.templatesVm.AddNewTemplate(vm);
            this.Log().Info($"CreateBat2ConnectConfiguration DONE");
            await CloseLastDialogAsync().ConfigureAwait(true);
        }

        /// <summary>
        /// Removes every ".b2s" occurrence and keeps the text after the last hyphen. Example:
        /// "ab-cd.b2s" becomes "ab-cd" and then "cd"; a name without a hyphen is returned whole,
        /// and a blank name gives an empty string.
        /// </summary>
        private static string ParseConfigurationName(string configName)
        {
            if (string.IsNullOrWhiteSpace(configName))
            {
                return string.Empty;
            }

            var result = configName.Replace(DownloadConfigurationViewModel.Bat2ConnectConfigurationFileSuffix, string.Empty);
            var split = result.Split('-');
            return split.Length > 0 ? split[split.Length - 1] : result;
        }
    }
}
