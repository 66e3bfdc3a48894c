/*
 * Holds one saved weight with the number of minutes since it was saved, and turns it into a
 * BirdWeight stamped with a time relative to now.
 */
using System;
using Syvilin.Bat.Common;
using Syvilin.Bat.Common.Sample.Weight;

namespace Syvilin.Bat.Modbus.Bat2Scale.Registers.Types
{
	public class BirdSample
	{
		/// <summary>
		/// A new sample counts as male unless told otherwise.
		/// </summary>
		public BirdSample()
			=> this.Male = true;
		public bool Male { get; set; }
		public bool UseBothGenders { get; set; }
		public byte MinutesBetweenSavedAndNow { get; set; }
		public int Weight { get; set; }

		/// <summary>
		/// A sample whose weight and minutes are both 0 is treated as empty, and
		/// ConvertToBirdWeight returns null for it.
		/// </summary>
		public bool IsValidSample => Weight != 0 || MinutesBetweenSavedAndNow != 0;

		public BirdWeight ConvertToBirdWeight()
		{
			if (!IsValidSample)
			{
				return null;
			}
			DateTime now = DateTime.Now;
			// For example, if now is 10:17:42 and MinutesBetweenSavedAndNow is 5, this gives
			// 10:12:42. The next line drops the seconds and milliseconds, leaving 10:12:00.
			DateTime time = now.Subtract(TimeSpan.FromMinutes(MinutesBetweenSavedAndNow));
			time = new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, 0);
			return new BirdWeight(Weight, time)
			{
				Sex = this.GetSex(),
			};
		}

		/// <summary>
		/// Male or Female is reported only when both genders are in use. Otherwise the result is
		/// Mixed, whatever Male holds.
		/// </summary>
		private Sex GetSex()
		{
			if (UseBothGenders)
			{
				return Male ? Sex.Male : Sex.Female;
			}

			return Sex.Mixed;
		}
	}
}
