/*
 * Collects a name for a new Bat2 template and reuses the firmware, device type and configuration
 * pipeline inherited from Bat2TypeViewModel. The constructor calls ClearSettings to give the
 * dialog a fresh configuration and v16x firmware before the create command exists.
 * CreateTemplateAsync rejects blank names through HasErrors, ErrorsChanged and GetErrors.
 * Otherwise it writes the name into the configuration, adds a template and closes the dialog.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reactive;
using ReactiveUI;
using Splat;
using Syvilin.Bat.Drop.Properties;
using Syvilin.Bat.Drop.ViewModels.Helpers;

namespace Syvilin.Bat.Drop.ViewModels.Template;

public class AddTemplateDialogViewModel : Bat2TypeViewModel, INotifyDataErrorInfo
{
    private readonly TemplatesViewModel templatesVm;
    private string newTemplateName;

    public AddTemplateDialogViewModel(TemplatesViewModel templatesVm)
    {
        this.templatesVm = templatesVm ?? throw new ArgumentNullException(nameof(templatesVm));

        ClearSettings();

        CreateTemplateCommand = ReactiveCommand.CreateFromTask(CreateTemplateAsync);
    }

    public string NewTemplateName
    {
        get
        {
            return newTemplateName;
        }
        set
        {
            this.RaiseAndSetIfChanged(ref newTemplateName, value);
        }
    }

    public ReactiveCommand<Unit, Unit> CreateTemplateCommand { get; }

    public bool HasErrors { get; set; }

    public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

    public void ClearSettings()
    {
        // Configuration is assigned before SelectedFirmware so the inherited firmware pipeline
        // finds it non-null and writes version 1.60 into it for v16x.
        Configuration = new Bat2ConfigurationViewModel();
        SelectedFirmware = Bat2.Module.Model.Enums.ConfigVersion.v16x;
    }

    /// <inheritdoc />
    public IEnumerable GetErrors(string propertyName)
    {
        if (!string.IsNullOrEmpty(propertyName))
        {
            if (HasErrors && propertyName.Equals(nameof(NewTemplateName)))
            {
                return new List<string> { Resources.NameEmpty };
            }
        }

        return null;
    }

    private async Task CreateTemplateAsync()
    {
        this.Log().Debug("Create new template (manual): starts");

        if (string.IsNullOrWhiteSpace(NewTemplateName))
        {
            this.Log().Debug("Create new template (manual): Name is empty!");
            HasErrors = true;
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(nameof(NewTemplateName)));
            return;
        }

        HasErrors = false;

        var now = DateTimeOffset.Now;
        // The name is stored on the configuration, and the template's Name property reads it back
        // from there.
        Configuration.Name = NewTemplateName;
        // The template receives the dialog's own configuration object, not a copy. Configuration
        // comes first in the initializer so that the later firmware and type assignments update
        // it.
        templatesVm.AddNewTemplate(new Bat2TemplateViewModel
        {
            Configuration = Configuration,
            CreatedTimeStamp = now,
            UpdatedTimeStamp = now,
            SelectedFirmware = SelectedFirmware,
            SelectedType = SelectedType,
        });
        
        this.Log().Info($"Create new template (manual): {NewTemplateName}");

        await CloseLastDialogAsync().ConfigureAwait(false);
    }
}
