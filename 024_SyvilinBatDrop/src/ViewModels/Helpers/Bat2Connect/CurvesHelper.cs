using System.Collections.ObjectModel;
using Syvilin.Bat.Drop.Models;
using Syvilin.Bat.Drop.ViewModels.Helpers.Bat2.Configuration;
using Syvilin.Bat.Drop.ViewModels.Template.Bat2Connect;

namespace Syvilin.Bat.Drop.ViewModels.Helpers.Bat2Connect;

/// <summary>
/// The growth curves of a Bat2 Connect template: the read-only default curves (ids below
/// CurveViewModel.CustomIdsStart) and the ids of the user's own curves.
/// </summary>
public static class CurvesHelper
{
    /// <summary>
    /// The reference curves of TemplateCurves, in their order, with ids from 0. A curve with male
    /// targets gives two curves, one per sex. Each call builds new instances.
    /// </summary>
    public static ObservableCollection<CurveViewModel> GetDefaultCurves()
    {
        var curves = new ObservableCollection<CurveViewModel>();
        foreach (var bird in TemplateCurves.GetTemplates().SelectMany(t => t.Products).SelectMany(p => p.Birds))
        {
            var hasMale = bird.Points.Any(p => p.MaleWeight > 0);
            curves.Add(new CurveViewModel(curves.Count, hasMale ? bird.Name + " Female" : bird.Name,
                new ObservableCollection<GrowthCurvePointModel>(bird.Points.Select(p => new GrowthCurvePointModel(p.Day, p.FemaleWeight)))));
            if (hasMale)
            {
                curves.Add(new CurveViewModel(curves.Count, bird.Name + " Male",
                    new ObservableCollection<GrowthCurvePointModel>(bird.Points.Select(p => new GrowthCurvePointModel(p.Day, p.MaleWeight)))));
            }
        }

        return curves;
    }

    /// <summary>
    /// The lowest id from CustomIdsStart to CustomIdsEnd that no curve uses; -1 when all are taken.
    /// </summary>
    public static int GenerateNewId(IEnumerable<CurveViewModel> curves)
    {
        var used = new HashSet<int>(curves.Select(c => c.Id));
        for (var id = CurveViewModel.CustomIdsStart; id <= CurveViewModel.CustomIdsEnd; id++)
        {
            if (!used.Contains(id))
            {
                return id;
            }
        }

        return -1;
    }
}
