/*
 * Holds one growth-curve point. The setters clamp the day to 999, so setting 1200 stores 999.
 */
using System.Runtime.Serialization;

namespace Syvilin.Bat.Modbus.Bat2Scale.Registers.Types
{
	[DataContract]
	public class CurvePoint
	{
		private const int CURVE_DAY_MAXIMUM = 999;
		private const int CURVE_WEIGHT_MAXIMUM = 65535;

		private ushort day;
		private ushort weightInGrams;

		public ushort Day
		{
			get => this.day;
			set
			{
				if (value > CURVE_DAY_MAXIMUM)
				{
					value = CURVE_DAY_MAXIMUM;
				}

				this.day=value;
			}
		}

		public ushort WeightInGrams
		{
			get => this.weightInGrams;
			set => this.weightInGrams = value > CURVE_WEIGHT_MAXIMUM ? (ushort)CURVE_WEIGHT_MAXIMUM : value;
		}
	}
}
