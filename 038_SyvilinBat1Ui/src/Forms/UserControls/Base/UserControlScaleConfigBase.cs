using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Syvilin.Bat1.Library.Device.Extensions;
using Syvilin.Bat1.Library.Device.Models;
using Syvilin.Bat1.Ui.Extensions;

namespace Syvilin.Bat1.Ui.Forms.UserControls.Base
{
    /// <summary>
    /// Base of the scale settings editors: holds the edited ScaleConfig and the spinners and labels
    /// that show weights, and sets those to the config's units. Redraw fills the controls from the
    /// config.
    /// </summary>
    public class UserControlScaleConfigBase : UserControl
    {
        private List<NumericUpDown> spinnerItems = new List<NumericUpDown>();
        private List<Label> unitLabels = new List<Label>();

        /// <summary>
        /// The config being edited; the editor writes the user's changes into it.
        /// </summary>
        public ScaleConfig ScaleConfig { get; private set; }

        /// <summary>
        /// When true the editor shows the config and never changes it.
        /// </summary>
        public bool ReadOnly { get; set; }

        /// <summary>
        /// True while Redraw fills the controls, so their change events leave the config alone.
        /// </summary>
        protected bool IsLoading { get; set; }

        /// <summary>
        /// The smallest weight step in the config's units: 1 g, or 0.001 in other units.
        /// </summary>
        protected decimal WeightIncrement => (decimal) ScaleConfig.Units.Units.MinWeight();

        public void SetScaleConfig(ScaleConfig scaleConfig)
        {
            ScaleConfig = scaleConfig ?? throw new ArgumentNullException(nameof(scaleConfig));
            Redraw();
        }

        /// <summary>
        /// Fills the controls from ScaleConfig; editors override it.
        /// </summary>
        public virtual void Redraw()
        {
        }

        /// <summary>
        /// The spinners that hold weights; SetUnits sets their step, decimals and range.
        /// </summary>
        protected void SetSpinnerItems(List<NumericUpDown> spinners)
        {
            spinnerItems = spinners ?? new List<NumericUpDown>();
        }

        /// <summary>
        /// The labels that show the weight unit; RedrawUnits writes the unit into them.
        /// </summary>
        protected void SetUnitLabels(List<Label> labels)
        {
            unitLabels = labels ?? new List<Label>();
        }

        /// <summary>
        /// Sets the weight spinners to the config's units: whole grams, or three decimals, from 0
        /// up to the scale's capacity.
        /// </summary>
        protected void SetUnits()
        {
            int decimals = WeightIncrement >= 1 ? 0 : 3;
            decimal maximum = (decimal) ScaleConfig.Units.Units.MaxWeight(ScaleConfig.Units.WeighingCapacity);
            foreach (NumericUpDown spinner in spinnerItems)
            {
                spinner.Minimum = 0;
                spinner.Maximum = maximum;
                spinner.DecimalPlaces = decimals;
                spinner.Increment = WeightIncrement;
            }
        }

        protected void RedrawUnits()
        {
            string units = ScaleConfig.Units.Units.ToLocalizableString();
            foreach (Label label in unitLabels)
            {
                label.Text = units;
            }
        }
    }
}
