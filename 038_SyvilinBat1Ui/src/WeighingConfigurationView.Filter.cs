/*
 * Drives a weighing-search panel. The panel has a file combo box, a scale combo box, two optional
 * date pickers and a grid of matching weighings, all kept in sync through one
 * WeighingSearchInfoFilter. Load fills the combo boxes from the database, resets every control and
 * draws the grid once. After that, each user change writes one criterion into the filter and
 * redraws the grid, and the isLoading flag mutes the date-picker handlers while controls are set
 * from code. ChangedEvent is raised after every grid refresh.
 */
using System;
using System.Windows.Forms;

using Bat1.Config;

using Syvilin.Bat.Common.Units;
using Syvilin.Bat1.Library.Device;
using Syvilin.Bat1.Library.Device.Models.Weighing;
using Syvilin.Bat1.Ui.Extensions;
using Syvilin.Bat1.Ui.Properties;

namespace Syvilin.Bat1.Ui
{
    public class WeighingFilter
    {
        /// <summary>
        /// Holds the search info read from the database plus the current file, scale and date
        /// criteria, and its FilteredInfoList is what the grid shows.
        /// </summary>
        readonly WeighingSearchInfoFilter weighingInfoFilter = new WeighingSearchInfoFilter();

        public WeighingSearchInfoFilter WeighingInfoFilter => weighingInfoFilter;

        /// <summary>
        /// Picks the "G" (with seconds) or "g" date format; it is read on each refresh, so a change
        /// shows on the next ShowAvailableWeighings call.
        /// </summary>
        public bool ShowSeconds = false;

        private readonly Control parentControl;

        private readonly DateTimePicker dateTimePickerFrom;
        private readonly DateTimePicker dateTimePickerTo;
        private readonly ComboBox comboBoxFile;
        private readonly ComboBox comboBoxScale;
        private readonly DataGridView dataGridViewAvailableWeighings;

        /// <summary>
        /// While true, only the two date-picker handlers return early; the combo box handlers do
        /// not read it.
        /// </summary>
        private bool isLoading = false;

        public delegate void ChangedEventHandler(object sender);
        public event ChangedEventHandler ChangedEvent;

        public WeighingFilter(
            Control parentControl,
            DateTimePicker dateTimePickerFrom,
            DateTimePicker dateTimePickerTo,
            ComboBox comboBoxFile,
            ComboBox comboBoxScale,
            DataGridView dataGridViewAvailableWeighings)
        {
            this.parentControl = parentControl;
            this.dateTimePickerFrom = dateTimePickerFrom;
            this.dateTimePickerTo = dateTimePickerTo;
            this.comboBoxFile = comboBoxFile;
            this.comboBoxScale = comboBoxScale;
            this.dataGridViewAvailableWeighings = dataGridViewAvailableWeighings;

            // SelectionChangeCommitted fires only on a user choice, so setting SelectedIndex in
            // Load does not trigger these handlers.
            this.comboBoxFile.SelectionChangeCommitted += comboBoxFile_SelectionChangeCommitted;
            this.comboBoxScale.SelectionChangeCommitted += comboBoxScale_SelectionChangeCommitted;
            this.dateTimePickerFrom.ValueChanged += dateTimePickerFrom_ValueChanged;
            // EnabledChanged goes to the same handler, so the date criterion is read again when
            // the picker is enabled or disabled.
            this.dateTimePickerFrom.EnabledChanged += dateTimePickerFrom_ValueChanged;
            this.dateTimePickerTo.ValueChanged += dateTimePickerTo_ValueChanged;
            this.dateTimePickerTo.EnabledChanged += dateTimePickerTo_ValueChanged;
        }

        /// <summary>
        /// Rebuilds both combo boxes, with the "all" entry at index 0 followed by the names from
        /// the database; it does not change the grid.
        /// </summary>
        public void LoadWeighings()
        {
            try
            {
                // The finally block calls EndUpdate, so drawing resumes even if the database read
                // throws.
                comboBoxFile.BeginUpdate();
                comboBoxScale.BeginUpdate();

                comboBoxFile.Items.Clear();
                // Index 0 is the "all" entry, which the selection handlers turn into a null
                // criterion.
                comboBoxFile.Items.Add(Resources.SELECT_WEIGHINGS_ALL_FILES);

                comboBoxScale.Items.Clear();
                comboBoxScale.Items.Add(Resources.SELECT_WEIGHINGS_ALL_SCALES);

                weighingInfoFilter.Load(Program.Database.ReadWeighingSearchInfo());

                foreach (String name in weighingInfoFilter.FilesList)
                {
                    comboBoxFile.Items.Add(name);
                }

                foreach (String name in weighingInfoFilter.ScalesList)
                {
                    comboBoxScale.Items.Add(name);
                }
            }
            finally
            {
                comboBoxFile.EndUpdate();
                comboBoxScale.EndUpdate();
            }
        }

        public void ShowAvailableWeighings()
        {
            // Rows are cleared first, so each call shows only the current matches; the values
            // added below must follow the grid's column order.
            dataGridViewAvailableWeighings.Rows.Clear();

            weighingInfoFilter.Execute();

            foreach (WeighingSearchInfo weighingInfo in weighingInfoFilter.FilteredInfoList)
            {
                string dateTime = weighingInfo.minDateTime.ToString(ShowSeconds ? "G" : "g");

                dataGridViewAvailableWeighings.Rows.Add(
                    dateTime,
                    weighingInfo.fileName,
                    weighingInfo.scaleName,
                    weighingInfo.SortingMode.Localize(),
                    weighingInfo.note);
            }

            ChangedEvent?.Invoke(this);
        }

        public void Load()
        {
            // Runs a full reset: reload names, select "all", uncheck both pickers, then draw once.
            Cursor.Current = Cursors.WaitCursor;

            isLoading = true;

            try
            {
                LoadWeighings();

                comboBoxFile.SelectedIndex = 0;

                comboBoxScale.SelectedIndex = 0;

                // isLoading is true here, so these Value and Checked changes do not each redraw
                // the grid; an unchecked picker means no bound.
                dateTimePickerFrom.Value = DateTime.Now;
                dateTimePickerFrom.Checked = false;

                dateTimePickerTo.Value = DateTime.Now;
                dateTimePickerTo.Checked = false;

                // This single refresh takes the place of the redraws muted above.
                ShowAvailableWeighings();
            }
            finally
            {
                isLoading = false;

                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Lets a caller set the date pickers without a redraw per change; EndUpdate only clears
        /// the flag and does not redraw.
        /// </summary>
        public void BeginUpdate()
        {
            isLoading = true;
        }

        public void EndUpdate()
        {
            isLoading = false;
        }

        void comboBoxFile_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // Index 0 ("all") sets the criterion to null; any other index filters by the selected
            // text.
            weighingInfoFilter.FileFilter = (comboBoxFile.SelectedIndex == 0) ? null : comboBoxFile.Text;

            ShowAvailableWeighings();
        }

        void comboBoxScale_SelectionChangeCommitted(object sender, EventArgs e)
        {
            weighingInfoFilter.ScaleFilter = (comboBoxScale.SelectedIndex == 0) ? null : comboBoxScale.Text;

            ShowAvailableWeighings();
        }

        void dateTimePickerFrom_ValueChanged(object sender, EventArgs e)
        {
            if (isLoading) return;

            // An unchecked picker sets DateTime.MinValue, so no lower bound applies.
            weighingInfoFilter.MinDateFilter = dateTimePickerFrom.Checked ? dateTimePickerFrom.Value : DateTime.MinValue;
            ShowAvailableWeighings();
        }

        void dateTimePickerTo_ValueChanged(object sender, EventArgs e)
        {
            if (isLoading) return;

            // An unchecked picker sets DateTime.MaxValue, so no upper bound applies.
            weighingInfoFilter.MaxDateFilter = dateTimePickerTo.Checked ? dateTimePickerTo.Value : DateTime.MaxValue;
            ShowAvailableWeighings();
        }
    }
}
