/*
 * Export format choices: the BAT1 format as 0, CSV as 1.
 */
namespace Syvilin.Bat1.Library.Device.Models.Enums
{
	public enum ExportFormat
	{
		BAT1 = 0,
		CSV = 1,
	}
}
