namespace Syvilin.Bat.Drop.Models.Enums;

/// <summary>
/// Statistics export: an Excel workbook for the farm manager, one with every column for a data
/// scientist, or a zip of CSV files.
/// </summary>
public enum ExportFormat
{
    Manager,
    DataScientist,
    DataExport
}
