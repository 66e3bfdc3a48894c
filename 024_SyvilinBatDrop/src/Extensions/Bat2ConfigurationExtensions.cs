/*
 * Converts Bat2 scale configuration between three shapes: the device model read from the module
 * (Config plus a Flock array), Bat2ConfigurationViewModel, and the repository Configuration saved
 * to file. Reading from the device, MapTo fills scale and weighing sections, one GSM or RS485
 * section, and flocks whose female and male curves are merged per day with weights converted from
 * scale units. Writing back, MapFrom picks a builder family from the firmware version, then sets
 * hardware, weighing, scale and per-flock curve values, converting weights to scale units with a
 * floor. The file path copies fields one to one in both directions.
 */
namespace Syvilin.Bat.Drop.Extensions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Bat2.Module.Builders;
    using Bat2.Module.Model;
    using Bat2.Module.Model.Enums;
    using Models.Enums;
    using Repository.Models.Bat2;
    using ViewModels.Helpers;
    using ViewModels.Helpers.Configuration;
    using Config = Bat2.Module.Model.Config;
    using CurvePoint = Repository.Models.Bat2.CurvePoint;
    using Flock = Repository.Models.Bat2.Flock;
    using Gsm = Repository.Models.Bat2.Gsm;
    using Modbus = Repository.Models.Bat2.Modbus;
    using ScaleDetail = Repository.Models.Bat2.ScaleDetail;

    /// <summary>
    /// Class Bat2ConfigurationExtensions extends Bat2 module for map configuration between <see cref="Bat2.Module"/> and <see cref="Syvilin.Bat.Drop"/>.
    /// </summary>
    public static class Bat2ConfigurationExtensions
    {
        #region private constants

        /// <summary>
        /// Used when the device reports a blank or whitespace identification number, so the view
        /// model never gets an empty IdentificationNumber.
        /// </summary>
        private const string DefaultIdentificationNumber = "1";
        /// <summary>
        /// Marker read from flock headers: a header Number of 255 ends flock reading, and a
        /// WeighFrom or WeighTill of 255 is replaced by hour 0 or 23.
        /// </summary>
        private const byte InvalidValue = 255;
        /// <summary>
        /// Lower bound, in scale units, that CheckMinimumWeight applies to every curve and initial
        /// weight written to the builder.
        /// </summary>
        private const double MinimumAllowedWeight = 30;

        #endregion

        #region public methods

        /// <summary>
        /// Method <see cref="MapTo(Bat2.Module.Model.Config,Bat2.Module.Model.Flock[])"/> maps the <see cref="Bat2.Module.Model.Config"/> to the <see cref="ViewModels.Helpers.Bat2ConfigurationViewModel"/>. 
        /// </summary>
        /// <param name="config">Represents the <see cref="Config"/> to which we are mapping.</param>
        /// <param name="flocks">The flocks.</param>
        /// <returns>An instance of the <see cref="ViewModels.Helpers.Bat2ConfigurationViewModel"/> class, or a NULL reference if the specified <see cref="config"/> is a NULL.</returns>
        public static Bat2ConfigurationViewModel MapTo(this Config config, Bat2.Module.Model.Flock[] flocks)
        {
            // A null config yields null rather than throwing, so callers must check the result.
            if (config is null)
            {
                return null;
            }

            var identificationNumber = config.IdentificationNumber;
            // Only IdentificationNumber falls back to "1"; Name is filled from the raw value, so
            // it can stay blank while IdentificationNumber becomes "1".
            if (string.IsNullOrWhiteSpace(identificationNumber))
            {
                identificationNumber = DefaultIdentificationNumber;
            }

            // MapWeighing reads index 0 and 1 of the margin arrays, so both must hold at least two
            // items. Gsm and Modbus on the scale section are filled by the switch that follows,
            // not by MapScaleDetail.
            var result = new Bat2ConfigurationViewModel
            {
                IdentificationNumber = identificationNumber,
                Name = config.IdentificationNumber,
                Type = config.HwVersion.MapFrom(),
                FirmwareVersion = config.Version,
                Scale = MapScaleDetail(config),
                Weighing = MapWeighing(config)
            };

            // Only one communication section is filled: GSM for Gsm and MBridge hardware, RS485
            // for Modbus and both Dacs types. Any other HwVersion leaves both as
            // ScaleDetailViewModel constructs them.
            switch (config.HwVersion)
            {
                case HwVersion.Gsm:
                case HwVersion.MBridge:
                    result.Scale.Gsm = config.Gsm.MapTo();
                    break;
                case HwVersion.Modbus:
                case HwVersion.DacsAcs6:
                case HwVersion.DacsLw1:
                    result.Scale.Modbus = config.Rs485.MapTo();
                    break;
            }

            // A null or empty flocks array gives no flocks; config.Units is passed so curve
            // weights come out in the configured unit.
            result.Flocks.AddRange(flocks.MapTo(config.Units));
            // CurrentFlock is a position in the mapped list, not a flock Id. Example: UseFlock 1
            // and CurrentFlock 2 with three mapped flocks selects the third; CurrentFlock 3
            // selects nothing. Null flocks are skipped and mapping stops at the first invalid
            // header, so positions here count only mapped flocks.
            if (config.WeighingStart.UseFlock == 1 && config.WeighingStart.CurrentFlock < result.Flocks.Count)
            {
                result.SelectedFlock = result.Flocks.ElementAt(config.WeighingStart.CurrentFlock);
            }

            return result;
        }

        /// <summary>
        /// Method <see cref="MapVersion(System.Version)"/> maps the <see cref="System.Version"/> to the <see cref="ConfigVersion"/> object.
        /// </summary>
        /// <param name="version">Represents a <see cref="System.Version"/> to which we are mapping.</param>
        /// <returns>An instance of the <see cref="ConfigVersion"/> value.</returns>
        /// <exception cref="ArgumentNullException"> if a <paramref name="version"/> is  NULL. </exception>
        /// <exception cref="ArgumentOutOfRangeException"> if a <paramref name="version"/> is out of the range.</exception>
        public static ConfigVersion MapVersion(this Version version)
        {
            if (version == null)
            {
                throw new ArgumentNullException(nameof(version));
            }
            // Only major version 1 is accepted; any other major throws with the out-of-range
            // firmware resource message.
            if (version.Major != 1)
            {
                throw new ArgumentOutOfRangeException(nameof(version), version, Properties.Resources.ExceptionFwOutOfRange);
            }

            // Minor ranges map to config families: 10-19 to v11x, 50-59 to v15x, 60-69 and the
            // single value 99 to v16x. Example: 1.55 gives v15x, while 1.30 throws
            // ArgumentOutOfRangeException.
            return version.Minor switch
            {
                >= 10 and < 20 => ConfigVersion.v11x,
                >= 50 and < 60 => ConfigVersion.v15x,
                >= 60 and < 70 => ConfigVersion.v16x,
                99 => ConfigVersion.v16x,
                _ => throw new ArgumentOutOfRangeException(nameof(version), version, Properties.Resources.ExceptionUnsupportedFwVersion)
            };
        }

        /// <summary>
        /// Method <see cref="MapDeviceType(Syvilin.Bat.Drop.Repository.Models.Enums.HardwareVersion)"/> returns the string that represents the selected <see cref="Syvilin.Bat.Drop.Repository.Models.Enums.HardwareVersion"/>. 
        /// </summary>
        /// <param name="type">Represents the <see cref="Syvilin.Bat.Drop.Repository.Models.Enums.HardwareVersion"/> type.</param>
        /// <returns>A <see cref="string"/> value that represents parameter <paramref name="type"/>.</returns>
        /// <exception cref="ArgumentOutOfRangeException">Thrown if the received <paramref name="type"/> is not in range.</exception>
        public static string MapDeviceType(this Repository.Models.Enums.HardwareVersion type)
        {
            // Returns a key string per hardware type; NoModule and Bat2Connect carry no "Type"
            // prefix, unlike the other five. An undefined enum value throws.
            return type switch
            {
                Repository.Models.Enums.HardwareVersion.NoModule => "NoModule",
                Repository.Models.Enums.HardwareVersion.Gsm => "TypeGsm",
                Repository.Models.Enums.HardwareVersion.Modbus => "TypeModbus",
                Repository.Models.Enums.HardwareVersion.DacsLw1 => "TypeDacsLw1",
                Repository.Models.Enums.HardwareVersion.DacsAcs6 => "TypeDacsAcs6",
                Repository.Models.Enums.HardwareVersion.MBridge => "TypeMBridge",
                Repository.Models.Enums.HardwareVersion.Bat2Connect => "Bat2Connect",
                _ => throw new ArgumentOutOfRangeException(nameof(type), type, Properties.Resources.ExceptionUnsupportedHwType)
            };
        }

        /// <summary>
        /// Method <see cref="MapFrom(Syvilin.Bat.Drop.ViewModels.Helpers.Bat2ConfigurationViewModel)"/> maps the <see cref="Bat2ConfigurationViewModel"/> to the <see cref="IConfigBuilder"/> object.
        /// </summary>
        /// <param name="model">Represents a <see cref="Bat2ConfigurationViewModel"/> to which we are mapping.</param>
        /// <returns>An instance of the <see cref="IConfigBuilder"/> class, or a NULL reference if the specified <see cref="model"/> is a NULL.</returns>
        public static IConfigBuilder MapFrom(this Bat2ConfigurationViewModel model)
        {
            // A null model returns null, as MapTo does for a null config.
            if (model is null)
            {
                return null;
            }

            // The firmware version picks the builder family, and an unsupported version throws
            // NotSupportedException before anything is set. FirmwareVersion must be non-null,
            // since CreateBuilder reads Major without a check.
            var builder = CreateBuilder(model.FirmwareVersion);
            builder.SetHwVersion(model.Type.MapTo());

            // Mirrors the switch in MapTo: only the section matching the hardware type is written,
            // so the other section may be null here. NoModule and Bat2Connect write neither.
            switch (model.Type)
            {
                case Repository.Models.Enums.HardwareVersion.Gsm:
                case Repository.Models.Enums.HardwareVersion.MBridge:
                    // SetGsm throws NotSupportedException when the builder is neither a 15X nor an
                    // 11X builder.
                    SetGsm(ref builder, model.Scale.Gsm);
                    break;
                case Repository.Models.Enums.HardwareVersion.Modbus:
                case Repository.Models.Enums.HardwareVersion.DacsAcs6:
                case Repository.Models.Enums.HardwareVersion.DacsLw1:
                    SetModbus(ref builder, model.Scale.Modbus);
                    break;
            }

            // Weighing and Scale must be non-null, because both setters dereference them directly.
            SetWeighingParameters(ref builder, model.Weighing);
            SetScaleParameters(ref builder, model.Scale);
            // Each flock is handed to the builder with its Id, and the lambda configures that
            // flock's builder. A foreach variable is fresh per iteration in C#, so each lambda
            // sees its own flock even if the builder runs it later.
            foreach (var flock in model.Flocks)
            {
                builder.SetFlock(
                    flockBuilder =>
                    {
                        // Curves are converted with the scale's unit, the same unit
                        // SetScaleParameters writes and MapTo used when reading them.
                        MapCurves(flock, out var femaleCurve, out var maleCurve, model.Scale.Units);
                        flockBuilder.SetGrowthCurve(femaleCurve);
                        flockBuilder.SetGrowthCurveMale(maleCurve);
                        flockBuilder.SetName(flock.Name);
                        flockBuilder.SetUseBothGenders(flock.UseBothGenders);
                        flockBuilder.SetUseCurves(flock.UseGrowthCurves);
                        flockBuilder.SetWeightTime(flock.WeightFrom, flock.WeightTo);
                    }
                    , flock.Id);
            }

            return builder;
        }
        #endregion

        #region private methods

        /// <summary>
        /// Copies only units and modes; the communication sections are left for MapTo to fill by
        /// hardware type.
        /// </summary>
        private static ScaleDetailViewModel MapScaleDetail(this Config config)
        {
            return config is null ? null : new ScaleDetailViewModel
            {
                Units = config.Units,
                AutoMode = config.AutoMode,
                JumpMode = config.JumpMode,
                Backlight = config.Backlight,
            };
        }

        /// <summary>
        /// Index 0 of each margin array feeds the female fields and index 1 the male fields;
        /// WeightCorrection must be non-null.
        /// </summary>
        private static WeighingViewModel MapWeighing(this Config config)
        {
            return config is null ? null : new WeighingViewModel
            {
                MarginAboveFemale = config.MarginAbove[0],
                MarginBelowFemale = config.MarginBelow[0],
                MarginAboveMale = config.MarginAbove[1],
                MarginBelowMale = config.MarginBelow[1],
                HistogramRange = config.HistogramRange,
                UniformityRange = config.UniformityRange,
                Day1 = config.WeightCorrection.Day1,
                Day2 = config.WeightCorrection.Day2,
                CorrectionValue = config.WeightCorrection.Correction,
                Filter = config.Filter,
                StabilizationRange = config.StabilizationRange,
                StabilizationTime = config.StabilizationTime
            };
        }

        /// <summary>
        /// Byte flags become booleans by comparing with 1, so any value other than 1 reads as
        /// false.
        /// </summary>
        private static GsmViewModel MapTo(this Bat2.Module.Model.Gsm gsm)
        {
            if (gsm is null)
            {
                return null;
            }

            // SendDataPeriodically is always set true here, and a Period2 of 0 is raised to 1, the
            // same floor SetGsm applies when writing back.
            var viewModel = new GsmViewModel
            {
                UseGsmCommunication = gsm.Use is 1,
                SendDataPeriodically = true,
                TimeOfSendingHours = gsm.MidnightSendHour,
                TimeOfSendingMinutes = gsm.MidnightSendMin,
                Period1 = gsm.PeriodMidnight1,
                Period2 = gsm.PeriodMidnight2 == 0 ? (byte) 1 : gsm.PeriodMidnight2,
                Day1 = gsm.DayMidnight1,
                SendOnRequest = gsm.SendOnRequest is 1,
                CheckNumbers = gsm.CheckNumbers is 1
            };

            // Blank slots in the device number table are dropped and a "+" is prepended to each
            // kept number; SetGsm strips the first character again before writing.
            foreach (var number in gsm.Numbers)
            {
                if (!string.IsNullOrWhiteSpace(number))
                {
                    viewModel.Numbers.Add("+" + number);
                }
            }

            // When the device sends at midnight, the stored hour and minute are replaced by 00:00.
            // SendAtMidnight later reads 00:00 with GSM in use and periodic sending on as the
            // midnight flag, so the setting round-trips.
            if (gsm.SendMidnight is 1)
            {
                viewModel.TimeOfSendingHours = 0;
                viewModel.TimeOfSendingMinutes = 0;
            }

            // The frequency comes only from DayMidnight1 and PeriodMidnight1.
            viewModel.SendingFrequency = MapGsmSendingFrequency(gsm.DayMidnight1, gsm.PeriodMidnight1);

            return viewModel;
        }

        private static ModbusViewModel MapTo(this Bat2.Module.Model.Rs485 rs485)
        {
            // Null RS485 data yields a null Modbus section.
            return rs485 is null ? null : new ModbusViewModel
            {
                Address = rs485.Address,
                Speed = rs485.Speed,
                Parity = rs485.Parity,
                Protocol = rs485.Protocol,
                ReplyDelay = rs485.ReplyDelay,
                SilentInterval = rs485.SilentInterval
            };
        }

        private static IEnumerable<FlockViewModel> MapTo(this Bat2.Module.Model.Flock[] flocks, Unit unit)
        {
            var collection = new List<FlockViewModel>();
            // Null or empty input gives an empty list, never null.
            if (flocks is null || !flocks.Any())
            {
                return collection;
            }

            foreach (var flock in flocks)
            {
                // Null entries are skipped, but a flock that maps to null (header Number 255) ends
                // the loop and no later flock is mapped.
                if (flock is null)
                {
                    continue;
                }

                var result = flock.MapTo(unit);
                if (result is null)
                {
                    // Example: header numbers 0, 1, 255, 3 give two flock view models.
                    break;
                }

                collection.Add(result);
            }

            return collection;
        }

        private static FlockViewModel MapTo(this Bat2.Module.Model.Flock flock, Unit unit)
        {
            // A header Number of 255 returns null, which the list mapper treats as the end of the
            // flocks.
            if (flock is null || flock.Header.Number == InvalidValue)
            {
                return null;
            }

            // Unset weigh hours (255) become the full day, 0 to 23. Initial weights are the first
            // point of each growth curve, so both arrays must hold at least one item.
            var result = new FlockViewModel
            {
                Id = flock.Header.Number,
                Name = flock.Header.Name,
                UseBothGenders = flock.Header.UseBothGenders == 1,
                UseGrowthCurves = flock.Header.UseCurves == 1,
                WeightFrom = flock.Header.WeighFrom == InvalidValue ? (byte)0 : flock.Header.WeighFrom,
                WeightTo = flock.Header.WeighTill == InvalidValue ? (byte)23 : flock.Header.WeighTill,
                InitialWeightFemale = flock.GrowthCurve[0].Weight.ConvertUnitsFromScale(unit),
                InitialWeightMale =
                    flock.GrowthCurveMale[0].Weight.ConvertUnitsFromScale(unit)
            };

            // The curve is created with false, the argument slot that MapToViewModel fills from
            // Curve.IsEditable, and is named with the NoName resource.
            var selectedCurve = new CurveViewModel(false) {Name = Properties.Resources.NoName};
            // Female points are added first; male points are then merged into them by day.
            selectedCurve.Points.AddRange(MapTo(flock.GrowthCurve, flock.GrowthCurveMale, unit));
            result.SelectedCurve = selectedCurve;

            return result;
        }

        private static IEnumerable<CurvePointViewModel> MapTo(Bat2.Module.Model.CurvePoint[] female, Bat2.Module.Model.CurvePoint[] male, Unit unit)
        {
            var result = new List<CurvePointViewModel>();
            MapFemaleCurve(ref result, female, unit);
            MapMaleCurve(ref result, male, unit);

            return result;
        }

        private static void MapFemaleCurve(
            ref List<CurvePointViewModel> points,
            Bat2.Module.Model.CurvePoint[] female,
            Unit unit)
        {
            // A null or empty curve adds nothing.
            if (female is null || !female.Any())
            {
                return;
            }

            var firstCurve = female.ElementAt(0);
            // A first point of day 0 and weight 0 marks the curve as unset, so no points are taken
            // from it.
            if (firstCurve.Day == 0 && firstCurve.Weight == 0)
            {
                return;
            }

            // Days must rise strictly; the first day not above the previous one ends reading.
            // Example: days 1, 7, 14, 0 add three points and stop at the 0.
            var minDay = -1;
            foreach (var curve in female)
            {
                if (curve.Day <= minDay)
                {
                    return;
                }

                points.Add(new CurvePointViewModel
                {
                    Day = curve.Day,
                    FemaleWeight = curve.Weight.ConvertUnitsFromScale(unit)
                });
                minDay = curve.Day;
            }
        }

        private static void MapMaleCurve(
            ref List<CurvePointViewModel> points,
            Bat2.Module.Model.CurvePoint[] male,
            Unit unit)
        {
            if (male is null || !male.Any())
            {
                return;
            }

            var firstCurve = male.ElementAt(0);
            if (firstCurve.Day == 0 && firstCurve.Weight == 0)
            {
                return;
            }

            // Same stopping rule as MapFemaleCurve: a day not above the previous one ends reading.
            var minDay = -1;
            foreach (var curve in male)
            {
                if (curve.Day <= minDay)
                {
                    return;
                }

                // A male point on a day already present fills MaleWeight on that point; otherwise
                // a male-only point is appended, so days can end up unsorted. Example: female days
                // 1, 7 and male days 1, 3 give points 1 (both), 7 (female), 3 (male).
                var existing = points.FirstOrDefault(f => f.Day == curve.Day);
                if (existing is null)
                {
                    points.Add(new CurvePointViewModel
                    {
                        Day = curve.Day,
                        MaleWeight = curve.Weight.ConvertUnitsFromScale(unit)
                    });
                }
                else
                {
                    existing.MaleWeight = curve.Weight.ConvertUnitsFromScale(unit);
                }
                minDay = curve.Day;
            }
        }

        private static SendingFrequency MapGsmSendingFrequency(ushort day1, byte period1)
        {
            if (day1 is 999) // Operation every period
            {
                // Example: period1 of 1, 2 or 3 gives daily, every second or every third day; any
                // other value, such as 7 or 0, gives OnceAWeek.
                return period1 switch
                {
                    1 => SendingFrequency.EveryDay,
                    2 => SendingFrequency.EverySecondDay,
                    3 => SendingFrequency.EveryThirdDay,
                    _ => SendingFrequency.OnceAWeek
                };
            }

            // Outside the 999 case only 14 and 21 are tested; any other day1, such as 42 or 5,
            // maps to the 42-day variant.
            if (day1 is 14)
            {
                return SendingFrequency.OnceAWeekFor14DaysThenEveryDay;
            }

            return day1 is 21 ? SendingFrequency.OnceAWeekFor21DaysThenEveryDay : SendingFrequency.OnceAWeekFor42DaysThenEveryDay;
        }

        private static IConfigBuilder CreateBuilder(Version version)
        {
            // Builder families by minor version: exactly 10 or 11 gives the 11x builder, 50-59 the
            // 15x, 60-69 and 99 the 16x. Example: 1.12 throws NotSupportedException here.
            if (version.Major != 1)
            {
                throw new NotSupportedException($"Version: {version} is not supported.");
            }

            return version.Minor switch
            {
                11 or 10 => ConfigBuilder.Create11x(),
                >= 50 and <= 59 => ConfigBuilder.Create15x(),
                >= 60 and <= 69 => ConfigBuilder.Create16x(),
                99 => ConfigBuilder.Create16x(),
                _ => throw new NotSupportedException($"Version: {version} is not supported.")
            };
        }

        private static void SetGsm(
            ref IConfigBuilder builder,
            GsmViewModel gsm)
        {
            // The 15X branch is tested first, so it wins for any builder matching both interfaces;
            // it also takes Day1, the second period and a send time, while the 11X call takes only
            // the midnight flag and Period1.
            if (builder is IConfigBuilder15X config15X)
            {
                // A Period2 of 0 is written as 1.
                var period = (byte)(gsm.Period2 == 0 ? 1 : gsm.Period2);
                // Only the time of day of this DateTime carries meaning; hours above 23 or minutes
                // above 59 make the DateTime constructor throw ArgumentOutOfRangeException.
                config15X.SetGsmSendMidnight(
                    SendAtMidnight(gsm),
                    gsm.Period1,
                    gsm.Day1,
                    period,
                    new DateTime(1, 1, 1, gsm.TimeOfSendingHours, gsm.TimeOfSendingMinutes, 0));
            }
            else if (builder is IConfigBuilder11X config11X)
            {
                config11X.SetGsmSendMidnight(SendAtMidnight(gsm), gsm.Period1);
            }
            else
            {
                throw new NotSupportedException("Unsupported GSM version!");
            }

            // These setters run for both builder families after the version-specific call.
            builder.SetGsmUse(gsm.UseGsmCommunication);
            builder.SetGsmSendOnRequest(gsm.SendOnRequest);
            builder.SetGsmCheckNumbers(gsm.CheckNumbers);
            builder.SetGsmNumbers(RemovePlusFromPhoneNumber(gsm.Numbers)); // Numbers are stored in config without "+" character
        }

        private static string[] RemovePlusFromPhoneNumber(IEnumerable<string> numbers)
        {
            // Drops the first character of each number whatever it is, so each number must begin
            // with the "+" that MapTo adds; an empty string makes Remove throw
            // ArgumentOutOfRangeException.
            return numbers.Select(s => s.Remove(0, 1)).ToArray();
        }

        private static bool SendAtMidnight(GsmViewModel gsm)
        {
            // True only when GSM is used, periodic sending is on and the time is exactly 00:00; a
            // null gsm gives false.
            return gsm is not null && gsm.UseGsmCommunication && gsm.SendDataPeriodically && gsm.TimeOfSendingHours == 0 && gsm.TimeOfSendingMinutes == 0;
        }

        private static void SetModbus(ref IConfigBuilder builder, ModbusViewModel modbus)
        {
            // Address is not among the values set on the builder; only parity, protocol, delays
            // and speed are written.
            builder.SetRs485Parity(modbus.Parity);
            builder.SetRs485Protocol(modbus.Protocol);
            builder.SetRs485ReplyDelay(modbus.ReplyDelay);
            builder.SetRs485SilentInterval(modbus.SilentInterval);
            builder.SetRs485Speed(modbus.Speed);
        }

        private static void SetWeighingParameters(ref IConfigBuilder builder, WeighingViewModel weighing)
        {
            builder.SetMargin(weighing.MarginAboveFemale, weighing.MarginBelowFemale);
            builder.SetMarginMale(weighing.MarginAboveMale, weighing.MarginBelowMale);
            builder.SetFilter(weighing.Filter);
            builder.SetStabilizationRange(weighing.StabilizationRange);
            builder.SetStabilizationTime(weighing.StabilizationTime);
            builder.SetHistogramRange(weighing.HistogramRange);
            builder.SetUniformityRange(weighing.UniformityRange);
            // The correction value comes first, then the two days.
            builder.SetWeightCorrection(weighing.CorrectionValue, weighing.Day1, weighing.Day2);
        }

        private static void SetScaleParameters(ref IConfigBuilder builder, ScaleDetailViewModel scale)
        {
            builder.SetUnits(scale.Units);
            builder.SetAutoMode(scale.AutoMode);
            builder.SetJumpMode(scale.JumpMode);
            builder.SetBacklight(scale.Backlight);
        }

        private static void MapCurves(
            FlockViewModel flock,
            out Dictionary<ushort, ushort> femaleData,
            out Dictionary<ushort, ushort> maleData,
            Unit unit)
        {
            // Both dictionaries are always created, so a curve-using flock with no SelectedCurve
            // yields two empty ones.
            femaleData = new Dictionary<ushort, ushort>();
            maleData = new Dictionary<ushort, ushort>();

            // Without growth curves each gender gets a single day-0 point from its initial weight,
            // converted and floored at 30.
            if (!flock.UseGrowthCurves)
            {
                femaleData.Add(0, (ushort)CheckMinimumWeight(flock.InitialWeightFemale.ConvertUnitsToScale(unit)));
                maleData.Add(0, (ushort)CheckMinimumWeight(flock.InitialWeightMale.ConvertUnitsToScale(unit)));
                return;
            }

            if (flock.SelectedCurve is null)
            {
                return;
            }

            // Points are sorted by day so keys are added in ascending order, which also orders the
            // unsorted points MapMaleCurve can leave. Only weights above 0 are kept per gender; a
            // repeated day with a positive weight makes Dictionary.Add throw ArgumentException.
            foreach (var curve in flock.SelectedCurve.Points.OrderBy(o => o.Day))
            {
                if (curve.FemaleWeight > 0)
                {
                    // The cast to ushort drops the fraction: a converted 45.8 is stored as 45,
                    // while a converted 12 is first raised to 30.
                    femaleData.Add(curve.Day, (ushort)CheckMinimumWeight(curve.FemaleWeight.ConvertUnitsToScale(unit)));
                }

                if (curve.MaleWeight > 0)
                {
                    maleData.Add(curve.Day, (ushort)CheckMinimumWeight(curve.MaleWeight.ConvertUnitsToScale(unit)));
                }
            }
        }

        /// <summary>
        /// Raises any weight below 30 to 30 after unit conversion, so a converted value of 12 is sent as 30;
        /// the floor is applied in scale units, after ConvertUnitsToScale.
        /// </summary>
        private static double CheckMinimumWeight(double value)
        {
            return value < MinimumAllowedWeight ? MinimumAllowedWeight : value;
        }
        #endregion

        #region Conversions for "save configuration to file"

        /// <summary>
        /// Maps <see cref="Bat2ConfigurationViewModel"/> to repository <see cref="Repository.Models.Bat2.Configuration"/>.
        /// </summary>
        /// <param name="vm">View model instance.</param>
        /// <returns>Mapped configuration.</returns>
        public static Repository.Models.Bat2.Configuration MapFromViewModel(this Bat2ConfigurationViewModel vm)
        {
            // Unlike MapFrom, a null view model throws instead of returning null.
            if (vm is null)
            {
                throw new ArgumentNullException(nameof(vm));
            }

            // Scale and Weighing are required, since their mappers throw on null;
            // SelectedFlockIndex is copied as the view model reports it.
            var config = new Repository.Models.Bat2.Configuration
            {
                Name = vm.Name,
                IdentificationNumber = vm.IdentificationNumber,
                Type = vm.Type,
                FirmwareVersion = vm.FirmwareVersion,
                SelectedFlockIndex = vm.SelectedFlockIndex,

                Scale = MapFromViewModel(vm.Scale),
                Weighing = MapFromViewModel(vm.Weighing),
            };

            // A null flock list saves no flocks; a null entry in it throws.
            if (vm.Flocks != null)
            {
                foreach (FlockViewModel flockVm in vm.Flocks)
                {
                    config.Flocks.Add(MapFromViewModel(flockVm));
                }
            }

            return config;
        }

        private static ScaleDetail MapFromViewModel(this ScaleDetailViewModel vm)
        {
            // Both Modbus and Gsm sections must be non-null, because their mappers throw on null.
            if (vm is not null)
            {
                return new ScaleDetail
                {
                    Units = vm.Units,
                    AutoMode = vm.AutoMode,
                    JumpMode = vm.JumpMode,
                    Backlight = vm.Backlight,
                    Modbus = MapFromViewModel(vm.Modbus),
                    Gsm = MapFromViewModel(vm.Gsm),
                };
            }

            throw new ArgumentNullException(nameof(vm));
        }

        private static Weighing MapFromViewModel(this WeighingViewModel vm)
        {
            if (vm is not null)
            {
                return new Weighing
                {
                    MarginAboveFemale = vm.MarginAboveFemale,
                    MarginBelowFemale = vm.MarginBelowFemale,
                    MarginAboveMale = vm.MarginAboveMale,
                    MarginBelowMale = vm.MarginBelowMale,
                    HistogramRange = vm.HistogramRange,
                    UniformityRange = vm.UniformityRange,
                    Day1 = vm.Day1,
                    Day2 = vm.Day2,
                    CorrectionValue = vm.CorrectionValue,
                    Filter = vm.Filter,
                    StabilizationRange = vm.StabilizationRange,
                    StabilizationTime = vm.StabilizationTime,
                };
            }

            throw new ArgumentNullException(nameof(vm));
        }

        private static Modbus MapFromViewModel(this ModbusViewModel vm)
        {
            if (vm is not null)
            {
                return new Modbus
                {
                    Address = vm.Address,
                    Speed = vm.Speed,
                    Parity = vm.Parity,
                    Protocol = vm.Protocol,
                    ReplyDelay = vm.ReplyDelay,
                    SilentInterval = vm.SilentInterval,
                };
            }

            throw new ArgumentNullException(nameof(vm));
        }

        private static Gsm MapFromViewModel(this GsmViewModel vm)
        {
            if (vm is null)
            {
                throw new ArgumentNullException(nameof(vm));
            }

            // Period2 of 0 is normalised to 1 on save, while loading copies it unchanged. Numbers
            // keep whatever prefix they carry.
            var result = new Gsm
            {
                UseGsmCommunication = vm.UseGsmCommunication,
                SendDataPeriodically = vm.SendDataPeriodically,
                TimeOfSendingHours = vm.TimeOfSendingHours,
                TimeOfSendingMinutes = vm.TimeOfSendingMinutes,
                Period1 = vm.Period1,
                Period2 = vm.Period2 == 0 ? (byte)1 : vm.Period2,
                Day1 = vm.Day1,
                SendOnRequest = vm.SendOnRequest,
                CheckNumbers = vm.CheckNumbers
            };

            // A null Numbers list saves no numbers.
            if (vm.Numbers != null)
            {
                foreach (string number in vm.Numbers)
                {
                    result.Numbers.Add(number);
                }
            }

            return result;
        }

        private static Flock MapFromViewModel(this FlockViewModel vm)
        {
            // SelectedCurve may be null; it maps to a null Curve.
            if (vm is not null)
            {
                return new Flock
                {
                    Id = vm.Id,
                    Name = vm.Name,
                    UseBothGenders = vm.UseBothGenders,
                    UseGrowthCurves = vm.UseGrowthCurves,
                    WeightFrom = vm.WeightFrom,
                    WeightTo = vm.WeightTo,
                    InitialWeightFemale = vm.InitialWeightFemale,
                    InitialWeightMale = vm.InitialWeightMale,
                    SelectedCurve = MapFromViewModel(vm.SelectedCurve),
                };
            }

            throw new ArgumentNullException(nameof(vm));
        }

        private static Curve MapFromViewModel(this CurveViewModel vm)
        {
            // The only mapper in this section that returns null for null input, so flocks without
            // a selected curve can be saved.
            if (vm is null)
            {
                return null;
            }

            var result = new Curve
            {
                Name = vm.Name,
                IsEditable = vm.IsEditable,
            };

            // Null Points saves an empty list; a null point inside throws.
            if (vm.Points != null)
            {
                foreach (CurvePointViewModel curveVm in vm.Points)
                {
                    result.Points.Add(MapFromViewModel(curveVm));
                }
            }

            return result;
        }

        private static CurvePoint MapFromViewModel(this CurvePointViewModel vm)
        {
            if (vm is not null)
            {
                return new CurvePoint
                {
                    Day = vm.Day,
                    FemaleWeight = vm.FemaleWeight,
                    MaleWeight = vm.MaleWeight
                };
            }

            throw new ArgumentNullException(nameof(vm));
        }

        /// <summary>
        /// Maps repository <see cref="Repository.Models.Bat2.Configuration"/> to <see cref="Bat2ConfigurationViewModel"/>.
        /// </summary>
        /// <param name="model">Repository model instance.</param>
        /// <returns>Mapped view model.</returns>
        public static Bat2ConfigurationViewModel MapToViewModel(this Repository.Models.Bat2.Configuration model)
        {
            // A null repository model throws ArgumentNullException.
            if (model is null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            var vm = new Bat2ConfigurationViewModel
            {
                Name = model.Name,
                IdentificationNumber = model.IdentificationNumber,
                Type = model.Type,
                FirmwareVersion = model.FirmwareVersion,
                Scale = MapToViewModel(model.Scale),
                Weighing = MapToViewModel(model.Weighing),
            };

            // Flocks is enumerated without a null check, and a null entry throws.
            foreach (Flock flock in model.Flocks)
            {
                vm.Flocks.Add(MapToViewModel(flock));
            }

            // -1 means no selection; any other value indexes the loaded flocks by position, and a
            // value outside the list throws ArgumentOutOfRangeException.
            vm.SelectedFlock = model.SelectedFlockIndex == -1 ? null : vm.Flocks[model.SelectedFlockIndex];

            return vm;
        }

        private static FlockViewModel MapToViewModel(this Flock model)
        {
            if (model is not null)
            {
                return new FlockViewModel
                {
                    Id = model.Id,
                    Name = model.Name,
                    UseBothGenders = model.UseBothGenders,
                    UseGrowthCurves = model.UseGrowthCurves,
                    WeightFrom = model.WeightFrom,
                    WeightTo = model.WeightTo,
                    InitialWeightFemale = model.InitialWeightFemale,
                    InitialWeightMale = model.InitialWeightMale,
                    SelectedCurve = MapToViewModel(model.SelectedCurve),
                };
            }

            throw new ArgumentNullException(nameof(model));
        }

        private static CurveViewModel MapToViewModel(this Curve model)
        {
            if (model is null)
            {
                return null;
            }

            // IsEditable goes to the constructor and only Name is set afterwards.
            var result = new CurveViewModel(model.IsEditable)
            {
                Name = model.Name
            };

            // Points must be non-null here, since it is enumerated without a check.
            foreach (CurvePoint point in model.Points)
            {
                result.Points.Add(MapToViewModel(point));
            }

            return result;
        }

        private static CurvePointViewModel MapToViewModel(this CurvePoint model)
        {
            if (model is not null)
            {
                return new CurvePointViewModel
                {
                    Day = model.Day,
                    FemaleWeight = model.FemaleWeight,
                    MaleWeight = model.MaleWeight
                };
            }

            throw new ArgumentNullException(nameof(model));
        }

        private static ScaleDetailViewModel MapToViewModel(this ScaleDetail model)
        {
            // Modbus and Gsm must both be present in the file model; either one missing throws.
            if (model is not null)
            {
                return new ScaleDetailViewModel
                {
                    Units = model.Units,
                    AutoMode = model.AutoMode,
                    JumpMode = model.JumpMode,
                    Backlight = model.Backlight,
                    Modbus = MapToViewModel(model.Modbus),
                    Gsm = MapToViewModel(model.Gsm)
                };
            }

            throw new ArgumentNullException(nameof(model));
        }

        private static WeighingViewModel MapToViewModel(this Weighing model)
        {
            if (model is not null)
            {
                return new WeighingViewModel
                {
                    MarginAboveFemale = model.MarginAboveFemale,
                    MarginBelowFemale = model.MarginBelowFemale,
                    MarginAboveMale = model.MarginAboveMale,
                    MarginBelowMale = model.MarginBelowMale,
                    HistogramRange = model.HistogramRange,
                    UniformityRange = model.UniformityRange,
                    Day1 = model.Day1,
                    Day2 = model.Day2,
                    CorrectionValue = model.CorrectionValue,
                    Filter = model.Filter,
                    StabilizationRange = model.StabilizationRange,
                    StabilizationTime = model.StabilizationTime
                };
            }

            throw new ArgumentNullException(nameof(model));
        }

        private static ModbusViewModel MapToViewModel(this Modbus model)
        {
            if (model is not null)
            {
                return new ModbusViewModel
                {
                    Address = model.Address,
                    Speed = model.Speed,
                    Parity = model.Parity,
                    Protocol = model.Protocol,
                    ReplyDelay = model.ReplyDelay,
                    SilentInterval = model.SilentInterval
                };
            }

            throw new ArgumentNullException(nameof(model));
        }

        private static GsmViewModel MapToViewModel(this Gsm model)
        {
            if (model is null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            // Values are copied as stored, so Period2 keeps whatever the file holds; the save path
            // writes 1 in place of 0.
            var vm = new GsmViewModel
            {
                UseGsmCommunication = model.UseGsmCommunication,
                SendDataPeriodically = model.SendDataPeriodically,
                TimeOfSendingHours = model.TimeOfSendingHours,
                TimeOfSendingMinutes = model.TimeOfSendingMinutes,
                Period1 = model.Period1,
                Period2 = model.Period2,
                Day1 = model.Day1,
                SendOnRequest = model.SendOnRequest,
                CheckNumbers = model.CheckNumbers
            };

            // Numbers are copied verbatim; no prefix is added or removed here, unlike the device
            // path.
            foreach (string number in model.Numbers)
            {
                vm.Numbers.Add(number);
            }

            return vm;
        }
        #endregion
    }
}
