/*
 * Shows a curve as an editable grid of day and weight text and converts it back into a Curve. The
 * grid always holds 30 blank slot rows: LoadCurve fills them from the top, and Save parses every
 * non-blank row through CheckData into a scratch curve before changing the caller's curve. Points
 * are removed by blanking cells, not rows. RedrawUnits only relabels the weight header, so the
 * caller must call it when the units change.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Syvilin.Bat.Common.Units;
using Syvilin.Bat1.Library.Device.Helpers;
using Syvilin.Bat1.Library.Device.Models.Curve;
using Syvilin.Bat1.Ui.Extensions;
using Syvilin.Bat1.Ui.Helpers;
using Syvilin.Bat1.Ui.Properties;

namespace Syvilin.Bat1.Ui.Forms.UserControls
{
    public class UserControlCurve : UserControl
    {
        #region Fields

        private DataGridViewTextBoxColumn ColumnDay;
        private DataGridViewTextBoxColumn ColumnWeight;
        private IContainer components;
        private DataGridView dataGridView;

        #endregion // Fields


        #region Properties

        /// <summary>
        /// When true, the Delete-key handler leaves cells untouched; nothing else here reads it.
        /// </summary>
        public bool ReadOnly { get; set; }

        #endregion // Properties


        #region Constructors

        public UserControlCurve()
        {
            InitializeComponent();
            Clear();
        }

        #endregion // Constructors


        #region Public methods

        public void Clear()
        {
            // Users can't add or delete rows, so the row count is set only here, and each call
            // resets the grid to exactly 30 empty rows.
            dataGridView.Rows.Clear();
            for (int index = 0; index < 30; index++)
                dataGridView.Rows.Add();
        }

        public void LoadCurve(Curve curve)
        {
            // Check arguments
            if (curve == null)
                throw new ArgumentNullException(nameof(curve));

            // Layout is resumed in finally even if writing a cell throws.
            dataGridView.SuspendLayout();

            try {
                Clear();
                int index = 0;
                foreach (CurvePoint point in curve.PointList) {
                    // Points fill consecutive rows from row 0; rows after the last point stay
                    // blank.
                    dataGridView.Rows[index].Cells["ColumnDay"].Value = point.Day.ToString(CultureInfo.InvariantCulture);
                    dataGridView.Rows[index].Cells["ColumnWeight"].Value =
                        DisplayFormat.RoundWeight(point.Weight, curve.Units);
                    ++index;
                }
            }
            finally {
                dataGridView.ResumeLayout();
            }
        }

        public void RedrawUnits(WeightUnits units)
        {
            // Column 1 is ColumnWeight, by the order passed to AddRange.
            dataGridView.Columns[1].HeaderText = Resources.WEIGHT + " [" + units.ToLocalizableString() + "]";
        }

        public bool Save(ref Curve curve)
        {
            // Check arguments
            if (curve == null)
                throw new ArgumentNullException(nameof(curve));

            // Parsing into a separate curve first means an invalid row leaves the caller's curve
            // with its old points.
            if (!CheckData(curve.Units, out Curve newCurve))
                return false;

            // Points are copied into the existing object, so other holders of the same reference
            // see the new data.
            curve.PointList.Clear();
            foreach (CurvePoint point in newCurve.PointList)
                curve.Add(point.Day, point.Weight);

            return true;
        }

        #endregion // Public methods


        #region Protected methods

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        #endregion // Protected methods


        #region Private methods

        private bool CheckData(WeightUnits units, out Curve curve)
        {
            curve = new Curve("Test", units);

            foreach (DataGridViewRow row in dataGridView.Rows) {
                // Rows with a blank day are ignored, whatever their weight cell holds.
                if (string.IsNullOrWhiteSpace((string) row.Cells[0].Value))
                    continue;

                // A bad day or weight selects the offending cell and makes it current; a rejected
                // Add returns false without moving the selection.
                if (!CheckCurveDay((string) row.Cells[0].Value, curve, out int day)) {
                    SelectCell(row.Index, 0);
                    return false;
                }

                if (!CheckCurveWeight((string) row.Cells[1].Value, curve, units, out double weight)) {
                    SelectCell(row.Index, 1);
                    return false;
                }

                if (!curve.Add(day, (float) weight))
                    return false;
            }

            return true;
        }

        private static bool CheckCurveDay(string value, Curve curve, out int day)
        {
            return int.TryParse(value, out day) && curve.CheckDay(day);
        }

        private static bool CheckCurveWeight(string value, Curve curve, WeightUnits units, out double weight)
        {
            if (!NumberHelper.TryGetDoubleInvariant(value, out weight))
                return false;

            // Gram weights are truncated toward zero before the range check, e.g. "12.7" becomes
            // 12.
            if (units == WeightUnits.GRAM)
                weight = (int) weight;

            return curve.CheckWeight((float) weight);
        }

        private void DataGridView_KeyDown(object sender, KeyEventArgs e)
        {
            // Delete clears the cell text instead of removing the row; a cleared day cell makes
            // CheckData skip the row.
            if (!ReadOnly && e.KeyCode == Keys.Delete && dataGridView.CurrentCell != null) {
                dataGridView.CurrentCell.Value = string.Empty;
                e.Handled = true;
            }
        }

        private void SelectCell(int row, int column)
        {
            // With MultiSelect off, the old cell is deselected, the target is selected, and the
            // single selected cell then becomes current.
            dataGridView.CurrentCell.Selected = false;
            dataGridView.Rows[row].Cells[column].Selected = true;
            dataGridView.CurrentCell = dataGridView.SelectedCells[0];
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(UserControlCurve));
            this.dataGridView = new DataGridView();
            this.ColumnDay = new DataGridViewTextBoxColumn();
            this.ColumnWeight = new DataGridViewTextBoxColumn();
            ((ISupportInitialize) this.dataGridView).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView
            // 
            resources.ApplyResources(this.dataGridView, "dataGridView");
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.AllowUserToResizeRows = false;
            this.dataGridView.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
            this.dataGridView.BackgroundColor = SystemColors.Window;
            this.dataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView.Columns.AddRange(new DataGridViewColumn[] {
                this.ColumnDay,
                this.ColumnWeight
            });
            this.dataGridView.MultiSelect = false;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.RowTemplate.Height = 18;
            this.dataGridView.KeyDown += this.DataGridView_KeyDown;
            // 
            // ColumnDay
            // 
            this.ColumnDay.AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader;
            resources.ApplyResources(this.ColumnDay, "ColumnDay");
            this.ColumnDay.Name = "ColumnDay";
            this.ColumnDay.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // ColumnWeight
            // 
            this.ColumnWeight.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.ColumnWeight, "ColumnWeight");
            this.ColumnWeight.Name = "ColumnWeight";
            this.ColumnWeight.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // UserControlCurve
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.dataGridView);
            this.Name = "UserControlCurve";
            ((ISupportInitialize) this.dataGridView).EndInit();
            this.ResumeLayout(false);
        }

        #endregion // Private methods
    }
}
