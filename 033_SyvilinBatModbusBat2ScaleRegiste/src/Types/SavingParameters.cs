/*
 * Holds the margins, filter, stabilization range and time, and the auto and jump modes. IsChanged
 * reports whether any of these nine differ from another instance. The stabilization range is kept
 * as a Percent and turns into its register form through
 * RegisterConstants.GetStabilizationRangeRaw.
 */
using System.Runtime.Serialization;
using Syvilin.Bat.Common;
using Syvilin.Bat.Modbus.Bat2Scale.Registers.Enums;

namespace Syvilin.Bat.Modbus.Bat2Scale.Registers.Types
{
	[DataContract]
	public class SavingParameters : IChangeable<SavingParameters>
	{
		public Percent MarginAboveFemales { get; set; }
		public Percent MarginBelowFemales { get; set; }
		public Percent MarginAboveMales { get; set; }
		public Percent MarginBelowMales { get; set; }
		public ushort Filter { get; set; }
		public Percent StabilizationRange { get; set; }
		public ushort StabilizationTime { get; set; }
		public AutoMode AutoMode { get; set; }
		public JumpMode JumpMode { get; set; }
		/// <summary>
		/// A null argument counts as changed. One differing field is enough to return true. Percent
		/// fields use the != operator of Percent.
		/// </summary>
		public bool IsChanged(SavingParameters obj)
		{
			if (obj == null)
			{
				return true;
			}
			return MarginAboveFemales != obj.MarginAboveFemales ||
			       MarginBelowFemales != obj.MarginBelowFemales ||
			       MarginAboveMales != obj.MarginAboveMales ||
			       MarginBelowMales != obj.MarginBelowMales ||
			       Filter != obj.Filter ||
			       StabilizationRange != obj.StabilizationRange ||
			       StabilizationTime != obj.StabilizationTime ||
			       AutoMode != obj.AutoMode ||
			       JumpMode != obj.JumpMode;
		}
	}
}
