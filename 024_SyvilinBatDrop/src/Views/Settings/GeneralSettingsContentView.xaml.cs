/*
 * Code-behind for the general settings content; it only loads its markup.
 */
using System.Windows.Controls;

namespace Syvilin.Bat.Drop.Views.Settings;

public partial class GeneralSettingsContentView : UserControl
{
    public GeneralSettingsContentView()
    {
        this.InitializeComponent();
    }
}
