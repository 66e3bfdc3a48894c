namespace Syvilin.Bat1.Ui
{
    /// <summary>
    /// Kind of a file, told by its extension (see FileExtension.GetFileType).
    /// </summary>
    public enum Filetype
    {
        Unknown,
        Database,
        Backup,
        Hardcopy,
        ExportBat1,
        ExportCsv
    }
}
