using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using NLog;
using Syvilin.Bat1.Ui.Properties;

namespace Syvilin.Bat1.Ui.Forms
{
    /// <summary>
    /// A small modal window that asks the user to wait while work with the scale runs on a
    /// background thread; it closes by itself when the work is done.
    /// </summary>
    public class FormScaleWait : Form
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private readonly Func<bool> work;
        private bool result;

        private IContainer components;
        private Label labelWait;

        private FormScaleWait(Func<bool> work)
        {
            InitializeComponent();
            this.work = work;
        }

        /// <summary>
        /// Runs the work while the wait window is shown over the owner and returns what the work
        /// returned. Work that throws gives false.
        /// </summary>
        public static bool WaitTillFinishWork(IWin32Window owner, Func<bool> work)
        {
            if (work == null)
            {
                throw new ArgumentNullException(nameof(work));
            }

            using (var form = new FormScaleWait(work))
            {
                form.ShowDialog(owner);
                return form.result;
            }
        }

        private void FormScaleWait_Shown(object sender, EventArgs e)
        {
            Task.Run(work).ContinueWith(task =>
            {
                if (task.IsFaulted)
                {
                    logger.Error(task.Exception, "Work with the scale failed.");
                }

                bool succeeded = task.Status == TaskStatus.RanToCompletion && task.Result;
                BeginInvoke((Action) (() =>
                {
                    result = succeeded;
                    Close();
                }));
            });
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
            labelWait = new Label();
            SuspendLayout();

            labelWait.Dock = DockStyle.Fill;
            labelWait.Name = "labelWait";
            labelWait.Text = Resources.WaitForScale;
            labelWait.TextAlign = ContentAlignment.MiddleCenter;

            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(300, 80);
            ControlBox = false;
            Controls.Add(labelWait);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Name = "FormScaleWait";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = Program.ApplicationName;
            Shown += FormScaleWait_Shown;
            ResumeLayout(false);
        }
    }
}
