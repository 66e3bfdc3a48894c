/*
 * Flock configuration view that adapts its layout to its size and sets the ranges and unit of the
 * day-1 weight inputs. Width changes of grid1 switch its horizontal scroll bar, and width changes
 * of hoursSlider swap between a wide and a narrow hours panel, with the current choice kept in
 * hoursPanelState. On load, the display unit from the general settings decides the range and unit
 * label of the two initial weight inputs.
 */
using MahApps.Metro.Controls;
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Syvilin.Bat.Drop.Extensions;
using Syvilin.Bat.Drop.Settings;
using Syvilin.Bat.Drop.ViewModels.Helpers;
using Syvilin.Wpf.Localization;
using Unit = Bat2.Module.Model.Enums.Unit;

namespace Syvilin.Bat.Drop.Views.Helpers.Bat2.Configuration
{
    /// <summary>
    /// Interaction logic for SelectedFlockConfigurationView.xaml
    /// </summary>
    public partial class SelectedFlockConfigurationView : ExtendedUserControl
    {
        /// <summary>
        /// Day-1 weight bounds in kilograms; pounds use these doubled, so 0 to 60, with the same
        /// 0.01 step.
        /// </summary>
        private const double MinimumKilograms = 0;
        private const double MaximumKilograms = 30;
        private const double Step = 0.01;
        private const double MinDataGridWidth = 320;
        private const double MinHoursPanelWidth = 285;

        internal enum GridState { Wide, Narrow }

        /// <summary>
        /// Records which hours panel is shown, so visibility changes only when the width crosses
        /// the threshold; going from 300 to 280 switches to Narrow, then 280 to 270 changes
        /// nothing.
        /// </summary>
        private GridState hoursPanelState = GridState.Wide;

        public SelectedFlockConfigurationView()
        {
            this.InitializeComponent();

            this.Loaded += this.SelectedFlockConfigurationView_Loaded;
            this.grid1.SizeChanged += this.Grid1_SizeChanged;
            this.hoursSlider.SizeChanged += this.HoursSlider_SizeChanged;
        }

        private void HoursSlider_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            bool isNarrow = this.hoursSlider.ActualWidth <= MinHoursPanelWidth;

            if (isNarrow && this.hoursPanelState != GridState.Narrow)
            {
                this.hoursPanelState = GridState.Narrow;
                // Hidden, unlike Collapsed, keeps the panel's layout space reserved.
                this.hoursPanelWide.Visibility = Visibility.Hidden;
                this.hoursPanelNarrow.Visibility = Visibility.Visible;
            }
            else if (!isNarrow && this.hoursPanelState != GridState.Wide)
            {
                this.hoursPanelState = GridState.Wide;
                this.hoursPanelWide.Visibility = Visibility.Visible;
                this.hoursPanelNarrow.Visibility = Visibility.Hidden;
            }
        }

        private void Grid1_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A grid 300 wide gets a visible scroll bar; at 320 or more it is disabled.
            this.grid1.HorizontalScrollBarVisibility = this.grid1.ActualWidth < MinDataGridWidth
                ? ScrollBarVisibility.Visible
                : ScrollBarVisibility.Disabled;
        }

        private void SelectedFlockConfigurationView_Loaded(object sender, RoutedEventArgs e)
        {
            // Missing settings or a missing unit leave the inputs as defined in XAML.
            Unit? unit = SettingsManager.GetGeneralSettings()?.DisplayUnits;
            if (unit.HasValue)
            {
                this.UpdateWeightUnitItems(unit.Value);
            }
        }

        private void UpdateWeightUnitItems(Unit unit)
        {
            string unitString = unit.GetLocalizableName();
            double minimum = MinimumKilograms;
            double maximum = MaximumKilograms;

            if (unit == Unit.Lb)
            {
                minimum *= 2;
                maximum *= 2;
            }

            // Day 1
            UpdateNumericUpDown(this.initialFemale, minimum, maximum, Step, unitString);
            // Only the two initial weight inputs get these bounds, step and unit label.
            UpdateNumericUpDown(this.initialMale, minimum, maximum, Step, unitString);
        }

        private static void UpdateNumericUpDown(Syvilin.Bat.Drop.Controls.NumericInput numericView, double minimum, double maximum, double step, string unit)
        {
            numericView.Minimum = minimum;
            numericView.Maximum = maximum;
            numericView.Step = step;
            numericView.UnitString = unit;
        }
    }
}
