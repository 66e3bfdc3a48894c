/*
 * CSV layout presets: Excel, OpenOffice or custom settings.
 */
namespace Syvilin.Bat1.Library.Device.Models.Enums
{
	public enum CsvTemplate
	{
		EXCEL = 0,
		OPEN_OFFICE = 1,
		CUSTOM = 2,
	}
}
