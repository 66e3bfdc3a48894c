/*
 * Field delimiter choices for CSV: comma, semicolon or tab.
 */
namespace Syvilin.Bat1.Library.Device.Models.Enums
{
	public enum CsvDelimiter
	{
		COMMA = 0,
		SEMICOLON = 1,
		TAB = 2,
	}
}
