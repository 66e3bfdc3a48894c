/*
 * Modal prompt for a single name, with optional scale-name rules. With filterScaleName set, the
 * text box holds at most 15 characters, and typed characters are upper-cased and checked against
 * CustomFilter or, when that is null, KeyFilter.IsScaleChar. OK then checks the whole text again
 * with CheckValue.CheckScaleName. Callers read EnteredName after the dialog returns OK.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Syvilin.Bat1.Library.Device.Helpers;
using Syvilin.Bat1.Ui.Helpers;
using Syvilin.Bat1.Ui.Properties;

namespace Syvilin.Bat1.Ui.Forms
{
    public sealed class FormName : Form
    {
        private readonly bool filterScaleName;

        private IContainer components;
        private Label labelName;
        private TextBox textBoxName;
        private Button buttonOk;
        private Button buttonCancel;

        public FormName(string windowTitle, string name, bool filterScaleName)
        {
            InitializeComponent();

            Text = windowTitle;
            this.filterScaleName = filterScaleName;
            textBoxName.Text = name;
            // A MaxLength of 0 removes the fixed limit, so unfiltered names are not capped at 15.
            textBoxName.MaxLength = filterScaleName ? 15 : 0;
        }

        public FormName(string windowTitle, string labelText, string name, bool filterScaleName)
            : this(windowTitle, name, filterScaleName)
        {
            labelName.Text = labelText;
        }

        public string EnteredName
        {
            get { return textBoxName.Text; }
        }

        /// <summary>
        /// Allowed characters while filtering, compared after upper-casing, so letters must be
        /// listed in upper case to match. It has no effect unless filterScaleName is set.
        /// </summary>
        public char[] CustomFilter { get; set; }

        private void FormNameNote_Shown(object sender, EventArgs e)
        {
            textBoxName.Focus();
            textBoxName.SelectAll();
        }

        /// <summary>
        /// Blank or whitespace-only names are always rejected, while scale-name rules apply only
        /// when filtering. On rejection the dialog stays open with the text selected, ready to be
        /// typed over.
        /// </summary>
        private void ButtonOk_Click(object sender, EventArgs e)
        {
            if ((filterScaleName && CheckValue.CheckScaleName(textBoxName.Text) == false) ||
                string.IsNullOrWhiteSpace(textBoxName.Text))
            {
                MessageBox.Show(Resources.VALUE_NOT_VALID, Program.ApplicationName);
                textBoxName.Focus();
                textBoxName.SelectAll();
                return;
            }
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Pasted text raises no KeyPress, so only the check in ButtonOk_Click covers it.
        /// </summary>
        private void TextBoxName_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (filterScaleName == false)
            {
                return;
            }

            // Backspace passes through unchanged, so filtering never blocks deletion.
            if (e.KeyChar == (char)Keys.Back)
            {
                return;
            }

            e.KeyChar = char.ToUpper(e.KeyChar);

            if (CustomFilter != null)
            {
                if (CustomFilter.Contains(e.KeyChar) == false)
                {
                    e.Handled = true;                    
                }
            }                          

            else if (KeyFilter.IsScaleChar(e.KeyChar) == false)
            {
                e.Handled = true;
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormName));
            labelName = new Label();
            textBoxName = new TextBox();
            buttonOk = new Button();
            buttonCancel = new Button();
            SuspendLayout();

            resources.ApplyResources(labelName, "labelName");
            labelName.Name = "labelName";

            resources.ApplyResources(textBoxName, "textBoxName");
            textBoxName.Name = "textBoxName";
            textBoxName.KeyPress += TextBoxName_KeyPress;

            resources.ApplyResources(buttonOk, "buttonOk");
            buttonOk.Name = "buttonOk";
            buttonOk.UseVisualStyleBackColor = true;
            buttonOk.Click += ButtonOk_Click;

            resources.ApplyResources(buttonCancel, "buttonCancel");
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Name = "buttonCancel";
            buttonCancel.UseVisualStyleBackColor = true;

            AcceptButton = buttonOk;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = buttonCancel;
            ControlBox = false;
            Controls.Add(buttonCancel);
            Controls.Add(buttonOk);
            Controls.Add(textBoxName);
            Controls.Add(labelName);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            Name = "FormName";
            ShowIcon = false;
            ShowInTaskbar = false;
            Shown += FormNameNote_Shown;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
