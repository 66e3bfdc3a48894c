/*
 * Dialog that lists saved scale configuration names from Program.Database in sorted order, to open
 * one or delete one. OK, Enter and double-click close the dialog only when an item is selected.
 * Callers then read SelectedConfigName. Deleting asks for confirmation, removes the entry from the
 * database and rebuilds the list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Syvilin.Bat1.Ui.Properties;

namespace Syvilin.Bat1.Ui.Forms
{
    public class FormOpenScaleConfig : Form
    {
        private IContainer components;
        private ListBox listBoxNames;
        private Button buttonDelete;
        private Button buttonOk;
        private Button buttonCancel;

        public string SelectedConfigName
        {
            // The list box's text, which is the selected name.
            get { return listBoxNames.Text; }
        }

        public FormOpenScaleConfig()
        {
            InitializeComponent();
            RedrawList();
        }

        /// <summary>
        /// Reloads from the database on every call, so a deleted name drops out; clearing first
        /// avoids duplicate entries.
        /// </summary>
        private void RedrawList()
        {
            listBoxNames.Items.Clear();
            List<string> names = Program.Database.LoadPredefinedScaleConfigNameList();
            names.Sort();
            foreach (string name in names)
            {
                listBoxNames.Items.Add(name);
            }
        }

        private void FormLoadScaleConfig_Shown(object sender, EventArgs e)
        {
            listBoxNames.Focus();
        }

        /// <summary>
        /// Also bound to the list box's double-click, which is ignored when no item is selected.
        /// </summary>
        private void buttonOk_Click(object sender, EventArgs e)
        {
            if (listBoxNames.SelectedIndex < 0)
            {
                return;
            }

            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// If the confirmation, delete or reload throws, a generic error is shown and the list is
        /// not rebuilt.
        /// </summary>
        private void buttonDelete_Click(object sender, EventArgs e)
        {
            try
            {
                if (listBoxNames.SelectedIndex < 0)
                {
                    return;
                }

                if (MessageBox.Show(string.Format(Resources.DELETE_TEMPLATE, listBoxNames.Text), Text,
                        MessageBoxButtons.YesNo) != DialogResult.Yes)
                {
                    return;
                }

                Program.Database.DeleteScaleConfig(listBoxNames.Text);
                RedrawList();
            }
            catch (Exception)
            {
                MessageBox.Show(Resources.DeleteTemplateFailed, Resources.ERROR);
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormOpenScaleConfig));
            listBoxNames = new ListBox();
            buttonDelete = new Button();
            buttonOk = new Button();
            buttonCancel = new Button();
            SuspendLayout();

            resources.ApplyResources(listBoxNames, "listBoxNames");
            listBoxNames.FormattingEnabled = true;
            listBoxNames.Name = "listBoxNames";
            listBoxNames.DoubleClick += buttonOk_Click;

            resources.ApplyResources(buttonDelete, "buttonDelete");
            buttonDelete.Name = "buttonDelete";
            buttonDelete.UseVisualStyleBackColor = true;
            buttonDelete.Click += buttonDelete_Click;

            resources.ApplyResources(buttonOk, "buttonOk");
            buttonOk.Name = "buttonOk";
            buttonOk.UseVisualStyleBackColor = true;
            buttonOk.Click += buttonOk_Click;

            resources.ApplyResources(buttonCancel, "buttonCancel");
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Name = "buttonCancel";
            buttonCancel.UseVisualStyleBackColor = true;

            AcceptButton = buttonOk;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = buttonCancel;
            Controls.Add(buttonCancel);
            Controls.Add(buttonOk);
            Controls.Add(buttonDelete);
            Controls.Add(listBoxNames);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormOpenScaleConfig";
            ShowIcon = false;
            ShowInTaskbar = false;
            Shown += FormLoadScaleConfig_Shown;
            ResumeLayout(false);
        }
    }
}
