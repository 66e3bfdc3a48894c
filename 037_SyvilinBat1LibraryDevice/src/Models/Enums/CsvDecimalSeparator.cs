/*
 * Decimal separator choices for CSV: default, dot or comma.
 */
namespace Syvilin.Bat1.Library.Device.Models.Enums
{
	public enum CsvDecimalSeparator
	{
		DEFAULT = 0,
		DOT = 1,
		COMMA = 2,
	}
}
