/*
 * Text encoding choices for CSV: default, UTF-16 or UTF-8.
 */
namespace Syvilin.Bat1.Library.Device.Models.Enums
{
	public enum CsvEncoding
	{
		DEFAULT = 0,
		UTF16 = 1,
		UTF8 = 2,
	}
}
