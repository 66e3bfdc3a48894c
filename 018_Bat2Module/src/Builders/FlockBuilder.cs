/*
 * Assembles one Flock for ConfigBuilder.SetFlock. The constructor creates the flock, each setter
 * validates and writes one part of it or its header, and Get returns it. Settings that are never
 * set keep whatever the Flock constructor gave them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bat2.Module.Extensions;
using Bat2.Module.Model;
using Bat2.Module.Utils;

namespace Bat2.Module.Builders
{
    public class FlockBuilder : IFlockBuilder
    {
        private readonly Flock flock;

        public FlockBuilder()
        {
            flock = new Flock();
        }

        public Flock Get()
        {
            return flock;
        }

        public void SetGrowthCurve(Dictionary<ushort, ushort> growthCurve)
        {
            flock.GrowthCurve = GetGrowthCurve(growthCurve);
        }

        public void SetGrowthCurveMale(Dictionary<ushort, ushort> growthCurve)
        {
            flock.GrowthCurveMale = GetGrowthCurve(growthCurve);
        }

        /// <summary>
        /// Shared by both curve setters, and a null dictionary becomes an empty curve. More than 30
        /// points, any day above 999 or any weight below 30 throws. Otherwise each key becomes a
        /// Day and its value a Weight, in the dictionary's enumeration order, so {7: 150} yields
        /// one point with Day 7 and Weight 150.
        /// </summary>
        private static CurvePoint[] GetGrowthCurve(Dictionary<ushort, ushort> growthCurve)
        {
            var curve = growthCurve ?? new Dictionary<ushort, ushort>();

            if (curve.Count > 30)
                throw new ArgumentOutOfRangeException(nameof(growthCurve),
                    $"{nameof(growthCurve)} must have at most {30} points.");

            if (curve.Any(k => k.Key > 999 || k.Value < 30))
                throw new ArgumentOutOfRangeException(nameof(growthCurve),
                    $"{nameof(growthCurve)} point day must be less than {(ushort)999} and weight greater than {(ushort)30}.");

            return curve
                .Select(s => new CurvePoint { Day = s.Key, Weight = s.Value })
                .ToArray();
        }

        /// <summary>
        /// Null is treated as empty, and surrounding spaces are removed before the length check, so
        /// " ABC " is stored as "ABC". Names still longer than 8 characters after trimming throw.
        /// </summary>
        public void SetName(string name)
        {
            var flockName = (name ?? "").Trim();
            if (!flockName.Length.IsBetween(0, 8))
                throw Exceptions.BetweenException("name length", 0, 8, flockName.Length);

            flock.Header.Name = flockName;
        }

        public void SetUseBothGenders(bool useBothGenders)
        {
            flock.Header.UseBothGenders = useBothGenders ? (byte)1 : (byte)0;
        }

        public void SetUseCurves(bool useCurves)
        {
            flock.Header.UseCurves = useCurves ? (byte)1 : (byte)0;
        }


        /// <summary>
        /// A missing hour is stored as Constants.EmptyValue (0xFF), so (6, null) gives WeighFrom 6
        /// and WeighTill 0xFF. Both hours are checked before either is written.
        /// </summary>
        public void SetWeightTime(byte? fromHour, byte? toHour)
        {
            if (fromHour.HasValue && !fromHour.Value.IsBetween(0, 23))
                throw Exceptions.BetweenException(nameof(fromHour), (byte)0, (byte)23, fromHour.Value, "null");

            if (toHour.HasValue && !toHour.Value.IsBetween(0, 23))
                throw Exceptions.BetweenException(nameof(toHour), (byte)0, (byte)23, toHour.Value, "null");

            flock.Header.WeighFrom = fromHour ?? Constants.EmptyValue;
            flock.Header.WeighTill = toHour ?? Constants.EmptyValue;
        }
    }
}
