/*
 * Code-behind for the scale detail view; it only loads its markup.
 */
using System.Windows.Controls;

namespace Syvilin.Bat.Drop.Views.Home;

public partial class ScaleDetailView : UserControl
{
    public ScaleDetailView()
    {
        this.InitializeComponent();
    }
}
