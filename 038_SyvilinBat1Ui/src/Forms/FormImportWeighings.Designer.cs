using System.Drawing;
using System.Windows.Forms;
#pragma warning disable CS1591 //Missing XML comment for publicly visible type or member

namespace Syvilin.Bat1.Ui.Forms {
	partial class FormImportWeighings {
		/// <summary>Required designer variable.</summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>Clean up any resources being used.</summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormImportWeighings));
			DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
			DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
			DataGridViewCellStyle dataGridViewCellStyle3 = new DataGridViewCellStyle();
			tableLayoutPanel1 = new TableLayoutPanel();
			buttonEdit = new Button();
			dataGridViewWeighings = new DataGridView();
			ColumnDateTime = new DataGridViewTextBoxColumn();
			ColumnFile = new DataGridViewTextBoxColumn();
			ColumnScale = new DataGridViewTextBoxColumn();
			label1 = new Label();
			flowLayoutPanel1 = new FlowLayoutPanel();
			buttonCancel = new Button();
			buttonSaveSelected = new Button();
			buttonSaveAll = new Button();
			tableLayoutPanel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)dataGridViewWeighings).BeginInit();
			flowLayoutPanel1.SuspendLayout();
			SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
			tableLayoutPanel1.Controls.Add(buttonEdit, 0, 2);
			tableLayoutPanel1.Controls.Add(dataGridViewWeighings, 0, 1);
			tableLayoutPanel1.Controls.Add(label1, 0, 0);
			tableLayoutPanel1.Controls.Add(flowLayoutPanel1, 1, 2);
			tableLayoutPanel1.Name = "tableLayoutPanel1";
			// 
			// buttonEdit
			// 
			resources.ApplyResources(buttonEdit, "buttonEdit");
			buttonEdit.Name = "buttonEdit";
			buttonEdit.UseVisualStyleBackColor = true;
			buttonEdit.Click += buttonEdit_Click;
			// 
			// dataGridViewWeighings
			// 
			resources.ApplyResources(dataGridViewWeighings, "dataGridViewWeighings");
			dataGridViewWeighings.AllowUserToAddRows = false;
			dataGridViewWeighings.AllowUserToDeleteRows = false;
			dataGridViewWeighings.AllowUserToResizeRows = false;
			dataGridViewWeighings.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
			dataGridViewWeighings.BackgroundColor = SystemColors.Window;
			dataGridViewWeighings.CellBorderStyle = DataGridViewCellBorderStyle.None;
			dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle1.BackColor = SystemColors.Control;
			dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 238);
			dataGridViewCellStyle1.ForeColor = SystemColors.WindowText;
			dataGridViewCellStyle1.SelectionBackColor = SystemColors.Highlight;
			dataGridViewCellStyle1.SelectionForeColor = SystemColors.HighlightText;
			dataGridViewCellStyle1.WrapMode = DataGridViewTriState.True;
			dataGridViewWeighings.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
			dataGridViewWeighings.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			dataGridViewWeighings.Columns.AddRange(new DataGridViewColumn[] { ColumnDateTime, ColumnFile, ColumnScale });
			tableLayoutPanel1.SetColumnSpan(dataGridViewWeighings, 2);
			dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle2.BackColor = SystemColors.Window;
			dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 238);
			dataGridViewCellStyle2.ForeColor = SystemColors.ControlText;
			dataGridViewCellStyle2.SelectionBackColor = SystemColors.Highlight;
			dataGridViewCellStyle2.SelectionForeColor = SystemColors.HighlightText;
			dataGridViewCellStyle2.WrapMode = DataGridViewTriState.False;
			dataGridViewWeighings.DefaultCellStyle = dataGridViewCellStyle2;
			dataGridViewWeighings.Name = "dataGridViewWeighings";
			dataGridViewWeighings.ReadOnly = true;
			dataGridViewCellStyle3.Alignment = DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle3.BackColor = SystemColors.Control;
			dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 238);
			dataGridViewCellStyle3.ForeColor = SystemColors.WindowText;
			dataGridViewCellStyle3.SelectionBackColor = SystemColors.Highlight;
			dataGridViewCellStyle3.SelectionForeColor = SystemColors.HighlightText;
			dataGridViewCellStyle3.WrapMode = DataGridViewTriState.True;
			dataGridViewWeighings.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
			dataGridViewWeighings.RowHeadersVisible = false;
			dataGridViewWeighings.RowTemplate.Height = 18;
			dataGridViewWeighings.RowTemplate.Resizable = DataGridViewTriState.False;
			dataGridViewWeighings.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			dataGridViewWeighings.StandardTab = true;
			dataGridViewWeighings.CellDoubleClick += dataGridViewWeighings_CellDoubleClick;
			// 
			// ColumnDateTime
			// 
			ColumnDateTime.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
			resources.ApplyResources(ColumnDateTime, "ColumnDateTime");
			ColumnDateTime.Name = "ColumnDateTime";
			ColumnDateTime.ReadOnly = true;
			ColumnDateTime.SortMode = DataGridViewColumnSortMode.NotSortable;
			// 
			// ColumnFile
			// 
			ColumnFile.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
			resources.ApplyResources(ColumnFile, "ColumnFile");
			ColumnFile.Name = "ColumnFile";
			ColumnFile.ReadOnly = true;
			ColumnFile.SortMode = DataGridViewColumnSortMode.NotSortable;
			// 
			// ColumnScale
			// 
			ColumnScale.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(ColumnScale, "ColumnScale");
			ColumnScale.Name = "ColumnScale";
			ColumnScale.ReadOnly = true;
			ColumnScale.SortMode = DataGridViewColumnSortMode.NotSortable;
			// 
			// label1
			// 
			resources.ApplyResources(label1, "label1");
			tableLayoutPanel1.SetColumnSpan(label1, 2);
			label1.Name = "label1";
			// 
			// flowLayoutPanel1
			// 
			resources.ApplyResources(flowLayoutPanel1, "flowLayoutPanel1");
			flowLayoutPanel1.Controls.Add(buttonCancel);
			flowLayoutPanel1.Controls.Add(buttonSaveSelected);
			flowLayoutPanel1.Controls.Add(buttonSaveAll);
			flowLayoutPanel1.Name = "flowLayoutPanel1";
			// 
			// buttonCancel
			// 
			resources.ApplyResources(buttonCancel, "buttonCancel");
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.Name = "buttonCancel";
			buttonCancel.UseVisualStyleBackColor = true;
			// 
			// buttonSaveSelected
			// 
			resources.ApplyResources(buttonSaveSelected, "buttonSaveSelected");
			buttonSaveSelected.Name = "buttonSaveSelected";
			buttonSaveSelected.UseVisualStyleBackColor = true;
			buttonSaveSelected.Click += buttonSaveSelected_Click;
			// 
			// buttonSaveAll
			// 
			resources.ApplyResources(buttonSaveAll, "buttonSaveAll");
			buttonSaveAll.Name = "buttonSaveAll";
			buttonSaveAll.UseVisualStyleBackColor = true;
			buttonSaveAll.Click += buttonSaveAll_Click;
			// 
			// FormImportWeighings
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = buttonCancel;
			Controls.Add(tableLayoutPanel1);
			MinimizeBox = false;
			Name = "FormImportWeighings";
			ShowIcon = false;
			ShowInTaskbar = false;
			SizeGripStyle = SizeGripStyle.Show;
			Shown += FormImportWeighings_Shown;
			tableLayoutPanel1.ResumeLayout(false);
			tableLayoutPanel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)dataGridViewWeighings).EndInit();
			flowLayoutPanel1.ResumeLayout(false);
			flowLayoutPanel1.PerformLayout();
			ResumeLayout(false);
		}

		#endregion

		private TableLayoutPanel tableLayoutPanel1;
		private Label label1;
		internal DataGridView dataGridViewWeighings;
		private FlowLayoutPanel flowLayoutPanel1;
		private Button buttonCancel;
		private Button buttonSaveSelected;
		private Button buttonSaveAll;
		private DataGridViewTextBoxColumn ColumnDateTime;
		private DataGridViewTextBoxColumn ColumnFile;
		private DataGridViewTextBoxColumn ColumnScale;
		private Button buttonEdit;
	}
}
#pragma warning restore CS1591 //Missing XML comment for publicly visible type or member
