/*
 * Kinds of sample filter: none, sex, limit, categorization, fleshing score or all.
 */
namespace Syvilin.Bat1.Library.Device.Models.Flag
{
	public enum SortingFilterType
	{
		None,
		Sex,
		Limit,
		Categorization,
		FleshingScore,
		All
	}
}
