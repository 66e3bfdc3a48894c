/*
 * Runs the main window: a tool strip of page buttons above a panel that shows one docked user
 * control at a time. Pages other than the update page are created on the first visit, registered
 * through AddPage, and then only hidden and shown, so they keep their state between visits. Every
 * button handler clears all check marks, checks its own button and calls a Show method, which
 * hides every other registered page. The update page is built in the constructor, but its button
 * stays hidden until NewUpdateIsAvailable is called. The constructor ends by opening the scale
 * page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Syvilin.Bat1.Library;
using Syvilin.Bat1.Ui.Forms.UserControls;
using Syvilin.Bat1.Ui.Helpers;
using Syvilin.Bat1.Ui.Properties;

namespace Syvilin.Bat1.Ui.Forms
{
    public sealed class FormMain : Form
    {
        /// <summary>
        /// Every page added to panelPages, in creation order; HideAllPagesExcept walks this list,
        /// so a page not added through AddPage would never be hidden.
        /// </summary>
        private readonly List<UserControl> listCreatedPages = new List<UserControl>();
        /// <summary>
        /// Page controls stay null until their Show method first runs; the null check there makes
        /// each one get created and added only once.
        /// </summary>
        private UserControlScale userControlScale;
        private UserControlStatisticsTabs userControlStatisticsTabs;
        private UserControlUpdate userControlUpdate;
        private UserControlWeighings userControlWeighings;
        private UserControlFlocks userControlFlocks;
        private UserControlMaintenance userControlMaintenance;

        private IContainer components;
        private ToolStrip toolStripMain;
        private Panel panelPages;
        private ToolStripButton toolStripButtonScale;
        private ToolStripButton toolStripButtonWeighings;
        private ToolStripButton toolStripButtonStatistics;
        private ToolStripButton toolStripButtonFlocks;
        private ToolStripButton toolStripButtonMaintenance;
        private ToolStripButton toolStripButtonUpdate;

        public FormMain()
        {
            InitializeComponent();

            Icon = Resources.Bat1Icon;
            Text = Program.ApplicationName;

            InitWindowSize();
            InitVisualStyle();

            // These set the "update available" image and text in place of the designer's
            // IconUpdateNo image, but NoUpdateAvailable below hides the button straight away, so
            // it appears only after NewUpdateIsAvailable.
            toolStripButtonUpdate.Image = Resources.IconUpdateYes;
            toolStripButtonUpdate.Text = Resources.UpdateAvailable;
            userControlUpdate = new UserControlUpdate();
            NoUpdateAvailable();
            AddPage(userControlUpdate);

            // Opens the scale page at start-up through the scale button's own handler; the null
            // arguments are fine because the handler reads neither.
            ToolStripButtonReadData_Click(null, null);
        }

        /// <summary>
        /// If the update page is the current page, it is hidden too, and the panel shows no page
        /// until another button is clicked.
        /// </summary>
        public void NoUpdateAvailable()
        {
            toolStripButtonUpdate.Visible = false;
            if (toolStripButtonUpdate.Checked)
            {
                userControlUpdate.Hide();
            }
        }

        /// <summary>
        /// Shows the update button and passes the version to the update page, but does not switch
        /// to that page.
        /// </summary>
        public void NewUpdateIsAvailable(string newVersion)
        {
            toolStripButtonUpdate.Visible = true;
            userControlUpdate.UpdateAvailable(newVersion);
        }

        /// <summary>
        /// Shrinks the window on small working areas, then fits it to the screen. Example: a
        /// 1024x738 area gives 1014x688. On a 1920x1040 area the designer size is kept unless it is
        /// larger, in which case the window moves to 0,0 and takes the whole working area.
        /// </summary>
        private void InitWindowSize()
        {
            int screenWidth = SystemInformation.WorkingArea.Width;
            int screenHeigth = SystemInformation.WorkingArea.Height;

            // Both sizes must be small; a 1280x720 area skips this branch and reaches only the fit
            // check below.
            if (screenWidth <= 1024 && screenHeigth <= 768)
            {
                Width = screenWidth - 10;
                Height = screenHeigth - 50;
            }

            if (Width > screenWidth || Height > screenHeigth)
            {
                Location = new Point(0, 0);
                Width = screenWidth;
                Height = screenHeigth;
            }
        }

        private void InitVisualStyle()
        {
            toolStripMain.BackColor = Color.White;
            toolStripMain.Paint += ToolStripMainOnPaint;
            Helpers.ToolStripRenderer renderer = new Helpers.ToolStripRenderer();
            toolStripMain.Renderer = renderer;
        }

        /// <summary>
        /// On every tool strip repaint, draws a 6-pixel light-blue line with alpha 150 at y = 76,
        /// as wide as the form's Width.
        /// </summary>
        private void ToolStripMainOnPaint(object sender, PaintEventArgs e)
        {
            Pen pen = new Pen(Color.FromArgb(150, 193, 227, 255), 6);
            int y = 76;
            Point p1 = new Point(0, y);
            Point p2 = new Point(Width, y);
            e.Graphics.DrawLine(pen, p1, p2);
        }

        /// <summary>
        /// Each handler calls this before checking its own button, so only one of the six stays
        /// checked.
        /// </summary>
        private void ClearIconsCheck()
        {
            toolStripButtonScale.Checked = false;
            toolStripButtonWeighings.Checked = false;
            toolStripButtonStatistics.Checked = false;
            toolStripButtonFlocks.Checked = false;
            toolStripButtonMaintenance.Checked = false;
            toolStripButtonUpdate.Checked = false;
        }

        /// <summary>
        /// Docks the control to fill the panel and records it so that later page switches can hide
        /// it.
        /// </summary>
        private void AddPage(UserControl control)
        {
            panelPages.Controls.Add(control);
            control.Dock = DockStyle.Fill;
            listCreatedPages.Add(control);
        }

        private void HideAllPagesExcept(UserControl visibleControl)
        {
            foreach (UserControl control in listCreatedPages)
            {
                if (control != visibleControl)
                {
                    control.Hide();
                }
            }
        }

        /// <summary>
        /// Null matches no page, so every registered page is hidden.
        /// </summary>
        private void HideAllPages()
        {
            HideAllPagesExcept(null);
        }

        /// <summary>
        /// The other pages are hidden before the target is shown, so no two pages overlap in the
        /// panel; a null argument only hides pages.
        /// </summary>
        private void ShowPage(UserControl visibleControl)
        {
            HideAllPagesExcept(visibleControl);

            if (visibleControl == null)
            {
                return;
            }
            visibleControl.Show();
        }

        private void ShowScale()
        {
            if (userControlScale == null)
            {
                userControlScale = new UserControlScale();
                AddPage(userControlScale);
            }
            ShowPage(userControlScale);
        }

        /// <summary>
        /// The first visit builds the control with false as its argument; each later visit reloads
        /// its weighing list before showing it.
        /// </summary>
        private void ShowWeighings()
        {
            if (userControlWeighings == null)
            {
                userControlWeighings = new UserControlWeighings(false);
                AddPage(userControlWeighings);
            }
            else
            {
                userControlWeighings.ReloadWeighingList();
            }
            ShowPage(userControlWeighings);
        }

        /// <summary>
        /// Statistics data is cleared on every visit, the first included, after the page is shown.
        /// </summary>
        private void ShowStatistics()
        {
            if (userControlStatisticsTabs == null)
            {
                userControlStatisticsTabs = new UserControlStatisticsTabs();
                AddPage(userControlStatisticsTabs);
            }
            ShowPage(userControlStatisticsTabs);
            userControlStatisticsTabs.ClearData();
        }

        /// <summary>
        /// Flocks data is cleared on every visit, before the page is shown.
        /// </summary>
        private void ShowFlocks()
        {
            if (userControlFlocks == null)
            {
                userControlFlocks = new UserControlFlocks();
                AddPage(userControlFlocks);
            }
            userControlFlocks.ClearData();

            ShowPage(userControlFlocks);
        }

        private void ShowMaintenance()
        {
            if (userControlMaintenance == null)
            {
                userControlMaintenance = new UserControlMaintenance();
                AddPage(userControlMaintenance);
            }
            ShowPage(userControlMaintenance);
        }

        /// <summary>
        /// There is no already-checked guard, so clicking this button while it is checked reloads
        /// the weighing list again. The finally block restores the cursor even if building the page
        /// throws.
        /// </summary>
        private void ToolStripButtonWeighings_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                ShowWeighings();
                ClearIconsCheck();
                toolStripButtonWeighings.Checked = true;
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Returns early when the page is already active, so clicking again does not clear the
        /// flocks data.
        /// </summary>
        private void ToolStripButtonFlocks_Click(object sender, EventArgs e)
        {
            if (toolStripButtonFlocks.Checked)
            {
                return;
            }

            Cursor.Current = Cursors.WaitCursor;
            try
            {
                ClearIconsCheck();
                toolStripButtonFlocks.Checked = true;
                ShowFlocks();
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Same guard as the flocks handler, but without a wait cursor.
        /// </summary>
        private void ToolStripButtonMaintenance_Click(object sender, EventArgs e)
        {
            if (toolStripButtonMaintenance.Checked)
            {
                return;
            }

            ClearIconsCheck();
            toolStripButtonMaintenance.Checked = true;
            ShowMaintenance();
        }

        /// <summary>
        /// Bound to the scale button's Click and called from the constructor; it has no checked
        /// guard, so a repeat click only shows the page again.
        /// </summary>
        private void ToolStripButtonReadData_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                ShowScale();
                ClearIconsCheck();
                toolStripButtonScale.Checked = true;
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        private void ToolStripButtonStatistics_Click(object sender, EventArgs e)
        {
            if (toolStripButtonStatistics.Checked)
            {
                return;
            }

            Cursor.Current = Cursors.WaitCursor;
            try
            {
                ClearIconsCheck();
                toolStripButtonStatistics.Checked = true;

                ShowStatistics();
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// The guard keeps a click on the already-active update page from doing anything.
        /// </summary>
        private void ToolStripButtonUpdate_Click(object sender, EventArgs e)
        {
            if (toolStripButtonUpdate.Checked)
            {
                return;
            }

            ClearIconsCheck();
            toolStripButtonUpdate.Checked = true;

            ShowUpdate();
        }

        /// <summary>
        /// The constructor has already created the update page, so this call just switches to it.
        /// </summary>
        private void ShowUpdate()
        {
            if (userControlUpdate == null)
            {
                userControlUpdate = new UserControlUpdate();
                AddPage(userControlUpdate);
            }
            ShowPage(userControlUpdate);
        }


        /// <summary>
        /// SaveStatus.Check is given the application name; a false result cancels the close and
        /// keeps the window open.
        /// </summary>
        private void FormMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!SaveStatus.Check(Program.ApplicationName))
            {
                e.Cancel = true;
                return;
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

        /// <summary>
        /// The scale button is wired to ToolStripButtonReadData_Click. Only the scale and weighings
        /// buttons are set never to overflow, and the update button is aligned to the right end of
        /// the strip.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormMain));
            toolStripMain = new ToolStrip();
            toolStripButtonScale = new ToolStripButton();
            toolStripButtonWeighings = new ToolStripButton();
            toolStripButtonStatistics = new ToolStripButton();
            toolStripButtonFlocks = new ToolStripButton();
            toolStripButtonMaintenance = new ToolStripButton();
            toolStripButtonUpdate = new ToolStripButton();
            panelPages = new Panel();
            toolStripMain.SuspendLayout();
            SuspendLayout();

            toolStripMain.BackColor = Color.White;
            resources.ApplyResources(toolStripMain, "toolStripMain");
            toolStripMain.GripMargin = new Padding(0);
            toolStripMain.GripStyle = ToolStripGripStyle.Hidden;
            toolStripMain.Items.AddRange(new ToolStripItem[]
            {
                toolStripButtonScale,
                toolStripButtonWeighings,
                toolStripButtonStatistics,
                toolStripButtonFlocks,
                toolStripButtonMaintenance,
                toolStripButtonUpdate
            });
            toolStripMain.LayoutStyle = ToolStripLayoutStyle.HorizontalStackWithOverflow;
            toolStripMain.Name = "toolStripMain";
            toolStripMain.Stretch = true;

            resources.ApplyResources(toolStripButtonScale, "toolStripButtonScale");
            toolStripButtonScale.Image = Resources.IconScale;
            toolStripButtonScale.Margin = new Padding(0);
            toolStripButtonScale.Name = "toolStripButtonScale";
            toolStripButtonScale.Overflow = ToolStripItemOverflow.Never;
            toolStripButtonScale.Padding = new Padding(5, 5, 5, 1);
            toolStripButtonScale.Click += ToolStripButtonReadData_Click;

            resources.ApplyResources(toolStripButtonWeighings, "toolStripButtonWeighings");
            toolStripButtonWeighings.Image = Resources.IconWeighings;
            toolStripButtonWeighings.Margin = new Padding(0);
            toolStripButtonWeighings.Name = "toolStripButtonWeighings";
            toolStripButtonWeighings.Overflow = ToolStripItemOverflow.Never;
            toolStripButtonWeighings.Padding = new Padding(5, 5, 5, 1);
            toolStripButtonWeighings.Click += ToolStripButtonWeighings_Click;

            resources.ApplyResources(toolStripButtonStatistics, "toolStripButtonStatistics");
            toolStripButtonStatistics.Image = Resources.IconStatistics;
            toolStripButtonStatistics.Margin = new Padding(0);
            toolStripButtonStatistics.Name = "toolStripButtonStatistics";
            toolStripButtonStatistics.Padding = new Padding(5, 5, 5, 1);
            toolStripButtonStatistics.Click += ToolStripButtonStatistics_Click;

            resources.ApplyResources(toolStripButtonFlocks, "toolStripButtonFlocks");
            toolStripButtonFlocks.Image = Resources.IconFlocks;
            toolStripButtonFlocks.Margin = new Padding(0);
            toolStripButtonFlocks.Name = "toolStripButtonFlocks";
            toolStripButtonFlocks.Padding = new Padding(5, 5, 5, 1);
            toolStripButtonFlocks.Click += ToolStripButtonFlocks_Click;

            resources.ApplyResources(toolStripButtonMaintenance, "toolStripButtonMaintenance");
            toolStripButtonMaintenance.Image = Resources.IconMaintenance;
            toolStripButtonMaintenance.Margin = new Padding(0);
            toolStripButtonMaintenance.Name = "toolStripButtonMaintenance";
            toolStripButtonMaintenance.Padding = new Padding(5, 5, 5, 1);
            toolStripButtonMaintenance.Click += ToolStripButtonMaintenance_Click;

            toolStripButtonUpdate.Alignment = ToolStripItemAlignment.Right;
            resources.ApplyResources(toolStripButtonUpdate, "toolStripButtonUpdate");
            toolStripButtonUpdate.Image = Resources.IconUpdateNo;
            toolStripButtonUpdate.Margin = new Padding(0);
            toolStripButtonUpdate.Name = "toolStripButtonUpdate";
            toolStripButtonUpdate.Padding = new Padding(5, 5, 5, 1);
            toolStripButtonUpdate.Click += ToolStripButtonUpdate_Click;

            resources.ApplyResources(panelPages, "panelPages");
            panelPages.Name = "panelPages";

            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(panelPages);
            Controls.Add(toolStripMain);
            Name = "FormMain";
            FormClosing += FormMain_FormClosing;
            toolStripMain.ResumeLayout(false);
            toolStripMain.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
