using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Syvilin.Bat1.Library.Device.Models.Flag;
using Syvilin.Bat1.Library.Device.Models.Weighing;
using Syvilin.Bat1.Ui.Extensions;
using Syvilin.Bat1.Ui.Properties;

namespace Syvilin.Bat1.Ui.Forms.UserControls
{
    /// <summary>
    /// The statistics page: one tab picks saved weighings, the other shows their statistics
    /// (UserControlStatisticsTable) for the flag picked above the table.
    /// </summary>
    public class UserControlStatisticsTabs : UserControl
    {
        /// <summary>
        /// Kept in step with comboBoxFlag's items, so item i maps to flags[i]. Item 0, "all flags",
        /// maps to the table's DisplayedFlag as it was when the list was filled.
        /// </summary>
        private readonly List<FlagItem> flags = new List<FlagItem>();

        private IContainer components;
        private TabControl tabControl;
        private TabPage tabPageSelection;
        private TabPage tabPageStatistics;
        private UserControlWeighingSelection userControlWeighingSelection;
        private FlowLayoutPanel flowLayoutPanelSelection;
        private Button buttonShowSelected;
        private Button buttonShowLast;
        private FlowLayoutPanel flowLayoutPanelFlag;
        private Label labelFlag;
        private ComboBox comboBoxFlag;
        private UserControlStatisticsTable userControlStatisticsTable;

        public UserControlStatisticsTabs()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Empties the table and reads the weighings to pick from again.
        /// </summary>
        public void ClearData()
        {
            userControlStatisticsTable.ClearData();
            // Refill after clearing the table so the flag list matches the emptied weighing list.
            FillFlags();
            userControlWeighingSelection.Filter.Load();
            tabControl.SelectedTab = tabPageSelection;
        }

        private void FillFlags()
        {
            flags.Clear();
            comboBoxFlag.Items.Clear();
            flags.Add(userControlStatisticsTable.DisplayedFlag);
            comboBoxFlag.Items.Add(Resources.AllFlags);
            foreach (FlagItem flag in userControlStatisticsTable.WeighingList.FlagList)
            {
                flags.Add(flag);
                comboBoxFlag.Items.Add(flag.ToLocalizableString());
            }

            comboBoxFlag.SelectedIndex = 0;
        }

        private void ShowStatistics(Action redraw)
        {
            // Redraw first, so FillFlags reads the new weighing list's flags and DisplayedFlag.
            redraw();
            FillFlags();
            tabControl.SelectedTab = tabPageStatistics;
        }

        private void ButtonShowSelected_Click(object sender, EventArgs e)
        {
            List<WeighingSearchInfo> selected = userControlWeighingSelection.SelectedWeighings;
            // With nothing selected, the selection tab stays in front.
            if (selected.Count == 0)
            {
                return;
            }

            ShowStatistics(() => userControlStatisticsTable.RedrawStatistics(selected));
        }

        private void ButtonShowLast_Click(object sender, EventArgs e)
        {
            ShowStatistics(userControlStatisticsTable.RedrawLastWeighings);
        }

        private void ComboBoxFlag_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // SetFlag keeps the selected row, so it needs one.
            if (comboBoxFlag.SelectedIndex < 0 || userControlStatisticsTable.WeighingList.List.Count == 0)
            {
                return;
            }

            // Safe to index, because FillFlags fills the combo and flags together.
            userControlStatisticsTable.SetFlag(flags[comboBoxFlag.SelectedIndex]);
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
            tabControl = new TabControl();
            tabPageSelection = new TabPage();
            tabPageStatistics = new TabPage();
            userControlWeighingSelection = new UserControlWeighingSelection();
            flowLayoutPanelSelection = new FlowLayoutPanel();
            buttonShowSelected = new Button();
            buttonShowLast = new Button();
            flowLayoutPanelFlag = new FlowLayoutPanel();
            labelFlag = new Label();
            comboBoxFlag = new ComboBox();
            userControlStatisticsTable = new UserControlStatisticsTable();
            tabControl.SuspendLayout();
            tabPageSelection.SuspendLayout();
            tabPageStatistics.SuspendLayout();
            flowLayoutPanelSelection.SuspendLayout();
            flowLayoutPanelFlag.SuspendLayout();
            SuspendLayout();

            tabControl.Controls.Add(tabPageSelection);
            tabControl.Controls.Add(tabPageStatistics);
            tabControl.Dock = DockStyle.Fill;
            tabControl.Name = "tabControl";

            tabPageSelection.Controls.Add(userControlWeighingSelection);
            tabPageSelection.Controls.Add(flowLayoutPanelSelection);
            tabPageSelection.Name = "tabPageSelection";
            tabPageSelection.Text = Resources.SelectWeighings;
            tabPageSelection.UseVisualStyleBackColor = true;

            tabPageStatistics.Controls.Add(userControlStatisticsTable);
            tabPageStatistics.Controls.Add(flowLayoutPanelFlag);
            tabPageStatistics.Name = "tabPageStatistics";
            tabPageStatistics.Text = Resources.Statistics;
            tabPageStatistics.UseVisualStyleBackColor = true;

            userControlWeighingSelection.Dock = DockStyle.Fill;
            userControlWeighingSelection.Name = "userControlWeighingSelection";

            flowLayoutPanelSelection.AutoSize = true;
            flowLayoutPanelSelection.Controls.Add(buttonShowSelected);
            flowLayoutPanelSelection.Controls.Add(buttonShowLast);
            flowLayoutPanelSelection.Dock = DockStyle.Bottom;
            flowLayoutPanelSelection.Name = "flowLayoutPanelSelection";

            buttonShowSelected.AutoSize = true;
            buttonShowSelected.Name = "buttonShowSelected";
            buttonShowSelected.Text = Resources.ShowSelected;
            buttonShowSelected.UseVisualStyleBackColor = true;
            buttonShowSelected.Click += ButtonShowSelected_Click;

            buttonShowLast.AutoSize = true;
            buttonShowLast.Name = "buttonShowLast";
            buttonShowLast.Text = Resources.ShowLastWeighings;
            buttonShowLast.UseVisualStyleBackColor = true;
            buttonShowLast.Click += ButtonShowLast_Click;

            flowLayoutPanelFlag.AutoSize = true;
            flowLayoutPanelFlag.Controls.Add(labelFlag);
            flowLayoutPanelFlag.Controls.Add(comboBoxFlag);
            flowLayoutPanelFlag.Dock = DockStyle.Top;
            flowLayoutPanelFlag.Name = "flowLayoutPanelFlag";

            labelFlag.Anchor = AnchorStyles.Left;
            labelFlag.AutoSize = true;
            labelFlag.Name = "labelFlag";
            labelFlag.Text = Resources.SEX_LIMIT;

            comboBoxFlag.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxFlag.Name = "comboBoxFlag";
            comboBoxFlag.Width = 160;
            comboBoxFlag.SelectionChangeCommitted += ComboBoxFlag_SelectionChangeCommitted;

            userControlStatisticsTable.Dock = DockStyle.Fill;
            userControlStatisticsTable.Name = "userControlStatisticsTable";

            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tabControl);
            Name = "UserControlStatisticsTabs";
            tabControl.ResumeLayout(false);
            tabPageSelection.ResumeLayout(false);
            tabPageSelection.PerformLayout();
            tabPageStatistics.ResumeLayout(false);
            tabPageStatistics.PerformLayout();
            flowLayoutPanelSelection.ResumeLayout(false);
            flowLayoutPanelSelection.PerformLayout();
            flowLayoutPanelFlag.ResumeLayout(false);
            flowLayoutPanelFlag.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
