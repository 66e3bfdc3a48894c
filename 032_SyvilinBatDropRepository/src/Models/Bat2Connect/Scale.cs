/*
 * Scale section: the scale name, country and language, unit and statistic display choices, date
 * and clock formats, and display timeout and brightness.
 */
using System.Runtime.Serialization;
using Syvilin.Bat.Drop.Repository.Models.Enums;

namespace Syvilin.Bat.Drop.Repository.Models.Bat2Connect
{
	[DataContract]
	public class Scale
	{
		[DataMember(Name = "scale_name")] public string ScaleName { get; set; }

		[DataMember(Name = "country_ISO3166_1")]
		public Country Country { get; set; }

		[DataMember(Name = "language_ISO639_1")]
		public Language Language { get; set; }

		/// <summary>
		/// False means grams and, in the next flag, variation, as the keys state.
		/// </summary>
		[DataMember(Name = "use_pounds_instead_of_grams")]
		public bool UsePounds { get; set; }

		[DataMember(Name = "use_uniformity_instead_of_variation")]
		public bool UseUniformity { get; set; }

		[DataMember(Name = "date_format")]
		public DateFormat DateFormat { get; set; }

		[DataMember(Name = "use_12hour_format")]
		public bool Use12HoursFormat { get; set; }

		/// <summary>
		/// Whole minutes, per the key; BacklightIntensity below is a percentage.
		/// </summary>
		[DataMember(Name = "display_turn_off_minutes")]
		public int DisplayTurnOff { get; set; }

		[DataMember(Name = "brightness_percentages")]
		public int BacklightIntensity { get; set; }
	}
}
