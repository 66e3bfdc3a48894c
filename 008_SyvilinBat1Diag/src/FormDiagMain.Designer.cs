namespace Syvilin.Bat1.Diag
{
    partial class FormDiagMain
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.buttonUploadLogo = new System.Windows.Forms.Button();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.buttonUploadLogoAgain = new System.Windows.Forms.Button();
            this.buttonWriteDiagnostics = new System.Windows.Forms.Button();
            this.labelVersion = new System.Windows.Forms.Label();
            this.buttonWriteDemoData = new System.Windows.Forms.Button();
            this.buttonWriteLargeDemoData = new System.Windows.Forms.Button();
            this.buttonManyFiles = new System.Windows.Forms.Button();
            this.buttonOneBigFile = new System.Windows.Forms.Button();
            this.buttonLoadCsvAndWriteToScale = new System.Windows.Forms.Button();
            this.delimiterCombobox = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.cultureComboBox = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBoxFlags = new System.Windows.Forms.GroupBox();
            this.radioButtonFlagFleshingScore = new System.Windows.Forms.RadioButton();
            this.radioButtonFlagCategories = new System.Windows.Forms.RadioButton();
            this.radioButtonflagSex = new System.Windows.Forms.RadioButton();
            this.radioButtonFlagLOH = new System.Windows.Forms.RadioButton();
            this.radioButtonFlagLH = new System.Windows.Forms.RadioButton();
            this.radioButtonFlagNone = new System.Windows.Forms.RadioButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.buttonFormatFileSystem = new System.Windows.Forms.Button();
            this.groupBoxFlags.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonUploadLogo
            // 
            this.buttonUploadLogo.Location = new System.Drawing.Point(12, 37);
            this.buttonUploadLogo.Name = "buttonUploadLogo";
            this.buttonUploadLogo.Size = new System.Drawing.Size(135, 23);
            this.buttonUploadLogo.TabIndex = 0;
            this.buttonUploadLogo.Text = "Upload logo";
            this.buttonUploadLogo.UseVisualStyleBackColor = true;
            this.buttonUploadLogo.Click += new System.EventHandler(this.ButtonUploadLogo_Click);
            // 
            // openFileDialog
            // 
            this.openFileDialog.DefaultExt = "bmp";
            this.openFileDialog.Filter = "*.bmp|*.bmp";
            // 
            // buttonUploadLogoAgain
            // 
            this.buttonUploadLogoAgain.Enabled = false;
            this.buttonUploadLogoAgain.Location = new System.Drawing.Point(153, 37);
            this.buttonUploadLogoAgain.Name = "buttonUploadLogoAgain";
            this.buttonUploadLogoAgain.Size = new System.Drawing.Size(75, 23);
            this.buttonUploadLogoAgain.TabIndex = 1;
            this.buttonUploadLogoAgain.Text = "Again";
            this.buttonUploadLogoAgain.UseVisualStyleBackColor = true;
            this.buttonUploadLogoAgain.Click += new System.EventHandler(this.ButtonUploadLogoAgain_Click);
            // 
            // buttonWriteDiagnostics
            // 
            this.buttonWriteDiagnostics.Location = new System.Drawing.Point(12, 80);
            this.buttonWriteDiagnostics.Name = "buttonWriteDiagnostics";
            this.buttonWriteDiagnostics.Size = new System.Drawing.Size(216, 23);
            this.buttonWriteDiagnostics.TabIndex = 2;
            this.buttonWriteDiagnostics.Text = "Write diagnostics to scale";
            this.buttonWriteDiagnostics.UseVisualStyleBackColor = true;
            this.buttonWriteDiagnostics.Click += new System.EventHandler(this.ButtonWriteDiagnostics_Click);
            // 
            // labelVersion
            // 
            this.labelVersion.AutoSize = true;
            this.labelVersion.Location = new System.Drawing.Point(12, 9);
            this.labelVersion.Name = "labelVersion";
            this.labelVersion.Size = new System.Drawing.Size(64, 13);
            this.labelVersion.TabIndex = 3;
            this.labelVersion.Text = "labelVersion";
            // 
            // buttonWriteDemoData
            // 
            this.buttonWriteDemoData.Location = new System.Drawing.Point(6, 33);
            this.buttonWriteDemoData.Name = "buttonWriteDemoData";
            this.buttonWriteDemoData.Size = new System.Drawing.Size(216, 23);
            this.buttonWriteDemoData.TabIndex = 4;
            this.buttonWriteDemoData.Text = "Write demo data to scale";
            this.buttonWriteDemoData.UseVisualStyleBackColor = true;
            this.buttonWriteDemoData.Click += new System.EventHandler(this.ButtonWriteDemoData_Click);
            // 
            // buttonWriteLargeDemoData
            // 
            this.buttonWriteLargeDemoData.Location = new System.Drawing.Point(6, 62);
            this.buttonWriteLargeDemoData.Name = "buttonWriteLargeDemoData";
            this.buttonWriteLargeDemoData.Size = new System.Drawing.Size(216, 23);
            this.buttonWriteLargeDemoData.TabIndex = 5;
            this.buttonWriteLargeDemoData.Text = "Write large demo data to scale";
            this.buttonWriteLargeDemoData.UseVisualStyleBackColor = true;
            this.buttonWriteLargeDemoData.Click += new System.EventHandler(this.ButtonWriteLargeDemoData_Click);
            // 
            // buttonManyFiles
            // 
            this.buttonManyFiles.Location = new System.Drawing.Point(6, 91);
            this.buttonManyFiles.Name = "buttonManyFiles";
            this.buttonManyFiles.Size = new System.Drawing.Size(216, 23);
            this.buttonManyFiles.TabIndex = 6;
            this.buttonManyFiles.Text = "Write many files to the scale";
            this.buttonManyFiles.UseVisualStyleBackColor = true;
            this.buttonManyFiles.Click += new System.EventHandler(this.ButtonManyFiles_Click);
            // 
            // buttonOneBigFile
            // 
            this.buttonOneBigFile.Location = new System.Drawing.Point(6, 120);
            this.buttonOneBigFile.Name = "buttonOneBigFile";
            this.buttonOneBigFile.Size = new System.Drawing.Size(216, 23);
            this.buttonOneBigFile.TabIndex = 7;
            this.buttonOneBigFile.Text = "Write one big file to the scale";
            this.buttonOneBigFile.UseVisualStyleBackColor = true;
            this.buttonOneBigFile.Click += new System.EventHandler(this.ButtonOneBigFile_Click);
            // 
            // buttonLoadCsvAndWriteToScale
            // 
            this.buttonLoadCsvAndWriteToScale.Location = new System.Drawing.Point(6, 190);
            this.buttonLoadCsvAndWriteToScale.Name = "buttonLoadCsvAndWriteToScale";
            this.buttonLoadCsvAndWriteToScale.Size = new System.Drawing.Size(216, 23);
            this.buttonLoadCsvAndWriteToScale.TabIndex = 8;
            this.buttonLoadCsvAndWriteToScale.Text = "Load .csv and write to the scale";
            this.buttonLoadCsvAndWriteToScale.UseVisualStyleBackColor = true;
            this.buttonLoadCsvAndWriteToScale.Click += new System.EventHandler(this.ButtonLoadCsvAndWriteToScale_Click);
            // 
            // delimiterCombobox
            // 
            this.delimiterCombobox.FormattingEnabled = true;
            this.delimiterCombobox.Location = new System.Drawing.Point(79, 215);
            this.delimiterCombobox.Name = "delimiterCombobox";
            this.delimiterCombobox.Size = new System.Drawing.Size(143, 21);
            this.delimiterCombobox.TabIndex = 9;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 218);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(47, 13);
            this.label1.TabIndex = 11;
            this.label1.Text = "Delimiter";
            // 
            // cultureComboBox
            // 
            this.cultureComboBox.FormattingEnabled = true;
            this.cultureComboBox.Location = new System.Drawing.Point(79, 242);
            this.cultureComboBox.Name = "cultureComboBox";
            this.cultureComboBox.Size = new System.Drawing.Size(143, 21);
            this.cultureComboBox.TabIndex = 12;
            this.cultureComboBox.SelectedIndexChanged += new System.EventHandler(this.CultureComboBox_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(3, 245);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(70, 13);
            this.label2.TabIndex = 13;
            this.label2.Text = "File language";
            // 
            // groupBoxFlags
            // 
            this.groupBoxFlags.Controls.Add(this.radioButtonFlagFleshingScore);
            this.groupBoxFlags.Controls.Add(this.radioButtonFlagCategories);
            this.groupBoxFlags.Controls.Add(this.radioButtonflagSex);
            this.groupBoxFlags.Controls.Add(this.radioButtonFlagLOH);
            this.groupBoxFlags.Controls.Add(this.radioButtonFlagLH);
            this.groupBoxFlags.Controls.Add(this.radioButtonFlagNone);
            this.groupBoxFlags.Location = new System.Drawing.Point(228, 18);
            this.groupBoxFlags.Name = "groupBoxFlags";
            this.groupBoxFlags.Size = new System.Drawing.Size(147, 170);
            this.groupBoxFlags.TabIndex = 14;
            this.groupBoxFlags.TabStop = false;
            this.groupBoxFlags.Text = "Sorting Type";
            // 
            // radioButtonFlagFleshingScore
            // 
            this.radioButtonFlagFleshingScore.AutoSize = true;
            this.radioButtonFlagFleshingScore.Location = new System.Drawing.Point(26, 140);
            this.radioButtonFlagFleshingScore.Name = "radioButtonFlagFleshingScore";
            this.radioButtonFlagFleshingScore.Size = new System.Drawing.Size(95, 17);
            this.radioButtonFlagFleshingScore.TabIndex = 5;
            this.radioButtonFlagFleshingScore.TabStop = true;
            this.radioButtonFlagFleshingScore.Text = "Fleshing Score";
            this.radioButtonFlagFleshingScore.UseVisualStyleBackColor = true;
            // 
            // radioButtonFlagCategories
            // 
            this.radioButtonFlagCategories.AutoSize = true;
            this.radioButtonFlagCategories.Location = new System.Drawing.Point(26, 116);
            this.radioButtonFlagCategories.Name = "radioButtonFlagCategories";
            this.radioButtonFlagCategories.Size = new System.Drawing.Size(92, 17);
            this.radioButtonFlagCategories.TabIndex = 4;
            this.radioButtonFlagCategories.Text = "Categorization";
            this.radioButtonFlagCategories.UseVisualStyleBackColor = true;
            // 
            // radioButtonflagSex
            // 
            this.radioButtonflagSex.AutoSize = true;
            this.radioButtonflagSex.Location = new System.Drawing.Point(26, 92);
            this.radioButtonflagSex.Name = "radioButtonflagSex";
            this.radioButtonflagSex.Size = new System.Drawing.Size(87, 17);
            this.radioButtonflagSex.TabIndex = 3;
            this.radioButtonflagSex.Text = "Male/Female";
            this.radioButtonflagSex.UseVisualStyleBackColor = true;
            // 
            // radioButtonFlagLOH
            // 
            this.radioButtonFlagLOH.AutoSize = true;
            this.radioButtonFlagLOH.Location = new System.Drawing.Point(26, 68);
            this.radioButtonFlagLOH.Name = "radioButtonFlagLOH";
            this.radioButtonFlagLOH.Size = new System.Drawing.Size(104, 17);
            this.radioButtonFlagLOH.TabIndex = 2;
            this.radioButtonFlagLOH.Text = "Light/OK/Heavy";
            this.radioButtonFlagLOH.UseVisualStyleBackColor = true;
            // 
            // radioButtonFlagLH
            // 
            this.radioButtonFlagLH.AutoSize = true;
            this.radioButtonFlagLH.Location = new System.Drawing.Point(26, 44);
            this.radioButtonFlagLH.Name = "radioButtonFlagLH";
            this.radioButtonFlagLH.Size = new System.Drawing.Size(84, 17);
            this.radioButtonFlagLH.TabIndex = 1;
            this.radioButtonFlagLH.Text = "Light/Heavy";
            this.radioButtonFlagLH.UseVisualStyleBackColor = true;
            // 
            // radioButtonFlagNone
            // 
            this.radioButtonFlagNone.AutoSize = true;
            this.radioButtonFlagNone.Checked = true;
            this.radioButtonFlagNone.Location = new System.Drawing.Point(26, 20);
            this.radioButtonFlagNone.Name = "radioButtonFlagNone";
            this.radioButtonFlagNone.Size = new System.Drawing.Size(51, 17);
            this.radioButtonFlagNone.TabIndex = 0;
            this.radioButtonFlagNone.TabStop = true;
            this.radioButtonFlagNone.Text = "None";
            this.radioButtonFlagNone.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.buttonOneBigFile);
            this.groupBox1.Controls.Add(this.groupBoxFlags);
            this.groupBox1.Controls.Add(this.buttonWriteDemoData);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.buttonWriteLargeDemoData);
            this.groupBox1.Controls.Add(this.cultureComboBox);
            this.groupBox1.Controls.Add(this.buttonManyFiles);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.buttonLoadCsvAndWriteToScale);
            this.groupBox1.Controls.Add(this.delimiterCombobox);
            this.groupBox1.Location = new System.Drawing.Point(12, 151);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(388, 275);
            this.groupBox1.TabIndex = 15;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Demo data";
            // 
            // buttonFormatFileSystem
            // 
            this.buttonFormatFileSystem.Location = new System.Drawing.Point(12, 109);
            this.buttonFormatFileSystem.Name = "buttonFormatFileSystem";
            this.buttonFormatFileSystem.Size = new System.Drawing.Size(216, 23);
            this.buttonFormatFileSystem.TabIndex = 16;
            this.buttonFormatFileSystem.Text = "Format file system";
            this.buttonFormatFileSystem.UseVisualStyleBackColor = true;
            this.buttonFormatFileSystem.Click += new System.EventHandler(this.ButtonFormatFileSystem_Click);
            // 
            // FormDiagMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(414, 436);
            this.Controls.Add(this.buttonFormatFileSystem);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.labelVersion);
            this.Controls.Add(this.buttonWriteDiagnostics);
            this.Controls.Add(this.buttonUploadLogoAgain);
            this.Controls.Add(this.buttonUploadLogo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormDiagMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "BAT1 scale diagnostics";
            this.groupBoxFlags.ResumeLayout(false);
            this.groupBoxFlags.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button buttonUploadLogo;
        private System.Windows.Forms.OpenFileDialog openFileDialog;
        private System.Windows.Forms.Button buttonUploadLogoAgain;
        private System.Windows.Forms.Button buttonWriteDiagnostics;
        private System.Windows.Forms.Label labelVersion;
        private System.Windows.Forms.Button buttonWriteDemoData;
        private System.Windows.Forms.Button buttonWriteLargeDemoData;
        private System.Windows.Forms.Button buttonManyFiles;
        private System.Windows.Forms.Button buttonOneBigFile;
        private System.Windows.Forms.Button buttonLoadCsvAndWriteToScale;
        private System.Windows.Forms.ComboBox delimiterCombobox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox cultureComboBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.GroupBox groupBoxFlags;
        private System.Windows.Forms.RadioButton radioButtonflagSex;
        private System.Windows.Forms.RadioButton radioButtonFlagLOH;
        private System.Windows.Forms.RadioButton radioButtonFlagLH;
        private System.Windows.Forms.RadioButton radioButtonFlagNone;
        private System.Windows.Forms.RadioButton radioButtonFlagCategories;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton radioButtonFlagFleshingScore;
        private System.Windows.Forms.Button buttonFormatFileSystem;
    }
}
