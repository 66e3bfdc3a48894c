using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Syvilin.Bat1.Library.Device.Models.Curve;
using Syvilin.Bat1.Library.Device.Models.Flock;
using Syvilin.Bat1.Ui.Properties;

namespace Syvilin.Bat1.Ui.Forms.UserControls
{
    /// <summary>
    /// The flocks page: flocks (a name, a file of the scale, the day the flock started and a
    /// growth curve) with the statistics of the checked ones, and the growth curves.
    /// </summary>
    public class UserControlFlocks : UserControl
    {
        /// <summary>
        /// Index i of flocks.List is item i of checkedListBoxFlocks. Index i of curves is item i of
        /// listBoxCurves and item i + 1 of comboBoxCurve.
        /// </summary>
        private FlockDefinitionList flocks = new FlockDefinitionList();
        private List<Curve> curves = new List<Curve>();

        private IContainer components;
        private TabControl tabControl;
        private TabPage tabPageFlocks;
        private TabPage tabPageCurves;
        private FlowLayoutPanel flowLayoutPanelFlocks;
        private CheckedListBox checkedListBoxFlocks;
        private Label labelFile;
        private ComboBox comboBoxFile;
        private Label labelStarted;
        private DateTimePicker dateTimePickerStarted;
        private Label labelCurve;
        private ComboBox comboBoxCurve;
        private Button buttonNewFlock;
        private Button buttonDeleteFlock;
        private Button buttonShowFlocks;
        private Button buttonShowCurrentFlocks;
        private UserControlStatisticsTable userControlStatisticsTable;
        private FlowLayoutPanel flowLayoutPanelCurves;
        private ListBox listBoxCurves;
        private Button buttonNewCurve;
        private Button buttonSaveCurve;
        private Button buttonDeleteCurve;
        private UserControlCurve userControlCurve;

        public UserControlFlocks()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Empties the statistics and reads the flocks, curves and files again.
        /// </summary>
        public void ClearData()
        {
            // Everything is rebuilt from the database, so checks and selections are lost. The
            // statistics are emptied too, so they never show flocks that are no longer checked.
            userControlStatisticsTable.ClearData();

            flocks = Program.Database.LoadFlockList();
            checkedListBoxFlocks.Items.Clear();
            foreach (FlockDefinition flock in flocks.List)
            {
                checkedListBoxFlocks.Items.Add(flock.Name);
            }

            comboBoxFile.Items.Clear();
            // Only files the database already knows can be picked for a new flock.
            comboBoxFile.Items.AddRange(Program.Database.LoadUsedFileNameList().ToArray<object>());

            LoadCurves();
        }

        private void LoadCurves()
        {
            curves = Program.Database.LoadCurveList().List.ToList();
            listBoxCurves.Items.Clear();
            comboBoxCurve.Items.Clear();
            // The empty first item means "no curve"; that is why comboBoxCurve index i maps to
            // curves[i - 1].
            comboBoxCurve.Items.Add(string.Empty);
            foreach (Curve curve in curves)
            {
                listBoxCurves.Items.Add(curve.Name);
                comboBoxCurve.Items.Add(curve.Name);
            }

            // Reloading loses the listBoxCurves selection, so the editor is emptied to match.
            userControlCurve.Clear();
        }

        private void ButtonNewFlock_Click(object sender, EventArgs e)
        {
            // A file is required before the name is asked for, so the user is not sent through the
            // name dialog for nothing.
            if (comboBoxFile.SelectedIndex < 0)
            {
                MessageBox.Show(Resources.SelectFile, Program.ApplicationName);
                return;
            }

            using (var form = new FormName(Resources.NewFlock, Resources.Name, string.Empty, false))
            {
                if (form.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }

                // Names must be unique among the loaded flocks; a duplicate stops here, and
                // nothing is saved.
                if (flocks.Exists(form.EnteredName))
                {
                    MessageBox.Show(Resources.NameIsNotUnique, Program.ApplicationName);
                    return;
                }

                var flock = new FlockDefinition(form.EnteredName);
                // Only the date part of the picked day is kept; DateTime.MaxValue is passed as the
                // end.
                flock.Add(comboBoxFile.Text, dateTimePickerStarted.Value.Date, DateTime.MaxValue);
                // Index 0 is the empty item, so the flock gets no default curve.
                if (comboBoxCurve.SelectedIndex > 0)
                {
                    flock.CurveDefault = curves[comboBoxCurve.SelectedIndex - 1];
                }

                Program.Database.SaveFlock(ref flock);
            }

            // Runs after the using, so the lists are read again with the new flock in them.
            ClearData();
        }

        private void ButtonDeleteFlock_Click(object sender, EventArgs e)
        {
            List<FlockDefinition> checkedFlocks = CheckedFlocks();
            // With nothing checked no question is asked; the message names how many flocks will
            // go.
            if (checkedFlocks.Count == 0 ||
                MessageBox.Show(string.Format(Resources.DeleteFlocks, checkedFlocks.Count), Program.ApplicationName,
                    MessageBoxButtons.YesNo) != DialogResult.Yes)
            {
                return;
            }

            foreach (FlockDefinition flock in checkedFlocks)
            {
                Program.Database.DeleteFlock(flock.Id);
            }

            // Reloading puts the list items back in step with flocks.List.
            ClearData();
        }

        private List<FlockDefinition> CheckedFlocks()
        {
            // CheckedIndices map straight into flocks.List; this holds only while the list items
            // and flocks.List stay in step, which ClearData keeps.
            return checkedListBoxFlocks.CheckedIndices.Cast<int>().Select(index => flocks.List[index]).ToList();
        }

        private void ButtonShowFlocks_Click(object sender, EventArgs e)
        {
            var list = new FlockDefinitionList();
            foreach (FlockDefinition flock in CheckedFlocks())
            {
                list.Add(flock);
            }

            // Nothing checked leaves the current statistics on screen.
            if (list.List.Count == 0)
            {
                return;
            }

            // MinValue to MaxValue puts no date limit on the statistics.
            userControlStatisticsTable.RedrawStatistics(list, DateTime.MinValue, DateTime.MaxValue);
        }

        private void ButtonShowCurrentFlocks_Click(object sender, EventArgs e)
        {
            userControlStatisticsTable.RedrawCurrentFlocks();
        }

        /// <summary>
        /// Null when nothing is selected. The list index maps straight into curves.
        /// </summary>
        private Curve SelectedCurve => listBoxCurves.SelectedIndex < 0 ? null : curves[listBoxCurves.SelectedIndex];

        private void ListBoxCurves_SelectedIndexChanged(object sender, EventArgs e)
        {
            Curve curve = SelectedCurve;
            if (curve == null)
            {
                return;
            }

            // The units are set before the curve is loaded, so the editor shows the curve in the
            // curve's own units.
            userControlCurve.RedrawUnits(curve.Units);
            userControlCurve.LoadCurve(curve);
        }

        private void ButtonNewCurve_Click(object sender, EventArgs e)
        {
            using (var form = new FormName(Resources.NewCurve, Resources.Name, string.Empty, false))
            {
                if (form.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }

                // A new curve takes its units from Program.Setup.CurveUnits.
                var curve = new Curve(form.EnteredName, Program.Setup.CurveUnits);
                Program.Database.SaveCurve(ref curve);
            }

            LoadCurves();
            // Selecting the last item fires SelectedIndexChanged, which loads that curve into the
            // editor.
            listBoxCurves.SelectedIndex = listBoxCurves.Items.Count - 1;
        }

        private void ButtonSaveCurve_Click(object sender, EventArgs e)
        {
            Curve curve = SelectedCurve;
            if (curve == null)
            {
                return;
            }

            // False means a value in the editor is not a valid number; the database is then left
            // untouched.
            if (!userControlCurve.Save(ref curve))
            {
                MessageBox.Show(Resources.InvalidNumber, Program.ApplicationName);
                return;
            }

            Program.Database.UpdateCurve(curve);
        }

        private void ButtonDeleteCurve_Click(object sender, EventArgs e)
        {
            Curve curve = SelectedCurve;
            if (curve == null)
            {
                return;
            }

            // A curve that any flock still uses cannot be deleted.
            if (Program.Database.FlocksWithCurve(curve.Id) > 0)
            {
                MessageBox.Show(Resources.CurveIsUsed, Program.ApplicationName);
                return;
            }

            Program.Database.DeleteCurve(curve.Id);
            // Reloading also empties the editor, which still shows the deleted curve.
            LoadCurves();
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
        /// AutoSize makes each button fit its localized text.
        /// </summary>
        private static Button NewButton(string name, string text, EventHandler click)
        {
            var button = new Button { AutoSize = true, Name = name, Text = text, UseVisualStyleBackColor = true };
            button.Click += click;
            return button;
        }

        private static Label NewLabel(string text)
        {
            // The top margin of 6 sets each label apart from the control above it in the top-down
            // panels.
            return new Label { AutoSize = true, Text = text, Margin = new Padding(3, 6, 3, 0) };
        }

        private void InitializeComponent()
        {
            components = new Container();
            tabControl = new TabControl();
            tabPageFlocks = new TabPage();
            tabPageCurves = new TabPage();
            flowLayoutPanelFlocks = new FlowLayoutPanel();
            checkedListBoxFlocks = new CheckedListBox();
            labelFile = NewLabel(Resources.FILE);
            comboBoxFile = new ComboBox();
            labelStarted = NewLabel(Resources.Started);
            dateTimePickerStarted = new DateTimePicker();
            labelCurve = NewLabel(Resources.Curve);
            comboBoxCurve = new ComboBox();
            buttonNewFlock = NewButton("buttonNewFlock", Resources.NewFlock, ButtonNewFlock_Click);
            buttonDeleteFlock = NewButton("buttonDeleteFlock", Resources.DELETE, ButtonDeleteFlock_Click);
            buttonShowFlocks = NewButton("buttonShowFlocks", Resources.ShowSelected, ButtonShowFlocks_Click);
            buttonShowCurrentFlocks = NewButton("buttonShowCurrentFlocks", Resources.ShowCurrentFlocks, ButtonShowCurrentFlocks_Click);
            userControlStatisticsTable = new UserControlStatisticsTable();
            flowLayoutPanelCurves = new FlowLayoutPanel();
            listBoxCurves = new ListBox();
            buttonNewCurve = NewButton("buttonNewCurve", Resources.NewCurve, ButtonNewCurve_Click);
            buttonSaveCurve = NewButton("buttonSaveCurve", Resources.SAVE, ButtonSaveCurve_Click);
            buttonDeleteCurve = NewButton("buttonDeleteCurve", Resources.DELETE, ButtonDeleteCurve_Click);
            userControlCurve = new UserControlCurve();
            tabControl.SuspendLayout();
            tabPageFlocks.SuspendLayout();
            tabPageCurves.SuspendLayout();
            flowLayoutPanelFlocks.SuspendLayout();
            flowLayoutPanelCurves.SuspendLayout();
            SuspendLayout();

            tabControl.Controls.Add(tabPageFlocks);
            tabControl.Controls.Add(tabPageCurves);
            tabControl.Dock = DockStyle.Fill;
            tabControl.Name = "tabControl";

            tabPageFlocks.Controls.Add(userControlStatisticsTable);
            tabPageFlocks.Controls.Add(flowLayoutPanelFlocks);
            tabPageFlocks.Name = "tabPageFlocks";
            tabPageFlocks.Text = Resources.FLOCK;
            tabPageFlocks.UseVisualStyleBackColor = true;

            flowLayoutPanelFlocks.Controls.AddRange(new Control[]
            {
                checkedListBoxFlocks, buttonShowFlocks, buttonShowCurrentFlocks, buttonDeleteFlock, labelFile, comboBoxFile,
                labelStarted, dateTimePickerStarted, labelCurve, comboBoxCurve, buttonNewFlock
            });
            flowLayoutPanelFlocks.Dock = DockStyle.Left;
            flowLayoutPanelFlocks.FlowDirection = FlowDirection.TopDown;
            flowLayoutPanelFlocks.Name = "flowLayoutPanelFlocks";
            flowLayoutPanelFlocks.Width = 200;
            flowLayoutPanelFlocks.WrapContents = false;

            checkedListBoxFlocks.CheckOnClick = true;
            checkedListBoxFlocks.Name = "checkedListBoxFlocks";
            checkedListBoxFlocks.Size = new System.Drawing.Size(190, 150);

            comboBoxFile.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxFile.Name = "comboBoxFile";
            comboBoxFile.Width = 190;

            dateTimePickerStarted.Format = DateTimePickerFormat.Short;
            dateTimePickerStarted.Name = "dateTimePickerStarted";
            dateTimePickerStarted.Width = 190;

            comboBoxCurve.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxCurve.Name = "comboBoxCurve";
            comboBoxCurve.Width = 190;

            userControlStatisticsTable.Dock = DockStyle.Fill;
            userControlStatisticsTable.Name = "userControlStatisticsTable";

            tabPageCurves.Controls.Add(userControlCurve);
            tabPageCurves.Controls.Add(flowLayoutPanelCurves);
            tabPageCurves.Name = "tabPageCurves";
            tabPageCurves.Text = Resources.Curves;
            tabPageCurves.UseVisualStyleBackColor = true;

            flowLayoutPanelCurves.Controls.AddRange(new Control[] { listBoxCurves, buttonNewCurve, buttonSaveCurve, buttonDeleteCurve });
            flowLayoutPanelCurves.Dock = DockStyle.Left;
            flowLayoutPanelCurves.FlowDirection = FlowDirection.TopDown;
            flowLayoutPanelCurves.Name = "flowLayoutPanelCurves";
            flowLayoutPanelCurves.Width = 200;
            flowLayoutPanelCurves.WrapContents = false;

            listBoxCurves.Name = "listBoxCurves";
            listBoxCurves.Size = new System.Drawing.Size(190, 200);
            listBoxCurves.SelectedIndexChanged += ListBoxCurves_SelectedIndexChanged;

            userControlCurve.Dock = DockStyle.Left;
            userControlCurve.Name = "userControlCurve";
            userControlCurve.Width = 250;

            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tabControl);
            Name = "UserControlFlocks";
            tabControl.ResumeLayout(false);
            tabPageFlocks.ResumeLayout(false);
            tabPageCurves.ResumeLayout(false);
            flowLayoutPanelFlocks.ResumeLayout(false);
            flowLayoutPanelFlocks.PerformLayout();
            flowLayoutPanelCurves.ResumeLayout(false);
            flowLayoutPanelCurves.PerformLayout();
            ResumeLayout(false);
        }
    }
}
