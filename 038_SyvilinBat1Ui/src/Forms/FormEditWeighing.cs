using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Syvilin.Bat1.Library.Device.Helpers;
using Syvilin.Bat1.Library.Device.Models;
using Syvilin.Bat1.Library.Device.Models.Weighing;
using Syvilin.Bat1.Ui.Properties;

namespace Syvilin.Bat1.Ui.Forms
{
    /// <summary>
    /// Edits the file name and note and the note of one weighing. A weighing being imported is
    /// changed in memory only; a saved one is written back to the database as well.
    /// </summary>
    public class FormEditWeighing : Form
    {
        private readonly WeighingData weighingData;
        private readonly NameNoteUniqueCollection fileNameNoteList;
        private readonly ScaleConfig scaleConfig;
        private readonly bool import;

        private IContainer components;
        private TableLayoutPanel tableLayoutPanel;
        private Label labelFile;
        private ComboBox comboBoxFile;
        private Label labelFileNote;
        private TextBox textBoxFileNote;
        private Label labelNote;
        private TextBox textBoxNote;
        private Label labelScale;
        private Label labelScaleName;
        private FlowLayoutPanel flowLayoutPanelButtons;
        private Button buttonOk;
        private Button buttonCancel;

        /// <summary>
        /// fileNameNoteList holds the known files, offered for the file name; picking one fills in
        /// its note.
        /// </summary>
        public FormEditWeighing(WeighingData weighingData, NameNoteUniqueCollection fileNameNoteList, ScaleConfig scaleConfig,
            bool readOnly, bool import)
        {
            InitializeComponent();

            this.weighingData = weighingData ?? throw new ArgumentNullException(nameof(weighingData));
            // A null list gives an empty choice, so the combo box holds only the typed name.
            this.fileNameNoteList = fileNameNoteList ?? new NameNoteUniqueCollection();
            this.scaleConfig = scaleConfig;
            this.import = import;

            foreach (NameNote file in this.fileNameNoteList)
            {
                comboBoxFile.Items.Add(file.Name);
            }

            // Set after the items are added, so the current name shows even when it is not among
            // them.
            comboBoxFile.Text = weighingData.File.Name;
            textBoxFileNote.Text = weighingData.File.Note;
            textBoxNote.Text = weighingData.Note;
            labelScaleName.Text = scaleConfig?.ScaleName ?? string.Empty;

            comboBoxFile.Enabled = !readOnly;
            textBoxFileNote.ReadOnly = readOnly;
            textBoxNote.ReadOnly = readOnly;
            // Read-only disables OK, so neither weighingData nor the database can be changed from
            // this form.
            buttonOk.Enabled = !readOnly;
        }

        private void ComboBoxFile_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // Only a choice from the list fills in the note; typing a name leaves the note as it
            // is.
            textBoxFileNote.Text = fileNameNoteList.GetNote((string) comboBoxFile.SelectedItem);
        }

        private void ButtonOk_Click(object sender, EventArgs e)
        {
            // Trimmed before the check, and the trimmed name is the one stored.
            string fileName = comboBoxFile.Text.Trim();
            if (!CheckValue.CheckScaleName(fileName))
            {
                MessageBox.Show(Resources.VALUE_NOT_VALID, Program.ApplicationName);
                comboBoxFile.Focus();
                return;
            }

            // The weighing in memory changes for an import and a saved weighing alike.
            weighingData.File.RenameUnicode(fileName);
            weighingData.File.SetNote(textBoxFileNote.Text);
            weighingData.Note = textBoxNote.Text;

            if (!import)
            {
                // Only a weighing that is not being imported is written back to the database.
                Program.Database.UpdateWeighing(weighingData.Id, fileName, textBoxFileNote.Text, textBoxNote.Text,
                    weighingData.SampleList, scaleConfig);
            }

            // Set only after a valid name, so an invalid one leaves the form open for correction.
            DialogResult = DialogResult.OK;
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
        /// Rows for scale, file, file note and note, then the buttons; the file combo box takes at
        /// most 15 characters.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            tableLayoutPanel = new TableLayoutPanel();
            labelFile = new Label();
            comboBoxFile = new ComboBox();
            labelFileNote = new Label();
            textBoxFileNote = new TextBox();
            labelNote = new Label();
            textBoxNote = new TextBox();
            labelScale = new Label();
            labelScaleName = new Label();
            flowLayoutPanelButtons = new FlowLayoutPanel();
            buttonOk = new Button();
            buttonCancel = new Button();
            tableLayoutPanel.SuspendLayout();
            flowLayoutPanelButtons.SuspendLayout();
            SuspendLayout();

            tableLayoutPanel.ColumnCount = 2;
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel.Controls.Add(labelScale, 0, 0);
            tableLayoutPanel.Controls.Add(labelScaleName, 1, 0);
            tableLayoutPanel.Controls.Add(labelFile, 0, 1);
            tableLayoutPanel.Controls.Add(comboBoxFile, 1, 1);
            tableLayoutPanel.Controls.Add(labelFileNote, 0, 2);
            tableLayoutPanel.Controls.Add(textBoxFileNote, 1, 2);
            tableLayoutPanel.Controls.Add(labelNote, 0, 3);
            tableLayoutPanel.Controls.Add(textBoxNote, 1, 3);
            tableLayoutPanel.Controls.Add(flowLayoutPanelButtons, 1, 4);
            tableLayoutPanel.Dock = DockStyle.Fill;
            tableLayoutPanel.Name = "tableLayoutPanel";
            tableLayoutPanel.Padding = new Padding(6);
            tableLayoutPanel.RowCount = 5;

            labelScale.Anchor = AnchorStyles.Left;
            labelScale.AutoSize = true;
            labelScale.Name = "labelScale";
            labelScale.Text = Resources.Scale;

            labelScaleName.Anchor = AnchorStyles.Left;
            labelScaleName.AutoSize = true;
            labelScaleName.Name = "labelScaleName";

            labelFile.Anchor = AnchorStyles.Left;
            labelFile.AutoSize = true;
            labelFile.Name = "labelFile";
            labelFile.Text = Resources.FILE;

            comboBoxFile.Dock = DockStyle.Fill;
            comboBoxFile.MaxLength = 15;
            comboBoxFile.Name = "comboBoxFile";
            comboBoxFile.SelectionChangeCommitted += ComboBoxFile_SelectionChangeCommitted;

            labelFileNote.Anchor = AnchorStyles.Left;
            labelFileNote.AutoSize = true;
            labelFileNote.Name = "labelFileNote";
            labelFileNote.Text = Resources.FileNote;

            textBoxFileNote.Dock = DockStyle.Fill;
            textBoxFileNote.Name = "textBoxFileNote";

            labelNote.Anchor = AnchorStyles.Left;
            labelNote.AutoSize = true;
            labelNote.Name = "labelNote";
            labelNote.Text = Resources.Note;

            textBoxNote.Dock = DockStyle.Fill;
            textBoxNote.Name = "textBoxNote";

            flowLayoutPanelButtons.AutoSize = true;
            flowLayoutPanelButtons.Controls.Add(buttonCancel);
            flowLayoutPanelButtons.Controls.Add(buttonOk);
            flowLayoutPanelButtons.Dock = DockStyle.Fill;
            flowLayoutPanelButtons.FlowDirection = FlowDirection.RightToLeft;
            flowLayoutPanelButtons.Name = "flowLayoutPanelButtons";

            buttonOk.Name = "buttonOk";
            buttonOk.Text = "OK";
            buttonOk.UseVisualStyleBackColor = true;
            buttonOk.Click += ButtonOk_Click;

            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Text = Resources.CANCEL;
            buttonCancel.UseVisualStyleBackColor = true;

            AcceptButton = buttonOk;
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = buttonCancel;
            ClientSize = new Size(400, 170);
            Controls.Add(tableLayoutPanel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormEditWeighing";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = Resources.EditWeighing;
            tableLayoutPanel.ResumeLayout(false);
            tableLayoutPanel.PerformLayout();
            flowLayoutPanelButtons.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
