using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Syvilin.Bat.Common.Units;
using Syvilin.Bat1.Library.Device.Helpers;
using Syvilin.Bat1.Library.Device.Models;
using Syvilin.Bat1.Library.Device.Models.Flag;
using Syvilin.Bat1.Ui.Extensions;
using Syvilin.Bat1.Ui.Properties;
using WeighingCategory = Syvilin.Bat1.Models.WeighingCategory;

namespace Syvilin.Bat1.Ui.Forms.UserControls
{
    /// <summary>
    /// The samples of one weighing that carry the given flag: number, time, weight and flag.
    /// </summary>
    public class UserControlSamples : UserControl
    {
        private IContainer components;
        private DataGridView dataGridViewSamples;

        public UserControlSamples()
        {
            InitializeComponent();
        }

        public bool ReadOnly
        {
            get { return dataGridViewSamples.ReadOnly; }
            set { dataGridViewSamples.ReadOnly = value; }
        }

        /// <summary>
        /// Set by the statistics table; the weights are shown as the scale saved them either way.
        /// </summary>
        public bool ShowDivide { get; set; }

        /// <summary>
        /// A null list empties the grid.
        /// </summary>
        public void SetData(SampleList sampleList, FlagItem flag, WeightUnits units)
        {
            SetData(sampleList, flag, units, null, null);
        }

        /// <summary>
        /// Category flags are shown by the name of their category when categories are given.
        /// </summary>
        public void SetData(SampleList sampleList, FlagItem flag, WeightUnits units, ICollection<WeighingCategory> categories,
            ICollection<string> fleshingScores)
        {
            dataGridViewSamples.Rows.Clear();
            // The header is set before the null check, so an empty grid still shows the units.
            dataGridViewSamples.Columns[2].HeaderText = Resources.WEIGHT + " [" + units.ToLocalizableString() + "]";
            if (sampleList == null)
            {
                return;
            }

            // Rows are built first and added in one AddRange call rather than one Rows.Add per
            // sample.
            var rows = new List<DataGridViewRow>();
            int number = 0;
            // Rewinds to the start for this flag, so Read yields only samples matching it.
            sampleList.First(flag);
            while (sampleList.Read(flag))
            {
                Sample sample = sampleList.Sample;
                var row = new DataGridViewRow();
                // Numbering counts only the shown samples and starts at 1.
                row.CreateCells(dataGridViewSamples, ++number, sample.DateTime.ToString("G"),
                    DisplayFormat.RoundWeight(sample.Weight, units), FlagText(sample.FlagItem, categories));
                rows.Add(row);
            }

            dataGridViewSamples.Rows.AddRange(rows.ToArray());
        }

        private static string FlagText(FlagItem flag, ICollection<WeighingCategory> categories)
        {
            if (flag == null)
            {
                return string.Empty;
            }

            int index = flag.GetCategoryIndex();
            // Falls back to the flag's own text when no categories are given or the index is
            // negative or past the list.
            if (categories != null && index >= 0 && index < categories.Count)
            {
                return categories.ElementAt(index).Name;
            }

            return flag.ToLocalizableString();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            dataGridViewSamples = new DataGridView();
            ((ISupportInitialize) dataGridViewSamples).BeginInit();
            SuspendLayout();

            dataGridViewSamples.AllowUserToAddRows = false;
            dataGridViewSamples.AllowUserToDeleteRows = false;
            dataGridViewSamples.AllowUserToResizeRows = false;
            dataGridViewSamples.BackgroundColor = System.Drawing.SystemColors.Window;
            dataGridViewSamples.Columns.Add("ColumnNumber", "#");
            dataGridViewSamples.Columns.Add("ColumnDateTime", Resources.DateTime);
            dataGridViewSamples.Columns.Add("ColumnWeight", Resources.WEIGHT);
            dataGridViewSamples.Columns.Add("ColumnFlag", Resources.Flag);
            dataGridViewSamples.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            dataGridViewSamples.Dock = DockStyle.Fill;
            dataGridViewSamples.Name = "dataGridViewSamples";
            dataGridViewSamples.ReadOnly = true;
            dataGridViewSamples.RowHeadersVisible = false;
            dataGridViewSamples.SelectionMode = DataGridViewSelectionMode.FullRowSelect;

            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(dataGridViewSamples);
            Name = "UserControlSamples";
            ((ISupportInitialize) dataGridViewSamples).EndInit();
            ResumeLayout(false);
        }
    }
}
