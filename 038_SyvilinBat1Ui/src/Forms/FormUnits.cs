using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Syvilin.Bat.Common.Units;
using Syvilin.Bat1.Ui.Extensions;
using Syvilin.Bat1.Ui.Properties;

namespace Syvilin.Bat1.Ui.Forms
{
    /// <summary>
    /// Asks for the one weight unit that weighings in different units are shown in.
    /// </summary>
    public class FormUnits : Form
    {
        /// <summary>
        /// This order is the order of the list items, and SelectedUnits maps the selected index
        /// back through this array, so the two must stay in step.
        /// </summary>
        private static readonly WeightUnits[] Units = { WeightUnits.Gram, WeightUnits.Kilogram, WeightUnits.Pound };

        private IContainer components;
        private Label labelUnits;
        private ComboBox comboBoxUnits;
        private Button buttonOk;
        private Button buttonCancel;

        public FormUnits(WeightUnits units)
        {
            InitializeComponent();

            foreach (WeightUnits item in Units)
            {
                comboBoxUnits.Items.Add(item.ToLocalizableString());
            }

            int index = Array.IndexOf(Units, units);
            // A unit missing from the array selects the first item. The index is then never -1,
            // and SelectedUnits never reads Units[-1].
            comboBoxUnits.SelectedIndex = index < 0 ? 0 : index;
        }

        /// <summary>
        /// The unit picked; read it after the dialog returns OK.
        /// </summary>
        public WeightUnits SelectedUnits => Units[comboBoxUnits.SelectedIndex];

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
            labelUnits = new Label();
            comboBoxUnits = new ComboBox();
            buttonOk = new Button();
            buttonCancel = new Button();
            SuspendLayout();

            labelUnits.Location = new Point(12, 12);
            labelUnits.Name = "labelUnits";
            labelUnits.Size = new Size(280, 30);
            labelUnits.Text = Resources.SelectUnits;

            comboBoxUnits.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxUnits.Location = new Point(12, 45);
            comboBoxUnits.Name = "comboBoxUnits";
            comboBoxUnits.Size = new Size(120, 21);

            buttonOk.DialogResult = DialogResult.OK;
            buttonOk.Location = new Point(136, 80);
            buttonOk.Name = "buttonOk";
            buttonOk.Size = new Size(75, 23);
            buttonOk.Text = "OK";
            buttonOk.UseVisualStyleBackColor = true;

            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Location = new Point(217, 80);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new Size(75, 23);
            buttonCancel.Text = Resources.CANCEL;
            buttonCancel.UseVisualStyleBackColor = true;

            AcceptButton = buttonOk;
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = buttonCancel;
            ClientSize = new Size(304, 115);
            Controls.Add(buttonCancel);
            Controls.Add(buttonOk);
            Controls.Add(comboBoxUnits);
            Controls.Add(labelUnits);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormUnits";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = Resources.Units;
            ResumeLayout(false);
        }
    }
}
