/*
 * Turns raw BAT2 archive records and logger samples into per-day statistics for one or two
 * genders. Each archive entry yields a DailyStatistic whose average, sigma, coefficient of
 * variation and uniformity are computed from sums and converted from the device scale into the
 * configured unit. The ArchiveDailyInfo overload first builds those days, then fills each day's
 * samples by decoding logger records. It chooses between two encodings by the flag of the first
 * sample. Uniformity is either taken from the device or estimated from a normal-distribution model
 * of the spread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bat2.Module.Model;
using Bat2.Module.Model.Enums;
using Syvilin.Bat.Drop.Repository.Models.Bat2;
using Histogram = Syvilin.Bat.Drop.Repository.Models.Bat2.Histogram;

namespace Syvilin.Bat.Drop.Extensions
{
    public static class DailyStatisticExtensions
    {
        #region Constants
        /// <summary>
        /// Averages below this count as zero for the coefficient of variation, which avoids
        /// dividing by a near-zero value.
        /// </summary>
        private const float MinimumAverage = 0.001f;
        /// <summary>
        /// Used twice: a variance term at or below this gives sigma 0, and a sigma below it gives
        /// 100 percent uniformity.
        /// </summary>
        private const float MinimumSigma = 0.001f;
        /// <summary>
        /// Constants used only by Gauss and GaussIntegral.
        /// </summary>
        private const float InvSqrt2Pi = 0.3989423f;
        private const float PolyP = 0.2316419f;
        private const float PolyB1 = 0.31938154f;
        private const float PolyB2 = -0.35656378f;
        private const float PolyB3 = 1.7814779f;
        private const float PolyB4 = -1.8212559f;
        private const float PolyB5 = 1.3302745f;
        /// <summary>
        /// These are the flag bits of the 1.1X encoding. WeightFlag marks a weight, GenderFlag
        /// marks a male weight, and WeightExtendedFlag adds ExtendedWeigtMask (bit 16) to the
        /// value. A flag equal to HourFlagForV11X sets the hour.
        /// </summary>
        private const byte WeightFlag = 0x20;
        private const ushort WeightExtendedFlag = 0x01;
        private const byte HourFlagForV11X = 0x00;
        private const byte GenderFlag = 0x10;
        private const int ExtendedWeigtMask = 0x10000;
        /// <summary>
        /// Flag values and bits of the 1.5X encoding, decoded in ParseSamples15X.
        /// </summary>
        private const byte HourFlagForV15X = 0xF7;
        private const byte SamplesBreakpoint = 0x7F;
        private const byte ExtendedWeigtMaskV15X = 0x01;
        private const byte GenderFlagV15X = 0x02;
        /// <summary>
        /// The first archive entry with a day number above this ends the mapping.
        /// </summary>
        private const int MaximumDayNumber = 9999;
        #endregion

        #region Public Methods

        /// <summary>
        /// Map into respective model.
        /// Daily stats without Male Stat are available for configuration by genders.
        /// Data will not found if this statistics is empty.
        /// </summary>
        /// <param name="archive">Archive as starting point for map into respective model</param>
        /// <param name="config">Configuration from BAT2 device</param>
        /// <returns>Model of daily Key-Values</returns>
        public static IEnumerable<DailyStatistic> MapTo(this IEnumerable<Archive> archive, ConfigSection config)
        {
            if (archive is null)
            {
                throw new ArgumentNullException(nameof(archive));
            }

            if (config is null)
            {
                throw new ArgumentNullException(nameof(config));
            }

            var uniformityRange = config.Config.UniformityRange;
            // Both-genders mode is read from the current flock header when flock weighing is on
            // (UseFlock 1), otherwise from the quick weighing settings.
            var useBothGenders = config.Config.WeighingStart.UseFlock == 1
                ? config.Flocks[config.Config.WeighingStart.CurrentFlock].Header.UseBothGenders == 1
                : config.Config.WeighingStart.QuickWeighing.UseBothGenders == 1;

            var daily = new List<DailyStatistic>();
            foreach (var a in archive)
            {
                if (a.DayNumber > MaximumDayNumber)
                {
                    // This is break, not continue, so every entry after the first day above 9999
                    // is dropped and the result is a prefix of the archive.
                    break;
                }

                daily.Add(a.MapTo(uniformityRange, useBothGenders, config.Config.Units));
            }

            // Returning a List lets the ArchiveDailyInfo overload read these same DailyStatistic
            // objects by index and change them in place.
            return daily;
        }
        
        /// <summary>
        /// Map into respective model.
        /// Daily stats without Male Stat are available for configuration by genders.
        /// Data will not found if this statistics is empty.
        /// </summary>
        /// <param name="archiveInfo">Archive as starting point for map into respective model</param>
        /// <param name="config">Configuration from BAT2 device</param>
        /// <returns>Model of daily Key-Values</returns>
        public static IEnumerable<DailyStatistic> MapTo(this IEnumerable<ArchiveDailyInfo> archiveInfo, ConfigSection config)
        {
            // Archives are mapped in input order, so position i here pairs with position i in
            // archiveInfo. The loop runs over the mapped count, which is shorter when the day
            // limit cuts the list.
            var dailyStatistics = archiveInfo.Select(s => s.Archive).MapTo(config);

            for (var i = 0; i < dailyStatistics.Count(); i++)
            {
                var daily = dailyStatistics.ElementAt(i);

                // Days with no weighed birds of either gender keep their samples as they are and
                // are not decoded.
                if (!HasData(daily))
                {
                    continue;
                }
                // Decoded hours and minutes are placed on the calendar date of the day's
                // TimeStamp.
                ParseSamples(archiveInfo.ElementAt(i).Samples, out var female, out var male, config.Config.Units, daily.TimeStamp);

                // Existing samples are replaced, not merged.
                daily.FemaleStatistic.Samples.Clear();
                foreach (var record in female)
                {
                    daily.FemaleStatistic.Samples.Add(record);
                }

                // Male records are discarded when the day has no male stat, that is, when only one
                // gender is in use.
                if (daily.MaleStatistic is not null)
                {
                    daily.MaleStatistic.Samples.Clear();
                    foreach (var record in male)
                    {
                        daily.MaleStatistic.Samples.Add(record);
                    }
                }
            }

            return dailyStatistics;
        }
        #endregion

        #region Helpers

        private static DailyStatistic MapTo(this Archive rawStat, byte uniformityRange, bool useBothGenders, Unit unit)
        {
            // The timestamp takes only the archive's date, at hour 0, with the local zone's offset
            // evaluated at default(DateTime).
            var tmp = new DailyStatistic
            {
                DayNumber = rawStat.DayNumber,
                TimeStamp = new DateTimeOffset(rawStat.DateTime.Year, rawStat.DateTime.Month, rawStat.DateTime.Day, HourFlagForV11X, 0, 0, TimeZoneInfo.Local.GetUtcOffset(default))
            };

            var stat = rawStat.MapTo(uniformityRange, unit);
            // An archive with no stats still yields a day with an empty female stat and histogram,
            // so later code can read FemaleStatistic without a null check.
            if (stat is null || !stat.Any())
            {
                tmp.FemaleStatistic = new Stat
                {
                    Histogram = new Histogram()
                };
                return tmp;
            }

            // The first stat is treated as female and the second as male. A second stat is ignored
            // unless both genders are used.
            tmp.FemaleStatistic = stat.ElementAt(0);
            if (useBothGenders && stat.Count() >= 2)
            {
                tmp.MaleStatistic = stat.ElementAt(1);
            }

            return tmp;
        }

        private static bool HasData(DailyStatistic stat)
        {
            // MaleStatistic may be null. The lifted comparison then yields false, so only the
            // female count decides.
            return stat.FemaleStatistic.Count > 0 || stat.MaleStatistic?.Count > 0;
        }

        private static void ParseSamples(LoggerSample[] samples, out IList<WeightRecord> female, out IList<WeightRecord> male, Unit unit, DateTimeOffset statisticDate)
        {
            female = new List<WeightRecord>();
            male = new List<WeightRecord>();

            // An empty array yields two empty lists. A null array makes Any throw.
            if (samples.Any() is false)
            {
                return;
            }

            var firstRecord = samples.FirstOrDefault();

            // The first sample's flag picks the encoding. Any first flag other than the two hour
            // markers leaves both lists empty.
            switch (firstRecord.Flag)
            {
                case HourFlagForV11X:
                    ParseSamples11X(samples, out female, out male, unit, statisticDate);
                    break;

                case HourFlagForV15X:
                    ParseSamples15X(samples, out female, out male, unit, statisticDate);
                    break;
            }
        }

        /// <summary>
        /// Parses raw statistics data for Versions 1.1X - 1.5X.
        /// Hour will be interpretate in format <[WeightFlag] [ExtendedBit] [Data]>
        /// </summary>
        /// <param name="samples">Raw data</param>
        /// <param name="female">Weight records for female</param>
        /// <param name="male">Weight records for male</param>
        /// <param name="unit">Unit wich shoud be used for converting</param>
        /// <param name="statisticDate">Start date of statistic date</param>
        private static void ParseSamples11X(LoggerSample[] samples, out IList<WeightRecord> female, out IList<WeightRecord> male, Unit unit, DateTimeOffset statisticDate)
        {
            female = new List<WeightRecord>();
            male = new List<WeightRecord>();

            // The hour carries over: each weight takes the last hour marker seen, or 0 before the
            // first one.
            byte hour = 0;

            foreach (var sample in samples)
            {
                switch (sample.Flag)
                {
                    case HourFlagForV11X:
                        hour = (byte)sample.Value;
                        break;

                    case WeightFlag:
                        // Minutes are always 0 in this encoding. The DateTime constructor throws
                        // ArgumentOutOfRangeException if the last hour marker is above 23.
                        female.Add(new WeightRecord
                        {
                            DateTime = new DateTime(statisticDate.Year, statisticDate.Month, statisticDate.Day, hour, 0, 0),
                            Weight = Bat2Extensions.ConvertUnitsFromScale(sample.Value, unit)
                        });
                        break;

                    // For example, flag 0x21 with value 0x2345 records a female weight of 0x12345,
                    // which is 74565 in scale units.
                    case WeightFlag | WeightExtendedFlag:
                        female.Add(new WeightRecord
                        {
                            DateTime = new DateTime(statisticDate.Year, statisticDate.Month, statisticDate.Day, hour, 0, 0),
                            Weight = Bat2Extensions.ConvertUnitsFromScale(sample.Value | ExtendedWeigtMask, unit)
                        });
                        break;

                    case WeightFlag | GenderFlag:
                        male.Add(new WeightRecord
                        {
                            DateTime = new DateTime(statisticDate.Year, statisticDate.Month, statisticDate.Day, hour, 0, 0),
                            Weight = Bat2Extensions.ConvertUnitsFromScale(sample.Value, unit)
                        });
                        break;

                    case WeightFlag | GenderFlag | WeightExtendedFlag:
                        male.Add(new WeightRecord
                        {
                            DateTime = new DateTime(statisticDate.Year, statisticDate.Month, statisticDate.Day, hour, 0, 0),
                            Weight = Bat2Extensions.ConvertUnitsFromScale(sample.Value | ExtendedWeigtMask, unit)
                        });
                        break;

                    default:
                        // An unknown flag ends parsing, and the records decoded so far are kept.
                        return;
                }
            }
        }

        private static void ParseSamples15X(LoggerSample[] samples, out IList<WeightRecord> female, out IList<WeightRecord> male, Unit unit, DateTimeOffset statisticDate)
        {
            female = new List<WeightRecord>();
            male = new List<WeightRecord>();

            byte hour = 0;

            foreach (var sample in samples)
            {
                // Flag 0x7F ends the data even if more samples follow.
                if (sample.Flag == SamplesBreakpoint)
                {
                    break;
                }

                if (sample.Flag == HourFlagForV15X)
                {
                    hour = (byte)sample.Value;
                    continue;
                }

                // For example, flag 0x7B gives minutes 0x7B >> 2 = 30. Its bit 0 is set, so the
                // weight gains bit 16, and its bit 1 is set, so the record is male. Flags up to
                // 0xFF give minutes up to 63, and DateTime throws above 59.
                var minutes = (byte)(sample.Flag >> 2);
                var weight = (int)((sample.Flag & ExtendedWeigtMaskV15X) == 1 ? sample.Value | ExtendedWeigtMask : sample.Value);
                var record = new WeightRecord
                {
                    DateTime = new DateTime(statisticDate.Year, statisticDate.Month, statisticDate.Day, hour, minutes, 0),
                    Weight = Bat2Extensions.ConvertUnitsFromScale(weight, unit)
                };

                // A clear bit 1 means female, so a single-gender day receives all of its records
                // in the female list.
                if ((sample.Flag & GenderFlagV15X) == GenderFlagV15X)
                {
                    male.Add(record);
                }
                else
                {
                    female.Add(record);
                }
            }
        }

        private static IEnumerable<Stat> MapTo(this Archive archive, int uniformityRange, Unit unit)
        {
            var result = new List<Stat>();

            // A null archive returns an empty list, which the caller turns into an empty female
            // stat.
            if (archive is null)
            {
                return result;
            }

            // Index i selects the same gender in Stat, LastAverage, TargetWeight, RealUniformity
            // and Hist, so those arrays need at least as many entries as Stat.
            for (var i = 0; i < archive.Stat.Length; i++)
            {
                var stat = archive.Stat[i];

                // A count of 0 gives an average of 0 instead of dividing by zero.
                var average = Convert.ToInt32(stat.Count == 0 ? 0.0f : stat.XSuma / stat.Count);
                // Gain is the average minus LastAverage for the same gender. It is taken in scale
                // units before conversion.
                var gain = archive.LastAverage[i];
                var sigma = CalcSigma(stat.XSuma, stat.X2Suma, stat.Count);

                // Average, gain, target, sigma and histogram values are converted to the
                // configured unit, but Cv and uniformity are computed from unconverted scale
                // values. When RealUniformityUsed is 1, the device's own uniformity is used;
                // otherwise it is estimated by CalcUniformity.
                var tmp = new Stat
                {
                    Count = (int)stat.Count,
                    Gain = Bat2Extensions.ConvertUnitsFromScale(average - gain, unit),
                    Average = Bat2Extensions.ConvertUnitsFromScale(average, unit),
                    Target = Bat2Extensions.ConvertUnitsFromScale(archive.TargetWeight[i], unit),
                    Cv = CalcVariation(average, sigma),
                    Uniformity = (byte)(archive.RealUniformityUsed == 1
                        ? archive.RealUniformity[i]
                        : CalcUniformity(average, sigma, uniformityRange)),
                    Sigma = Bat2Extensions.ConvertUnitsFromScale(Convert.ToInt32(sigma), unit),
                    Histogram = new Histogram
                    {
                        Center = Bat2Extensions.ConvertUnitsFromScale(archive.Hist[i].Center, unit),
                        Step = Bat2Extensions.ConvertUnitsFromScale(archive.Hist[i].Step, unit)
                    }
                };

                // Slots are copied only when the raw histogram has them.
                if (archive.Hist[i].Slot is not null)
                {
                    foreach (var s in archive.Hist[i].Slot)
                    {
                        tmp.Histogram.Slots.Add(s);
                    }
                }

                result.Add(tmp);
            }

            return result;
        }

        /// <summary>
        /// Equals with Function "O5_S 0-9+Sigma" => "uiSigma = 0; if (!iCount || iCount == 1) return 0; "
        /// uiSigma = ulXSuma * ulXSuma / iCount;
        /// uiSigma = ulX2Suma - uiSigma; if (uiSigma <= 0) return 0;
        /// uiSigma = 1 / (iCount - 1) * uiSigma;
        /// uiSigma = (float) sqrtf((double) uiSigma);
        /// </summary>
        private static float CalcSigma(float xSum, float x2Sum, int count)
        {
            // This is the sample standard deviation from a sum and a sum of squares: sqrt((x2Sum -
            // xSum²/count) / (count - 1)). For example, xSum 30, x2Sum 310 and count 3 give 310 -
            // 300 = 10, then 10 / 2 = 5, so sigma is about 2.236. Counts of 0 or 1 give 0.
            if (count <= 1)
            {
                return 0;
            }

            var scale = xSum * xSum / count;
            scale = x2Sum - scale;
            // Variance terms at or below 0.001, including negative ones caused by float rounding,
            // give sigma 0.
            if (scale <= MinimumSigma)
            {
                return 0.0f;
            }

            return (float)Math.Sqrt(1.0f / (count - 1) * scale);
        }

        private static float CalcVariation(float average, float sigma)
        {
            if (average < MinimumAverage)
            {
                return 0;
            }

            // This is the coefficient of variation in percent. For example, sigma 100 with average
            // 2000 gives 5.
            return (sigma / average * 100.0f);
        }

        private static int CalcUniformity(float average, float sigma, int uniformityRange)
        {
            if (sigma < MinimumSigma)
            {
                return 100;
            }

            // x is the number of sigmas covered by the band of plus or minus uniformityRange
            // percent around the average. For example, range 10, average 2000 and sigma 100 give x
            // = 0.1 × 2000 / 100 = 2.0.
            var x = uniformityRange / 100.0f * average / sigma;
            // A band wider than 3 sigmas is treated as holding every bird.
            if (x > 3.0f)
            {
                return 100;
            }

            // GaussIntegral returns the area of one tail beyond x. Doubling it and subtracting
            // from 1 leaves the share inside the band. For x = 2.0 the tail is about 0.0228, so
            // uniformity is (int)95.45 = 95.
            var gaussIntergral = Gauss(x);
            gaussIntergral = GaussIntegral(x, gaussIntergral);
            gaussIntergral *= 2.0f;

            gaussIntergral = 1.0f - gaussIntergral;
            return (int)(gaussIntergral * 100.0f);
        }

        private static float Gauss(float x)
        {
            // This is the standard normal density at x.
            return (InvSqrt2Pi * (float)Math.Exp(-x * x / 2.0f));
        }

        private static float GaussIntegral(float x, float gaussx)
        {
            // The result is a fifth-degree polynomial in t = 1 / (1 + PolyP·x), built from running
            // powers of t and multiplied by the density passed in.
            var t = 1.0f / (1.0f + PolyP * x);
            var ret = PolyB1 * t;
            var tPow = t * t;
            ret += PolyB2 * tPow;
            tPow *= t;
            ret += PolyB3 * tPow;
            tPow *= t;
            ret += PolyB4 * tPow;
            tPow *= t;
            ret += PolyB5 * tPow;
            return gaussx * ret;
        }

        #endregion
    }
}
