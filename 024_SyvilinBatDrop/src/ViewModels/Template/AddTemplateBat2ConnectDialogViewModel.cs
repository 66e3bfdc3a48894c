/*
 * Collects a name and firmware version for a new Bat2 Connect template and, when its command runs,
 * builds the template with default server settings and hands it to the shared templates list.
 * CreateTemplateAsync checks the name first. If the check fails, it sets HasErrors and raises
 * ErrorsChanged, and the binding then calls GetErrors for NewTemplateName. If it passes, it adds
 * the template and closes the topmost dialog.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reactive;
using ReactiveUI;
using Splat;
using Syvilin.Bat.Drop.Models.Enums;
using Syvilin.Bat.Drop.Properties;
using Syvilin.Bat.Drop.Repository.Models.Enums;
using Syvilin.Bat.Drop.ViewModels.Template.Bat2Connect;

namespace Syvilin.Bat.Drop.ViewModels.Template;

public class AddTemplateBat2ConnectDialogViewModel : BaseViewModel, INotifyDataErrorInfo
{
    private readonly TemplatesViewModel templatesVm;
    private string newTemplateName;
    private Bat2ConnectVersion firmwareVersion;

    /// <summary>
    /// Server address written into every transport of each new template.
    /// </summary>
    private const string Bat2ConnectDataApi = "https://sensorsapi.example/v1/stats/full";

    public AddTemplateBat2ConnectDialogViewModel(TemplatesViewModel templatesVm)
    {
        this.templatesVm = templatesVm ?? throw new ArgumentNullException(nameof(templatesVm));

        CreateTemplateCommand = ReactiveCommand.CreateFromTask(CreateTemplateAsync);
    }

    public ReactiveCommand<Unit, Unit> CreateTemplateCommand { get; }

    public bool HasErrors { get; set; }

    public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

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

    public Bat2ConnectVersion FirmwareVersion
    {
        get
        {
            return firmwareVersion;
        }
        set
        {
            this.RaiseAndSetIfChanged(ref firmwareVersion, value);
        }
    }

    /// <inheritdoc />
    public IEnumerable GetErrors(string propertyName)
    {
        if (!string.IsNullOrEmpty(propertyName))
        {
            // Only the name can carry an error; any other property, or an empty property name,
            // gets null.
            if (HasErrors && propertyName.Equals(nameof(NewTemplateName)))
            {
                return new List<string> { Resources.NameEmpty };
            }
        }

        return null;
    }

    private async Task CreateTemplateAsync()
    {
        this.Log().Debug("Create new Bat2 Connect template (manual): starts");

        // Whitespace-only names such as "   " count as empty and stop creation before anything is
        // added to the list.
        if (string.IsNullOrWhiteSpace(NewTemplateName))
        {
            this.Log().Debug("Create new Bat2 Connect template (manual): Name is empty!");
            HasErrors = true;
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(nameof(NewTemplateName)));
            return;
        }

        HasErrors = false;

        // One timestamp is read so that the created and updated times start out identical.
        var now = DateTimeOffset.Now;

        var template = new Bat2ConnectTemplateViewModel
        {
            Name = NewTemplateName,
            Version = FirmwareVersion,
            CreatedTimeStamp = now,
            UpdatedTimeStamp = now,
            Configuration = new ConfigurationViewModel()
        };

        // Ethernet, Wi-Fi and GSM/LTE all point at the same server address, which relies on the
        // configuration created in the initializer above.
        template.Configuration.Ethernet.ServerAddress = Bat2ConnectDataApi;
        template.Configuration.Wifi.ServerAddress = Bat2ConnectDataApi;
        template.Configuration.GsmLte.ServerAddress = Bat2ConnectDataApi;
        template.Configuration.Wifi.SecurityType = SecurityType.Wpa_Wpa2_personal;

        templatesVm.AddNewTemplate(template);

        this.Log().Info($"Create new Bat2 Connect template (manual): {NewTemplateName}");

        await CloseLastDialogAsync().ConfigureAwait(false);
    }
}
