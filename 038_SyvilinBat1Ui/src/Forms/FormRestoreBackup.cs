using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NLog;
using Syvilin.Bat1.Ui.Properties;

namespace Syvilin.Bat1.Ui.Forms
{
    /// <summary>
    /// Lists the startup backup and the periodic backups; the one picked, or a backup or database
    /// file opened from disk, replaces the database. Returns OK only after a restore.
    /// </summary>
    public class FormRestoreBackup : Form
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// File of each list item; null stands for the startup backup.
        /// </summary>
        private readonly List<string> files = new List<string>();

        private IContainer components;
        private Label labelBackups;
        private ListBox listBoxBackups;
        private Button buttonRestore;
        private Button buttonOpenFile;
        private Button buttonCancel;

        public FormRestoreBackup()
        {
            InitializeComponent();

            // The startup backup, when there is one, is always item 0, and its files entry is
            // null.
            if (StartupBackup.Exists())
            {
                listBoxBackups.Items.Add(Resources.StartupBackup + " " + StartupBackup.Created().ToString("g"));
                // Every item added to the list adds one entry to files, so a list index is also an
                // index into files.
                files.Add(null);
            }

            foreach (PeriodicBackupFile file in PeriodicBackup.GetFileList())
            {
                listBoxBackups.Items.Add(file.Created.ToString("g"));
                files.Add(file.Name);
            }

            // Selecting the first item lets Enter (the accept button) restore it at once. With no
            // backups nothing is selected, and ButtonRestore_Click returns.
            if (listBoxBackups.Items.Count > 0)
            {
                listBoxBackups.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Runs one restore under the wait cursor. An exception is logged and counts as a failure.
        /// On failure a message is shown and the dialog stays open for another try; only success
        /// sets OK and closes it.
        /// </summary>
        private void Restore(Func<bool> restore)
        {
            Cursor.Current = Cursors.WaitCursor;
            bool restored;
            try
            {
                restored = restore();
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Restore failed");
                restored = false;
            }
            finally
            {
                // The cursor is reset in finally, so it comes back however the restore ended.
                Cursor.Current = Cursors.Default;
            }

            if (!restored)
            {
                MessageBox.Show(Resources.RestoreFailed, Program.ApplicationName);
                return;
            }

            DialogResult = DialogResult.OK;
        }

        private void ButtonRestore_Click(object sender, EventArgs e)
        {
            // A double click on empty list space also lands here with no selection.
            if (listBoxBackups.SelectedIndex < 0)
            {
                return;
            }

            string file = files[listBoxBackups.SelectedIndex];
            if (file == null)
            {
                // StartupBackup.Restore returns nothing, so finishing without an exception counts
                // as success.
                Restore(() =>
                {
                    StartupBackup.Restore();
                    return true;
                });
            }
            else
            {
                Restore(() => Backup.Restore(file));
            }
        }

        private void ButtonOpenFile_Click(object sender, EventArgs e)
        {
            using (var dialog = new OpenFileDialog
            {
                Filter = Program.ApplicationName + " (*." + FileExtension.BACKUP + ";*." + FileExtension.DATABASE + ")|*." +
                         FileExtension.BACKUP + ";*." + FileExtension.DATABASE
            })
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                Restore(() => Backup.Restore(dialog.FileName));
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

        private void InitializeComponent()
        {
            components = new Container();
            labelBackups = new Label();
            listBoxBackups = new ListBox();
            buttonRestore = new Button();
            buttonOpenFile = new Button();
            buttonCancel = new Button();
            SuspendLayout();

            labelBackups.Location = new Point(12, 9);
            labelBackups.Name = "labelBackups";
            labelBackups.Size = new Size(360, 20);
            labelBackups.Text = Resources.SelectBackup;

            listBoxBackups.Location = new Point(12, 32);
            listBoxBackups.Name = "listBoxBackups";
            listBoxBackups.Size = new Size(360, 160);
            listBoxBackups.DoubleClick += ButtonRestore_Click;

            buttonRestore.Location = new Point(12, 200);
            buttonRestore.Name = "buttonRestore";
            buttonRestore.Size = new Size(110, 23);
            buttonRestore.Text = Resources.Restore;
            buttonRestore.UseVisualStyleBackColor = true;
            buttonRestore.Click += ButtonRestore_Click;

            buttonOpenFile.Location = new Point(128, 200);
            buttonOpenFile.Name = "buttonOpenFile";
            buttonOpenFile.Size = new Size(110, 23);
            buttonOpenFile.Text = Resources.OpenFile;
            buttonOpenFile.UseVisualStyleBackColor = true;
            buttonOpenFile.Click += ButtonOpenFile_Click;

            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Location = new Point(297, 200);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new Size(75, 23);
            buttonCancel.Text = Resources.CANCEL;
            buttonCancel.UseVisualStyleBackColor = true;

            AcceptButton = buttonRestore;
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = buttonCancel;
            ClientSize = new Size(384, 235);
            Controls.Add(buttonCancel);
            Controls.Add(buttonOpenFile);
            Controls.Add(buttonRestore);
            Controls.Add(listBoxBackups);
            Controls.Add(labelBackups);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormRestoreBackup";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = Resources.RestoreBackup;
            ResumeLayout(false);
        }
    }
}
