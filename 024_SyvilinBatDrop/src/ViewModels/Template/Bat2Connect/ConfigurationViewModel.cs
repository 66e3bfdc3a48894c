/*
 * Holds a device configuration as six reactive section view models: scale, weighing, GSM/LTE,
 * Modbus, Ethernet and Wifi. Each section is created empty in the constructor and can be replaced
 * through setters that raise change notifications. DeepClone builds a new instance from deep
 * clones of those six sections, and IsEqualTo compares the same six sections pair by pair. Type,
 * Name, SelectedFlock, Flocks and the two flock commands are neither copied by DeepClone nor
 * compared by IsEqualTo.
 */
namespace Syvilin.Bat.Drop.ViewModels.Template.Bat2Connect
{
    using ReactiveUI;
    using Syvilin.Bat.Drop.ViewModels.Helpers;
    using System;
    using System.Reactive;
    using System.Reactive.Linq;

    public class ConfigurationViewModel : ReactiveObject, IChangable<ConfigurationViewModel>, ICloneable
    {
        private ScaleViewModel scale;

        private WeighingViewModel weighing;

        private GsmLteViewModel gsmLte;

        private ModbusViewModel modbus;

        private EthernetViewModel ethernet;

        private WifiViewModel wifi;

        public string Type { get; set; } = string.Empty;

        /// <summary>
        /// Starts every section with a fresh instance, so a new object has no null section for
        /// DeepClone or IsEqualTo to dereference.
        /// </summary>
        public ConfigurationViewModel()
        {
            this.Scale = new ScaleViewModel();
            this.Weighing = new WeighingViewModel();
            this.GsmLte = new GsmLteViewModel();
            this.Modbus = new ModbusViewModel();
            this.Ethernet = new EthernetViewModel();
            this.Wifi = new WifiViewModel();
        }

        public ScaleViewModel Scale
        {
            get => this.scale;
            set => this.RaiseAndSetIfChanged(ref this.scale, value);
        }

        public EthernetViewModel Ethernet
        {
            get => this.ethernet;
            set => this.RaiseAndSetIfChanged(ref this.ethernet, value);
        }

        public WifiViewModel Wifi
        {
            get => this.wifi;
            set => this.RaiseAndSetIfChanged(ref this.wifi, value);
        }

        public ModbusViewModel Modbus
        {
            get =>
                this.modbus;
            set => this.RaiseAndSetIfChanged(ref this.modbus, value);
        }

        public GsmLteViewModel GsmLte
        {
            get => this.gsmLte;
            set => this.RaiseAndSetIfChanged(ref this.gsmLte, value);
        }

        public WeighingViewModel Weighing
        {
            get => this.weighing;
            set => this.RaiseAndSetIfChanged(ref this.weighing, value);
        }

        public object SelectedFlock { get; set; }

        public object Flocks { get; set; }

        public object Name { get; set; }

        public ReactiveCommand<Unit, Unit> AddFlockCommand { get; }

        public ReactiveCommand<Unit, Unit> DeleteFlockCommand { get; }

        /// <summary>
        /// The object initializer runs the constructor first, which creates six empty sections, and
        /// then replaces each of them with a clone; Type stays at its empty-string default.
        /// </summary>
        public ConfigurationViewModel DeepClone()
        {
            return new ConfigurationViewModel
            {
                Scale = this.Scale.DeepClone(),
                Weighing = this.Weighing.DeepClone(),
                GsmLte = this.GsmLte.DeepClone(),
                Modbus = this.Modbus.DeepClone(),
                Ethernet = this.Ethernet.DeepClone(),
                Wifi = this.Wifi.DeepClone(),
            };
        }

        /// <summary>
        /// ICloneable entry point that returns the same deep copy as DeepClone, typed as object.
        /// </summary>
        public object Clone()
        {
            return this.DeepClone();
        }

        /// <summary>
        /// A null argument gives false and the same reference gives true before any section is
        /// compared; otherwise the &amp;&amp; chain stops at the first section whose IsEqualTo
        /// returns false.
        /// </summary>
        public bool IsEqualTo(ConfigurationViewModel other)
        {
            if (other == null)
            {
                return false;
            }

            if (this == other)
            {
                return true;
            }

            return this.Scale.IsEqualTo(other.Scale) &&
                this.Weighing.IsEqualTo(other.Weighing) &&
                this.GsmLte.IsEqualTo(other.GsmLte) &&
                this.Modbus.IsEqualTo(other.Modbus) &&
                this.Ethernet.IsEqualTo(other.Ethernet) &&
                this.Wifi.IsEqualTo(other.Wifi);
        }
    }
}
