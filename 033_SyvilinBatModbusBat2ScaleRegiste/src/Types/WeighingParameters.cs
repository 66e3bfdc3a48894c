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
		/// Only the initial day and the delayed start are compared; a change to either initial
		/// weight alone is not reported.
		/// </summary>
		public bool IsChanged(WeighingParameters obj)
		{
			if (obj == null)
			{
				return true;
			}
			return InitialDayNumber != obj.InitialDayNumber ||
			       IsDateTimechanged(DelayedStart, obj.DelayedStart);
		}

		/// <summary>
		/// Two nulls are equal and one null is a change. DateTime.Compare looks only at ticks, so
		/// DateTimeKind is ignored.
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
