using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Syvilin.Bat1.Ui.Properties;

namespace Syvilin.Bat1.Ui.Forms
{
    /// <summary>
    /// Asks for the program's language and keeps the choice in the settings and the database.
    /// Closing without OK changes nothing.
    /// </summary>
    public class FormLanguage : Form
    {
        private IContainer components;
        private ComboBox comboBoxLanguage;
        private Button buttonOk;

        public FormLanguage()
        {
            InitializeComponent();

            comboBoxLanguage.Items.AddRange(SwLanguageClass.GetLanguageStrings().ToArray());
            string current = SwLanguageClass.GetLanguageString(Program.Setup.Language);
            // An empty name means the saved language is not in the list, so English is selected
            // and the list never opens with no selection.
            comboBoxLanguage.SelectedItem = current.Length > 0 ? current : SwLanguageClass.GetLanguageString(Library.Device.Models.Enums.SwLanguage.English);
        }

        private void ButtonOk_Click(object sender, EventArgs e)
        {
            // Order matters: the setup is saved and then applied after ChangeLanguage, and both
            // steps read Program.Setup.Language.
            Program.ChangeLanguage(SwLanguageClass.GetLanguageCode(comboBoxLanguage.Text));
            Program.Database.SaveSetup(Program.Setup);
            SwLanguageClass.SetLanguage(Program.Setup.Language);
            // The button has no DialogResult of its own, so only this line closes the dialog with
            // OK.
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

        private void InitializeComponent()
        {
            components = new Container();
            comboBoxLanguage = new ComboBox();
            buttonOk = new Button();
            SuspendLayout();

            comboBoxLanguage.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxLanguage.Location = new Point(12, 12);
            comboBoxLanguage.Name = "comboBoxLanguage";
            comboBoxLanguage.Size = new Size(200, 21);

            buttonOk.Location = new Point(218, 11);
            buttonOk.Name = "buttonOk";
            buttonOk.Size = new Size(75, 23);
            buttonOk.Text = "OK";
            buttonOk.UseVisualStyleBackColor = true;
            buttonOk.Click += ButtonOk_Click;

            AcceptButton = buttonOk;
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(305, 46);
            Controls.Add(buttonOk);
            Controls.Add(comboBoxLanguage);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormLanguage";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = Resources.Language;
            ResumeLayout(false);
        }
    }
}
