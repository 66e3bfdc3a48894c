/*
 * Code-behind for the Wi-Fi configuration view; it only loads its markup.
 */
using System.Windows.Controls;

namespace Syvilin.Bat.Drop.Views.Template.Bat2Connect.Configuration;

public partial class WifiView : UserControl
{
    public WifiView()
    {
        this.InitializeComponent();
    }
}
