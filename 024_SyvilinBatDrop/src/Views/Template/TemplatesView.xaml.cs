namespace Syvilin.Bat.Drop.Views.Template;

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Syvilin.Bat.Drop.ViewModels.Template;

/// <summary>
/// Interaction logic for TemplatesView.xaml.
/// </summary>
public partial class TemplatesView
{
    /// <summary>
    /// Width in device-independent pixels below which the grid gets a horizontal scrollbar.
    /// </summary>
    private const double MinDataGridWidth = 1100d;

    /// <summary>
    /// Initializes a new instance of the <see cref="TemplatesView"/> class.
    /// </summary>
    public TemplatesView()
    {
        this.InitializeComponent();
        this.dataGridTemplates.SizeChanged += this.DataGridTemplates_SizeChanged;
    }

    private void DataGridTemplates_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        // Horizontale Scrollbar nur einblenden, wenn das Grid schmaler als sein Mindestinhalt ist.
        this.dataGridTemplates.HorizontalScrollBarVisibility =
            this.dataGridTemplates.ActualWidth < MinDataGridWidth
            ? ScrollBarVisibility.Auto
            : ScrollBarVisibility.Disabled;
    }

    private void DataGridCell_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // Does nothing unless a TemplatesViewModel is bound.
        if (this.DataContext is TemplatesViewModel context)
        {
            // ReactiveUI's Execute is lazy; Subscribe triggers the edit with the current
            // selection.
            context.EditSelectedTemplateCommand.Execute(context.SelectedTemplate).Subscribe();
        }
    }
}
