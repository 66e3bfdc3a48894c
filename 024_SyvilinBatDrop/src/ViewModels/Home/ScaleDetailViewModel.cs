/*
 * Backs the detail page for the device currently selected on the home view model. It captures that
 * device once, at construction, and exposes four commands for it. Copying clones the device
 * configuration into a new template with a non-clashing name, and asks for a hardware type when
 * the configuration has none. Deleting asks for confirmation, then removes the device, clears the
 * selection and navigates back. Exporting opens a dialog only when statistics exist, and
 * downloading delegates to the action supplied by the caller.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using System.Windows.Threading;
using Splat;
using Syvilin.Bat.Drop.Extensions;
using Syvilin.Bat.Drop.Properties;
using Syvilin.Bat.Drop.Repository.Models.Enums;
using Syvilin.Bat.Drop.ViewModels.Template;
using ReactiveUI;

namespace Syvilin.Bat.Drop.ViewModels.Home;

public class ScaleDetailViewModel : BaseViewModel
{
    private readonly TemplatesViewModel templatesVm;
    private readonly HomeViewModel homeVm;

    public ScaleDetailViewModel(TemplatesViewModel templatesVm, HomeViewModel homeVm, Action downloadDataAction)
    {
        this.templatesVm = templatesVm ?? throw new ArgumentNullException(nameof(templatesVm));
        this.homeVm = homeVm ?? throw new ArgumentNullException(nameof(homeVm));

        // The device is fixed here, so later changes to homeVm.SelectedDevice do not change which
        // device this view model shows.
        Scale = homeVm.SelectedDevice ?? throw new InvalidOperationException(Resources.ExceptionDeviceNotSet);

        CopyScaleConfigurationToTemplatesCommand = ReactiveCommand.CreateFromTask(CopyConfigurationToTemplatesAsync);
        DeleteSelectedDeviceCommand = ReactiveCommand.CreateFromTask(DeleteSelectedDeviceAsync);
        // A null downloadDataAction makes this command do nothing rather than throw.
        DownloadDataForSelectedDeviceCommand = ReactiveCommand.Create(() => { downloadDataAction?.Invoke(); });
        ExportStatisticsCommand = ReactiveCommand.CreateFromTask(ExportStatisticsAsync);
    }

    public Bat2DeviceViewModel Scale { get; }

    public ReactiveCommand<Unit, Unit> CopyScaleConfigurationToTemplatesCommand { get; }
    public ReactiveCommand<Unit, Unit> DeleteSelectedDeviceCommand { get; }
    public ReactiveCommand<Unit, Unit> DownloadDataForSelectedDeviceCommand { get; }

    public ReactiveCommand<Unit, Unit> ExportStatisticsCommand { get; }

    private async Task ExportStatisticsAsync()
    {
        if (Scale.Statistics.Any() == false)
        {
            // With no statistics, only an OK notice is shown and the export dialog is never
            // opened.
            await DropMessageBox.ShowAsync(Resources.NoData, Resources.NoDataForExport, new MessageBoxSettings {ShowNoCommand = false, YesButtonText = Resources.Ok, UseCancelCommand=true}).ConfigureAwait(false);
            return;
        }

        await ShowDialogAsync(nameof(Views.Home.ExportStatisticsDialog)).ConfigureAwait(false);
    }


    private async Task CopyConfigurationToTemplatesAsync()
    {
        var now = DateTimeOffset.Now;
        // The unique name is chosen before the clone is built and is then written onto the clone,
        // so the device's own configuration keeps its name.
        var newName = GetUniqueName(Scale.Configuration.Name);
        
        var copyTemplate = new Bat2TemplateViewModel
        {
            Configuration = Scale.Configuration.DeepClone(),
            CreatedTimeStamp = now,
            UpdatedTimeStamp = now,
            SelectedFirmware = Scale.Configuration.FirmwareVersion.MapVersion(),
            SelectedType = Scale.Configuration.Type.MapDeviceType()
        };
        
        copyTemplate.Configuration.Name = newName;
        
        if (copyTemplate.Configuration.Type == HardwareVersion.NoModule)
        {
            // ConfigureAwait(true) resumes on the captured context, so the template is added from
            // the same context that started the command.
            var selected = await SelectHwTypeMessageBox.ShowAsync(copyTemplate.Configuration.FirmwareVersion.MapVersion()).ConfigureAwait(true);
            // Getting NoModule back from the dialog means no type was chosen, and the copy is
            // dropped without adding a template.
            if (selected == HardwareVersion.NoModule)
            {
                return;
            }
            
            copyTemplate.SelectedType = selected.MapDeviceType();
            copyTemplate.Configuration.Type = selected;
        }
        
        templatesVm.AddNewTemplate(copyTemplate);
        this.Log().Info($"Device configuration was copied to templates under name: {newName}");
        await DropMessageBox.ShowAsync(string.Format(CultureInfo.InvariantCulture, Resources.CopyConfigurationToTemplates, newName), string.Empty, new MessageBoxSettings {UseCancelCommand=true, ShowNoCommand = false, YesButtonText = Resources.Ok}).ConfigureAwait(true);
    }

    private string GetUniqueName(string name)
    {
        // Matching is by prefix, so for "Scale" the names "Scale-3" and "ScaleB-7" both count as
        // taken.
        var alreadyExist = templatesVm.Templates.Select(s => s.Name).Where(w => w.StartsWith(name, StringComparison.InvariantCulture));
        var materializedAlreadyExist = alreadyExist as string[] ?? alreadyExist.ToArray();
        
        if (!materializedAlreadyExist.Any())
        {
            return name;
        }
        
        // Seeding with 1 keeps Max valid and makes the first copy "-2". Example: the existing
        // names "Scale" and "Scale-3" give {1,3}, so the result is "Scale-4".
        var usedNumbers = new List<int> { 1 };

        foreach (var exists in materializedAlreadyExist)
        {
            var lastDashIndex = exists.LastIndexOf('-');
            // Names with no dash, a leading dash or a trailing dash have no number to parse and
            // are skipped.
            if (lastDashIndex <= 0 || lastDashIndex == exists.Length - 1)
            {
                continue;
            }

            if (int.TryParse(exists[(lastDashIndex + 1)..], out var parsedNumber) && !usedNumbers.Contains(parsedNumber))
            {
                usedNumbers.Add(parsedNumber);
            }
        }

        return $"{name}-{usedNumbers.Max()+1}";
    }
    
    private async Task DeleteSelectedDeviceAsync()
    {
        if (Scale == null)
        {
            return;
        }
        
        if (await DropMessageBox.ShowAsync(Resources.DeleteScale, Resources.DeleteScaleText, new MessageBoxSettings{ UseCancelCommand = true }).ConfigureAwait(false) == MessageBoxResult.Yes)
        {
            // The confirmation was awaited with ConfigureAwait(false), so the code may resume off
            // the UI thread. Dispatcher.Invoke runs the deletion, the clearing of the selection
            // and the navigation on the UI thread, in that order.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                homeVm.DeleteDevice(Scale);
                homeVm.SelectedDevice = null;
                NavigateBack();
            });
        }
    }
}
