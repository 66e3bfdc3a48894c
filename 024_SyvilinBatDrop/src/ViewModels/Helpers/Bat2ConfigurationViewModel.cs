/*
 * Holds the editable configuration of one scale: name, identification number, hardware type,
 * firmware version, scale and weighing settings, and a list of flocks. Flock ids come from a fixed
 * pool of ten values, which also caps how many flocks can exist. Adding a flock takes the lowest
 * free id and selects the new flock. Deleting removes the selected flock and selects the first one
 * left. IsEqualTo compares field by field, with the selected flock compared by position, and
 * DeepClone builds a separate copy whose selection points at the copy's own flock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using DynamicData;
using DynamicData.Binding;
using ReactiveUI;
using Splat;
using Syvilin.Bat.Drop.Extensions;
using Syvilin.Bat.Drop.Properties;
using Syvilin.Bat.Drop.Repository.Models.Enums;
using Syvilin.Bat.Drop.ViewModels.Helpers.Configuration;

namespace Syvilin.Bat.Drop.ViewModels.Helpers;

public class Bat2ConfigurationViewModel : ReactiveObject, IChangable<Bat2ConfigurationViewModel>, ICloneable
{
    private FlockViewModel? selectedFlock;
    private HardwareVersion type;
    private string name = null!;
    private string identificationNumber = null!;
    private Version firmwareVersion;
    private ScaleDetailViewModel scale;
    private WeighingViewModel weighing;

    /// <summary>
    /// Pool of flock ids; its length of 10 is also the maximum number of flocks AddFlockCommand
    /// allows.
    /// </summary>
    private readonly byte[] ids = new byte[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 };

    public ObservableCollectionExtended<FlockViewModel> Flocks { get; } = new();

    public Bat2ConfigurationViewModel()
    {
        Scale = new ScaleDetailViewModel();
        Weighing = new WeighingViewModel();
        IdentificationNumber = "1";

        // Does nothing when no flock is selected; after removal the selection moves to the first
        // remaining flock, or null when the list becomes empty.
        DeleteFlockCommand = ReactiveCommand.Create(() =>
        {
            if (SelectedFlock is null)
            {
                return;
            }

            this.Log().Info($"Delete Flock: {SelectedFlock.Name}");
            Flocks.Remove(SelectedFlock);
            SelectedFlock = Flocks.FirstOrDefault();
        });

        AddFlockCommand = ReactiveCommand.CreateFromTask(async () =>
        {
            // At capacity a message naming the maximum (ids.Length) is shown and no flock is
            // added.
            if (Flocks.Count >= ids.Length)
            {
                this.Log().Debug("Try to add more flocks than is the maximum.");
                await DropMessageBox.ShowAsync(Resources.FlocksMaximumReached, string.Format(Resources.FlocksMaximum, ids.Length),
                    new MessageBoxSettings { UseCancelCommand = true, YesButtonText = Resources.Ok, ShowCancelCommand = false, ShowNoCommand = false }).ConfigureAwait(true);
                return;
            }

            this.Log().Info("Add a new flock");

            // AvailableFlocksIds keeps the pool's ascending order, so the new flock gets the
            // smallest unused id; with ids 0, 1 and 3 in use it gets 2.
            FlockViewModel newFlock = new() { Id = AvailableFlocksIds.FirstOrDefault() };
            Flocks.Add(newFlock);
            SelectedFlock = newFlock;
        });
    }

    public string Name
    {
        get => name;
        set => this.RaiseAndSetIfChanged(ref name, value);
    }

    public string IdentificationNumber
    {
        get => identificationNumber;
        set => this.RaiseAndSetIfChanged(ref identificationNumber, value);
    }

    public HardwareVersion Type
    {
        get => type;
        set => this.RaiseAndSetIfChanged(ref type, value);
    }

    public Version FirmwareVersion
    {
        get => firmwareVersion;
        set => this.RaiseAndSetIfChanged(ref firmwareVersion, value);
    }

    public FlockViewModel? SelectedFlock
    {
        get => selectedFlock;
        set => this.RaiseAndSetIfChanged(ref selectedFlock, value);
    }

    public ScaleDetailViewModel Scale
    {
        get => scale;
        set => this.RaiseAndSetIfChanged(ref scale, value);
    }

    public WeighingViewModel Weighing
    {
        get => weighing;
        set => this.RaiseAndSetIfChanged(ref weighing, value);
    }

    public ReactiveCommand<Unit, Unit> DeleteFlockCommand { get; }

    public ReactiveCommand<Unit, Unit> AddFlockCommand { get; }

    /// <summary>
    /// Recomputed on every read from a fresh copy of the pool, and raises no change notification.
    /// Each flock removes its id once, so with flocks 0 and 2 the result is 1, 3, 4, … 9.
    /// </summary>
    public IEnumerable<byte> AvailableFlocksIds
    {
        get
        {
            var result = ids.ToList();

            foreach (FlockViewModel flock in Flocks)
            {
                result.Remove(flock.Id);
            }

            return result;
        }
    }

    /// <summary>
    /// Adds the selected flock's own id back and re-sorts, so an id picker for that flock still
    /// lists its current value; with flocks 0 and 2 and flock 2 selected the result is 1, 2, 3, …
    /// 9.
    /// </summary>
    public IEnumerable<byte> AvailableIdsForSelectedFlock
    {
        get
        {
            var result = AvailableFlocksIds.ToList();

            if (SelectedFlock is not null)
            {
                result.Add(SelectedFlock.Id);
                result.Sort();
            }

            return result;
        }
    }

    /// <summary>
    /// Gives -1 when nothing is selected or the selected flock is not in Flocks. Equality uses this
    /// position rather than the instance because a clone holds different flock objects.
    /// </summary>
    public int SelectedFlockIndex
    {
        get
        {
            if (selectedFlock != null)
            {
                return Flocks.IndexOf(selectedFlock);
            }

            return -1;
        }
    }

    /// <summary>
    /// Null gives false and the same instance gives true; otherwise every listed field, the flock
    /// sequence and the selected position must match.
    /// </summary>
    public bool IsEqualTo(Bat2ConfigurationViewModel other)
    {
        return other != null &&
               (ReferenceEquals(this, other) ||
                (Name.IsEqual(other.Name)
                 && IdentificationNumber.IsEqual(other.IdentificationNumber)
                 && Type.IsEqual(other.Type)
                 && FirmwareVersion.IsEqual(other.FirmwareVersion)
                 && Flocks.IsSequenceEqual(other.Flocks)
                 && SelectedFlockIndex.IsEqual(other.SelectedFlockIndex)
                 && Scale.IsEqualTo(other.Scale)
                 && Weighing.IsEqualTo(other.Weighing)));
    }

    /// <summary>
    /// The firmware copy keeps only Major and Minor, so any Build or Revision part is not carried
    /// into the clone.
    /// </summary>
    public Bat2ConfigurationViewModel DeepClone()
    {
        var result = new Bat2ConfigurationViewModel
        {
            Name = Name,
            IdentificationNumber = IdentificationNumber,
            Type = Type,
            FirmwareVersion = new Version(FirmwareVersion.Major, FirmwareVersion.Minor),
            Scale = new ScaleDetailViewModel
            {
                Units = Scale.Units,
                AutoMode = Scale.AutoMode,
                JumpMode = Scale.JumpMode,
                Backlight = Scale.Backlight,
                Modbus = new ModbusViewModel
                {
                    Address = Scale.Modbus.Address, Speed = Scale.Modbus.Speed, Parity = Scale.Modbus.Parity, Protocol = Scale.Modbus.Protocol, ReplyDelay = Scale.Modbus.ReplyDelay, SilentInterval = Scale.Modbus.SilentInterval
                },
                Gsm = new GsmViewModel
                {
                    UseGsmCommunication = Scale.Gsm.UseGsmCommunication, SendDataPeriodically = Scale.Gsm.SendDataPeriodically, TimeOfSendingHours = Scale.Gsm.TimeOfSendingHours, TimeOfSendingMinutes = Scale.Gsm.TimeOfSendingMinutes, Period1 = Scale.Gsm.Period1, Day1 = Scale.Gsm.Day1, Period2 = Scale.Gsm.Period2, SendOnRequest = Scale.Gsm.SendOnRequest, SendingFrequency = Scale.Gsm.SendingFrequency, CheckNumbers = Scale.Gsm.CheckNumbers
                }
            },
            Weighing = new WeighingViewModel
            {
                MarginAboveFemale = Weighing.MarginAboveFemale,
                MarginBelowFemale = Weighing.MarginBelowFemale,
                MarginAboveMale = Weighing.MarginAboveMale,
                MarginBelowMale = Weighing.MarginBelowMale,
                HistogramRange = Weighing.HistogramRange,
                UniformityRange = Weighing.UniformityRange,
                Day1 = Weighing.Day1,
                Day2 = Weighing.Day2,
                CorrectionValue = Weighing.CorrectionValue,
                Filter = Weighing.Filter,
                StabilizationRange = Weighing.StabilizationRange,
                StabilizationTime = Weighing.StabilizationTime
            }
        };

        // Gsm numbers are added one by one into the new GsmViewModel's collection after the
        // initializer, because the initializer does not set Numbers.
        foreach (string number in Scale.Gsm.Numbers)
        {
            result.Scale.Gsm.Numbers.Add(number);
        }

        // Null flock entries are skipped; every other flock is copied with its own DeepClone.
        foreach (var flock in Flocks)
        {
            if (flock != null)
            {
                result.Flocks.Add(flock.DeepClone());
            }
        }

        // Re-selects by index so the clone's selection refers to its own flock copy, not to the
        // source's instance.
        if (SelectedFlock is not null)
        {
            var index = Flocks.IndexOf(SelectedFlock);
            if (index >= 0)
            {
                result.SelectedFlock = result.Flocks.ElementAt(index);
            }
        }

        return result;
    }

    /// <summary>
    /// ICloneable entry point; returns the same deep copy as DeepClone.
    /// </summary>
    public object Clone() => DeepClone();
    /// <summary>
    /// These four properties are neither compared in IsEqualTo nor copied by DeepClone, so a clone
    /// has them null.
    /// </summary>
    public object? GsmLte { get; set; }
    public object? Modbus { get; set; }
    public object? Ethernet { get; set; }
    public object? Wifi { get; set; }
}
