/*
 * Holds one Bat2 template on top of the Bat2TypeViewModel firmware and device type state, adding
 * creation and update timestamps. Name and FirmwareVersion are read through Configuration, so both
 * depend on a configuration being set. IsEqualTo and DeepClone define how templates are compared
 * and copied, and Clone exposes DeepClone through IBat2Template.
 */
using iTin.Core.Collections;
using ReactiveUI;
using Syvilin.Bat.Drop.Extensions;
using Syvilin.Bat.Drop.ViewModels.Helpers;

namespace Syvilin.Bat.Drop.ViewModels.Template;

public class Bat2TemplateViewModel : Bat2TypeViewModel, IBat2Template, IChangable<Bat2TemplateViewModel>
{
    private DateTimeOffset createdTimeStamp;
    private DateTimeOffset updatedTimeStamp;

    public Bat2TemplateViewModel()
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

    public Version FirmwareVersion => Configuration?.FirmwareVersion;

    public string Name
    {
        get
        {
            // With no configuration, the name reads as empty and writes to it are dropped.
            return Configuration?.Name ?? string.Empty;
        }
        set
        {
            if (Configuration is not null)
            {
                Configuration.Name = value;
            }
        }
    }

    /// <inheritdoc />
    public bool IsEqualTo(Bat2TemplateViewModel other)
    {
        if (other is null)
        {
            return false;
        }

        if (this == other)
        {
            return true;
        }

        // Timestamps are left out, so templates differing only in creation or update time count as
        // equal.
        return 
            Configuration.IsEqualTo(other.Configuration) &&
            SelectedFirmware.IsEqual(other.SelectedFirmware) &&
            SelectedType.IsEqual(other.SelectedType);
    }

    /// <inheritdoc />
    public Bat2TemplateViewModel DeepClone()
    {
        // Configuration is cloned and assigned first so that the SelectedFirmware and SelectedType
        // assignments after it update the clone's configuration through the inherited pipelines.
        return new Bat2TemplateViewModel
        {
            CreatedTimeStamp = CreatedTimeStamp,
            UpdatedTimeStamp = UpdatedTimeStamp,

            Configuration = Configuration.DeepClone(),
            SelectedFirmware = SelectedFirmware,
            SelectedType = SelectedType,
        };
    }

    /// <inheritdoc />
    public IBat2Template Clone()
    {
        return DeepClone();
    }

    public object Version { get; set; }
}
