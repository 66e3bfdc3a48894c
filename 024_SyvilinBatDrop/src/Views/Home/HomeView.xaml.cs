/*
 * Code-behind for the home screen. It switches the scales grid's horizontal scroll bar on or off
 * by width, and turns left-button releases on the statistics and configuration cells into view
 * model commands for the selected device.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace Syvilin.Bat.Drop.Views.Home;

using System;
using System.Windows;
using Syvilin.Bat.Drop.ViewModels.Home;

public partial class HomeView : UserControl
{
    /// <summary>
    /// Width threshold, in device-independent units, below which the grid may scroll sideways.
    /// </summary>
    private const double MinDataGridWidth = 1100.0;

    public HomeView()
    {
        InitializeComponent();

        dataGridScales.SizeChanged += DataGridScales_SizeChanged;
    }

    /// <summary>
    /// Runs on every resize: for example, a width of 900 gives Auto and a width of 1200 gives
    /// Disabled.
    /// </summary>
    private void DataGridScales_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        // Pokud se šířka gridu zmenší pod limitní hodnotu, zobrazit horizontální scroll bar.
        dataGridScales.HorizontalScrollBarVisibility =
            dataGridScales.ActualWidth < MinDataGridWidth
                ? ScrollBarVisibility.Auto : ScrollBarVisibility.Disabled;
    }

    /// <summary>
    /// Passes whatever SelectedDevice holds when the button is released, and does nothing if the
    /// DataContext is not a HomeViewModel.
    /// </summary>
    private void DataGridCellStatistics_PreviewMouseLeftButtonUp(object? sender, MouseButtonEventArgs e)
    {
        if (this.DataContext is HomeViewModel model)
        {
            model.ShowSelectedStatisticsCommand.Execute(model.SelectedDevice).Subscribe();
        }
    }

    private void DataGridCellConfiguration_PreviewMouseLeftButtonUp(object? sender, MouseButtonEventArgs e)
    {
        if (this.DataContext is HomeViewModel model)
        {
            model.ShowSelectedConfigurationCommand.Execute(model.SelectedDevice).Subscribe();
        }
    }
}
