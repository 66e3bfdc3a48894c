/*
 * Software languages are numbered 0 to 13, and _COUNT holds the number of real entries. Each
 * mixed-case name is an alias with the same value as its upper-case twin, so switches must not
 * list both.
 */
namespace Syvilin.Bat1.Library.Device.Models.Enums
{
	public enum SwLanguage
	{
		UNDEFINED = 0,
		ENGLISH = 1,
		CZECH = 2,
		PORTUGUESE = 3,
		SPANISH = 4,
		GERMAN = 5,
		FRENCH = 6,
		FINNISH = 7,
		RUSSIAN = 8,
		TURKISH = 9,
		JAPANESE = 10,
		POLISH = 11,
		ITALIAN = 12,
		CHINESE = 13,
		_COUNT = 14,

		// The names 008, 035 and 038 use.
		Unknown = UNDEFINED,
		English = ENGLISH,
		Czech = CZECH,
		Portuguese = PORTUGUESE,
		Spanish = SPANISH,
		German = GERMAN,
		French = FRENCH,
		Finnish = FINNISH,
		Russian = RUSSIAN,
		Turkish = TURKISH,
		Japanese = JAPANESE,
		Polish = POLISH,
		Italian = ITALIAN,
		Chinese = CHINESE,
	}
}
