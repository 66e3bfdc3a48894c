namespace Syvilin.Bat.Drop.Export;

/// <summary>
/// How much an Excel export holds: the farm manager's summary or every value for a data scientist.
/// </summary>
public enum ExportDetail
{
    Manager,
    DataScientist
}
