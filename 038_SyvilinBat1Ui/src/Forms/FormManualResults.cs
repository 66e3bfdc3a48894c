/*
 * Dialog around a UserControlManualResults for entering new manual weighing results or editing an
 * existing weighing. The first constructor passes in the caller's categories and fleshing scores.
 * The edit constructor passes one "DEFAULT" category and score "1", then loads the given Weighing
 * and relabels the save button. Saving is handed to the user control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Syvilin.Bat1.Library.Device.Extensions;
using Syvilin.Bat1.Library.Device.Models.Weighing;
using Syvilin.Bat1.Ui.Forms.UserControls;
using Syvilin.Bat1.Ui.Properties;
using WeighingCategory = Syvilin.Bat1.Models.WeighingCategory;

namespace Syvilin.Bat1.Ui.Forms
{
    public class FormManualResults : Form
    {
        private readonly Weighing editWeighing;

        private IContainer components;
        private UserControlManualResults userControlManualResults;
        private Button buttonCancel;
        private Button buttonSave;
        private FlowLayoutPanel flowLayoutPanel1;
        private TableLayoutPanel tableLayoutPanel1;
        private FlowLayoutPanel flowLayoutPanel2;

        /// <summary>
        /// Either null collection throws ArgumentNullException after InitializeComponent has run.
        /// An empty score collection gets "1" added to the caller's own collection, so it must
        /// accept Add.
        /// </summary>
        public FormManualResults(ICollection<WeighingCategory> categories, ICollection<string> fleshingScores)
        {
            InitializeComponent();

            if (categories == null)
            {
                throw new ArgumentNullException(nameof(categories));
            }

            if (fleshingScores == null)
            {
                throw new ArgumentNullException(nameof(fleshingScores));
            }

            userControlManualResults.SetCategories(categories);

            if (fleshingScores.Any() == false)
            {
                fleshingScores.Add("1");
            }

            userControlManualResults.SetFleshingScores(fleshingScores);
        }

        public FormManualResults(Weighing weighing)
            : this(
                new List<WeighingCategory> { new WeighingCategory { Name = "DEFAULT" } }, new List<string> { "1" })
        {
            editWeighing = weighing;
            userControlManualResults.LoadWeighing(weighing);

            buttonSave.Text = Resources.SAVE_CHANGES;
            AcceptButton = buttonSave;
        }

        /// <summary>
        /// Without editWeighing the dialog stays open after each save; only edit mode sets
        /// DialogResult.OK, which closes the form.
        /// </summary>
        private void ButtonSave_Click(object sender, EventArgs e)
        {
            userControlManualResults.Save();

            if (editWeighing != null)
            {
                DialogResult = DialogResult.OK;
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormManualResults));
            buttonCancel = new Button();
            buttonSave = new Button();
            flowLayoutPanel1 = new FlowLayoutPanel();
            tableLayoutPanel1 = new TableLayoutPanel();
            flowLayoutPanel2 = new FlowLayoutPanel();
            userControlManualResults = new UserControlManualResults();
            flowLayoutPanel1.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
            SuspendLayout();

            resources.ApplyResources(buttonCancel, "buttonCancel");
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Name = "buttonCancel";
            buttonCancel.UseVisualStyleBackColor = true;

            resources.ApplyResources(buttonSave, "buttonSave");
            buttonSave.FlatAppearance.BorderSize = 0;
            buttonSave.Name = "buttonSave";
            buttonSave.TabStop = false;
            buttonSave.UseVisualStyleBackColor = true;
            buttonSave.Click += ButtonSave_Click;

            resources.ApplyResources(flowLayoutPanel1, "flowLayoutPanel1");
            flowLayoutPanel1.Controls.Add(buttonCancel);
            flowLayoutPanel1.Controls.Add(buttonSave);
            flowLayoutPanel1.Name = "flowLayoutPanel1";

            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(userControlManualResults, 0, 0);
            tableLayoutPanel1.Controls.Add(flowLayoutPanel2, 0, 1);
            tableLayoutPanel1.Controls.Add(flowLayoutPanel1, 1, 1);
            tableLayoutPanel1.Name = "tableLayoutPanel1";

            resources.ApplyResources(flowLayoutPanel2, "flowLayoutPanel2");
            flowLayoutPanel2.Name = "flowLayoutPanel2";

            tableLayoutPanel1.SetColumnSpan(userControlManualResults, 2);
            resources.ApplyResources(userControlManualResults, "userControlManualResults");
            userControlManualResults.Name = "userControlManualResults";

            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = buttonCancel;
            Controls.Add(tableLayoutPanel1);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormManualResults";
            ShowIcon = false;
            ShowInTaskbar = false;
            flowLayoutPanel1.ResumeLayout(false);
            flowLayoutPanel1.PerformLayout();
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
