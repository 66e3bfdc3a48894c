using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Syvilin.Bat1.Library.Device;
using Syvilin.Bat1.Library.Device.Models;
using Syvilin.Bat1.Library.Device.Models.Weighing;
using Syvilin.Bat1.Ui.Properties;

namespace Syvilin.Bat1.Ui.Forms.UserControls
{
    /// <summary>
    /// The scale page: reads the weighings and settings from the scale and saves the weighings,
    /// edits the settings (from the scale, a saved template or the defaults) and writes them to
    /// the scale or keeps them as a template, and renames the scale.
    /// </summary>
    public class UserControlScale : UserControl
    {
        /// <summary>
        /// The config shown in the tabs. Writing to the scale and saving a template both use this
        /// object, and renaming updates its ScaleName.
        /// </summary>
        private ScaleConfig scaleConfig;

        private IContainer components;
        private FlowLayoutPanel flowLayoutPanelButtons;
        private Button buttonRead;
        private Button buttonWriteConfig;
        private Button buttonScaleName;
        private Button buttonOpenConfig;
        private Button buttonSaveConfig;
        private Label labelConfigName;
        private TabControl tabControlConfig;
        private TabPage tabPageSaving;
        private TabPage tabPageDisplay;

        public UserControlScale()
        {
            InitializeComponent();
            // Start with the defaults so the tabs are filled and scaleConfig is set before
            // anything is read from a scale.
            ShowConfig(Bat1Wrapper.DefaultConfig, Resources.DefaultSettings);
        }

        /// <summary>
        /// Puts a fresh pair of editors for the config in the tabs.
        /// </summary>
        private void ShowConfig(ScaleConfig config, string name)
        {
            scaleConfig = config;
            labelConfigName.Text = name;

            // Each call builds new editors rather than rebinding the old ones. ReplaceEditor
            // disposes the old ones.
            ReplaceEditor(tabPageSaving, new UserControlScaleConfigSaving(config, true, false));
            ReplaceEditor(tabPageDisplay, new UserControlScaleConfigDisplay(config, false));
        }

        private static void ReplaceEditor(TabPage page, Control editor)
        {
            // Copy the list first, because removing from Controls while enumerating it would
            // change the collection under the loop.
            foreach (Control old in page.Controls.Cast<Control>().ToList())
            {
                page.Controls.Remove(old);
                old.Dispose();
            }

            editor.Dock = DockStyle.Fill;
            page.Controls.Add(editor);
        }

        private void ButtonRead_Click(object sender, EventArgs e)
        {
            if (!SaveStatus.Check(Program.ApplicationName))
            {
                return;
            }

            ScaleConfig config = null;
            List<WeighingData> weighings = null;
            // config and weighings are assigned only inside the work, so they are used only when
            // it returns true. False covers both a missing scale and a failed read.
            if (!FormScaleWait.WaitTillFinishWork(ParentForm, () =>
                {
                    using (var bat = new Bat1Wrapper())
                    {
                        return bat.ReadAll(out config, out weighings);
                    }
                }))
            {
                MessageBox.Show(Program.GetTopMostForm(), Resources.SCALE_NOT_CONNECTED, Program.ApplicationName);
                return;
            }

            // The settings are shown even when the scale holds no weighings.
            ShowConfig(config, config.ScaleName);
            // With no weighings there is nothing to import, and SaveStatus is left as it was.
            if (weighings == null || weighings.Count == 0)
            {
                return;
            }

            // Saved stays false if the import dialog is cancelled, because the return skips the
            // line that sets it back to true.
            SaveStatus.Saved = false;
            SaveStatus.ScaleName = config.ScaleName;
            using (var form = new FormImportWeighings(weighings.Select(data => new Weighing(data)).ToList()))
            {
                if (form.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }

                Program.Database.SaveWeighingList(form.SelectedWeighingList);
            }

            SaveStatus.Saved = true;
        }

        private void ButtonWriteConfig_Click(object sender, EventArgs e)
        {
            if (!FormScaleWait.WaitTillFinishWork(ParentForm, () =>
                {
                    using (var bat = new Bat1Wrapper())
                    {
                        // Success is judged only by SaveDevice's result.
                        bat.WriteConfig(scaleConfig);
                        return bat.SaveDevice();
                    }
                }))
            {
                MessageBox.Show(Program.GetTopMostForm(), Resources.SCALE_NOT_CONNECTED, Program.ApplicationName);
            }
        }

        private void ButtonScaleName_Click(object sender, EventArgs e)
        {
            using (var form = new FormName(Resources.ScaleName, scaleConfig.ScaleName, true))
            {
                if (form.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }

                string name = form.EnteredName;
                if (!FormScaleWait.WaitTillFinishWork(ParentForm, () =>
                    {
                        using (var bat = new Bat1Wrapper())
                        {
                            return bat.SetScaleName(name);
                        }
                    }))
                {
                    MessageBox.Show(Program.GetTopMostForm(), Resources.SCALE_NOT_CONNECTED, Program.ApplicationName);
                    return;
                }

                // The local copy changes only after the scale accepts the name, so a failure
                // leaves the shown config as it was.
                scaleConfig.ScaleName = name;
            }
        }

        private void ButtonOpenConfig_Click(object sender, EventArgs e)
        {
            using (var form = new FormOpenScaleConfig())
            {
                if (form.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }

                string name = form.SelectedConfigName;
                // The template is looked up by name, then by id, and the label shows the
                // template's name.
                ShowConfig(Program.Database.LoadScaleConfig(Program.Database.GetPredefinedScaleConfigId(name)), name);
            }
        }

        private void ButtonSaveConfig_Click(object sender, EventArgs e)
        {
            using (var form = new FormName(Resources.SaveSettings, Resources.Name, labelConfigName.Text, false))
            {
                if (form.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }

                string name = form.EnteredName;
                // An existing template is deleted only after the user answers Yes. The old one is
                // removed before the new one is saved under the same name.
                if (Program.Database.ScaleConfigExists(name))
                {
                    if (MessageBox.Show(string.Format(Resources.ReplaceTemplate, name), Program.ApplicationName,
                            MessageBoxButtons.YesNo) != DialogResult.Yes)
                    {
                        return;
                    }

                    Program.Database.DeleteScaleConfig(name);
                }

                Program.Database.SaveScaleConfig(scaleConfig, name);
                // The next save proposes this name.
                labelConfigName.Text = name;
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

        private static Button NewButton(string name, string text, EventHandler click)
        {
            var button = new Button { AutoSize = true, Name = name, Text = text, UseVisualStyleBackColor = true };
            button.Click += click;
            return button;
        }

        private void InitializeComponent()
        {
            components = new Container();
            flowLayoutPanelButtons = new FlowLayoutPanel();
            buttonRead = NewButton("buttonRead", Resources.ReadScale, ButtonRead_Click);
            buttonWriteConfig = NewButton("buttonWriteConfig", Resources.WriteSettings, ButtonWriteConfig_Click);
            buttonScaleName = NewButton("buttonScaleName", Resources.ScaleName, ButtonScaleName_Click);
            buttonOpenConfig = NewButton("buttonOpenConfig", Resources.OpenSettings, ButtonOpenConfig_Click);
            buttonSaveConfig = NewButton("buttonSaveConfig", Resources.SaveSettings, ButtonSaveConfig_Click);
            labelConfigName = new Label();
            tabControlConfig = new TabControl();
            tabPageSaving = new TabPage();
            tabPageDisplay = new TabPage();
            flowLayoutPanelButtons.SuspendLayout();
            tabControlConfig.SuspendLayout();
            SuspendLayout();

            flowLayoutPanelButtons.AutoSize = true;
            flowLayoutPanelButtons.Controls.AddRange(new Control[]
                { buttonRead, buttonWriteConfig, buttonScaleName, buttonOpenConfig, buttonSaveConfig, labelConfigName });
            flowLayoutPanelButtons.Dock = DockStyle.Top;
            flowLayoutPanelButtons.Name = "flowLayoutPanelButtons";
            flowLayoutPanelButtons.Padding = new Padding(6);

            labelConfigName.Anchor = AnchorStyles.Left;
            labelConfigName.AutoSize = true;
            labelConfigName.Name = "labelConfigName";

            tabControlConfig.Controls.Add(tabPageSaving);
            tabControlConfig.Controls.Add(tabPageDisplay);
            tabControlConfig.Dock = DockStyle.Fill;
            tabControlConfig.Name = "tabControlConfig";

            tabPageSaving.AutoScroll = true;
            tabPageSaving.Name = "tabPageSaving";
            tabPageSaving.Text = Resources.NodeSaving;
            tabPageSaving.UseVisualStyleBackColor = true;

            tabPageDisplay.AutoScroll = true;
            tabPageDisplay.Name = "tabPageDisplay";
            tabPageDisplay.Text = Resources.Display;
            tabPageDisplay.UseVisualStyleBackColor = true;

            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tabControlConfig);
            Controls.Add(flowLayoutPanelButtons);
            Name = "UserControlScale";
            flowLayoutPanelButtons.ResumeLayout(false);
            flowLayoutPanelButtons.PerformLayout();
            tabControlConfig.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
