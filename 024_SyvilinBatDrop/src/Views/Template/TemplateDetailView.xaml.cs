namespace Syvilin.Bat.Drop.Views.Template;

using System.Windows;
using System.Windows.Controls;

/// <summary>
/// Interaction logic for TemplateDetailView.xaml.
/// </summary>
public partial class TemplateDetailView
{/// <summary>
 /// Initializes a new instance of the <see cref="TemplateDetailView"/> class.
 /// </summary>
    public TemplateDetailView()
    {
        // Loads the XAML-defined layout; named elements are null until this runs.
        this.InitializeComponent();
    }
}
