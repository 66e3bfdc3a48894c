using System.Reactive.Linq;
using ReactiveUI;
using Bat2.Module.Model.Enums;
using Syvilin.Bat.Drop.Models.Enums;
using Syvilin.Bat.Drop.Repository.Models.Enums;
using Syvilin.Bat.Drop.ViewModels.Helpers;

namespace Syvilin.Bat.Drop.ViewModels.Template;

/// <summary>
/// Base for view models that pick a firmware and a device type. It keeps
/// Configuration.FirmwareVersion and Configuration.Type in step with those choices.
/// </summary>
public abstract class Bat2TypeViewModel : BaseViewModel
{
    /// <summary>
    /// SelectedType holds these keys and MapTypeToHwVersion matches on them. Changing one string
    /// breaks the mapping.
    /// </summary>
    public const string GsmType = "TypeGsm";
    public const string ModbusType = "TypeModbus";
    public const string DacsLw1Type = "TypeDacsLw1";
    public const string DacsACS6Type = "TypeDacsAcs6";
    public const string MBridgeType = "TypeMBridge";
    public const string NoModule = "NoModule";

    public const string Bat2Connect = "Bat2Connect";

    private readonly ObservableAsPropertyHelper<IEnumerable<string>> deviceTypes;
    private string selectedType;
    private ConfigVersion selectedFirmware;
    private Bat2ConfigurationViewModel configuration;

    /// <summary>
    /// Device types offered for firmware below v15x.
    /// </summary>
    private readonly IEnumerable<string> v1_1xDevices = new List<string>
    {
        GsmType,
        ModbusType,
        DacsLw1Type,
        DacsACS6Type,
    };

    /// <summary>
    /// Device types offered for v15x and later.
    /// </summary>
    private readonly IEnumerable<string> v1_5xDevices = new List<string>
    {
        GsmType,
        ModbusType,
        MBridgeType,
    };

    /// <summary>
    /// Mapping function from type of BAT to type of Scale
    /// </summary>
    /// <param name="i">BAT device type</param>
    /// <returns>Scale device type</returns>
    public static HardwareVersion MapTypeToHwVersion(string i)
    {
        // NoModule (the type dialog's cancel) maps to NoModule; any unmatched string, null included, maps to Unknown.
        return i switch
        {
            GsmType => HardwareVersion.Gsm,
            ModbusType => HardwareVersion.Modbus,
            DacsLw1Type => HardwareVersion.DacsLw1,
            DacsACS6Type => HardwareVersion.DacsAcs6,
            MBridgeType => HardwareVersion.MBridge,
            Bat2Connect => HardwareVersion.Bat2Connect,
            NoModule => HardwareVersion.NoModule,
            _ => HardwareVersion.Unknown,
        };
    }

    protected Bat2TypeViewModel()
    {
        // Firmware is compared by enum number: v15x or higher gets the v1_5x list, anything lower
        // gets the v1_1x list.
        deviceTypes = this.WhenAnyValue(x => x.SelectedFirmware)
            .Select((ConfigVersion f) => { return (int)f >= (int)ConfigVersion.v15x ? this.v1_5xDevices : this.v1_1xDevices; })
            .Do(
                i =>
                {
                    if (Configuration != null)
                    {
                        // The firmware choice becomes the minor version. For example, v16x gives
                        // Version 1.60, and any unlisted value gives 1.99.
                        int firmVer = SelectedFirmware switch
                        {
                            ConfigVersion.v11x => 10,
                            ConfigVersion.v15x => 50,
                            ConfigVersion.v16x => 60,
                            _ => 99
                        };

                        // This runs only when SelectedFirmware changes. Assigning Configuration
                        // later does not stamp a version onto it.
                        Configuration.FirmwareVersion = new Version(1, firmVer);
                    }
                })
            .ToProperty(this, x => x.DeviceTypes);

        // Whenever the offered list changes, SelectedType is kept inside it. A null or missing
        // type falls back to the first entry; for example, DacsLw1Type becomes GsmType when
        // switching from v11x to v16x.
        this.WhenAnyValue(x => x.DeviceTypes)
            .Where(x => x != null)
            .Do(
                i =>
                {
                    if (Configuration == null)
                    {
                        return;
                    }

                    // This uses the type from before the fallback. If SelectedType then changes,
                    // the SelectedType pipeline overwrites Configuration.Type.
                    Configuration.Type = MapTypeToHwVersion(SelectedType);

                    SelectedType ??= DeviceTypes.ElementAt(0);
                    if (!DeviceTypes.Contains(SelectedType))
                    {
                        SelectedType = DeviceTypes.ElementAt(0);
                    }
                })
            .Subscribe();

        // This also fires once for the current value when subscribed.
        this.WhenAnyValue(x => x.SelectedType)
            .Do(
                i =>
                {
                    if (Configuration != null)
                    {
                        Configuration.Type = MapTypeToHwVersion(i);
                    }
                })
            .Subscribe();
    }

    public Bat2ConfigurationViewModel Configuration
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

    public ConfigVersion SelectedFirmware
    {
        get
        {
            return selectedFirmware;
        }
        set
        {
            this.RaiseAndSetIfChanged(ref selectedFirmware, value);
        }
    }

    /// <summary>
    /// Backed by the firmware pipeline above, so it changes only when SelectedFirmware changes.
    /// </summary>
    public IEnumerable<string> DeviceTypes => deviceTypes.Value;

    public string SelectedType
    {
        get
        {
            return selectedType;
        }
        set
        {
            this.RaiseAndSetIfChanged(ref selectedType, value);
        }
    }
}
