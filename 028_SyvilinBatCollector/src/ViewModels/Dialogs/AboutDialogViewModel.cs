using System.Reflection;

namespace Syvilin.Bat.Collector.ViewModels.Dialogs
{
    /// <summary>
    /// The about dialog: the program's name and version.
    /// </summary>
    public class AboutDialogViewModel
    {
        public string Product => "BAT Collector";

        public string Version => Assembly.GetExecutingAssembly().GetName().Version.ToString();
    }
}
