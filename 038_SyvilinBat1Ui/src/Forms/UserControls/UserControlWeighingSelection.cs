using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Syvilin.Bat1.Library.Device.Models.Weighing;
using Syvilin.Bat1.Ui.Properties;

namespace Syvilin.Bat1.Ui.Forms.UserControls
{
    /// <summary>
    /// The saved weighings in a grid, narrowed by date, file and scale (see WeighingFilter).
    /// Shared by the weighings and the statistics page.
    /// </summary>
    public class UserControlWeighingSelection : UserControl
    {
        private IContainer components;
        private FlowLayoutPanel flowLayoutPanelFilter;
        private Label labelFrom;
        private DateTimePicker dateTimePickerFrom;
        private Label labelTo;
        private DateTimePicker dateTimePickerTo;
        private Label labelFile;
        private ComboBox comboBoxFile;
        private Label labelScale;
        private ComboBox comboBoxScale;
        private DataGridView dataGridViewWeighings;

        public UserControlWeighingSelection()
        {
            InitializeComponent();
            // Created after InitializeComponent because the filter needs the pickers, combos and
            // grid to exist.
            Filter = new WeighingFilter(this, dateTimePickerFrom, dateTimePickerTo, comboBoxFile, comboBoxScale, dataGridViewWeighings);
        }

        public WeighingFilter Filter { get; }

        public DataGridView Grid => dataGridViewWeighings;

        /// <summary>
        /// The weighings of the selected rows, in row order.
        /// </summary>
        public List<WeighingSearchInfo> SelectedWeighings
        {
            get
            {
                // A grid row index is taken as the position in FilteredInfoList. Rows past the end
                // of the list are dropped. Sorting by index returns row order rather than the
                // order in which rows were selected. For example, selecting rows 4 then 1 gives
                // infos[1], infos[4].
                List<WeighingSearchInfo> infos = Filter.WeighingInfoFilter.FilteredInfoList;
                return dataGridViewWeighings.SelectedRows.Cast<DataGridViewRow>()
                    .Select(row => row.Index).Where(index => index < infos.Count).OrderBy(index => index)
                    .Select(index => infos[index]).ToList();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Columns are not sortable, so row order stays the FilteredInfoList order that
        /// SelectedWeighings relies on.
        /// </summary>
        private static DataGridViewTextBoxColumn Column(string name, string header, DataGridViewAutoSizeColumnMode mode)
        {
            return new DataGridViewTextBoxColumn
            {
                AutoSizeMode = mode,
                HeaderText = header,
                Name = name,
                ReadOnly = true,
                SortMode = DataGridViewColumnSortMode.NotSortable
            };
        }

        private void InitializeComponent()
        {
            components = new Container();
            flowLayoutPanelFilter = new FlowLayoutPanel();
            labelFrom = new Label();
            dateTimePickerFrom = new DateTimePicker();
            labelTo = new Label();
            dateTimePickerTo = new DateTimePicker();
            labelFile = new Label();
            comboBoxFile = new ComboBox();
            labelScale = new Label();
            comboBoxScale = new ComboBox();
            dataGridViewWeighings = new DataGridView();
            flowLayoutPanelFilter.SuspendLayout();
            ((ISupportInitialize) dataGridViewWeighings).BeginInit();
            SuspendLayout();

            flowLayoutPanelFilter.AutoSize = true;
            flowLayoutPanelFilter.Controls.AddRange(new Control[]
                { labelFrom, dateTimePickerFrom, labelTo, dateTimePickerTo, labelFile, comboBoxFile, labelScale, comboBoxScale });
            flowLayoutPanelFilter.Dock = DockStyle.Top;
            flowLayoutPanelFilter.Name = "flowLayoutPanelFilter";

            foreach (Label label in new[] { labelFrom, labelTo, labelFile, labelScale })
            {
                label.Anchor = AnchorStyles.Left;
                label.AutoSize = true;
            }

            labelFrom.Text = Resources.FROM;
            labelTo.Text = Resources.TO;
            labelFile.Text = Resources.FILE;
            labelScale.Text = Resources.Scale;

            dateTimePickerFrom.Format = DateTimePickerFormat.Short;
            dateTimePickerFrom.Name = "dateTimePickerFrom";
            dateTimePickerFrom.ShowCheckBox = true;
            dateTimePickerFrom.Width = 130;

            dateTimePickerTo.Format = DateTimePickerFormat.Short;
            dateTimePickerTo.Name = "dateTimePickerTo";
            dateTimePickerTo.ShowCheckBox = true;
            dateTimePickerTo.Width = 130;

            comboBoxFile.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxFile.Name = "comboBoxFile";
            comboBoxFile.Width = 140;

            comboBoxScale.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxScale.Name = "comboBoxScale";
            comboBoxScale.Width = 140;

            dataGridViewWeighings.AllowUserToAddRows = false;
            dataGridViewWeighings.AllowUserToDeleteRows = false;
            dataGridViewWeighings.AllowUserToResizeRows = false;
            dataGridViewWeighings.BackgroundColor = System.Drawing.SystemColors.Window;
            dataGridViewWeighings.Columns.AddRange(
                Column("ColumnDateTime", Resources.DateTime, DataGridViewAutoSizeColumnMode.AllCells),
                Column("ColumnFile", Resources.FILE, DataGridViewAutoSizeColumnMode.AllCells),
                Column("ColumnScale", Resources.Scale, DataGridViewAutoSizeColumnMode.AllCells),
                Column("ColumnSorting", Resources.Sorting, DataGridViewAutoSizeColumnMode.AllCells),
                Column("ColumnNote", Resources.Note, DataGridViewAutoSizeColumnMode.Fill));
            dataGridViewWeighings.Dock = DockStyle.Fill;
            dataGridViewWeighings.Name = "dataGridViewWeighings";
            dataGridViewWeighings.ReadOnly = true;
            dataGridViewWeighings.RowHeadersVisible = false;
            dataGridViewWeighings.SelectionMode = DataGridViewSelectionMode.FullRowSelect;

            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(dataGridViewWeighings);
            Controls.Add(flowLayoutPanelFilter);
            Name = "UserControlWeighingSelection";
            flowLayoutPanelFilter.ResumeLayout(false);
            flowLayoutPanelFilter.PerformLayout();
            ((ISupportInitialize) dataGridViewWeighings).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
