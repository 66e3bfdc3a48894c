/*
 * Plain holder for an installed application's name, version, install folder and uninstall command,
 * which UpdateProcess reads to decide on and run updates.
 */
namespace Syvilin.AutoUpdate.Process
{
    public class InstallApplicationProperties
    {
        public string DisplayName
        {
            get;
            set;
        }

        public string DisplayVersion
        {
            get;
            set;
        }

        public string InstallLocation
        {
            get;
            set;
        }

        public string UninstallString
        {
            get;
            set;
        }
    }
}
