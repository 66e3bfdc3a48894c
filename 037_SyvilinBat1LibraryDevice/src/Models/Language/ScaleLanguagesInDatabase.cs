/*
 * Scale languages as numbered in the database, from Czech at 0 to Italian at 13.
 */
namespace Syvilin.Bat1.Library.Device.Models.Language
{
	public enum ScaleLanguagesInDatabase
	{
		CZECH = 0,
		DUTCH,
		ENGLISH,
		FINNISH,
		FRENCH,
		GERMAN,
		JAPANESE,
		PORTUGUESE,
		RUSSIAN,
		SPANISH,
		TURKISH,
		HUNGARIAN,
		POLISH,
		ITALIAN
	}
}
