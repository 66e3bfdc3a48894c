namespace Syvilin.Bat.Drop.ViewModels.Template.Bat2Connect;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;

using Drop.Extensions;
using Drop.Models;
using Drop.Properties;
using Drop.Repository.Models.Enums;
using Drop.ViewModels.Helpers;

using MahApps.Metro.Controls;

using ReactiveUI;

using EnumerableExtensions = iTin.Core.EnumerableExtensions;

using GrowthCurve = Repository.Models.Bat2Connect.GrowthCurve;
using ToggleSwitch = MahApps.Metro.Controls.ToggleSwitch;



/// <summary>
/// A growth curve of day and weight points. Ids below CustomIdsStart are read-only curves; ids from
/// CustomIdsStart upward are user-editable.
/// </summary>
[Serializable]
public class CurveViewModel : ReactiveObject, IChangable<CurveViewModel>, ICloneable
{
  #region Constants

  public const int MaxPoints = 100;
  public const int NameMaxLenght = 31;
  public const int CustomIdsStart = 1000;
  public const int CustomIdsEnd = 1032;
  public const int CurvesMaxCount = 21;

  #endregion


  #region Fields

  private ObservableCollection<GrowthCurvePointModel> _points;
  private string name = string.Empty;

  #endregion


  #region Constructors

  public CurveViewModel(int id, string name, ObservableCollection<GrowthCurvePointModel> points)
  {
    Name = name;
    Id = id;
    Points = points;
  }

  #endregion


  #region Properties

  public string Name
  {
    get => name;
    set => this.RaiseAndSetIfChanged(ref name, value);
  }

  public int Id { get; set; }
  public bool IsReadOnly => Id < CustomIdsStart;

  /// <summary>
  /// This is the exact complement of IsReadOnly, split at CustomIdsStart.
  /// </summary>
  public bool IsEditable => Id >= CustomIdsStart;

  /// <summary>
  /// Gets the size that is needed for name, count, days and weights.
  /// </summary>
  public int SizeInDevice => (Name?.Length ?? 0) + 2 + (Points.Count * 6);

  public ObservableCollection<GrowthCurvePointModel> Points
  {
    get => _points;
    set => this.RaiseAndSetIfChanged(ref _points, value);
  }

  #endregion


  #region methods

  /// <summary>
  /// Returns null for read-only curves, so only editable curves are mapped back. Days and weights
  /// become two parallel lists in point order.
  /// </summary>
  public static Repository.Models.Bat2Connect.GrowthCurve MapFrom(CurveViewModel vm)
  {
    if (!vm.IsEditable)
      return null;

    return new Repository.Models.Bat2Connect.GrowthCurve(
      vm.Id,
      vm.Name,
      vm.Points.Select(p => p.Day).ToList(),
      vm.Points.Select(p => p.Weight).ToList());
  }

  /// <summary>
  /// Zip stops at the shorter list, so any extra days or weights in the model are dropped.
  /// </summary>
  public static CurveViewModel MapTo(GrowthCurve curve) =>
    new(curve.Id, curve.Name, EnumerableExtensions.ToObservableCollection(curve.Days.Zip(curve.Weights, (day, weight) => new GrowthCurvePointModel(day, weight))));

  /// <summary>
  /// Determines whether can add or update.
  /// </summary>
  /// <param name="day">The day.</param>
  /// <returns>True if can add or update.</returns>
  public bool CanAddOrUpdate(int day) => IsEditable && (Points.Count < MaxPoints || Points.Any(p => p.Day == day));

  /// <summary>
  /// Updates the growth curve. Allow you to insert a new point that
  /// interpolates to calculate the weight every day.
  /// </summary>
  /// <param name="point">The point.</param>
  public bool UpdateGrowthCurve(GrowthCurvePointModel point)
  {
    // This returns the first point whose day is equal or later, so the insert below relies on the
    // points staying sorted by day.
    GrowthCurvePointModel current = FindPointByDay(point.Day);

    // An existing day only changes its weight, so this succeeds even when the curve already holds
    // MaxPoints.
    if (current?.Day == point.Day)
    {
      current.Weight = point.Weight;
      return true;
    }

    if (Points.Count >= MaxPoints)
    {
      return false;
    }

    // Null means no point has a later day, so the new point goes at the end. Otherwise it goes
    // before the first later point. With days 0, 7 and 14, inserting day 10 puts it before 14.
    if (current == null)
    {
      Points.Add(new GrowthCurvePointModel(point.Day, point.Weight));
    }
    else
    {
      Points.Insert(Points.IndexOf(current), new GrowthCurvePointModel(point.Day, point.Weight));
    }

    return true;
  }

  /// <summary>
  /// Finds the point by day.
  /// </summary>
  /// <param name="day">The day.</param>
  /// <returns></returns>
  public GrowthCurvePointModel FindPointByDay(int day) => Points.FirstOrDefault(p => p.Day >= day);

  /// <summary>
  ///   Updates the growth curve.
  /// </summary>
  /// <param name="curves">The curves.</param>
  /// <param name="newName">The new name.</param>
  /// <returns>True if ok, False if the name already exist.</returns>
  public bool UpdateGrowthCurve(ObservableCollection<CurveViewModel> curves, string newName)
  {
    // The default string comparer is case-sensitive. If curves contains this curve, renaming it to
    // its current name returns false.
    HashSet<string> names = [..curves.Select(c => c.Name)];

    if (names.Contains(newName))
    {
      return false;
    }

    Name = newName;
    return true;
  }

  public ObservableCollection<GrowthCurvePointModel> ClonePoints()
  {
    // A null list clones to an empty one, so a clone never has null Points.
    if (Points == null) return [];
    return new ObservableCollection<GrowthCurvePointModel>(Points.Select(p => p.Clone()));
  }

  /// <summary>
  /// Each point is copied through its own Clone into a new collection, so the list is not shared
  /// with this instance.
  /// </summary>
  public CurveViewModel Clone() => new(Id, Name, ClonePoints());

  /// <summary>
  /// Equality covers name, id and points. Comparing against a Clone snapshot detects user edits.
  /// </summary>
  public bool IsEqualTo(CurveViewModel other) =>
    other != null &&
    (ReferenceEquals(this, other) ||
      (Name.IsEqual(other.Name) &&
        Id.IsEqual(other.Id) &&
        Points.IsSequenceEqual(other.Points)));

  object ICloneable.Clone() => Clone();

  #endregion
}
