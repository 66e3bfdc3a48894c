/*
 * Shows the database file path and offers two actions: copying the database file to a location the
 * user picks, and reading the connected scale's EEPROM into a file. Each action first asks for a
 * target file in a save dialog and returns silently if the user cancels. The copy first checks
 * that the database file exists. The EEPROM read runs through FormScaleWait and reports a missing
 * scale whenever the read yields false or throws.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using Syvilin.Bat1.Library.Device;
using Syvilin.Bat1.Ui.Properties;

namespace Syvilin.Bat1.Ui.Forms.UserControls
{
    public class UserControlDiagnostics : UserControl
    {
        #region Fields

        private Button buttonCopy;
        private Button buttonRead;
        private IContainer components;
        private Label label1;
        private TableLayoutPanel tableLayoutPanel1;
        private Label labelDatabase;

        #endregion // Fields


        #region Constructors

        public UserControlDiagnostics()
        {
            InitializeComponent();

            // In the designer Program.Database isn't read, so the path label keeps its resource
            // text.
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
                return;

            labelDatabase.Text = Program.Database.DatabaseFileName;
        }

        #endregion // Constructors


        #region Protected methods

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        #endregion // Protected methods


        #region Private methods

        private void ButtonCopy_Click(object sender, EventArgs e)
        {
            // A missing database file ends the action with a message before any dialog opens.
            if (!File.Exists(Program.Database.DatabaseFileName)) {
                MessageBox.Show(Resources.FILE_DOESNT_EXIST, Program.ApplicationName);
                return;
            }
            using (SaveFileDialog dialog = new SaveFileDialog {
                DefaultExt = FileExtension.DATABASE,
                Filter = Program.ApplicationName + @" database file (*." + FileExtension.DATABASE + @")|*." +
                         FileExtension.DATABASE
            }) {
                if (dialog.ShowDialog() != DialogResult.OK)
                    return;
                // Repaints the control after the dialog closes, so its area is drawn before the
                // blocking work starts.
                Refresh();
                Cursor.Current = Cursors.WaitCursor;
                try {
                    Program.Database.Copy(dialog.FileName);
                }
                finally {
                    // The normal cursor comes back even if the copy throws.
                    Cursor.Current = Cursors.Default;
                }
            }
        }

        private void ButtonRead_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog dialog = new SaveFileDialog {
                DefaultExt = FileExtension.HARDCOPY,
                Filter = "*." + FileExtension.HARDCOPY + "|*." + FileExtension.HARDCOPY
            }) {
                if (dialog.ShowDialog() != DialogResult.OK)
                    return;
                Refresh();
                // A new Bat1Wrapper is opened and disposed for each read. Any exception becomes
                // false, so every failure shows the same not-connected message.
                if (!FormScaleWait.WaitTillFinishWork(ParentForm, () => {
                    try {
                        using (Bat1Wrapper bat = new Bat1Wrapper())
                            return bat.ReadEeprom(dialog.FileName);
                    }
                    catch (Exception) {
                        return false;
                    }
                }))
                    MessageBox.Show(Program.GetTopMostForm(), Resources.SCALE_NOT_CONNECTED, Program.ApplicationName);
            }
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(UserControlDiagnostics));
            this.buttonRead = new Button();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.label1 = new Label();
            this.labelDatabase = new Label();
            this.buttonCopy = new Button();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonRead
            // 
            resources.ApplyResources(this.buttonRead, "buttonRead");
            this.tableLayoutPanel1.SetColumnSpan(this.buttonRead, 3);
            this.buttonRead.Name = "buttonRead";
            this.buttonRead.UseVisualStyleBackColor = true;
            this.buttonRead.Click += this.ButtonRead_Click;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.buttonRead, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.labelDatabase, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.buttonCopy, 1, 2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // labelDatabase
            // 
            resources.ApplyResources(this.labelDatabase, "labelDatabase");
            this.labelDatabase.Name = "labelDatabase";
            // 
            // buttonCopy
            // 
            resources.ApplyResources(this.buttonCopy, "buttonCopy");
            this.buttonCopy.Name = "buttonCopy";
            this.buttonCopy.UseVisualStyleBackColor = true;
            this.buttonCopy.Click += this.ButtonCopy_Click;
            // 
            // UserControlDiagnostics
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "UserControlDiagnostics";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion // Private methods
    }
}
