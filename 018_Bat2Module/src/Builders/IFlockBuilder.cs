/*
 * Setters for one flock's name, weighing hours, curve flags and per-gender growth curves; only
 * name and weighing hours carry defaults.
 */
using System.Collections.Generic;
using Bat2.Module.Model;

namespace Bat2.Module.Builders
{
    public interface IFlockBuilder : IBuilder<Flock>
    {
        void SetName(string name = "");
        void SetUseCurves(bool useCurves);
        void SetUseBothGenders(bool useBothGenders);
        void SetWeightTime(byte? fromHour = null, byte? toHour = null);
        void SetGrowthCurve(Dictionary<ushort, ushort> growthCurve);
        void SetGrowthCurveMale(Dictionary<ushort, ushort> growthCurve);
    }
}
