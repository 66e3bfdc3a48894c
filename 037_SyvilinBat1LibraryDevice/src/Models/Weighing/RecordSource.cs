/*
 * Where a record came from: saved or imported. Every alias equals SAVE.
 */
namespace Syvilin.Bat1.Library.Device.Models.Weighing
{
    public enum RecordSource
    {
        SAVE,
        IMPORT,

        // The names 035, 036 and 038 use.
        Device = SAVE,
        Database = SAVE,
        Unknown = SAVE
    }
}
