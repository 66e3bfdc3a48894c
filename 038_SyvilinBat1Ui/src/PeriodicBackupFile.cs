using System;

namespace Syvilin.Bat1.Ui
{
    /// <summary>
    /// One periodic backup: the full file name and the time written in that name.
    /// </summary>
    public class PeriodicBackupFile
    {
        public string Name { get; set; }
        public DateTime Created { get; set; }
    }
}
