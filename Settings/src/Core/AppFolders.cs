using System;
using System.IO;

namespace Settings.Core
{
    /// <summary>
    /// The collector's folders for all users: %ProgramData%\Syvilin\BatCollector (logs) and its Settings folder.
    /// </summary>
    public static class AppFolders
    {
        public static string Data => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Syvilin", "BatCollector");

        public static string Settings => Path.Combine(Data, "Settings");
    }
}
