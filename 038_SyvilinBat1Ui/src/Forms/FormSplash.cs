using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Syvilin.Bat1.Ui.Forms
{
    /// <summary>
    /// Shown while the program starts: the logo, the product name and the program's name.
    /// </summary>
    public class FormSplash : Form
    {
        private IContainer components;
        private PictureBox pictureBoxLogo;
        private PictureBox pictureBoxProductName;
        private Label labelName;

        /// <summary>
        /// The window has no border, so these three controls are all it shows.
        /// </summary>
        public FormSplash()
        {
            InitializeComponent();
            // Set after InitializeComponent, which creates the picture boxes and the label.
            pictureBoxLogo.Image = Program.Logo;
            pictureBoxProductName.Image = Program.ProductName;
            labelName.Text = Program.ApplicationName;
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
            pictureBoxLogo = new PictureBox();
            pictureBoxProductName = new PictureBox();
            labelName = new Label();
            ((ISupportInitialize) pictureBoxLogo).BeginInit();
            ((ISupportInitialize) pictureBoxProductName).BeginInit();
            SuspendLayout();

            pictureBoxLogo.Dock = DockStyle.Top;
            pictureBoxLogo.Height = 100;
            pictureBoxLogo.Name = "pictureBoxLogo";
            pictureBoxLogo.SizeMode = PictureBoxSizeMode.CenterImage;

            pictureBoxProductName.Dock = DockStyle.Top;
            pictureBoxProductName.Height = 60;
            pictureBoxProductName.Name = "pictureBoxProductName";
            pictureBoxProductName.SizeMode = PictureBoxSizeMode.CenterImage;

            labelName.Dock = DockStyle.Fill;
            labelName.Font = new Font(Font.FontFamily, 14f, FontStyle.Bold);
            labelName.Name = "labelName";
            labelName.TextAlign = ContentAlignment.MiddleCenter;

            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.White;
            ClientSize = new Size(400, 220);
            Controls.Add(labelName);
            Controls.Add(pictureBoxProductName);
            Controls.Add(pictureBoxLogo);
            FormBorderStyle = FormBorderStyle.None;
            Name = "FormSplash";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            ((ISupportInitialize) pictureBoxLogo).EndInit();
            ((ISupportInitialize) pictureBoxProductName).EndInit();
            ResumeLayout(false);
        }
    }
}
