/*
 * Collects the limits and defaults for scale settings and converts raw register numbers into enums
 * and Percent values. The private constants are exposed through read-only static properties. The
 * properties typed Percent convert whole percent numbers through double. The three Get*Mode/Unit
 * mappers differ on unknown input: two fall back to a default value and one throws. The two
 * stabilization methods convert in opposite directions between a 0 to 250 register scale and a 0
 * to 25 percent scale.
 */
using System;
using Syvilin.Bat.Common;
using Syvilin.Bat.Modbus.Bat2Scale.Registers.Enums;

namespace Syvilin.Bat.Modbus.Bat2Scale.Registers
{
	public static class RegisterConstants
	{
		private const ushort DISABLED_VALUE = 255;
		/// <summary>
		/// The stabilization range is 0 to 25 percent on a register scale of 0 to 250, so one
		/// register step is 0.1 percent.
		/// </summary>
		private const ushort MAX_PERCENTAGE_FOR_STABILIZATION_RANGE = 25;
		private const ushort MIN_PERCENTAGE_FOR_STABILIZATION_RANGE = 0;
		private const ushort MAX_VALUE_FOR_STABILIZATION_RANGE_REGISTER = 250;
		private const ushort MIN_STABILIZATION_TIME = 2;
		private const ushort MAX_STABILIZATION_TIME = 9;
		private const ushort MIN_FILTER = 1;
		private const ushort MAX_FILTER = 40;
		private const ushort MAX_MARGIN = 99;
		private const ushort MIN_MARGIN = 0;
		private const int ID_MAX_LENGTH = 10;
		private const ushort MIN_HISTOGRAM_RANGE_PERCENT = 10;
		private const ushort MAX_HISTOGRAM_RANGE_PERCENT = 100;
		private const ushort MIN_UNIFORMITY_RANGE_PERCENT = 1;
		private const ushort MAX_UNIFORMITY_RANGE_PERCENT = 49;
		private const ushort CURVE_DAY_MAXIMUM = 999;
		private const ushort DAY_MAXIMUM = 999;
		private const ushort DAY_MINIMUM = 0;
		private const ushort INITIAL_WEIGHT_MINIMUM = 30;
		private const ushort INITIAL_WEIGHT_MAXIMUM = 65535;
		private const byte WEIGHT_HOUR_MINIMUM = 0;
		private const byte WEIGHT_HOUR_MAXIMUM = 23;
		private const ushort DEFAULT_INITIAL_WEIGHT_MALES = 40;
		private const ushort DEFAULT_INITIAL_WEIGHT_FEMALES = 30;
		private const ushort DEFAULT_DAY = 0;
		private const ushort DEFAULT_MARGIN = 30;
		private const ushort DEFAULT_JUMP_MODE = 2;
		private const ushort DEFAULT_STABILIZATION_RANGE_RAW_REGISTER_VALUE = 30;
		private const ushort DEFAULT_STABILIZATION_TIME = 3;
		private const ushort DEFAULT_FILTER = 12;
		private const ushort DEFAULT_AUTO_MODE = 0;
		private const ushort DEFAULT_USE_BOTH_GENDERS = 0;
		private const ushort DEFAULT_USE_CURVES = 1;
		private const ushort DEFAULT_HISTOGRAM_RANGE_PERCENT = 40;
		private const ushort DEFAULT_UNIFORMITY_RANGE_PERCENT = 10;

		/// <summary>
		/// Any value above 2 falls back to Both, the same mode that DefaultJumpMode (2) selects.
		/// </summary>
		public static JumpMode GetJumpMode(ushort value) => value switch
			{
				0 => JumpMode.Enter,
				1 => JumpMode.Leave,
				2 => JumpMode.Both,
				_ => JumpMode.Both
			};

		/// <summary>
		/// Any value other than 0 or 1 falls back to WithoutGain, which DefaultAutoMode (0) also
		/// selects.
		/// </summary>
		public static AutoMode GetAutoMode(ushort value) => value switch
			{
				0 => AutoMode.WithoutGain,
				1 => AutoMode.WithGain,
				_ => AutoMode.WithoutGain,
			};

		/// <summary>
		/// Unlike the two mode mappers, this one has no fallback: any value other than 0 or 1
		/// throws ArgumentOutOfRangeException.
		/// </summary>
		public static WeightUnit GetWeightUnit(ushort value) => value switch
			{
				0 => WeightUnit.Kg,
				1 => WeightUnit.Lb,
				_ => throw new ArgumentOutOfRangeException(nameof(value))
			};

		/// <summary>
		/// The math runs in double before the cast, so fractions survive. For example, raw 30 gives
		/// 30 × 25 / 250 = 3 percent, and raw 25 gives 2.5 percent.
		/// </summary>
		public static Percent GetStabilizationRangeFromRaw(ushort value)
		{
			return (Percent)((double)value * MAX_PERCENTAGE_FOR_STABILIZATION_RANGE / MAX_VALUE_FOR_STABILIZATION_RANGE_REGISTER);
		}

		/// <summary>
		/// This is the inverse of GetStabilizationRangeFromRaw. The cast to ushort drops the
		/// fraction. For example, 3 percent gives 3 × 250 / 25 = 30, and 2.55 percent gives 25.5,
		/// which becomes 25.
		/// </summary>
		public static ushort GetStabilizationRangeRaw(Percent value)
		{
			return (ushort)((double)value * MAX_VALUE_FOR_STABILIZATION_RANGE_REGISTER / MAX_PERCENTAGE_FOR_STABILIZATION_RANGE);
		}

		public static ushort DisabledValue { get; } = DISABLED_VALUE;
		public static ushort MaxPercentageForStabilizationRange { get; } = MAX_PERCENTAGE_FOR_STABILIZATION_RANGE;
		public static ushort MinPercentageForStabilizationRange { get; } = MIN_PERCENTAGE_FOR_STABILIZATION_RANGE;
		public static ushort MaxValueForStabilizationRangeRegister { get; } = MAX_VALUE_FOR_STABILIZATION_RANGE_REGISTER;
		public static ushort MinStabilizationTime { get; } = MIN_STABILIZATION_TIME;
		public static ushort MaxStabilizationTime { get; } = MAX_STABILIZATION_TIME;
		public static ushort MinFilter { get; } = MIN_FILTER;
		public static ushort MaxFilter { get; } = MAX_FILTER;
		public static ushort MaxMargin { get; } = MAX_MARGIN;
		public static ushort MinMargin { get; } = MIN_MARGIN;
		public static int IdMaxLength { get; } = ID_MAX_LENGTH;
		/// <summary>
		/// The histogram range may be 10 to 100 percent. The uniformity range below may be 1 to 49
		/// percent.
		/// </summary>
		public static Percent MinHistogramRange { get; } = (Percent)(double)MIN_HISTOGRAM_RANGE_PERCENT;
		public static Percent MaxHistogramRange { get; } = (Percent)(double)MAX_HISTOGRAM_RANGE_PERCENT;
		public static Percent MinUniformityRange { get; } = (Percent)(double)MIN_UNIFORMITY_RANGE_PERCENT;
		public static Percent MaxUniformityRange { get; } = (Percent)(double)MAX_UNIFORMITY_RANGE_PERCENT;
		/// <summary>
		/// This has the same value (999) as the private day limit that CurvePoint keeps for itself.
		/// The two are separate constants.
		/// </summary>
		public static ushort CurveDayMaximum { get; } = CURVE_DAY_MAXIMUM;
		public static ushort DayMaximum { get; } = DAY_MAXIMUM;
		public static ushort DayMinimum { get; } = DAY_MINIMUM;
		/// <summary>
		/// The upper bound is the largest value a ushort can hold.
		/// </summary>
		public static ushort InitialWeightMinimum { get; } = INITIAL_WEIGHT_MINIMUM;
		public static ushort InitialWeightMaximum { get; } = INITIAL_WEIGHT_MAXIMUM;
		/// <summary>
		/// Hours run from 0 to 23.
		/// </summary>
		public static byte WeightHourMinimum { get; } = WEIGHT_HOUR_MINIMUM;
		public static byte WeightHourMaximum { get; } = WEIGHT_HOUR_MAXIMUM;
		public static ushort DefaultInitialWeightMales { get; } = DEFAULT_INITIAL_WEIGHT_MALES;
		public static ushort DefaultInitialWeightFemales { get; } = DEFAULT_INITIAL_WEIGHT_FEMALES;
		public static ushort DefaultDay { get; } = DEFAULT_DAY;
		public static ushort DefaultMargin { get; } = DEFAULT_MARGIN;
		public static ushort DefaultJumpMode { get; } = DEFAULT_JUMP_MODE;
		/// <summary>
		/// Raw 30 is 3 percent after GetStabilizationRangeFromRaw.
		/// </summary>
		public static ushort DefaultStabilizationRangeRwaRegisterValue { get; } = DEFAULT_STABILIZATION_RANGE_RAW_REGISTER_VALUE;
		public static ushort DefaultStabilizationTime { get; } = DEFAULT_STABILIZATION_TIME;
		public static ushort DefaultFilter { get; } = DEFAULT_FILTER;
		public static ushort DefaultAutoMode { get; } = DEFAULT_AUTO_MODE;
		public static ushort DefaultUseBothGenders { get; } = DEFAULT_USE_BOTH_GENDERS;
		public static ushort DefaultUseCurves { get; } = DEFAULT_USE_CURVES;
		public static Percent DefaultHistogramRange { get; } = (Percent)(double)DEFAULT_HISTOGRAM_RANGE_PERCENT;
		public static Percent DefaultUniformityRange { get; } = (Percent)(double)DEFAULT_UNIFORMITY_RANGE_PERCENT;
	}
}
