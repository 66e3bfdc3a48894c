/*
 * Holds the starting day, the initial female and male weights and an optional delayed start.
 * IsChanged treats a missing delayed start as a value of its own when comparing.
 */
using System;
using System.Runtime.Serialization;

namespace Syvilin.Bat.Modbus.Bat2Scale.Registers.Types
{
	[DataContract]
	public class WeighingParameters : IChangeable<WeighingParameters>
	{
		public ushort InitialDayNumber { get; set; }
		public ushort InitialWeightFemalesInGrams { get; set; }
		public ushort InitialWeightMalesInGrams { get; set; }
		public DateTime? DelayedStart { get; set; }
		/// <summary>
		/// The initial day, both initial weights and the delayed start are compared.
		/// </summary>
		public bool IsChanged(WeighingParameters obj)
		{
			// A null argument counts as changed.
			if (obj == null)
			{
				return true;
			}
			return InitialDayNumber != obj.InitialDayNumber ||
			       InitialWeightFemalesInGrams != obj.InitialWeightFemalesInGrams ||
			       InitialWeightMalesInGrams != obj.InitialWeightMalesInGrams ||
			       IsDateTimechanged(DelayedStart, obj.DelayedStart);
		}

		/// <summary>
		/// Two missing values are equal, and one missing value means a change. When both are set,
		/// DateTime.Compare checks only their ticks and ignores DateTimeKind.
		/// </summary>
		private static bool IsDateTimechanged(DateTime? t1, DateTime? t2)
		{
			if (!t1.HasValue && !t2.HasValue)
			{
				return false;
			}
			if (t1.HasValue && !t2.HasValue)
			{
				return true;
			}
			if (!t1.HasValue && t2.HasValue)
			{
				return true;
			}
			return DateTime.Compare(t1.Value, t2.Value) != 0;
		}
	}
}
