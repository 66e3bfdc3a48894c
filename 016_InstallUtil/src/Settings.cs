/*
 * Holds the updater's file names and lazily builds one shared auto-update Installer from them.
 */
using Syvilin.AutoUpdate;

namespace InstallUtil
{
    public static class Settings
    {
        public const string ExeSuffix = ".exe";
        public const string UpdateApplicationName = "Syvilin.Bat1.Update";
        public const string UpdateSetupFileName = UpdateApplicationName + ".Setup" + ExeSuffix;
        public const string UpdateBroker = "Update.Broker.exe";
        
        private static Installer autoUpdate = null;

        /// <summary>
        /// Creates the instance on the first call and returns it on every later call. There is no
        /// locking.
        /// </summary>
        public static Installer GetAutoUpdate()
        {
            if (autoUpdate is null)
            {
                autoUpdate = new Installer(
                    UpdateApplicationName + ExeSuffix,
                    UpdateSetupFileName,
                    UpdateApplicationName + ".Setup.Offline.exe");
            }

            return autoUpdate;
        }
    }
}
