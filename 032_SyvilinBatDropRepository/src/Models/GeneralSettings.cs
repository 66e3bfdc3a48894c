/*
 * Application-wide preferences: interface language, display units and whether data samples are
 * included.
 */
using Bat2.Module.Model.Enums;
using Syvilin.Bat.Drop.Repository.Models.Enums;

namespace Syvilin.Bat.Drop.Repository.Models
{
	public class GeneralSettings
	{
		public ApplicationLanguage Language { get; set; }
		public Unit DisplayUnits { get; set; }
		public bool IncludeDataSamples { get; set; }
	}
}
