/*
 * Holds one Bat2 Connect template: a name, a firmware version enum, timestamps and a
 * configuration, each raising change notifications. IsEqualTo and DeepClone define how templates
 * are compared and copied, and Clone exposes DeepClone through IBat2Template.
 */
using ReactiveUI;
using Syvilin.Bat.Drop.Extensions;
using Syvilin.Bat.Drop.Repository.Models.Enums;
using Syvilin.Bat.Drop.ViewModels.Helpers;
using Syvilin.Bat.Drop.ViewModels.Template.Bat2Connect;

namespace Syvilin.Bat.Drop.ViewModels.Template;

public class Bat2ConnectTemplateViewModel : BaseViewModel, IBat2Template, IChangable<Bat2ConnectTemplateViewModel>
{
    private DateTimeOffset createdTimeStamp;
    private DateTimeOffset updatedTimeStamp;
    private Bat2ConnectVersion version;
    /// <summary>
    /// Fixed type tag; every new instance, including each clone, starts with it.
    /// </summary>
    public string SelectedType { get; set; } = "Bat2Connect";
    private string name;
    private ConfigurationViewModel configuration;

    public Bat2ConnectTemplateViewModel()
    {
    }

    public DateTimeOffset CreatedTimeStamp
    {
        get
        {
            return createdTimeStamp;
        }
        set
        {
            this.RaiseAndSetIfChanged(ref createdTimeStamp, value);
        }
    }

    public DateTimeOffset UpdatedTimeStamp
    {
        get
        {
            return updatedTimeStamp;
        }
        set
        {
            this.RaiseAndSetIfChanged(ref updatedTimeStamp, value);
        }
    }

    public Bat2ConnectVersion Version
    {
        get
        {
            return version;
        }
        set
        {
            this.RaiseAndSetIfChanged(ref version, value);
        }
    }

    public string Name
    {
        get
        {
            return name;
        }
        set
        {
            this.RaiseAndSetIfChanged(ref name, value);
        }
    }

    public ConfigurationViewModel Configuration
    {
        get
        {
            return configuration;
        }
        set
        {
            this.RaiseAndSetIfChanged(ref configuration, value);
        }
    }

    /// <summary>
    /// Not stored but recomputed from Version on each read, so it follows Version yet raises no
    /// change notification of its own.
    /// </summary>
    public Version FirmwareVersion => MapVersion(Version);

    /// <inheritdoc />
    public bool IsEqualTo(Bat2ConnectTemplateViewModel other)
    {
        if (other is null)
        {
            return false;
        }

        // The same instance short-circuits to true before any property is compared.
        if (this == other)
        {
            return true;
        }

        // Timestamps are left out, so templates that differ only in creation or update time count
        // as equal.
        return 
            Name.IsEqual(other.Name) &&
            Version.IsEqual(other.Version) &&
            Configuration.IsEqualTo(other.Configuration);
    }

    /// <inheritdoc />
    public Bat2ConnectTemplateViewModel DeepClone()
    {
        // Timestamps, name and version are copied as values while the configuration is deep
        // cloned, so Configuration must be set before cloning.
        return new Bat2ConnectTemplateViewModel
        {
            CreatedTimeStamp = CreatedTimeStamp,
            UpdatedTimeStamp = UpdatedTimeStamp,
            Name = Name,
            Version = Version,
            Configuration = Configuration.DeepClone(),
        };
    }

    /// <inheritdoc />
    public IBat2Template Clone()
    {
        return DeepClone();
    }

    /// <summary>
    /// Maps the version enum to a System.Version: the enum's zero value gives 1.11.0, and every
    /// other value gives 1.0.0.
    /// </summary>
    private static Version MapVersion(Bat2ConnectVersion model)
    {
        return (model) switch
        {
            default(Bat2ConnectVersion) => new Version(1, 11, 0),
            _ => new Version(1, 0, 0)
        };
    }

    public object SelectedFirmware { get; set; }
    public object DeviceTypes { get; set; }
}
