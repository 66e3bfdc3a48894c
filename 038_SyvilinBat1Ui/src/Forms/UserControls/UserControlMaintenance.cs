using System;
using System.ComponentModel;
using System.Windows.Forms;
using NLog;
using Syvilin.Bat1.Ui.Properties;

namespace Syvilin.Bat1.Ui.Forms.UserControls
{
    /// <summary>
    /// The maintenance page: database backup and restore, the program's language and the
    /// diagnostics.
    /// </summary>
    public class UserControlMaintenance : UserControl
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private IContainer components;
        private FlowLayoutPanel flowLayoutPanelButtons;
        private Button buttonBackup;
        private Button buttonRestore;
        private Button buttonLanguage;
        private GroupBox groupBoxDiagnostics;
        private UserControlDiagnostics userControlDiagnostics;

        public UserControlMaintenance()
        {
            InitializeComponent();
        }

        private void ButtonBackup_Click(object sender, EventArgs e)
        {
            using (var dialog = new SaveFileDialog
            {
                DefaultExt = FileExtension.BACKUP,
                Filter = Program.ApplicationName + " (*." + FileExtension.BACKUP + ")|*." + FileExtension.BACKUP
            })
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                // The finally block restores the cursor even when the backup throws.
                Cursor.Current = Cursors.WaitCursor;
                try
                {
                    Backup.BackupWithCompaction(dialog.FileName);
                }
                catch (Exception ex)
                {
                    // The error is logged and shown, not rethrown, so a failed backup leaves the
                    // page usable.
                    logger.Error(ex, "Backup failed");
                    MessageBox.Show(ex.Message, Resources.ERROR);
                }
                finally
                {
                    Cursor.Current = Cursors.Default;
                }
            }
        }

        private void ButtonRestore_Click(object sender, EventArgs e)
        {
            // The check runs before the restore dialog opens, and a false result stops the
            // restore.
            if (!SaveStatus.Check(Program.ApplicationName))
            {
                return;
            }

            using (var form = new FormRestoreBackup())
            {
                // On cancel the setup is not reloaded.
                if (form.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
            }

            // The restored file may hold other settings.
            Program.Setup = Program.Database.LoadSetup();
            // Runs after the setup is reloaded, so the restored file's language is the one
            // applied.
            SwLanguageClass.SetLanguage(Program.Setup.Language);
            MessageBox.Show(Resources.RestoreDone, Program.ApplicationName);
        }

        private void ButtonLanguage_Click(object sender, EventArgs e)
        {
            using (var form = new FormLanguage())
            {
                form.ShowDialog(this);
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
            flowLayoutPanelButtons = new FlowLayoutPanel();
            buttonBackup = new Button();
            buttonRestore = new Button();
            buttonLanguage = new Button();
            groupBoxDiagnostics = new GroupBox();
            userControlDiagnostics = new UserControlDiagnostics();
            flowLayoutPanelButtons.SuspendLayout();
            groupBoxDiagnostics.SuspendLayout();
            SuspendLayout();

            flowLayoutPanelButtons.AutoSize = true;
            flowLayoutPanelButtons.Controls.Add(buttonBackup);
            flowLayoutPanelButtons.Controls.Add(buttonRestore);
            flowLayoutPanelButtons.Controls.Add(buttonLanguage);
            flowLayoutPanelButtons.Dock = DockStyle.Top;
            flowLayoutPanelButtons.Name = "flowLayoutPanelButtons";
            flowLayoutPanelButtons.Padding = new Padding(6);

            buttonBackup.AutoSize = true;
            buttonBackup.Name = "buttonBackup";
            buttonBackup.Text = Resources.BackupDatabase;
            buttonBackup.UseVisualStyleBackColor = true;
            buttonBackup.Click += ButtonBackup_Click;

            buttonRestore.AutoSize = true;
            buttonRestore.Name = "buttonRestore";
            buttonRestore.Text = Resources.RestoreBackup;
            buttonRestore.UseVisualStyleBackColor = true;
            buttonRestore.Click += ButtonRestore_Click;

            buttonLanguage.AutoSize = true;
            buttonLanguage.Name = "buttonLanguage";
            buttonLanguage.Text = Resources.Language;
            buttonLanguage.UseVisualStyleBackColor = true;
            buttonLanguage.Click += ButtonLanguage_Click;

            groupBoxDiagnostics.Controls.Add(userControlDiagnostics);
            groupBoxDiagnostics.Dock = DockStyle.Top;
            groupBoxDiagnostics.Height = 160;
            groupBoxDiagnostics.Name = "groupBoxDiagnostics";
            groupBoxDiagnostics.Text = Resources.Diagnostics;

            userControlDiagnostics.Dock = DockStyle.Fill;
            userControlDiagnostics.Name = "userControlDiagnostics";

            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(groupBoxDiagnostics);
            Controls.Add(flowLayoutPanelButtons);
            Name = "UserControlMaintenance";
            flowLayoutPanelButtons.ResumeLayout(false);
            flowLayoutPanelButtons.PerformLayout();
            groupBoxDiagnostics.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
