using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Syvilin.Bat.Common.Units;
using Syvilin.Bat1.Library.Device.Helpers;
using Syvilin.Bat1.Library.Device.Models;
using Syvilin.Bat1.Library.Device.Models.Flag;
using Syvilin.Bat1.Library.Device.Models.Weighing;
using Syvilin.Bat1.Models.Statistics;
using Syvilin.Bat1.Ui.Extensions;
using Syvilin.Bat1.Ui.Helpers;
using Syvilin.Bat1.Ui.Properties;
using WeighingCategory = Syvilin.Bat1.Models.WeighingCategory;

namespace Syvilin.Bat1.Ui.Forms.UserControls
{
    /// <summary>
    /// Results of a weighing typed in by hand: scale, file, time, units and note, and count,
    /// average, deviation, CV and uniformity per flag. The rows are the total, one per category
    /// when there is more than one, and one per fleshing score when there is more than one.
    /// </summary>
    public class UserControlManualResults : UserControl
    {
        /// <summary>
        /// Item i of the units combo box is Units[i], so SelectedIndex maps straight into this
        /// array. Units not in it fall back to the first entry.
        /// </summary>
        private static readonly WeightUnits[] Units = { WeightUnits.Gram, WeightUnits.Kilogram, WeightUnits.Pound };

        /// <summary>
        /// flags[i] is the flag of grid row i. Save reads flags[row.Index], so rows and flags must
        /// always be added and cleared together.
        /// </summary>
        private readonly List<FlagItem> flags = new List<FlagItem>();
        private ICollection<WeighingCategory> categories = new List<WeighingCategory>();
        private ICollection<string> fleshingScores = new List<string>();
        private Weighing editWeighing;

        private IContainer components;
        private TableLayoutPanel tableLayoutPanelHeader;
        private TextBox textBoxScale;
        private ComboBox comboBoxFile;
        private DateTimePicker dateTimePicker;
        private ComboBox comboBoxUnits;
        private TextBox textBoxNote;
        private DataGridView dataGridViewResults;

        public UserControlManualResults()
        {
            InitializeComponent();

            // In the designer the setup and database are not touched.
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
            {
                return;
            }

            foreach (WeightUnits units in Units)
            {
                comboBoxUnits.Items.Add(units.ToLocalizableString());
            }

            int index = Array.IndexOf(Units, Program.Setup.ManualUnits);
            comboBoxUnits.SelectedIndex = index < 0 ? 0 : index;
            comboBoxFile.Items.AddRange(Program.Database.LoadFileNameList().ToArray<object>());
            RedrawRows();
        }

        public void SetCategories(ICollection<WeighingCategory> categories)
        {
            this.categories = categories ?? new List<WeighingCategory>();
            RedrawRows();
        }

        public void SetFleshingScores(ICollection<string> fleshingScores)
        {
            this.fleshingScores = fleshingScores ?? new List<string>();
            RedrawRows();
        }

        /// <summary>
        /// Fills the control from a saved manual weighing; Save then replaces that weighing.
        /// </summary>
        public void LoadWeighing(Weighing weighing)
        {
            // Kept so Save can delete this weighing before storing the edited one.
            editWeighing = weighing ?? throw new ArgumentNullException(nameof(weighing));

            textBoxScale.Text = weighing.WeighingData.ScaleConfig.ScaleName;
            comboBoxFile.Text = weighing.WeighingData.File.Name;
            textBoxNote.Text = weighing.WeighingData.Note;
            int index = Array.IndexOf(Units, weighing.WeighingData.ScaleConfig.Units.Units);
            comboBoxUnits.SelectedIndex = index < 0 ? 0 : index;

            flags.Clear();
            // Replaces the rows built from categories and scores with one row per saved result.
            dataGridViewResults.Rows.Clear();
            // With no results the picker shows the current time. Otherwise it shows the start time
            // of the last result read.
            DateTime started = DateTime.Now;
            foreach (StatisticResult result in weighing.WeighingResults.StatisticResultList)
            {
                // A repeated flag is skipped, which keeps one row per entry in flags.
                if (flags.Contains(result.Flag))
                {
                    continue;
                }

                flags.Add(result.Flag);
                dataGridViewResults.Rows.Add(result.Flag.Index == FlagIndex.Total ? Resources.TOTAL : result.Flag.ToLocalizableString(),
                    result.Count, result.Average, result.Sigma, result.Cv, result.Uniformity);
                started = result.WeighingStarted;
            }

            dateTimePicker.Value = started;
        }

        /// <summary>
        /// Saves the rows with a count as one manual weighing. Returns false, after telling the
        /// user, when a value is not valid.
        /// </summary>
        public bool Save()
        {
            string fileName = comboBoxFile.Text.Trim();
            if (!CheckValue.CheckScaleName(fileName))
            {
                MessageBox.Show(Resources.VALUE_NOT_VALID, Program.ApplicationName);
                comboBoxFile.Focus();
                return false;
            }

            var results = new List<StatisticResult>();
            foreach (DataGridViewRow row in dataGridViewResults.Rows)
            {
                string countText = Convert.ToString(row.Cells[1].Value);
                // A row with an empty count is left out of the saved weighing. A row with a count
                // is saved with its other empty cells as 0.
                if (string.IsNullOrWhiteSpace(countText))
                {
                    continue;
                }

                // A negative count or any bad number stops the whole save and selects that row's
                // count cell.
                if (!int.TryParse(countText, out int count) || count < 0 ||
                    !TryGetValue(row, 2, out float average) || !TryGetValue(row, 3, out float sigma) ||
                    !TryGetValue(row, 4, out float cv) || !TryGetValue(row, 5, out float uniformity))
                {
                    MessageBox.Show(Resources.InvalidNumber, Program.ApplicationName);
                    dataGridViewResults.CurrentCell = row.Cells[1];
                    return false;
                }

                results.Add(new StatisticResult(flags[row.Index], count, average, sigma, cv, uniformity, dateTimePicker.Value));
            }

            // Nothing is saved unless at least one row has a count.
            if (results.Count == 0)
            {
                MessageBox.Show(Resources.VALUE_NOT_VALID, Program.ApplicationName);
                return false;
            }

            if (editWeighing != null)
            {
                // Deleted first so the edit replaces the saved weighing rather than adding a
                // second copy.
                Program.Database.DeleteWeighing(editWeighing.WeighingData.Id);
            }

            Program.Database.SaveWeighing(textBoxScale.Text.Trim(), new NameNote(fileName, string.Empty), RecordSource.SAVE,
                dateTimePicker.Value, textBoxNote.Text, Units[comboBoxUnits.SelectedIndex], results);
            MessageBox.Show(Resources.ManualResultsSaved, Program.ApplicationName);
            return true;
        }

        /// <summary>
        /// An empty cell counts as 0.
        /// </summary>
        private static bool TryGetValue(DataGridViewRow row, int column, out float value)
        {
            string text = Convert.ToString(row.Cells[column].Value);
            value = 0;
            if (string.IsNullOrWhiteSpace(text))
            {
                return true;
            }

            // Negative values are rejected like unparsable text.
            if (!NumberHelper.TryGetDoubleInvariant(text, out double number) || number < 0)
            {
                return false;
            }

            // Narrowed to float to match StatisticResult's fields.
            value = (float) number;
            return true;
        }

        private void RedrawRows()
        {
            // Clears any values typed in or loaded, so setting categories or scores discards them.
            flags.Clear();
            dataGridViewResults.Rows.Clear();

            AddRow(new FlagItem(FlagIndex.Total), Resources.TOTAL);
            // A single category adds no row, and only the total covers it. The same holds for
            // fleshing scores.
            if (categories.Count > 1)
            {
                int index = 0;
                foreach (WeighingCategory category in categories)
                {
                    // The flag index is FirstCategory plus the category's position in the
                    // collection's enumeration order.
                    AddRow(new FlagItem(FlagIndex.FirstCategory + index++) { Name = category.Name }, category.Name);
                }
            }

            if (fleshingScores.Count > 1)
            {
                int index = 0;
                foreach (string score in fleshingScores)
                {
                    // Score flags are numbered from FirstFleshingScore in the same way.
                    AddRow(new FlagItem(FlagIndex.FirstFleshingScore + index++) { Name = score }, score);
                }
            }
        }

        private void AddRow(FlagItem flag, string text)
        {
            flags.Add(flag);
            dataGridViewResults.Rows.Add(text);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private static Label NewLabel(string text)
        {
            return new Label { Anchor = AnchorStyles.Left, AutoSize = true, Text = text };
        }

        private void InitializeComponent()
        {
            components = new Container();
            tableLayoutPanelHeader = new TableLayoutPanel();
            textBoxScale = new TextBox();
            comboBoxFile = new ComboBox();
            dateTimePicker = new DateTimePicker();
            comboBoxUnits = new ComboBox();
            textBoxNote = new TextBox();
            dataGridViewResults = new DataGridView();
            tableLayoutPanelHeader.SuspendLayout();
            ((ISupportInitialize) dataGridViewResults).BeginInit();
            SuspendLayout();

            tableLayoutPanelHeader.AutoSize = true;
            tableLayoutPanelHeader.ColumnCount = 4;
            tableLayoutPanelHeader.Controls.Add(NewLabel(Resources.Scale), 0, 0);
            tableLayoutPanelHeader.Controls.Add(textBoxScale, 1, 0);
            tableLayoutPanelHeader.Controls.Add(NewLabel(Resources.FILE), 2, 0);
            tableLayoutPanelHeader.Controls.Add(comboBoxFile, 3, 0);
            tableLayoutPanelHeader.Controls.Add(NewLabel(Resources.DateTime), 0, 1);
            tableLayoutPanelHeader.Controls.Add(dateTimePicker, 1, 1);
            tableLayoutPanelHeader.Controls.Add(NewLabel(Resources.Units), 2, 1);
            tableLayoutPanelHeader.Controls.Add(comboBoxUnits, 3, 1);
            tableLayoutPanelHeader.Controls.Add(NewLabel(Resources.Note), 0, 2);
            tableLayoutPanelHeader.Controls.Add(textBoxNote, 1, 2);
            tableLayoutPanelHeader.SetColumnSpan(textBoxNote, 3);
            tableLayoutPanelHeader.Dock = DockStyle.Top;
            tableLayoutPanelHeader.Name = "tableLayoutPanelHeader";
            tableLayoutPanelHeader.RowCount = 3;

            textBoxScale.MaxLength = 15;
            textBoxScale.Name = "textBoxScale";
            textBoxScale.Width = 150;

            comboBoxFile.MaxLength = 15;
            comboBoxFile.Name = "comboBoxFile";
            comboBoxFile.Width = 150;

            dateTimePicker.CustomFormat = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern + " " +
                                          CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
            dateTimePicker.Format = DateTimePickerFormat.Custom;
            dateTimePicker.Name = "dateTimePicker";
            dateTimePicker.Width = 150;

            comboBoxUnits.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxUnits.Name = "comboBoxUnits";
            comboBoxUnits.Width = 80;

            textBoxNote.Dock = DockStyle.Fill;
            textBoxNote.Name = "textBoxNote";

            dataGridViewResults.AllowUserToAddRows = false;
            dataGridViewResults.AllowUserToDeleteRows = false;
            dataGridViewResults.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            dataGridViewResults.BackgroundColor = SystemColors.Window;
            dataGridViewResults.Columns.Add("ColumnFlag", Resources.Flag);
            dataGridViewResults.Columns.Add("ColumnCount", Resources.COUNT);
            dataGridViewResults.Columns.Add("ColumnAverage", Resources.AVERAGE);
            dataGridViewResults.Columns.Add("ColumnSigma", Resources.ST_DEVIATION);
            dataGridViewResults.Columns.Add("ColumnCv", Resources.CV + " [%]");
            dataGridViewResults.Columns.Add("ColumnUniformity", Resources.UNIFORMITY + " [%]");
            dataGridViewResults.Columns[0].ReadOnly = true;
            dataGridViewResults.Dock = DockStyle.Fill;
            dataGridViewResults.Name = "dataGridViewResults";
            dataGridViewResults.RowHeadersVisible = false;

            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(dataGridViewResults);
            Controls.Add(tableLayoutPanelHeader);
            Name = "UserControlManualResults";
            Size = new Size(620, 360);
            tableLayoutPanelHeader.ResumeLayout(false);
            tableLayoutPanelHeader.PerformLayout();
            ((ISupportInitialize) dataGridViewResults).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
