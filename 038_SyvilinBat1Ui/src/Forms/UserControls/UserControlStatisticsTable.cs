/*
 * Shows a table of weighing statistics with one row per weighing, plus a total row when there are
 * two or more, and below it tabs with a histogram, the raw samples and a per-flag breakdown for
 * the selected row. Data comes either from search results, loaded by id from the database, or from
 * flock definitions, whose weighings also get day, target, difference, gain and above/below counts
 * from a growth curve. Each load follows the same order: build WeighingList, settle one display
 * unit through CheckUnits, compute the data, rebuild the rows, then show the selected row's
 * details. DisplayedFlag filters every figure shown, printed or exported, and FlockList being
 * non-null marks flock mode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Syvilin.Bat.Common.Units;
using Syvilin.Bat1.Library;
using Syvilin.Bat1.Library.Device.Helpers;
using Syvilin.Bat1.Library.Device.Models;
using Syvilin.Bat1.Library.Device.Models.Flag;
using Syvilin.Bat1.Library.Device.Models.Flock;
using Syvilin.Bat1.Library.Device.Models.Weighing;
using Syvilin.Bat1.Models.Statistics;
using Syvilin.Bat1.Ui.Export;
using Syvilin.Bat1.Ui.Extensions;
using Syvilin.Bat1.Ui.Helpers;
using Syvilin.Bat1.Ui.Properties;
using Desktop.WinForms;

namespace Syvilin.Bat1.Ui.Forms.UserControls
{
    public class UserControlStatisticsTable : UserControl
    {
        /// <summary>
        /// Set while rows are rebuilt so SelectionChanged events raised by the grid do not trigger
        /// detail redraws halfway through. It is cleared only in the finally blocks of the public
        /// RedrawStatistics overloads.
        /// </summary>
        private bool isLoadingWeighings;
        /// <summary>
        /// Unit used for every weight shown in the table and the histogram axis. Only CheckUnits
        /// assigns it, and flock targets are converted into it.
        /// </summary>
        private WeightUnits displayedUnits;
        /// <summary>
        /// Reset to false at the start of DisplayWeighingList and set by AddWeighingToDataGrid when
        /// any row's result has an average fleshing score. It decides whether that column is shown.
        /// </summary>
        private bool CanDisplayAverageFleshingScore;
        /// <summary>
        /// Set by ShowFlocks and cleared by HideFlocks. The export handlers pass its negation to
        /// the exporter.
        /// </summary>
        private bool showFlockData;

        private IContainer components;
        private Panel panelBottom;
        private FlowLayoutPanel flowLayoutPanelBottom;
        private SplitContainer splitContainerBottom;
        private CustomControlHistogramDataGridView dataGridWeighings;
        private TabControl tabControlBottom;
        private TabPage tabPageHistogram;
        private UserControlHistogram userControlHistogram;
        private TabPage tabPageSamples;
        private UserControlSamples userControlSamples;
        private ToolTip toolTip1;
        private Button buttonPrintSelectedWeighing;
        private Button buttonPrintTable;
        private Button buttonExportSelectedWeighing;
        private Button buttonExportAllWeighings;
        private Button buttonExportTable;
        private TabPage tabPageDetail;
        private UserControlHistogram userControlFlagsDetail;
        private DataGridViewTextBoxColumn ColumnDateTime;
        private DataGridViewTextBoxColumn ColumnDay;
        private DataGridViewTextBoxColumn ColumnFile;
        private DataGridViewTextBoxColumn ColumnCount;
        private DataGridViewTextBoxColumn ColumnAverage;
        private DataGridViewTextBoxColumn ColumnTarget;
        private DataGridViewTextBoxColumn ColumnDifference;
        private DataGridViewTextBoxColumn ColumnAbove;
        private DataGridViewTextBoxColumn ColumnBelow;
        private DataGridViewTextBoxColumn ColumnGain;
        private DataGridViewTextBoxColumn ColumnSigma;
        private DataGridViewTextBoxColumn ColumnCv;
        private DataGridViewTextBoxColumn ColumnUniformity;
        private DataGridViewTextBoxColumn ColumnSpeed;
        private DataGridViewImageColumn ColumnHistogram;
        private DataGridViewTextBoxColumn ColumnAvgFleshingScore;

        /// <summary>
        /// Weighings behind the table rows, in row order. Row i maps to List[i], and the extra row
        /// after them, when present, is the total.
        /// </summary>
        public WeighingList WeighingList { get; private set; }
        /// <summary>
        /// Non-null only after a flock load. Printing, SetFlag and table export use it to tell
        /// flock mode from plain mode.
        /// </summary>
        public List<Flock> FlockList { get; private set; }

        /// <summary>
        /// Flag filter applied to every statistic. Each redraw resets it to AllPositive, and only
        /// SetFlag changes it otherwise.
        /// </summary>
        public FlagItem DisplayedFlag { get; private set; } = new FlagItem {Index = FilterFlag.AllPositive};

        public UserControlStatisticsTable()
        {
            // The controls must exist before SetResourcesTexts reads their columns, and ClearData
            // needs both the grid and the detail controls.
            InitializeComponent();
            SetResourcesTexts();

            ClearData();
        }

        private void SetResourcesTexts()
        {
            tabPageDetail.Text = Resources.Detail;
            
            dataGridWeighings.Columns[ColumnSpeed.Name].ToolTipText = Resources.WeighingSpeed;
            dataGridWeighings.Columns[ColumnAvgFleshingScore.Name].HeaderText = Resources.AverageFleshingScore;
            dataGridWeighings.Columns[ColumnAvgFleshingScore.Name].ToolTipText = Resources.ToolTipAverageFleshingScore;

            userControlFlagsDetail.XAxisTitle = Resources.Flag;
        }

        /// <summary>
        /// Rebuilds the unit-dependent column headers and the histogram axis title. Each weight
        /// header gets the localized unit in square brackets. CheckUnits calls it after
        /// displayedUnits changes.
        /// </summary>
        private void SetTableUnitsResourceTexts()
        {
            var weightUnit = displayedUnits.ToLocalizableString();

            dataGridWeighings.Columns[ColumnAverage.Name].HeaderText = Resources.AVERAGE + @" [" + weightUnit + @"]";
            dataGridWeighings.Columns[ColumnSigma.Name].HeaderText = Resources.StandardDeviation + @" [" + weightUnit + @"]";
            dataGridWeighings.Columns[ColumnCv.Name].HeaderText = Resources.CV + @" [%]";
            dataGridWeighings.Columns[ColumnUniformity.Name].HeaderText = Resources.UNIFORMITY + @" [%]";
            dataGridWeighings.Columns[ColumnSpeed.Name].HeaderText = Resources.SPEED + @" [1/" + Resources.HOUR + @"]";
            dataGridWeighings.Columns[ColumnTarget.Name].HeaderText = Resources.TARGET + @" [" + weightUnit + @"]";
            dataGridWeighings.Columns[ColumnDifference.Name].HeaderText = Resources.DIFFERENCE + @" [" + weightUnit + @"]";
            dataGridWeighings.Columns[ColumnGain.Name].HeaderText = Resources.GAIN + @" [" + weightUnit + @"]";

            userControlHistogram.XAxisTitle = Resources.WEIGHT + @" [" + weightUnit + @"]";
        }

        /// <summary>
        /// Resets to an empty, non-flock state: empty list, no rows, cleared detail tabs, and flock
        /// columns hidden with the file header restored.
        /// </summary>
        public void ClearData()
        {
            WeighingList = new WeighingList();
            FlockList = null;

            DisplayWeighingList(false);

            ClearWeighingDetails();

            HideFlocks();
        }

        /// <summary>
        /// Loads each searched weighing from the database and sorts the list. If the user cancels
        /// the unit choice, everything is cleared before the redraw, so an empty table is shown.
        /// Flock columns are hidden afterwards because this data has no flock values.
        /// </summary>
        public void RedrawStatistics(List<WeighingSearchInfo> weighingSearchInfoList)
        {
            Cursor.Current = Cursors.WaitCursor;

            try
            {
                WeighingList = CreateWeighingList(weighingSearchInfoList);
                WeighingList.Sort();

                if (!CheckUnits())
                {
                    WeighingList.Clear();
                    ClearWeighingDetails();
                }

                RedrawStatistics(WeighingList);

                HideFlocks();
            }
            finally
            {
                // Ends the suppression that the private RedrawStatistics switched on, even if
                // loading throws.
                isLoadingWeighings = false;

                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Shared redraw step. It computes totals, suppresses selection events, clears the details,
        /// resets the flag to AllPositive, rebuilds the rows, and then explicitly shows the details
        /// for the row the grid selected, because the suppressed event will not.
        /// </summary>
        private void RedrawStatistics(WeighingList weighings)
        {
            weighings.CalculateTotalStatistics();

            isLoadingWeighings = true;

            ClearWeighingDetails();

            DisplayedFlag = new FlagItem {Index = FilterFlag.AllPositive};

            DisplayWeighingList(true);

            dataGridWeighings.Focus();

            DisplaySelectedWeighing();
        }

        public void RedrawLastWeighings()
        {
            RedrawStatistics(Program.Database.ReadLastWeighings());
        }

        /// <summary>
        /// Resets the flag, then redraws from the database's current flock list through the
        /// RedrawStatistics overload that matches its type.
        /// </summary>
        public void RedrawCurrentFlocks()
        {
            DisplayedFlag = new FlagItem {Index = FilterFlag.AllPositive};

            RedrawStatistics(Program.Database.LoadCurrentFlockList());
        }

        /// <summary>
        /// Changing the flag changes each weighing's result, start time and samples. So in flock
        /// mode the day, target, counts and gain are recomputed and the list is re-sorted, then the
        /// rows are rebuilt and the previously selected row index is selected again before the
        /// details refresh.
        /// </summary>
        public void SetFlag(FlagItem flag)
        {
            DisplayedFlag = flag;

            if (FlockList != null)
            {
                CalculateFlockData(FlockList, DisplayedFlag);
                WeighingList.SortByFlockDay();
            }

            var selectedIndex = dataGridWeighings.SelectedCells[0].RowIndex;
            DisplayWeighingList(FlockList != null);
            dataGridWeighings.Rows[selectedIndex].Selected = true;

            DisplaySelectedWeighing();
        }

        /// <summary>
        /// Flock mode relabels the file column as flock and shows the six flock-only columns. Plain
        /// mode hides them.
        /// </summary>
        private void ShowFlockColumns(bool isVisible)
        {
            var fileColumnHeaderText = Resources.FILE;

            if (isVisible)
                fileColumnHeaderText = Resources.FLOCK;

            if (dataGridWeighings.Columns[ColumnFile.Name] != null)
                dataGridWeighings.Columns[ColumnFile.Name].HeaderText = fileColumnHeaderText;

            SetColumnVisibility(ColumnDay.Name, isVisible);
            SetColumnVisibility(ColumnTarget.Name, isVisible);
            SetColumnVisibility(ColumnDifference.Name, isVisible);
            SetColumnVisibility(ColumnAbove.Name, isVisible);
            SetColumnVisibility(ColumnBelow.Name, isVisible);
            SetColumnVisibility(ColumnGain.Name, isVisible);
        }

        /// <summary>
        /// Looks a column up by name and does nothing if the grid has no column with that name.
        /// </summary>
        private void SetColumnVisibility(string columnName, bool isVisible)
        {
            var column = dataGridWeighings.Columns[columnName];

            if (column == null)
                return;

            column.Visible = isVisible;
        }

        private void HideFlocks()
        {
            FlockList = null;
            
            showFlockData = false;

            ShowFlockColumns(false);
        }

        private void ShowFlocks()
        {
            showFlockData = true;

            ShowFlockColumns(true);
        }

        /// <summary>
        /// Adds one grid row. The order of the 16 cell values must match the column order set up in
        /// InitializeComponent. The mini histogram is drawn into a bitmap sized to the bucket count
        /// and the row height minus 2, which is 16 pixels with the 18-pixel row template. With no
        /// histogram a 1×1 bitmap is used so the image cell still has a value.
        /// </summary>
        private void AddWeighingToDataGrid(string started, string day, string fileName, string target, string difference, string above, string below, string gain, StatisticResult result)
        {
            Bitmap histogram;
            if (result?.Histogram == null)
            {
                histogram = new Bitmap(1, 1);
            }
            else
            {
                var totalWidth = HistogramMiniGraph.GetTotalWidth(result.Histogram.Counts.Count);
                histogram = new Bitmap(totalWidth, dataGridWeighings.RowTemplate.Height - 2);
                HistogramMiniGraph.Draw(result.Histogram.Counts.ToArray(), Graphics.FromImage(histogram), histogram.Height - 1, 1, true);
            }

            // A weighing with no result for the current flag still gets a row, so row indices keep
            // matching WeighingList.List. Only the file name and the placeholder image are filled
            // in.
            if (result == null)
            {
                dataGridWeighings.Rows.Add(string.Empty, string.Empty, fileName,
                    string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
                    string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, histogram, string.Empty);
                return;
            }

            if (result.AverageFleshingScore.HasValue)
            {
                CanDisplayAverageFleshingScore = true;
            }

            dataGridWeighings.Rows.Add(started, day, fileName, result.Count.ToString("N0"),
                DisplayFormat.RoundWeight(result.Average, displayedUnits),
                target, difference, above, below, gain,
                DisplayFormat.RoundWeight(result.Sigma, displayedUnits),
                DisplayFormat.Cv(result.Cv), DisplayFormat.Uniformity(result.Uniformity),
                result.WeighingSpeed.ToString("N0"), histogram, DisplayFormat.RoundNumber(result.AverageFleshingScore));
        }

        /// <summary>
        /// Rebuilds every row from WeighingList under DisplayedFlag. Flock cells stay empty unless
        /// showFlocks is true. The start time is the earliest sample time for the flag, in the
        /// short "g" format.
        /// </summary>
        private void DisplayWeighingList(bool showFlocks)
        {
            dataGridWeighings.Rows.Clear();
            CanDisplayAverageFleshingScore = false;

            foreach (var weighing in WeighingList.List)
            {
                var flockDay = string.Empty;
                var flockTarget = string.Empty;
                var flockDifference = string.Empty;
                var flockAbove = string.Empty;
                var flockBelow = string.Empty;
                var flockGain = string.Empty;

                if (showFlocks)
                {
                    flockDay = weighing.FlockData.Day.ToString("N0");
                    flockTarget = DisplayFormat.RoundWeight(weighing.FlockData.Target, displayedUnits);
                    flockDifference = DisplayFormat.RoundWeight(weighing.FlockData.Difference, displayedUnits);
                    flockAbove = weighing.FlockData.CountAbove.ToString("N0");
                    flockBelow = weighing.FlockData.CountBelow.ToString("N0");
                    flockGain = DisplayFormat.RoundWeight(weighing.FlockData.Gain, displayedUnits);
                }

                AddWeighingToDataGrid(weighing.GetMinDateTime(DisplayedFlag).ToString("g"), flockDay, weighing.WeighingData.File?.Name ?? string.Empty,
                    flockTarget, flockDifference, flockAbove, flockBelow, flockGain, weighing.WeighingResults.GetResult(DisplayedFlag));
            }

            // A total row is added only for two or more weighings. For example, three weighings
            // give four rows labeled up to "TOTAL (3)" at index 3, while a single weighing gives
            // one row and no total. DisplaySelectedWeighing and PrintWeighing depend on this
            // layout.
            if (WeighingList.List.Count > 1)
            {
                AddWeighingToDataGrid(Resources.TOTAL + @" (" + WeighingList.List.Count + @")",
                    string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
                    WeighingList.TotalstatisticResults.GetResult(DisplayedFlag));
            }

            // The histogram column fills the remaining width unless the fleshing-score column is
            // shown. In that case the histogram sizes to its cells and the fleshing-score column,
            // also set to Fill, takes the rest.
            var histogramAutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

            if (CanDisplayAverageFleshingScore)
            {
                histogramAutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            }

            dataGridWeighings.Columns[ColumnHistogram.Name].AutoSizeMode = histogramAutoSizeMode;
            dataGridWeighings.Columns[ColumnAvgFleshingScore.Name].Visible = CanDisplayAverageFleshingScore;
        }

        /// <summary>
        /// With no weighing, which is also the case for the total row, the samples view is emptied
        /// using grams. Otherwise the categories and fleshing scores come from the scale
        /// configuration, or from the file's own configuration when EnableFileParameters is set.
        /// </summary>
        private void DisplaySamples(WeighingData weighingData, FlagItem flag)
        {
            if (weighingData == null)
            {
                userControlSamples.SetData(null, flag, WeightUnits.g);
                return;
            }

            var weighingCategories = weighingData.ScaleConfig.WeighingConfig.WeightSorting.Categories;
            var fleshingScores = weighingData.ScaleConfig.WeighingConfig.WeightSorting.FleshingScores;

            if (weighingData.ScaleConfig.EnableFileParameters)
            {
                weighingCategories = weighingData.File.FileConfig.WeighingConfig.WeightSorting.Categories;
                fleshingScores = weighingData.File.FileConfig.WeighingConfig.WeightSorting.FleshingScores;
            }

            userControlSamples.SetData(weighingData.SampleList, flag, weighingData.ScaleConfig.Units.Units, weighingCategories, fleshingScores);
        }

        /// <summary>
        /// Shows the histogram of the result for the flag, marked with its average and the
        /// uniformity range. If there is no result for that flag, the histogram is cleared instead.
        /// </summary>
        private void DisplayHistogram(WeighingResults weighingResults, FlagItem flag, int uniformityRange)
        {
            var result = weighingResults.GetResult(flag);

            if (result == null)
            {
                userControlHistogram.ClearData();
                return;
            }

            userControlHistogram.SetData(result.Histogram, result.Average, uniformityRange);
        }

        /// <summary>
        /// Counts per flag go into a dictionary keyed by the localized flag name, so the detail
        /// chart shows one bar per flag in the group. With no matching results the chart is
        /// cleared.
        /// </summary>
        private void DisplayFlagsDetail(WeighingResults weighingResults, FlagItem flag)
        {
            var flags = new Dictionary<string, int>();

            var statisticResults = GetFlagStatistics(flag, weighingResults);

            foreach (var statisticResult in statisticResults)
            {
                flags.Add(statisticResult.Flag.ToLocalizableString(), statisticResult.Count);
            }

            if (!flags.Any())
            {
                userControlFlagsDetail.ClearData();
                return;
            }

            userControlFlagsDetail.SetData(flags);
        }

        /// <summary>
        /// Keeps the results whose flag lies in the inclusive numeric range returned for the group.
        /// This relies on the FilterFlag values of each group being consecutive.
        /// </summary>
        private static IEnumerable<StatisticResult> GetFlagStatistics(FlagItem flag, WeighingResults weighingResults)
        {
            var (flagIndex, flagEndIndex) = GetFlagsRangeForGroup(flag);

            var statisticResults = new List<StatisticResult>();

            foreach (var statisticResult in weighingResults.StatisticResultList)
            {
                if ((int)statisticResult.Flag.Index >= (int)flagIndex && (int)statisticResult.Flag.Index <= (int)flagEndIndex)
                {
                    statisticResults.Add(statisticResult);
                }
            }

            return statisticResults;
        }

        /// <summary>
        /// Maps a group flag to the first and last member flags, compared by numeric value. For
        /// example, Negative covers Minus through MinusMinus, and AllPositive spans None through
        /// Category15. Any other flag maps to itself, so a single flag selects only its own result.
        /// </summary>
        private static (FilterFlag flagIndex, FilterFlag flagEndIndex) GetFlagsRangeForGroup(FlagItem flag)
        {
            switch (flag.Index)
            {
                case FilterFlag.Positive:
                    return (FilterFlag.Plus, FilterFlag.Hold);

                case FilterFlag.Negative:
                    return (FilterFlag.Minus, FilterFlag.MinusMinus);

                case FilterFlag.Category:
                    return (FilterFlag.Category0, FilterFlag.Category15);

                case FilterFlag.FleshingScore:
                    return (FilterFlag.FleshingScore0, FilterFlag.FleshingScore15);

                case FilterFlag.AllPositive:
                    return (FilterFlag.None, FilterFlag.Category15);

                default:
                    return (flag.Index, flag.Index);
            }
        }

        /// <summary>
        /// Finds which weighing the selected row stands for and refreshes only the visible tab. Tab
        /// index 0 is the histogram, 1 the samples and 2 the detail, in the order they are added.
        /// Both 0 and 2 update the histogram and the flag detail together, so switching between
        /// them shows the same data.
        /// </summary>
        private void DisplaySelectedWeighing()
        {
            if (dataGridWeighings.Rows.Count == 0)
                return;

            if (dataGridWeighings.SelectedCells.Count == 0)
                return;

            var selectedIndex = dataGridWeighings.SelectedCells[0].RowIndex;

            WeighingResults weighingResults;
            WeighingData weighingData;
            int uniformityRange;

            // A single row is always a weighing, because no total row exists then. With more rows,
            // any index but the last is a weighing. With 3 weighings and 4 rows, indices 0 to 2
            // pick a weighing and index 3 picks the totals, which have no samples.
            if (dataGridWeighings.Rows.Count == 1 || selectedIndex < dataGridWeighings.Rows.Count - 1)
            {
                weighingResults = WeighingList.List[selectedIndex].WeighingResults;
                weighingData = WeighingList.List[selectedIndex].WeighingData;
                uniformityRange = weighingData.ScaleConfig.StatisticConfig.UniformityRange;
            }
            else
            {
                weighingResults = WeighingList.TotalstatisticResults;
                weighingData = null;
                // get the uniformity range from the first weighing because it's most probably the same for all weighings 
                uniformityRange = WeighingList.List[0].WeighingData.ScaleConfig.StatisticConfig.UniformityRange;
            }

            Cursor.Current = Cursors.WaitCursor;

            try
            {
                switch (tabControlBottom.SelectedIndex)
                {
                    case 0:
                    case 2:
                        DisplayHistogram(weighingResults, DisplayedFlag, uniformityRange);
                        DisplayFlagsDetail(weighingResults, DisplayedFlag);
                        break;

                    case 1:
                        DisplaySamples(weighingData, DisplayedFlag);
                        break;
                }
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Ensures all weighings are shown in one unit. An empty unit list passes and leaves
        /// displayedUnits as it was. A single unit is taken from the first weighing. Several units
        /// open a dialog seeded with the first one. OK converts every weighing to the chosen unit,
        /// and cancel returns false so the caller clears the data.
        /// </summary>
        private bool CheckUnits()
        {
            if (WeighingList.UnitsList.Count == 0)
                return true;

            if (WeighingList.UnitsList.Count == 1)
            {
                displayedUnits = WeighingList.List[0].WeighingData.ScaleConfig.Units.Units;
                SetTableUnitsResourceTexts();
                return true;
            }

            using (var units = new FormUnits(WeighingList.UnitsList[0]))
            {
                if (units.ShowDialog() != DialogResult.OK)
                    return false;

                WeighingList.ChangeUnits(units.SelectedUnits);

                displayedUnits = units.SelectedUnits;

                SetTableUnitsResourceTexts();

                return true;
            }
        }

        /// <summary>
        /// Empties all three detail tabs, the samples view through the same null path used for the
        /// total row.
        /// </summary>
        private void ClearWeighingDetails()
        {
            userControlHistogram.ClearData();
            DisplaySamples(null, DisplayedFlag);
            userControlFlagsDetail.ClearData();
        }

        /// <summary>
        /// Builds the list in search order by loading each weighing by its id. The caller sorts it
        /// afterwards.
        /// </summary>
        private static WeighingList CreateWeighingList(IEnumerable<WeighingSearchInfo> weighingSearchInfoList)
        {
            var weighings = new WeighingList();
            foreach (var item in weighingSearchInfoList)
            {
                weighings.Add(Program.Database.LoadWeighing(item.id));
            }

            return weighings;
        }

        /// <summary>
        /// Flattens the weighings of all flocks into one list, flock by flock. The Weighing objects
        /// are shared with the flocks, so FlockData set later by CalculateFlockData is seen through
        /// both.
        /// </summary>
        private WeighingList CreateWeighingList(IEnumerable<Flock> flocks, FlagItem flag)
        {
            var weighings = new WeighingList();
            foreach (var flock in flocks)
            {
                foreach (var weighing in flock.WeighingList.List)
                {
                    weighings.Add(weighing);
                }
            }

            return weighings;
        }

        /// <summary>
        /// Fills FlockData for each weighing of each flock under the given flag. The flock's curve
        /// for that flag is converted to displayedUnits first, so CheckUnits must already have run.
        /// The day comes from the weighing's earliest sample time for the flag. The target is the
        /// curve weight for that day, rounded for display and parsed back, or 0 without a curve.
        /// </summary>
        private void CalculateFlockData(List<Flock> flockList, FlagItem flag)
        {
            foreach (var flock in flockList)
            {
                var curve = flock.Definition.GetCurve(flag.Index);

                curve?.SetNewUnits(displayedUnits);

                // Holds the previous weighing's average within the flock, with float.MinValue
                // meaning none yet. Gain is the current average minus that previous one. For
                // averages 1.20 and then 1.35, the gains are 0 and 0.15. Weighings with no result
                // get 0 and do not move the reference.
                var gainMaxValue = float.MinValue;
                foreach (var weighing in flock.WeighingList.List)
                {
                    var day = flock.DateToDay(weighing.GetMinDateTime(flag));
                    weighing.FlockData.Day = day;

                    if (curve == null)
                    {
                        weighing.FlockData.Target = 0;
                    }
                    else
                    {
                        weighing.FlockData.Target = float.Parse(DisplayFormat.RoundWeight((float)curve.CalculateWeight(day), weighing.WeighingData.ScaleConfig.Units.Units));
                    }

                    var result = weighing.WeighingResults.GetResult(flag);

                    if (result == null)
                    {
                        weighing.FlockData.Difference = 0;
                        weighing.FlockData.Gain = 0;
                    }
                    else
                    {
                        weighing.FlockData.Difference = result.Average - weighing.FlockData.Target;

                        if (gainMaxValue == float.MinValue)
                        {
                            weighing.FlockData.Gain = 0;
                        }
                        else
                        {
                            weighing.FlockData.Gain = result.Average - gainMaxValue;
                        }

                        gainMaxValue = result.Average;
                    }

                    weighing.FlockData.CountAbove = 0;
                    weighing.FlockData.CountBelow = 0;
                    // Walks the samples that match the flag from the first one. Weights at or
                    // above the target count as above, so a sample exactly on target counts above.
                    // Both counts stay 0 when there are no samples or no result.
                    if (weighing.WeighingData.SampleList != null && result != null)
                    {
                        weighing.WeighingData.SampleList.First(flag);
                        while (weighing.WeighingData.SampleList.Read(flag))
                        {
                            if (weighing.WeighingData.SampleList.Sample.Weight >= weighing.FlockData.Target)
                            {
                                weighing.FlockData.CountAbove += 1;
                            }
                            else
                            {
                                weighing.FlockData.CountBelow += 1;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds one Flock per definition for the date range and gathers their weighings. It
        /// settles units, computes the flock data in those units and sorts by flock day before the
        /// shared redraw. ShowFlocks runs after the redraw, because the redraw itself does not
        /// touch the flock columns.
        /// </summary>
        public void RedrawStatistics(FlockDefinitionList flockDefinitionList, DateTime fromDate, DateTime toDate)
        {
            Cursor.Current = Cursors.WaitCursor;

            try
            {
                FlockList = new List<Flock>();

                foreach (var flockDefinition in flockDefinitionList.List)
                {
                    FlockList.Add(new Flock(flockDefinition, fromDate, toDate));
                }

                // Reset before calculating, because the inner redraw shows the table with AllPositive.
                DisplayedFlag = new FlagItem {Index = FilterFlag.AllPositive};

                WeighingList = CreateWeighingList(FlockList, DisplayedFlag);

                if (!CheckUnits())
                {
                    WeighingList.Clear();
                    FlockList.Clear();
                    ClearWeighingDetails();
                }

                CalculateFlockData(FlockList, DisplayedFlag);
                WeighingList.SortByFlockDay();

                RedrawStatistics(WeighingList);
                ShowFlocks();
            }
            finally
            {
                isLoadingWeighings = false;

                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Uses the widest possible dates so the date range of each Flock it builds is not limited.
        /// </summary>
        private void RedrawStatistics(FlockDefinitionList flockDefinitionList)
        {
            RedrawStatistics(flockDefinitionList, DateTime.MinValue, DateTime.MaxValue);
        }

        /// <summary>
        /// Draws a small arrowhead with 5-, 3- and 1-pixel rows stacked from y. With isDown the
        /// rows step downward so the tip points down, and otherwise they step upward. The single
        /// pixel is drawn as a 1×1 bitmap so exactly one pixel is set.
        /// </summary>
        private void DrawTriangle(Graphics graphics, int x, int y, bool isDown)
        {
            var c = Color.FromArgb(80, Color.Black);
            var pen = new Pen(c);
            var l = isDown ? 1 : -1;

            graphics.DrawLine(pen, x, y, x + 4, y);
            y = y + l;
            graphics.DrawLine(pen, x + 1, y, x + 3, y);
            y = y + l;

            var b = new Bitmap(1, 1);
            b.SetPixel(0, 0, c);
            graphics.DrawImageUnscaled(b, x + 2, y);
        }

        /// <summary>
        /// Selection changes raised while rows are being rebuilt are ignored, because the redraw
        /// shows the details itself once the rows are complete.
        /// </summary>
        private void DataGridWeighings_SelectionChanged(object sender, EventArgs e)
        {
            if (isLoadingWeighings)
                return;
            
            DisplaySelectedWeighing();
        }

        private void TabControlBottom_Selected(object sender, TabControlEventArgs e)
        {
            DisplaySelectedWeighing();
        }

        /// <summary>
        /// Draws a faint line through the middle of the splitter bar and a pair of arrowheads at
        /// each end as a drag handle. With SplitterDistance 200 and SplitterWidth 4, the line sits
        /// at y 202 and the arrowheads at 200 and 204.
        /// </summary>
        private void SplitContainerBottom_Paint(object sender, PaintEventArgs e)
        {
            var splitContainer = (SplitContainer) sender;

            var central = splitContainer.SplitterDistance + splitContainer.SplitterWidth / 2;

            var color = Color.FromArgb(30, Color.Black);
            e.Graphics.DrawLine(new Pen(color), 0, central, splitContainer.Width, central);

            DrawTriangle(e.Graphics, 0, central - 2, false);
            DrawTriangle(e.Graphics, 0, central + 2, true);
            DrawTriangle(e.Graphics, splitContainer.Width - 5, central - 2, false);
            DrawTriangle(e.Graphics, splitContainer.Width - 5, central + 2, true);
        }

        /// <summary>
        /// The handle is painted at the splitter position, so the container is invalidated after a
        /// move to redraw it in its new place.
        /// </summary>
        private void SplitContainerBottom_SplitterMoved(object sender, SplitterEventArgs e)
        {
            var splitContainer = (SplitContainer) sender;

            splitContainer.Invalidate();
        }

        /// <summary>
        /// The right-hand arrowheads depend on the width, so a resize triggers a repaint.
        /// </summary>
        private void SplitContainerBottom_Resize(object sender, EventArgs e)
        {
            var splitContainer = (SplitContainer) sender;

            splitContainer.Invalidate();
        }

        /// <summary>
        /// Switches to the histogram tab and calls Refresh, which repaints it immediately instead
        /// of waiting for the message loop, then prints the selected row.
        /// </summary>
        private void ButtonPrintSelectedWeighing_Click(object sender, EventArgs e)
        {
            if (dataGridWeighings.Rows.Count == 0)
                return;

            if (dataGridWeighings.SelectedCells.Count == 0)
                return;

            tabControlBottom.SelectedTab = tabPageHistogram;
            tabControlBottom.Refresh();

            PrintWeighing();
        }

        /// <summary>
        /// Any index beyond the weighings is the total row, which prints the total result without a
        /// weighing. Nothing is printed when the selected row has no result for the current flag.
        /// </summary>
        private void PrintWeighing()
        {
            var selectedIndex = dataGridWeighings.SelectedCells[0].RowIndex;

            StatisticResult statisticResult;
            Weighing weighing = null;

            if (selectedIndex < WeighingList.List.Count)
            {
                statisticResult = WeighingList.List[selectedIndex].WeighingResults.GetResult(DisplayedFlag);
                weighing = WeighingList.List[selectedIndex];
            }
            else
            {
                statisticResult = WeighingList.TotalstatisticResults.GetResult(DisplayedFlag);
            }

            if (statisticResult == null)
                return;

            Print(statisticResult, weighing, (selectedIndex >= WeighingList.List.Count));
        }

        /// <summary>
        /// Flock values are printed only in flock mode and never for the total. Both graphs are
        /// switched to print mode only while printing and restored in finally, so an error during
        /// printing still leaves them in screen mode.
        /// </summary>
        private void Print(StatisticResult statisticResult, Weighing weighing, bool isTotal)
        {
            var printing = InitPrinting(statisticResult);

            if (!isTotal)
            {
                printing.IsTotal = false;
                printing.FileName = weighing.WeighingData.File.Name;
                printing.From = weighing.WeighingData.SampleList.MinDateTime;
                printing.To = weighing.WeighingData.SampleList.MaxDateTime;
            }
            else
            {
                printing.IsTotal = true;
                printing.FileName = Resources.TOTAL;
            }

            if (FlockList != null && !printing.IsTotal)
            {
                printing.IsFlock = true;
                printing.Day = weighing.FlockData.Day;
                printing.Target = weighing.FlockData.Target;
                printing.Difference = weighing.FlockData.Difference;
                printing.CountAbove = weighing.FlockData.CountAbove;
                printing.CountBelow = weighing.FlockData.CountBelow;
                printing.Gain = weighing.FlockData.Gain;
            }
            else
            {
                printing.IsFlock = false;
            }

            userControlHistogram.SetForPrinting();
            userControlFlagsDetail.SetForPrinting();

            try
            {
                printing.Print();
            }
            finally
            {
                userControlHistogram.SetForScreen();
                userControlFlagsDetail.SetForScreen();

                userControlHistogram.Refresh();
                userControlFlagsDetail.Refresh();
            }
        }

        /// <summary>
        /// Units come from the first weighing. The callers only get here with rows present, and
        /// rows exist only when WeighingList.List is non-empty.
        /// </summary>
        private PrintWeighing InitPrinting(StatisticResult statisticResult)
        {
            var printing = new PrintWeighing
            {
                StatisticResult = statisticResult,
                Flag = DisplayedFlag,
                Graphs = new List<ZedGraph.ZedGraphControl> {userControlHistogram.Graph, userControlFlagsDetail.Graph},
                Units = WeighingList.List[0].WeighingData.ScaleConfig.Units.Units
            };

            return printing;
        }

        /// <summary>
        /// Prints the grid as it is shown. When a flag other than AllPositive is active, a subtitle
        /// names it, using the plain name for category flags and the localized text otherwise.
        /// </summary>
        private void ButtonPrintTable_Click(object sender, EventArgs e)
        {
            if (dataGridWeighings.Rows.Count == 0)
                return;

            if (dataGridWeighings.SelectedCells.Count == 0)
                return;

            var subtitle = string.Empty;

            if (DisplayedFlag.Index != FilterFlag.AllPositive)
            {
                var filterText = DisplayedFlag.IsCategoryFlag ? DisplayedFlag.Name : DisplayedFlag.ToLocalizableString();

                subtitle = Resources.SEX_LIMIT + ": " + filterText;
            }


            PrintDGV.Print(dataGridWeighings, Program.PrinterSettings, subtitle, true, true, false);
        }

        /// <summary>
        /// Exports the weighing behind the selected row. Selecting the total row does nothing,
        /// since it has no single weighing.
        /// </summary>
        private void ButtonExportSelectedWeighing_Click(object sender, EventArgs e)
        {
            if (dataGridWeighings.Rows.Count == 0)
                return;

            if (dataGridWeighings.SelectedCells.Count == 0)
                return;

            var selectedIndex = dataGridWeighings.SelectedCells[0].RowIndex;


            if (selectedIndex >= WeighingList.List.Count)
                return;

            var weighing = WeighingList.List[selectedIndex];

            var export = new Export.Export(this);
            export.ExportWeighing(weighing, DisplayedFlag, !showFlockData);
        }

        /// <summary>
        /// Copies every weighing into a new list and exports them together under the current flag.
        /// </summary>
        private void ButtonExportAllWeighings_Click(object sender, EventArgs e)
        {
            if (dataGridWeighings.Rows.Count == 0)
                return;

            if (dataGridWeighings.SelectedCells.Count == 0)
                return;

            var weighingList = new List<Weighing>();

            foreach (var weighing in WeighingList.List)
            {
                weighingList.Add(weighing);
            }

            if (weighingList.Count == 0)
                return;

            var export = new Export.Export(this);
            export.ExportWeighingList(weighingList, DisplayedFlag, !showFlockData);
        }

        /// <summary>
        /// Exports the whole table with the current flag, and tells the exporter whether flock
        /// columns apply from whether FlockList is set.
        /// </summary>
        private void ButtonExportTable_Click(object sender, EventArgs e)
        {
            if (dataGridWeighings.Rows.Count == 0)
                return;

            if (dataGridWeighings.SelectedCells.Count == 0)
                return;

            var export = new Export.Export(this);
            export.ExportStatisticsTable(WeighingList, DisplayedFlag, FlockList != null);

        }

        /// <summary>
        /// Disposing the components container also disposes the tooltip created with it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the split layout, with the grid above and the three tabs below, the button row,
        /// and the 16 read-only, unsortable columns. The AddRange order defines the cell order that
        /// AddWeighingToDataGrid writes, and the tab order defines the indices that
        /// DisplaySelectedWeighing switches on. MultiSelect off with full-row selection makes
        /// SelectedCells[0].RowIndex the one selected row.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            var resources = new ComponentResourceManager(typeof(UserControlStatisticsTable));
            var columnHeadersCellStyle = new DataGridViewCellStyle();
            var rowHeadersCellStyle = new DataGridViewCellStyle();
            var dayCellStyle = new DataGridViewCellStyle();
            var countCellStyle = new DataGridViewCellStyle();
            var averageCellStyle = new DataGridViewCellStyle();
            var targetCellStyle = new DataGridViewCellStyle();
            var differenceCellStyle = new DataGridViewCellStyle();
            var aboveCellStyle = new DataGridViewCellStyle();
            var belowCellStyle = new DataGridViewCellStyle();
            var gainCellStyle = new DataGridViewCellStyle();
            var sigmaCellStyle = new DataGridViewCellStyle();
            var cvCellStyle = new DataGridViewCellStyle();
            var uniformityCellStyle = new DataGridViewCellStyle();
            var speedCellStyle = new DataGridViewCellStyle();
            var histogramCellStyle = new DataGridViewCellStyle();
            var avgFleshingScoreCellStyle = new DataGridViewCellStyle();
            this.splitContainerBottom = new SplitContainer();
            this.dataGridWeighings = new CustomControlHistogramDataGridView();
            this.tabControlBottom = new TabControl();
            this.tabPageHistogram = new TabPage();
            this.userControlHistogram = new UserControlHistogram();
            this.tabPageSamples = new TabPage();
            this.userControlSamples = new UserControlSamples();
            this.tabPageDetail = new TabPage();
            this.userControlFlagsDetail = new UserControlHistogram();
            this.panelBottom = new Panel();
            this.flowLayoutPanelBottom = new FlowLayoutPanel();
            this.buttonExportSelectedWeighing = new Button();
            this.buttonExportAllWeighings = new Button();
            this.buttonExportTable = new Button();
            this.buttonPrintTable = new Button();
            this.buttonPrintSelectedWeighing = new Button();
            this.toolTip1 = new ToolTip(this.components);
            this.ColumnDateTime = new DataGridViewTextBoxColumn();
            this.ColumnDay = new DataGridViewTextBoxColumn();
            this.ColumnFile = new DataGridViewTextBoxColumn();
            this.ColumnCount = new DataGridViewTextBoxColumn();
            this.ColumnAverage = new DataGridViewTextBoxColumn();
            this.ColumnTarget = new DataGridViewTextBoxColumn();
            this.ColumnDifference = new DataGridViewTextBoxColumn();
            this.ColumnAbove = new DataGridViewTextBoxColumn();
            this.ColumnBelow = new DataGridViewTextBoxColumn();
            this.ColumnGain = new DataGridViewTextBoxColumn();
            this.ColumnSigma = new DataGridViewTextBoxColumn();
            this.ColumnCv = new DataGridViewTextBoxColumn();
            this.ColumnUniformity = new DataGridViewTextBoxColumn();
            this.ColumnSpeed = new DataGridViewTextBoxColumn();
            this.ColumnHistogram = new DataGridViewImageColumn();
            this.ColumnAvgFleshingScore = new DataGridViewTextBoxColumn();
            ((ISupportInitialize)this.splitContainerBottom).BeginInit();
            this.splitContainerBottom.Panel1.SuspendLayout();
            this.splitContainerBottom.Panel2.SuspendLayout();
            this.splitContainerBottom.SuspendLayout();
            ((ISupportInitialize)this.dataGridWeighings).BeginInit();
            this.tabControlBottom.SuspendLayout();
            this.tabPageHistogram.SuspendLayout();
            this.tabPageSamples.SuspendLayout();
            this.tabPageDetail.SuspendLayout();
            this.panelBottom.SuspendLayout();
            this.flowLayoutPanelBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainerBottom
            // 
            resources.ApplyResources(this.splitContainerBottom, "splitContainerBottom");
            this.splitContainerBottom.Name = "splitContainerBottom";
            this.splitContainerBottom.Panel1.Controls.Add(this.dataGridWeighings);
            this.splitContainerBottom.Panel2.Controls.Add(this.tabControlBottom);
            this.splitContainerBottom.SplitterMoved += new SplitterEventHandler(this.SplitContainerBottom_SplitterMoved);
            this.splitContainerBottom.Paint += new PaintEventHandler(this.SplitContainerBottom_Paint);
            this.splitContainerBottom.Resize += new EventHandler(this.SplitContainerBottom_Resize);
            // 
            // dataGridWeighings
            // 
            this.dataGridWeighings.AllowUserToAddRows = false;
            this.dataGridWeighings.AllowUserToDeleteRows = false;
            this.dataGridWeighings.AllowUserToResizeRows = false;
            this.dataGridWeighings.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
            this.dataGridWeighings.BackgroundColor = SystemColors.Window;
            this.dataGridWeighings.CellBorderStyle = DataGridViewCellBorderStyle.None;
            columnHeadersCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            columnHeadersCellStyle.BackColor = SystemColors.Control;
            columnHeadersCellStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 238);
            columnHeadersCellStyle.ForeColor = SystemColors.WindowText;
            columnHeadersCellStyle.SelectionBackColor = SystemColors.Highlight;
            columnHeadersCellStyle.SelectionForeColor = SystemColors.HighlightText;
            columnHeadersCellStyle.WrapMode = DataGridViewTriState.False;
            this.dataGridWeighings.ColumnHeadersDefaultCellStyle = columnHeadersCellStyle;
            this.dataGridWeighings.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridWeighings.Columns.AddRange(new DataGridViewColumn[]
            {
                this.ColumnDateTime,
                this.ColumnDay,
                this.ColumnFile,
                this.ColumnCount,
                this.ColumnAverage,
                this.ColumnTarget,
                this.ColumnDifference,
                this.ColumnAbove,
                this.ColumnBelow,
                this.ColumnGain,
                this.ColumnSigma,
                this.ColumnCv,
                this.ColumnUniformity,
                this.ColumnSpeed,
                this.ColumnHistogram,
                this.ColumnAvgFleshingScore
            });
            resources.ApplyResources(this.dataGridWeighings, "dataGridWeighings");
            this.dataGridWeighings.MultiSelect = false;
            this.dataGridWeighings.Name = "dataGridWeighings";
            this.dataGridWeighings.ReadOnly = true;
            rowHeadersCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            rowHeadersCellStyle.BackColor = SystemColors.Control;
            rowHeadersCellStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 238);
            rowHeadersCellStyle.ForeColor = SystemColors.WindowText;
            rowHeadersCellStyle.SelectionBackColor = SystemColors.Highlight;
            rowHeadersCellStyle.SelectionForeColor = SystemColors.HighlightText;
            this.dataGridWeighings.RowHeadersDefaultCellStyle = rowHeadersCellStyle;
            this.dataGridWeighings.RowHeadersVisible = false;
            this.dataGridWeighings.RowTemplate.Height = 18;
            this.dataGridWeighings.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dataGridWeighings.SelectionChanged += new EventHandler(this.DataGridWeighings_SelectionChanged);
            // 
            // tabControlBottom
            // 
            this.tabControlBottom.Controls.Add(this.tabPageHistogram);
            this.tabControlBottom.Controls.Add(this.tabPageSamples);
            this.tabControlBottom.Controls.Add(this.tabPageDetail);
            resources.ApplyResources(this.tabControlBottom, "tabControlBottom");
            this.tabControlBottom.Name = "tabControlBottom";
            this.tabControlBottom.SelectedIndex = 0;
            this.tabControlBottom.Selected += new TabControlEventHandler(this.TabControlBottom_Selected);
            // 
            // tabPageHistogram
            // 
            this.tabPageHistogram.Controls.Add(this.userControlHistogram);
            resources.ApplyResources(this.tabPageHistogram, "tabPageHistogram");
            this.tabPageHistogram.Name = "tabPageHistogram";
            this.tabPageHistogram.UseVisualStyleBackColor = true;
            // 
            // userControlHistogram
            // 
            resources.ApplyResources(this.userControlHistogram, "userControlHistogram");
            this.userControlHistogram.Name = "userControlHistogram";
            this.userControlHistogram.XAxisTitle = null;
            // 
            // tabPageSamples
            // 
            this.tabPageSamples.Controls.Add(this.userControlSamples);
            resources.ApplyResources(this.tabPageSamples, "tabPageSamples");
            this.tabPageSamples.Name = "tabPageSamples";
            this.tabPageSamples.UseVisualStyleBackColor = true;
            // 
            // userControlSamples
            // 
            resources.ApplyResources(this.userControlSamples, "userControlSamples");
            this.userControlSamples.Name = "userControlSamples";
            this.userControlSamples.ReadOnly = true;
            this.userControlSamples.ShowDivide = true;
            // 
            // tabPageDetail
            // 
            this.tabPageDetail.Controls.Add(this.userControlFlagsDetail);
            resources.ApplyResources(this.tabPageDetail, "tabPageDetail");
            this.tabPageDetail.Name = "tabPageDetail";
            this.tabPageDetail.UseVisualStyleBackColor = true;
            // 
            // userControlFlagsDetail
            // 
            resources.ApplyResources(this.userControlFlagsDetail, "userControlFlagsDetail");
            this.userControlFlagsDetail.Name = "userControlFlagsDetail";
            this.userControlFlagsDetail.XAxisTitle = null;
            // 
            // panelBottom
            // 
            this.panelBottom.Controls.Add(this.splitContainerBottom);
            this.panelBottom.Controls.Add(this.flowLayoutPanelBottom);
            resources.ApplyResources(this.panelBottom, "panelBottom");
            this.panelBottom.Name = "panelBottom";
            // 
            // flowLayoutPanelBottom
            // 
            resources.ApplyResources(this.flowLayoutPanelBottom, "flowLayoutPanelBottom");
            this.flowLayoutPanelBottom.Controls.Add(this.buttonExportSelectedWeighing);
            this.flowLayoutPanelBottom.Controls.Add(this.buttonExportAllWeighings);
            this.flowLayoutPanelBottom.Controls.Add(this.buttonExportTable);
            this.flowLayoutPanelBottom.Controls.Add(this.buttonPrintTable);
            this.flowLayoutPanelBottom.Controls.Add(this.buttonPrintSelectedWeighing);
            this.flowLayoutPanelBottom.Name = "flowLayoutPanelBottom";
            // 
            // buttonExportSelectedWeighing
            // 
            resources.ApplyResources(this.buttonExportSelectedWeighing, "buttonExportSelectedWeighing");
            this.buttonExportSelectedWeighing.Name = "buttonExportSelectedWeighing";
            this.buttonExportSelectedWeighing.UseVisualStyleBackColor = true;
            this.buttonExportSelectedWeighing.Click += new EventHandler(this.ButtonExportSelectedWeighing_Click);
            // 
            // buttonExportAllWeighings
            // 
            resources.ApplyResources(this.buttonExportAllWeighings, "buttonExportAllWeighings");
            this.buttonExportAllWeighings.Name = "buttonExportAllWeighings";
            this.buttonExportAllWeighings.UseVisualStyleBackColor = true;
            this.buttonExportAllWeighings.Click += new EventHandler(this.ButtonExportAllWeighings_Click);
            // 
            // buttonExportTable
            // 
            resources.ApplyResources(this.buttonExportTable, "buttonExportTable");
            this.buttonExportTable.Name = "buttonExportTable";
            this.buttonExportTable.UseVisualStyleBackColor = true;
            this.buttonExportTable.Click += new EventHandler(this.ButtonExportTable_Click);
            // 
            // buttonPrintTable
            // 
            resources.ApplyResources(this.buttonPrintTable, "buttonPrintTable");
            this.buttonPrintTable.Name = "buttonPrintTable";
            this.buttonPrintTable.UseVisualStyleBackColor = true;
            this.buttonPrintTable.Click += new EventHandler(this.ButtonPrintTable_Click);
            // 
            // buttonPrintSelectedWeighing
            // 
            resources.ApplyResources(this.buttonPrintSelectedWeighing, "buttonPrintSelectedWeighing");
            this.buttonPrintSelectedWeighing.Name = "buttonPrintSelectedWeighing";
            this.buttonPrintSelectedWeighing.UseVisualStyleBackColor = true;
            this.buttonPrintSelectedWeighing.Click += new EventHandler(this.ButtonPrintSelectedWeighing_Click);
            // 
            // ColumnDateTime
            // 
            this.ColumnDateTime.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            resources.ApplyResources(this.ColumnDateTime, "ColumnDateTime");
            this.ColumnDateTime.Name = "ColumnDateTime";
            this.ColumnDateTime.ReadOnly = true;
            this.ColumnDateTime.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // ColumnDay
            // 
            this.ColumnDay.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            dayCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            dayCellStyle.Padding = new Padding(0, 0, 8, 0);
            this.ColumnDay.DefaultCellStyle = dayCellStyle;
            resources.ApplyResources(this.ColumnDay, "ColumnDay");
            this.ColumnDay.Name = "ColumnDay";
            this.ColumnDay.ReadOnly = true;
            this.ColumnDay.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // ColumnFile
            // 
            this.ColumnFile.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            resources.ApplyResources(this.ColumnFile, "ColumnFile");
            this.ColumnFile.Name = "ColumnFile";
            this.ColumnFile.ReadOnly = true;
            this.ColumnFile.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // ColumnCount
            // 
            this.ColumnCount.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            countCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.ColumnCount.DefaultCellStyle = countCellStyle;
            resources.ApplyResources(this.ColumnCount, "ColumnCount");
            this.ColumnCount.Name = "ColumnCount";
            this.ColumnCount.ReadOnly = true;
            this.ColumnCount.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // ColumnAverage
            // 
            this.ColumnAverage.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            averageCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.ColumnAverage.DefaultCellStyle = averageCellStyle;
            resources.ApplyResources(this.ColumnAverage, "ColumnAverage");
            this.ColumnAverage.Name = "ColumnAverage";
            this.ColumnAverage.ReadOnly = true;
            this.ColumnAverage.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // ColumnTarget
            // 
            this.ColumnTarget.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            targetCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.ColumnTarget.DefaultCellStyle = targetCellStyle;
            resources.ApplyResources(this.ColumnTarget, "ColumnTarget");
            this.ColumnTarget.Name = "ColumnTarget";
            this.ColumnTarget.ReadOnly = true;
            this.ColumnTarget.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // ColumnDifference
            // 
            this.ColumnDifference.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            differenceCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.ColumnDifference.DefaultCellStyle = differenceCellStyle;
            resources.ApplyResources(this.ColumnDifference, "ColumnDifference");
            this.ColumnDifference.Name = "ColumnDifference";
            this.ColumnDifference.ReadOnly = true;
            this.ColumnDifference.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // ColumnAbove
            // 
            this.ColumnAbove.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            aboveCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.ColumnAbove.DefaultCellStyle = aboveCellStyle;
            resources.ApplyResources(this.ColumnAbove, "ColumnAbove");
            this.ColumnAbove.Name = "ColumnAbove";
            this.ColumnAbove.ReadOnly = true;
            this.ColumnAbove.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // ColumnBelow
            // 
            this.ColumnBelow.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            belowCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.ColumnBelow.DefaultCellStyle = belowCellStyle;
            resources.ApplyResources(this.ColumnBelow, "ColumnBelow");
            this.ColumnBelow.Name = "ColumnBelow";
            this.ColumnBelow.ReadOnly = true;
            this.ColumnBelow.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // ColumnGain
            // 
            this.ColumnGain.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            gainCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.ColumnGain.DefaultCellStyle = gainCellStyle;
            resources.ApplyResources(this.ColumnGain, "ColumnGain");
            this.ColumnGain.Name = "ColumnGain";
            this.ColumnGain.ReadOnly = true;
            this.ColumnGain.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // ColumnSigma
            // 
            this.ColumnSigma.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            sigmaCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.ColumnSigma.DefaultCellStyle = sigmaCellStyle;
            resources.ApplyResources(this.ColumnSigma, "ColumnSigma");
            this.ColumnSigma.Name = "ColumnSigma";
            this.ColumnSigma.ReadOnly = true;
            this.ColumnSigma.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // ColumnCv
            // 
            this.ColumnCv.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            cvCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.ColumnCv.DefaultCellStyle = cvCellStyle;
            resources.ApplyResources(this.ColumnCv, "ColumnCv");
            this.ColumnCv.Name = "ColumnCv";
            this.ColumnCv.ReadOnly = true;
            this.ColumnCv.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // ColumnUniformity
            // 
            this.ColumnUniformity.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            uniformityCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.ColumnUniformity.DefaultCellStyle = uniformityCellStyle;
            resources.ApplyResources(this.ColumnUniformity, "ColumnUniformity");
            this.ColumnUniformity.Name = "ColumnUniformity";
            this.ColumnUniformity.ReadOnly = true;
            this.ColumnUniformity.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // ColumnSpeed
            // 
            this.ColumnSpeed.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            speedCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.ColumnSpeed.DefaultCellStyle = speedCellStyle;
            resources.ApplyResources(this.ColumnSpeed, "ColumnSpeed");
            this.ColumnSpeed.Name = "ColumnSpeed";
            this.ColumnSpeed.ReadOnly = true;
            this.ColumnSpeed.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // ColumnHistogram
            // 
            this.ColumnHistogram.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            histogramCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            histogramCellStyle.NullValue = resources.GetObject("dataGridViewCellStyle14.NullValue");
            histogramCellStyle.Padding = new Padding(8, 0, 0, 0);
            this.ColumnHistogram.DefaultCellStyle = histogramCellStyle;
            resources.ApplyResources(this.ColumnHistogram, "ColumnHistogram");
            this.ColumnHistogram.Name = "ColumnHistogram";
            this.ColumnHistogram.ReadOnly = true;
            // 
            // ColumnAvgFleshingScore
            // 
            this.ColumnAvgFleshingScore.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            avgFleshingScoreCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            avgFleshingScoreCellStyle.Padding = new Padding(20, 0, 0, 0);
            this.ColumnAvgFleshingScore.DefaultCellStyle = avgFleshingScoreCellStyle;
            resources.ApplyResources(this.ColumnAvgFleshingScore, "ColumnAvgFleshingScore");
            this.ColumnAvgFleshingScore.Name = "ColumnAvgFleshingScore";
            this.ColumnAvgFleshingScore.ReadOnly = true;
            this.ColumnAvgFleshingScore.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // UserControlStatisticsTable
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.panelBottom);
            this.Name = "UserControlStatisticsTable";
            this.splitContainerBottom.Panel1.ResumeLayout(false);
            this.splitContainerBottom.Panel2.ResumeLayout(false);
            ((ISupportInitialize)this.splitContainerBottom).EndInit();
            this.splitContainerBottom.ResumeLayout(false);
            ((ISupportInitialize)this.dataGridWeighings).EndInit();
            this.tabControlBottom.ResumeLayout(false);
            this.tabPageHistogram.ResumeLayout(false);
            this.tabPageSamples.ResumeLayout(false);
            this.tabPageDetail.ResumeLayout(false);
            this.panelBottom.ResumeLayout(false);
            this.panelBottom.PerformLayout();
            this.flowLayoutPanelBottom.ResumeLayout(false);
            this.flowLayoutPanelBottom.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
