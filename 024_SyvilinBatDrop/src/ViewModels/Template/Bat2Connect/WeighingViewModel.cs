/*
 * Holds one template's weighing settings as change-notifying properties and lets the user edit its
 * list of growth curves. The constructor fills in defaults, loads the default curves and wires up
 * the derived values IsCurveMode and CanAddCurve and the enable state of AddPointCommand. The
 * point commands share EditedCurve and NewDay: adding a point suggests the next day, and deleting
 * one puts its day back. The curve commands ask for a name or a confirmation in a dialog, change
 * GrowthCurves and then re-select EditedCurve. IsEqualTo and DeepClone both cover the stored
 * settings and the curves, but leave out the editing state and the byte, ushort and float
 * properties at the end.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using ReactiveUI;
using Syvilin.Bat.Drop.Extensions;
using Syvilin.Bat.Drop.Models;
using Syvilin.Bat.Drop.Properties;
using Syvilin.Bat.Drop.Repository.Models.Enums;
using Syvilin.Bat.Drop.Settings;
using Syvilin.Bat.Drop.ViewModels.Helpers;
using Syvilin.Bat.Drop.ViewModels.Helpers.Bat2Connect;

namespace Syvilin.Bat.Drop.ViewModels.Template.Bat2Connect;

/// <summary>
/// Used as a template section that can be compared with, and deep-copied from, another instance of
/// the same type.
/// </summary>
public class WeighingViewModel : ReactiveObject, IChangable<WeighingViewModel>, ICloneable
{
    private string flockName;
    private int lowPass;
    private double stabilizationRange;
    private double stabilizationTime;
    private SaveUpon saveUpon;
    private double undefinedMarginAbove;
    private double undefinedMarginBelow;
    private double maleMarginAbove;
    private double maleMarginBelow;
    private double femaleMarginAbove;
    private double femaleMarginBelow;
    private double uniformityRange;
    private int correctionStart;
    private int correctionEnd;
    private double correctionPercent;
    private int startDay;
    private double initialWeightUndefined;
    private double initialWeightMale;
    private double initialWeightFemale;
    private CountingAge countingAge;
    private Sex flockSex;
    private MovingAverage movingAverage;
    private int usingGrowthCurveId;
    private int finalPhaseStartDay;
    private int compareGrowthCurveId;
    private ObservableCollection<CurveViewModel> growthCurves;
    private BirdsType birdsType;
    private WeighingMode weighingMode;
    private WeighingMode initialWeighingMode;
    private WeighingMode finalWeighingMode;
    private int weighingTimeStart;
    private int weighingTimeEnd;
    private double calibrationPreferredWeight;
    /// <summary>
    /// Cached outputs of observable pipelines built in the constructor; their values change only
    /// when the observed properties change.
    /// </summary>
    private readonly ObservableAsPropertyHelper<bool> isCurveMode;
    private readonly ObservableAsPropertyHelper<bool> canAddCurve;
    /// <summary>
    /// The curve that the point, rename, copy and delete commands act on. It can be null when
    /// GrowthCurves is empty.
    /// </summary>
    private CurveViewModel editedCurve;
    /// <summary>
    /// Day proposed for the next point. AddPoint and DeletePoint rewrite it, and its changes
    /// re-evaluate whether AddPointCommand can run.
    /// </summary>
    private int newDay;

    /// <summary>
    /// GrowthCurves must be assigned before EditedCurve takes its first element, and both before
    /// the can-execute pipeline observes them. The two helper fields are assigned here, after the
    /// plain properties have their defaults.
    /// </summary>
    public WeighingViewModel()
    {
        FlockName = string.Empty;
        LowPass = 8;
        StabilizationRange = 6;
        StabilizationTime = 2;
        SaveUpon = SaveUpon.Weighing;
        UndefinedMarginAbove = 30;
        UndefinedMarginBelow = 30;
        MaleMarginAbove = 30;
        MaleMarginBelow = 30;
        FemaleMarginAbove = 30;
        FemaleMarginBelow = 30;
        UniformityRange = 10;
        CorrectionStart = 0;
        CorrectionEnd = 0;
        CorrectionPercent = 0;
        StartDay = 0;
        InitialWeightUndefined = 30;
        InitialWeightMale = 30;
        InitialWeightFemale = 30;
        CountingAge = CountingAge.Weighing;
        FlockSex = Sex.Mixed;
        MovingAverage = MovingAverage.Off;
        UsingGrowthCurveId = 0;
        GrowthCurves = CurvesHelper.GetDefaultCurves();
        WeighingMode = WeighingMode.AutomaticWithGain;
        InitialWeighingMode = WeighingMode.Manual;
        FinalWeighingMode = WeighingMode.AutomaticWithGain;
        WeighingTimeStart = 0;
        WeighingTimeEnd = 86340;
        CalibrationPreferredWeight = 1000;
        // True only while WeighingMode equals UseGrowthCurves, and re-emitted on each WeighingMode
        // change.
        isCurveMode = this.WhenAnyValue(vm => vm.WeighingMode)
            .Select(mode => mode == WeighingMode.UseGrowthCurves)
            .ToProperty(this, vm => vm.IsCurveMode);
        // Selects the first default curve, or null if CurvesHelper returns an empty collection.
        EditedCurve = GrowthCurves.FirstOrDefault();

        // With no edited curve the command is disabled. Otherwise the curve's own CanAddOrUpdate
        // decides for the current NewDay. Only EditedCurve and NewDay are observed, so changing
        // NewWeight does not re-evaluate it.
        var canExecute = this.WhenAnyValue(vm => vm.EditedCurve, vm => vm.NewDay,
            (curve, day) => curve?.CanAddOrUpdate(day) ?? false);

        AddPointCommand = ReactiveCommand.Create(AddPoint, canExecute);
        // Observes GrowthCurves.Count through the collection's change notification. For example,
        // 20 curves give true, and adding the 21st flips it to false; removing one flips it back.
        canAddCurve = this.WhenAnyValue(vm => vm.GrowthCurves.Count).Select(count => count < 21)
            .ToProperty(this, vm => vm.CanAddCurve);
    }

    public string FlockName
    {
        get => flockName;
        set => this.RaiseAndSetIfChanged(ref flockName, value);
    }

    public int LowPass
    {
        get => lowPass;
        set => this.RaiseAndSetIfChanged(ref lowPass, value);
    }

    public double StabilizationRange
    {
        get => stabilizationRange;
        set => this.RaiseAndSetIfChanged(ref stabilizationRange, value);
    }

    public double StabilizationTime
    {
        get => stabilizationTime;
        set => this.RaiseAndSetIfChanged(ref stabilizationTime, value);
    }

    public SaveUpon SaveUpon
    {
        get => saveUpon;
        set => this.RaiseAndSetIfChanged(ref saveUpon, value);
    }

    public double UndefinedMarginAbove
    {
        get => undefinedMarginAbove;
        set => this.RaiseAndSetIfChanged(ref undefinedMarginAbove, value);
    }

    public double UndefinedMarginBelow
    {
        get => undefinedMarginBelow;
        set => this.RaiseAndSetIfChanged(ref undefinedMarginBelow, value);
    }

    public double MaleMarginAbove
    {
        get => maleMarginAbove;
        set => this.RaiseAndSetIfChanged(ref maleMarginAbove, value);
    }

    public double MaleMarginBelow
    {
        get => maleMarginBelow;
        set => this.RaiseAndSetIfChanged(ref maleMarginBelow, value);
    }

    public double FemaleMarginAbove
    {
        get => femaleMarginAbove;
        set => this.RaiseAndSetIfChanged(ref femaleMarginAbove, value);
    }

    public double FemaleMarginBelow
    {
        get => femaleMarginBelow;
        set => this.RaiseAndSetIfChanged(ref femaleMarginBelow, value);
    }

    public double UniformityRange
    {
        get => uniformityRange;
        set => this.RaiseAndSetIfChanged(ref uniformityRange, value);
    }

    public int CorrectionStart
    {
        get => correctionStart;
        set => this.RaiseAndSetIfChanged(ref correctionStart, value);
    }

    public int CorrectionEnd
    {
        get => correctionEnd;
        set => this.RaiseAndSetIfChanged(ref correctionEnd, value);
    }

    public double CorrectionPercent
    {
        get => correctionPercent;
        set => this.RaiseAndSetIfChanged(ref correctionPercent, value);
    }

    public int StartDay
    {
        get => startDay;
        set => this.RaiseAndSetIfChanged(ref startDay, value);
    }

    public double InitialWeightUndefined
    {
        get => initialWeightUndefined;
        set => this.RaiseAndSetIfChanged(ref initialWeightUndefined, value);
    }

    public double InitialWeightMale
    {
        get => initialWeightMale;
        set => this.RaiseAndSetIfChanged(ref initialWeightMale, value);
    }

    public double InitialWeightFemale
    {
        get => initialWeightFemale;
        set => this.RaiseAndSetIfChanged(ref initialWeightFemale, value);
    }

    public CountingAge CountingAge
    {
        get => countingAge;
        set => this.RaiseAndSetIfChanged(ref countingAge, value);
    }

    public Sex FlockSex
    {
        get => flockSex;
        set => this.RaiseAndSetIfChanged(ref flockSex, value);
    }

    public MovingAverage MovingAverage
    {
        get => movingAverage;
        set => this.RaiseAndSetIfChanged(ref movingAverage, value);
    }

    public int UsingGrowthCurveId
    {
        get => usingGrowthCurveId;
        set => this.RaiseAndSetIfChanged(ref usingGrowthCurveId, value);
    }

    public int FinalPhaseStartDay
    {
        get => finalPhaseStartDay;
        set => this.RaiseAndSetIfChanged(ref finalPhaseStartDay, value);
    }

    public int CompareGrowthCurveId
    {
        get => compareGrowthCurveId;
        set => this.RaiseAndSetIfChanged(ref compareGrowthCurveId, value);
    }

    public ObservableCollection<CurveViewModel> GrowthCurves
    {
        get => growthCurves;
        set => this.RaiseAndSetIfChanged(ref growthCurves, value);
    }

    public BirdsType BirdsType
    {
        get => birdsType;
        set => this.RaiseAndSetIfChanged(ref birdsType, value);
    }

    public WeighingMode WeighingMode
    {
        get => weighingMode;
        set => this.RaiseAndSetIfChanged(ref weighingMode, value);
    }

    public WeighingMode InitialWeighingMode
    {
        get => initialWeighingMode;
        set => this.RaiseAndSetIfChanged(ref initialWeighingMode, value);
    }

    public WeighingMode FinalWeighingMode
    {
        get => finalWeighingMode;
        set => this.RaiseAndSetIfChanged(ref finalWeighingMode, value);
    }

    public int WeighingTimeStart
    {
        get => weighingTimeStart;
        set => this.RaiseAndSetIfChanged(ref weighingTimeStart, value);
    }

    public int WeighingTimeEnd
    {
        get => weighingTimeEnd;
        set => this.RaiseAndSetIfChanged(ref weighingTimeEnd, value);
    }

    public double CalibrationPreferredWeight
    {
        get => calibrationPreferredWeight;
        set => this.RaiseAndSetIfChanged(ref calibrationPreferredWeight, value);
    }

    /// <summary>
    /// Reads the cached value produced by the WeighingMode pipeline above.
    /// </summary>
    public bool IsCurveMode => isCurveMode.Value;

    /// <summary>
    /// Reads the general settings on every access. Lb gives the pound label, and any other display
    /// unit gives the kilogram label.
    /// </summary>
    public static string WeightUnit =>
        SettingsManager.GetGeneralSettings().DisplayUnits != Bat2.Module.Model.Enums.Unit.Lb ? Resources.Kg : Resources.Lb;


    public CurveViewModel EditedCurve
    {
        get => editedCurve;
        set => this.RaiseAndSetIfChanged(ref editedCurve, value);
    }

    public int NewDay
    {
        get => newDay;
        set => this.RaiseAndSetIfChanged(ref newDay, value);
    }

    /// <summary>
    /// Plain auto-property without change notification. Only AddPoint reads it, and code that sets
    /// it does not update bindings.
    /// </summary>
    public double NewWeight { get; set; }

    public bool CanAddCurve => canAddCurve.Value;

    public ReactiveCommand<Unit, Unit> AddPointCommand { get; }

    /// <summary>
    /// Expression-bodied, so each read of this property, and of the curve commands below, builds a
    /// new command instance with no can-execute condition.
    /// </summary>
    public ReactiveCommand<GrowthCurvePointModel, Unit> DeletePointCommand =>
        ReactiveCommand.Create<GrowthCurvePointModel>(DeletePoint);

    public ReactiveCommand<Unit, Unit> RenameCurveCommand => ReactiveCommand.CreateFromTask(RenameCurveAsync);
    public ReactiveCommand<Unit, Unit> CreateNewCurveCommand => ReactiveCommand.CreateFromTask(CreateNewCurveAsync);

    public ReactiveCommand<Unit, Unit> CopyCurveCommand => ReactiveCommand.CreateFromTask(CopyCurveAsync);
    public ReactiveCommand<Unit, Unit> DleleteCurveCommand => ReactiveCommand.CreateFromTask(DeleteCurveAsync);

    /// <summary>
    /// Builds a point from NewDay and NewWeight and passes it to EditedCurve.UpdateGrowthCurve.
    /// Whether the point is added or replaces an existing one is decided inside CurveViewModel.
    /// Afterwards NewDay is set ahead for the next entry.
    /// </summary>
    private void AddPoint()
    {
        if (EditedCurve is null) return;

        var newPoint = new GrowthCurvePointModel(NewDay, NewWeight);
        EditedCurve.UpdateGrowthCurve(newPoint);

        var countPoints = EditedCurve.Points.Count;
        // Extrapolates the spacing of the last two entries in Points. For example, days 7 and 14
        // give 2*14-7 = 21. With a single point on day 5 the suggestion is 6.
        NewDay = countPoints >= 2
            ? 2 * EditedCurve.Points.Last().Day - EditedCurve.Points[countPoints - 2].Day
            : EditedCurve.Points.LastOrDefault()!.Day + 1;

        // At 100 or more points a limit message is shown on a background task that is not awaited,
        // so AddPoint returns at once. The point just added stays in the curve.
        if (countPoints is >= 100)
        {
            Task.Run(async () => await DropMessageBox.ShowAsync(Resources.LimitReached,
                Resources.MaxPointsMessage,
                new MessageBoxSettings
                {
                    ShowNoCommand = false,
                    YesButtonText = Resources.Ok
                }));
        }
    }

    /// <summary>
    /// Removes the point from the edited curve and proposes its day again, so the same day can be
    /// re-entered straight away. NewDay is updated even when EditedCurve is null.
    /// </summary>
    private void DeletePoint(GrowthCurvePointModel point)
    {
        EditedCurve?.Points.Remove(point);
        NewDay = point.Day;
    }

    /// <summary>
    /// Opens the name dialog with the current name and the names of all curves. An empty,
    /// whitespace or null answer leaves the curve untouched. Otherwise the rename goes through
    /// UpdateGrowthCurve, which also receives the whole collection.
    /// </summary>
    private async Task RenameCurveAsync()
    {
        if (EditedCurve is null) return;
        var newName = await EnterNameBox.ShowAsync(Resources.RenameCurve, 31, EditedCurve.Name,
            new HashSet<string>(GrowthCurves.Select(c => c.Name!)));
        if (!string.IsNullOrWhiteSpace(newName))
            EditedCurve.UpdateGrowthCurve(GrowthCurves, newName);
    }

    /// <summary>
    /// Creates a curve with an id from CurvesHelper.GenerateNewId and no points, appends it and
    /// makes it the edited curve.
    /// </summary>
    private async Task CreateNewCurveAsync()
    {
        var newName = await EnterNameBox.ShowAsync(Resources.CreateNewCurve, 31, string.Empty,
            new HashSet<string>(GrowthCurves.Select(c => c.Name!)));
        if (!string.IsNullOrWhiteSpace(newName))
        {
            GrowthCurves.Add(new CurveViewModel(
                CurvesHelper.GenerateNewId(GrowthCurves),
                newName,
                new ObservableCollection<GrowthCurvePointModel>()));
            EditedCurve = GrowthCurves.LastOrDefault();
        }

        // After a 500 ms pause, shows the limit message if CanAddCurve is false. This check also
        // runs when the dialog was cancelled, so cancelling at 21 curves still shows the message.
        await Task.Delay(500);
        if (!CanAddCurve)
            await DropMessageBox.ShowAsync(Resources.LimitReached, Resources.MaxCurvesReached,
                new MessageBoxSettings
                {
                    ShowNoCommand = false,
                    YesButtonText = Resources.Ok
                });
    }

    /// <summary>
    /// Same flow as CreateNewCurveAsync, but the new curve starts with EditedCurve.ClonePoints()
    /// and the dialog is prefilled with the edited curve's name. Nothing happens when no curve is
    /// being edited.
    /// </summary>
    private async Task CopyCurveAsync()
    {
        if (EditedCurve is null) return;
        var newName = await EnterNameBox.ShowAsync(Resources.CopyCurve, 31,
            EditedCurve.Name, new HashSet<string>(GrowthCurves.Select(c => c.Name!)));
        if (!string.IsNullOrWhiteSpace(newName))
        {
            GrowthCurves.Add(new CurveViewModel(
                CurvesHelper.GenerateNewId(GrowthCurves),
                newName,
                EditedCurve.ClonePoints()));
            EditedCurve = GrowthCurves.LastOrDefault();
        }

        await Task.Delay(500);
        if (!CanAddCurve)
            await DropMessageBox.ShowAsync(Resources.LimitReached, Resources.MaxCurvesReached,
                new MessageBoxSettings
                {
                    ShowNoCommand = false,
                    YesButtonText = Resources.Ok
                });
    }

    /// <summary>
    /// Asks for Yes/No confirmation and removes the edited curve only on Yes.
    /// </summary>
    private async Task DeleteCurveAsync()
    {
        if (EditedCurve is null) return;
        var dialogResult = await DropMessageBox.ShowAsync(Resources.DeleteCurve + "?",
            Resources.DeleteCurveText + $": {EditedCurve.Name}?",
            new MessageBoxSettings
            {
                ShowNoCommand = true,
                ShowCancelCommand = false,
                YesButtonText = Resources.Yes,
                NoButtonText = Resources.No
            });
        if (dialogResult == MessageBoxResult.Yes)
        {
            var index = GrowthCurves.IndexOf(EditedCurve);
            GrowthCurves.RemoveAt(index);
            // Selects the curve that moved into the freed index, or else the new last curve, or
            // null when the list is now empty. For example, with curves A, B, C: deleting B (index
            // 1) selects C, and deleting C (index 2) leaves a count of 2, so B is selected.
            EditedCurve = index < GrowthCurves.Count
                ? GrowthCurves.ElementAtOrDefault(index)
                : GrowthCurves.LastOrDefault();
        }
    }


    /// <summary>
    /// Returns the same deep copy as DeepClone, typed as object for ICloneable.
    /// </summary>
    public object Clone() => DeepClone();

    /// <summary>
    /// Returns false for null and true for the same instance. Otherwise it compares each stored
    /// setting with the IsEqual extension and the curves in order with IsSequenceEqual.
    /// EditedCurve, NewDay, NewWeight and the byte, ushort and float properties at the end play no
    /// part.
    /// </summary>
    public bool IsEqualTo(WeighingViewModel other)
    {
        if (other is null)
            return false;

        return ReferenceEquals(this, other) ||
               (FlockName.IsEqual(other.FlockName)
                && LowPass.IsEqual(other.LowPass)
                && StabilizationRange.IsEqual(other.StabilizationRange)
                && StabilizationTime.IsEqual(other.StabilizationTime)
                && SaveUpon.IsEqual(other.SaveUpon)
                && UndefinedMarginAbove.IsEqual(other.UndefinedMarginAbove)
                && UndefinedMarginBelow.IsEqual(other.UndefinedMarginBelow)
                && MaleMarginAbove.IsEqual(other.MaleMarginAbove)
                && MaleMarginBelow.IsEqual(other.MaleMarginBelow)
                && FemaleMarginAbove.IsEqual(other.FemaleMarginAbove)
                && FemaleMarginBelow.IsEqual(other.FemaleMarginBelow)
                && UniformityRange.IsEqual(other.UniformityRange)
                && CorrectionStart.IsEqual(other.CorrectionStart)
                && CorrectionEnd.IsEqual(other.CorrectionEnd)
                && CorrectionPercent.IsEqual(other.CorrectionPercent)
                && StartDay.IsEqual(other.StartDay)
                && InitialWeightUndefined.IsEqual(other.InitialWeightUndefined)
                && InitialWeightMale.IsEqual(other.InitialWeightMale)
                && InitialWeightFemale.IsEqual(other.InitialWeightFemale)
                && CountingAge.IsEqual(other.CountingAge)
                && FlockSex.IsEqual(other.FlockSex)
                && MovingAverage.IsEqual(other.MovingAverage)
                && UsingGrowthCurveId.IsEqual(other.UsingGrowthCurveId)
                && FinalPhaseStartDay.IsEqual(other.FinalPhaseStartDay)
                && CompareGrowthCurveId.IsEqual(other.CompareGrowthCurveId)
                && GrowthCurves.IsSequenceEqual(other.GrowthCurves)
                && BirdsType.IsEqual(other.BirdsType)
                && WeighingMode.IsEqual(other.WeighingMode)
                && InitialWeighingMode.IsEqual(other.InitialWeighingMode)
                && FinalWeighingMode.IsEqual(other.FinalWeighingMode)
                && WeighingTimeEnd.IsEqual(other.WeighingTimeEnd)
                && WeighingTimeStart.IsEqual(other.WeighingTimeStart)
                && CalibrationPreferredWeight.IsEqual(other.CalibrationPreferredWeight));
    }

    /// <summary>
    /// Clones each curve with curve.Clone() into a new collection. The new instance first runs the
    /// constructor, which sets defaults and loads default curves, and the initializer then
    /// overwrites them.
    /// </summary>
    public WeighingViewModel DeepClone()
    {
        var curves = new ObservableCollection<CurveViewModel>();
        foreach (var curve in GrowthCurves)
            curves.Add(curve.Clone());
        return new WeighingViewModel
        {
            FlockName = FlockName,
            LowPass = LowPass,
            StabilizationRange = StabilizationRange,
            StabilizationTime = StabilizationTime,
            SaveUpon = SaveUpon,
            UndefinedMarginAbove = UndefinedMarginAbove,
            UndefinedMarginBelow = UndefinedMarginBelow,
            MaleMarginAbove = MaleMarginAbove,
            MaleMarginBelow = MaleMarginBelow,
            FemaleMarginAbove = FemaleMarginAbove,
            FemaleMarginBelow = FemaleMarginBelow,
            UniformityRange = UniformityRange,
            CorrectionStart = CorrectionStart,
            CorrectionEnd = CorrectionEnd,
            CorrectionPercent = CorrectionPercent,
            StartDay = StartDay,
            InitialWeightUndefined = InitialWeightUndefined,
            InitialWeightMale = InitialWeightMale,
            InitialWeightFemale = InitialWeightFemale,
            CountingAge = CountingAge,
            FlockSex = FlockSex,
            MovingAverage = MovingAverage,
            UsingGrowthCurveId = UsingGrowthCurveId,
            FinalPhaseStartDay = FinalPhaseStartDay,
            CompareGrowthCurveId = CompareGrowthCurveId,
            GrowthCurves = curves,
            EditedCurve = curves.FirstOrDefault(),
            BirdsType = BirdsType,
            WeighingMode = WeighingMode,
            InitialWeighingMode = InitialWeighingMode,
            FinalWeighingMode = FinalWeighingMode,
            WeighingTimeEnd = WeighingTimeEnd,
            WeighingTimeStart = WeighingTimeStart,
            CalibrationPreferredWeight = CalibrationPreferredWeight
        };
    }

    /// <summary>
    /// Plain auto-properties without change notification. DeepClone does not copy them and
    /// IsEqualTo does not compare them, so a copy has them at their zero defaults.
    /// </summary>
    public byte MarginAboveFemale { get; set; }
    public byte MarginBelowFemale { get; set; }
    public byte MarginAboveMale { get; set; }
    public byte MarginBelowMale { get; set; }
    public byte HistogramRange { get; set; }
    public ushort Day1 { get; set; }
    public ushort Day2 { get; set; }
    public float CorrectionValue { get; set; }
    public byte Filter { get; set; }
}
