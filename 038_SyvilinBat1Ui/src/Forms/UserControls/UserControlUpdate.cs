using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Syvilin.Bat1.Ui.Properties;

namespace Syvilin.Bat1.Ui.Forms.UserControls
{
    /// <summary>
    /// The update page: names the new version and installs it on request.
    /// </summary>
    public class UserControlUpdate : UserControl
    {
        private IContainer components;
        private Label labelVersion;
        private Button buttonInstall;

        public UserControlUpdate()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The label has no text until this is called.
        /// </summary>
        public void UpdateAvailable(string newVersion)
        {
            labelVersion.Text = string.Format(Resources.NewVersionAvailable, newVersion);
        }

        private void ButtonInstall_Click(object sender, EventArgs e)
        {
            // Installing is handed off entirely to Program.
            Program.RunApplicationUpdate();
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
            labelVersion = new Label();
            buttonInstall = new Button();
            SuspendLayout();

            labelVersion.AutoSize = true;
            labelVersion.Location = new Point(20, 20);
            labelVersion.Name = "labelVersion";

            buttonInstall.AutoSize = true;
            buttonInstall.Location = new Point(20, 50);
            buttonInstall.Name = "buttonInstall";
            buttonInstall.Text = Resources.InstallUpdate;
            buttonInstall.UseVisualStyleBackColor = true;
            buttonInstall.Click += ButtonInstall_Click;

            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(buttonInstall);
            Controls.Add(labelVersion);
            Name = "UserControlUpdate";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
