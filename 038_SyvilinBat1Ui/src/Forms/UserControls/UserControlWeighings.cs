using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Syvilin.Bat1.Library.Device.Models;
using Syvilin.Bat1.Library.Device.Models.Weighing;
using Syvilin.Bat1.Ui.Properties;
using WeighingCategory = Syvilin.Bat1.Models.WeighingCategory;

namespace Syvilin.Bat1.Ui.Forms.UserControls
{
    /// <summary>
    /// The weighings page: the saved weighings, with editing, deleting, importing a BAT1 export
    /// file and entering manual results. A read-only page only lists them.
    /// </summary>
    public class UserControlWeighings : UserControl
    {
        /// <summary>
        /// Hiding the buttons alone is not enough: a double-click still reaches ButtonEdit_Click,
        /// which therefore checks this flag itself.
        /// </summary>
        private readonly bool readOnly;

        private IContainer components;
        private UserControlWeighingSelection userControlWeighingSelection;
        private FlowLayoutPanel flowLayoutPanelButtons;
        private Button buttonEdit;
        private Button buttonDelete;
        private Button buttonManualResults;
        private Button buttonImport;

        public UserControlWeighings(bool readOnly)
        {
            InitializeComponent();
            this.readOnly = readOnly;
            flowLayoutPanelButtons.Visible = !readOnly;
            // A double-click on any cell edits the selection, just like the Edit button.
            userControlWeighingSelection.Grid.CellDoubleClick += (s, e) => ButtonEdit_Click(s, e);
            ReloadWeighingList();
        }

        /// <summary>
        /// Reads the weighings from the database again and shows all of them.
        /// </summary>
        public void ReloadWeighingList()
        {
            userControlWeighingSelection.Filter.Load();
        }

        private void ButtonEdit_Click(object sender, EventArgs e)
        {
            List<WeighingSearchInfo> selected = userControlWeighingSelection.SelectedWeighings;
            // Only the first selected weighing, the lowest row, is edited.
            if (readOnly || selected.Count == 0)
            {
                return;
            }

            Weighing weighing = Program.Database.LoadWeighing(selected[0].id);
            DialogResult result;
            // Manual results open in their own form. Other weighings get the saved file list and
            // their own scale config.
            if (weighing.WeighingData.ResultType == ResultType.ManualResults)
            {
                using (var form = new FormManualResults(weighing))
                {
                    result = form.ShowDialog(this);
                }
            }
            else
            {
                var files = new NameNoteUniqueCollection();
                foreach (NameNote file in Program.Database.LoadFileNameNoteList())
                {
                    files.Add(file);
                }

                using (var form = new FormEditWeighing(weighing.WeighingData, files, weighing.WeighingData.ScaleConfig, false, false))
                {
                    result = form.ShowDialog(this);
                }
            }

            // Reload only when the edit was confirmed.
            if (result == DialogResult.OK)
            {
                ReloadWeighingList();
            }
        }

        private void ButtonDelete_Click(object sender, EventArgs e)
        {
            List<WeighingSearchInfo> selected = userControlWeighingSelection.SelectedWeighings;
            // The confirmation is not shown when nothing is selected. The message includes the
            // number of weighings to be deleted.
            if (selected.Count == 0 ||
                MessageBox.Show(string.Format(Resources.DeleteWeighings, selected.Count), Program.ApplicationName,
                    MessageBoxButtons.YesNo) != DialogResult.Yes)
            {
                return;
            }

            Program.Database.DeleteWeighings(selected.Select(info => info.id).ToList());
            ReloadWeighingList();
        }

        private void ButtonManualResults_Click(object sender, EventArgs e)
        {
            // A new manual result starts with empty categories and names. The list is reloaded
            // whatever the dialog returns.
            using (var form = new FormManualResults(new List<WeighingCategory>(), new List<string>()))
            {
                form.ShowDialog(this);
            }

            ReloadWeighingList();
        }

        /// <summary>
        /// Offers the weighings of a BAT1 export file (see Export) and saves those picked, each
        /// with its own scale settings.
        /// </summary>
        private void ButtonImport_Click(object sender, EventArgs e)
        {
            using (var dialog = new OpenFileDialog
            {
                Filter = Program.ApplicationName + " (*." + FileExtension.EXPORT_BAT1 + ")|*." + FileExtension.EXPORT_BAT1
            })
            {
                if (dialog.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }

                // The export file is opened as a database, and every weighing in it is loaded in
                // full before the user picks any.
                var file = new Database.Database(dialog.FileName);
                List<Weighing> weighings = file.ReadWeighingSearchInfo().Select(info => file.LoadWeighing(info.id)).ToList();
                using (var form = new FormImportWeighings(weighings))
                {
                    if (form.ShowDialog(this) != DialogResult.OK)
                    {
                        return;
                    }

                    foreach (Weighing weighing in form.SelectedWeighingList)
                    {
                        // Marked as imported before saving, so the stored record shows where it
                        // came from.
                        weighing.WeighingData.RecordSource = RecordSource.IMPORT;
                        Program.Database.SaveWeighing(weighing);
                    }
                }
            }

            // Reached only after an import is confirmed, because the cancels return earlier.
            ReloadWeighingList();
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
            userControlWeighingSelection = new UserControlWeighingSelection();
            flowLayoutPanelButtons = new FlowLayoutPanel();
            buttonEdit = new Button();
            buttonDelete = new Button();
            buttonManualResults = new Button();
            buttonImport = new Button();
            flowLayoutPanelButtons.SuspendLayout();
            SuspendLayout();

            userControlWeighingSelection.Dock = DockStyle.Fill;
            userControlWeighingSelection.Name = "userControlWeighingSelection";

            flowLayoutPanelButtons.AutoSize = true;
            flowLayoutPanelButtons.Controls.Add(buttonEdit);
            flowLayoutPanelButtons.Controls.Add(buttonDelete);
            flowLayoutPanelButtons.Controls.Add(buttonManualResults);
            flowLayoutPanelButtons.Controls.Add(buttonImport);
            flowLayoutPanelButtons.Dock = DockStyle.Bottom;
            flowLayoutPanelButtons.Name = "flowLayoutPanelButtons";

            buttonEdit.AutoSize = true;
            buttonEdit.Name = "buttonEdit";
            buttonEdit.Text = Resources.Edit;
            buttonEdit.UseVisualStyleBackColor = true;
            buttonEdit.Click += ButtonEdit_Click;

            buttonDelete.AutoSize = true;
            buttonDelete.Name = "buttonDelete";
            buttonDelete.Text = Resources.DELETE;
            buttonDelete.UseVisualStyleBackColor = true;
            buttonDelete.Click += ButtonDelete_Click;

            buttonManualResults.AutoSize = true;
            buttonManualResults.Name = "buttonManualResults";
            buttonManualResults.Text = Resources.ManualResults;
            buttonManualResults.UseVisualStyleBackColor = true;
            buttonManualResults.Click += ButtonManualResults_Click;

            buttonImport.AutoSize = true;
            buttonImport.Name = "buttonImport";
            buttonImport.Text = Resources.OpenFile;
            buttonImport.UseVisualStyleBackColor = true;
            buttonImport.Click += ButtonImport_Click;

            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(userControlWeighingSelection);
            Controls.Add(flowLayoutPanelButtons);
            Name = "UserControlWeighings";
            flowLayoutPanelButtons.ResumeLayout(false);
            flowLayoutPanelButtons.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
