/*
 * Builds a ConfigSection one setter at a time. Each setter checks its argument against fixed
 * limits and throws through Exceptions.BetweenException or an argument exception if the check
 * fails. Otherwise it writes straight into the single section created in the constructor. No call
 * order is needed, setters can be repeated, and the last value wins. Get returns that same
 * section. The static factories choose the ConfigVersion and the interface type, and the interface
 * type decides which SetGsmSendMidnight overload a caller can reach. Flocks are filled through a
 * FlockBuilder handed to a callback.
 */
using System;
using System.Linq;
using Bat2.Module.Extensions;
using Bat2.Module.Model;
using Bat2.Module.Model.Enums;
using Bat2.Module.Utils;

namespace Bat2.Module.Builders
{
    /// <summary>
    /// Implements both versioned interfaces, so the class carries both midnight-send overloads; the
    /// factory return types hide the overload that does not match.
    /// </summary>
    public class ConfigBuilder : IConfigBuilder15X, IConfigBuilder11X
    {
        /// <summary>
        /// Created once per builder with the chosen version; every setter writes into it, and Get
        /// hands it out, so setters called after Get keep changing it.
        /// </summary>
        private readonly ConfigSection configSection;

        /// <summary>
        /// Parameterless construction targets v16x, the same version Create16x uses.
        /// </summary>
        public ConfigBuilder()
            : this(ConfigVersion.v16x)
        {
        }

        public ConfigBuilder(ConfigVersion version)
        {
            configSection = new ConfigSection(version);
        }
        
        /// <summary>
        /// Validation comes before the write here and in every other checked setter, so a rejected
        /// value keeps the earlier setting.
        /// </summary>
        public void SetHistogramRange(byte range)
        {
            if (!range.IsBetween(10, 100))
                throw Exceptions.BetweenException(nameof(range), 10, 100, range);

            configSection.Config.HistogramRange = range;
        }

        public void SetUniformityRange(byte range)
        {
            if (!range.IsBetween(1, 49))
                throw Exceptions.BetweenException(nameof(range), 1, 49, range);

            configSection.Config.UniformityRange = range;
        }

        /// <summary>
        /// Runs the caller's callback against a fresh FlockBuilder, then stores the result in slot
        /// index, checked against 0 and 9. Header.Number is set after the callback, so any number
        /// the callback gave the flock is replaced: index 3 always yields number 3. A callback that
        /// throws leaves the slot untouched.
        /// </summary>
        public void SetFlock(Action<IFlockBuilder> build, int index = 0)
        {
            if (build == null)
                throw new ArgumentNullException(nameof(build));

            if (!index.IsBetween(0, 9))
                throw Exceptions.BetweenException(nameof(index), 0, 9, index);

            var flockBuilder = new FlockBuilder();
            build(flockBuilder);
            configSection.Flocks[index] = flockBuilder.Get();
            configSection.Flocks[index].Header.Number = (byte)index;
        }

        public void SetHwVersion(HwVersion version)
        {
            configSection.Config.HwVersion = version;
        }

        public ConfigSection Get()
        {
            return configSection;
        }

        /// <summary>
        /// Returned as IConfigBuilder11X, which exposes only the single-period midnight overload.
        /// </summary>
        public static IConfigBuilder11X Create11x()
        {
            return new ConfigBuilder(ConfigVersion.v11x);
        }

        public static IConfigBuilder15X Create15x()
        {
            return new ConfigBuilder(ConfigVersion.v15x);
        }
        
        /// <summary>
        /// The 16x layout is exposed through IConfigBuilder15X, so it shares the five-argument
        /// midnight overload with 15x.
        /// </summary>
        public static IConfigBuilder15X Create16x()
        {
            return new ConfigBuilder(ConfigVersion.v16x);
        }

        /// <summary>
        /// Flags are stored as bytes: true becomes 1 and false 0. The other GSM switches follow the
        /// same rule.
        /// </summary>
        public void SetGsmUse(bool use)
        {
            configSection.Config.Gsm.Use = use ? (byte)1 : (byte)0;
        }

        /// <summary>
        /// Short form reached through IConfigBuilder11X: only the first period is stored, and the
        /// other midnight fields keep whatever they held.
        /// </summary>
        public void SetGsmSendMidnight(bool sendMidnight, byte period)
        {
            if (!period.IsBetween(1, 99))
                throw Exceptions.BetweenException(nameof(period), 1, 99, period);

            configSection.Config.Gsm.SendMidnight = sendMidnight ? (byte)1 : (byte)0;
            configSection.Config.Gsm.PeriodMidnight1 = period;
        }

        /// <summary>
        /// All three numeric arguments are checked before any field is written, so a rejected call
        /// leaves the GSM settings unchanged. Only the hour and minute of time are kept: 14:35:50
        /// on any date stores 14 and 35.
        /// </summary>
        public void SetGsmSendMidnight(bool sendMidnight, byte period1, ushort period1ToDay, byte period2, DateTime time)
        {
            if (!period1.IsBetween(1, 99))
                throw Exceptions.BetweenException(nameof(period1), 1, 99, period1);

            if (!period2.IsBetween(1, 99))
                throw Exceptions.BetweenException(nameof(period2), 1, 99, period2);

            if (!period1ToDay.IsBetween(0, 999))
                throw Exceptions.BetweenException(nameof(period1ToDay), 0, 999, period1ToDay);

            configSection.Config.Gsm.SendMidnight = sendMidnight ? (byte)1 : (byte)0;
            configSection.Config.Gsm.PeriodMidnight1 = period1;
            configSection.Config.Gsm.DayMidnight1 = period1ToDay;
            configSection.Config.Gsm.PeriodMidnight2 = period2;
            configSection.Config.Gsm.MidnightSendHour = (byte)time.Hour;
            configSection.Config.Gsm.MidnightSendMin = (byte)time.Minute;
        }

        public void SetGsmSendOnRequest(bool sendOnRequest)
        {
            configSection.Config.Gsm.SendOnRequest = sendOnRequest ? (byte)1 : (byte)0;
        }

        public void SetGsmCheckNumbers(bool checkNumbers)
        {
            configSection.Config.Gsm.CheckNumbers = checkNumbers ? (byte)1 : (byte)0;
        }

        /// <summary>
        /// A null array counts as no numbers. Each entry is trimmed, and null or blank entries are
        /// dropped, so {" 123 ", "", null} stores just "123" with NumberCount 1. If more than
        /// Gsm.GsmNumberCount entries remain after filtering, the method throws and the previous
        /// list stays in place.
        /// </summary>
        public void SetGsmNumbers(string[] gsmNumbers)
        {
            var numbers = gsmNumbers?
                .Select(s => s?.Trim())
                .Where(w => !string.IsNullOrEmpty(w)) ?? new string[0];

            if (numbers.Count() <= Gsm.GsmNumberCount)
            {
                configSection.Config.Gsm.Numbers = numbers.ToArray();
                configSection.Config.Gsm.NumberCount = (byte)numbers.Count();
            }
            else
                throw new ArgumentOutOfRangeException(nameof(gsmNumbers),
                    $"{nameof(gsmNumbers)} contains too many phone numbers. Maximum allowed is {5}");
        }

        public void SetRs485Speed(Speed speed)
        {
            configSection.Config.Rs485.Speed = speed;
        }

        public void SetRs485Parity(Parity parity)
        {
            configSection.Config.Rs485.Parity = parity;
        }

        /// <summary>
        /// Zero is inside the limits, so no reply delay is a valid setting.
        /// </summary>
        public void SetRs485ReplyDelay(ushort replyDelay)
        {
            if (!replyDelay.IsBetween(0, 9999))
                throw Exceptions.BetweenException(nameof(replyDelay), 0, 9999, replyDelay);
            
            configSection.Config.Rs485.ReplyDelay = replyDelay;
        }

        public void SetRs485SilentInterval(byte silentInterval)
        {
            if (!silentInterval.IsBetween(1, 255))
                throw Exceptions.BetweenException(nameof(silentInterval), 1, 255, silentInterval);
            
            configSection.Config.Rs485.SilentInterval = silentInterval;
        }

        public void SetRs485Protocol(Protocol protocol)
        {
            configSection.Config.Rs485.Protocol = protocol;
        }

        /// <summary>
        /// Both public margin setters share one validation path and differ only in the gender slot
        /// written in MarginAbove and MarginBelow.
        /// </summary>
        public void SetMargin(byte above, byte below)
        {
            SetMargin(Constants.FemaleIndex, above, below);
        }

        public void SetMarginMale(byte above, byte below)
        {
            SetMargin(Constants.MaleIndex, above, below);
        }

        /// <summary>
        /// Both margins are validated before either slot is written, so a bad marginBelow also
        /// leaves marginAbove unchanged.
        /// </summary>
        private void SetMargin(int index, byte marginAbove, byte marginBelow)
        {
            if (!marginAbove.IsBetween(0, 99))
                throw Exceptions.BetweenException(nameof(marginAbove), 0, 99, marginAbove);

            if (!marginBelow.IsBetween(0, 99))
                throw Exceptions.BetweenException(nameof(marginBelow), 0, 99, marginBelow);
            
            configSection.Config.MarginAbove[index] = marginAbove;
            configSection.Config.MarginBelow[index] = marginBelow;
        }

        public void SetFilter(byte filter)
        {
            if (!filter.IsBetween(1, 40))
                throw Exceptions.BetweenException(nameof(filter), 1, 40, filter);

            configSection.Config.Filter = filter;
        }

        /// <summary>
        /// The limits are compared as floats, so fractional values such as 3.5 pass.
        /// </summary>
        public void SetStabilizationRange(float stabilizationRange)
        {
            if (!stabilizationRange.IsBetween(0, 25))
                throw Exceptions.BetweenException(nameof(stabilizationRange), 0, 25, stabilizationRange);

            configSection.Config.StabilizationRange = stabilizationRange;
        }

        public void SetStabilizationTime(byte stabilizationTime)
        {
            if (!stabilizationTime.IsBetween(2, 9))
                throw Exceptions.BetweenException(nameof(stabilizationTime), 2, 9, stabilizationTime);

            configSection.Config.StabilizationTime = stabilizationTime;
        }

        public void SetJumpMode(JumpMode jumpMode)
        {
            configSection.Config.JumpMode = jumpMode;
        }

        public void SetAutoMode(AutoMode autoMode)
        {
            configSection.Config.AutoMode = autoMode;
        }

        public void SetUnits(Unit units)
        {
            configSection.Config.Units = units;
        }

        public void SetBacklight(Backlight backlight)
        {
            configSection.Config.Backlight = backlight;
        }

        /// <summary>
        /// A correction of exactly 0 replaces WeightCorrection with a new instance and returns
        /// without checking the days, so (0, 500, 100) succeeds. Any other correction needs both
        /// days within 0 and 999 and day1 strictly below day2: (1.5, 10, 20) is stored, while (1.5,
        /// 20, 20) throws.
        /// </summary>
        public void SetWeightCorrection(float correction, ushort day1, ushort day2)
        {
            if (correction == 0f)
            {
                configSection.Config.WeightCorrection = new WeightCorrection();
                return;
            }

            if (!day1.IsBetween(0, 999))
                throw Exceptions.BetweenException(nameof(day1), 0, 999, day1);
            
            if (!day2.IsBetween(0, 999))
                throw Exceptions.BetweenException(nameof(day2), 0, 999, day2);
            
            if (day1 >= day2)
                throw new ArgumentException($"{nameof(WeightCorrection)} {nameof(day2)}({day2}) must be grater than {nameof(day1)}({day1}).", nameof(day2));
            
            configSection.Config.WeightCorrection.Day1 = day1;
            configSection.Config.WeightCorrection.Day2 = day2;
            configSection.Config.WeightCorrection.Correction = correction;
        }
    }
}
