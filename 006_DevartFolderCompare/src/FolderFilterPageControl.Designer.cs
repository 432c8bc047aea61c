using System.Drawing;
using System.Windows.Forms;

namespace Devart.FolderCompare
{
	partial class FolderFilterPageControl
	{
		private System.ComponentModel.IContainer components = null;
		private CheckBox _compareAttributesCheckBox;
		private TextBox _filterIncludeEdit;
		private TextBox _filterExcludeEdit;
		private TextBox _excludeFolderEdit;
		private CheckBox _skipLargeFilesCheckBox;
		private NumericUpDown _fileSizeLimitMoreThenEdit;
		private ComboBox _filesBelowLargerCombo;
		private CheckBox _filterIncludeCheckBox;
		private CheckBox _filterExcludeCheckBox;
		private CheckBox _excludeFoldersCheckBox;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this._compareAttributesCheckBox = new System.Windows.Forms.CheckBox();
            this._filterIncludeEdit = new System.Windows.Forms.TextBox();
            this._filterExcludeEdit = new System.Windows.Forms.TextBox();
            this._excludeFolderEdit = new System.Windows.Forms.TextBox();
            this._skipLargeFilesCheckBox = new System.Windows.Forms.CheckBox();
            this._fileSizeLimitMoreThenEdit = new System.Windows.Forms.NumericUpDown();
            this._filesBelowLargerCombo = new System.Windows.Forms.ComboBox();
            this._filterIncludeCheckBox = new System.Windows.Forms.CheckBox();
            this._filterExcludeCheckBox = new System.Windows.Forms.CheckBox();
            this._excludeFoldersCheckBox = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this._fileSizeLimitMoreThenEdit)).BeginInit();
            this.SuspendLayout();
            // 
            // _compareAttributesCheckBox
            // 
            this._compareAttributesCheckBox.AutoSize = true;
            this._compareAttributesCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this._compareAttributesCheckBox.Location = new System.Drawing.Point(3, 3);
            this._compareAttributesCheckBox.Name = "_compareAttributesCheckBox";
            this._compareAttributesCheckBox.Size = new System.Drawing.Size(170, 18);
            this._compareAttributesCheckBox.TabIndex = 0;
            this._compareAttributesCheckBox.Text = "Also compare attributes";
            this._compareAttributesCheckBox.UseVisualStyleBackColor = true;
            this._compareAttributesCheckBox.CheckedChanged += new System.EventHandler(this._compareHiddenFilesCheckBox_CheckedChanged);
            // 
            // _filterIncludeEdit
            // 
            this._filterIncludeEdit.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this._filterIncludeEdit.Location = new System.Drawing.Point(3, 75);
            this._filterIncludeEdit.Name = "_filterIncludeEdit";
            this._filterIncludeEdit.Size = new System.Drawing.Size(428, 21);
            this._filterIncludeEdit.TabIndex = 5;
            this._filterIncludeEdit.TextChanged += new System.EventHandler(this._filterIncludeEdit_TextChanged);
            // 
            // _filterExcludeEdit
            // 
            this._filterExcludeEdit.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this._filterExcludeEdit.Location = new System.Drawing.Point(3, 123);
            this._filterExcludeEdit.Name = "_filterExcludeEdit";
            this._filterExcludeEdit.Size = new System.Drawing.Size(428, 21);
            this._filterExcludeEdit.TabIndex = 7;
            this._filterExcludeEdit.TextChanged += new System.EventHandler(this._filterExcludeEdit_TextChanged);
            // 
            // _excludeFolderEdit
            // 
            this._excludeFolderEdit.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this._excludeFolderEdit.Location = new System.Drawing.Point(3, 171);
            this._excludeFolderEdit.Name = "_excludeFolderEdit";
            this._excludeFolderEdit.Size = new System.Drawing.Size(428, 21);
            this._excludeFolderEdit.TabIndex = 9;
            this._excludeFolderEdit.TextChanged += new System.EventHandler(this._excludeFolderEdit_TextChanged);
            // 
            // _skipLargeFilesCheckBox
            // 
            this._skipLargeFilesCheckBox.AutoSize = true;
            this._skipLargeFilesCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this._skipLargeFilesCheckBox.Location = new System.Drawing.Point(3, 27);
            this._skipLargeFilesCheckBox.Name = "_skipLargeFilesCheckBox";
            this._skipLargeFilesCheckBox.Size = new System.Drawing.Size(153, 18);
            this._skipLargeFilesCheckBox.TabIndex = 1;
            this._skipLargeFilesCheckBox.Text = "Don\'t show files larger ";
            this._skipLargeFilesCheckBox.UseVisualStyleBackColor = true;
            this._skipLargeFilesCheckBox.CheckedChanged += new System.EventHandler(this._skipLargeFilesCheckBox_CheckedChanged);
            // 
            // _fileSizeLimitMoreThenEdit
            // 
            this._fileSizeLimitMoreThenEdit.Enabled = false;
            this._fileSizeLimitMoreThenEdit.Location = new System.Drawing.Point(162, 27);
            this._fileSizeLimitMoreThenEdit.Name = "_fileSizeLimitMoreThenEdit";
            this._fileSizeLimitMoreThenEdit.Size = new System.Drawing.Size(71, 21);
            this._fileSizeLimitMoreThenEdit.TabIndex = 2;
            // 
            // _filesBelowLargerCombo
            // 
            this._filesBelowLargerCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._filesBelowLargerCombo.Enabled = false;
            this._filesBelowLargerCombo.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this._filesBelowLargerCombo.FormattingEnabled = true;
            this._filesBelowLargerCombo.Items.AddRange(new object[] {
            "Byte(s)",
            "KiloBytes",
            "MegaBytes",
            "GigaBytes"});
            this._filesBelowLargerCombo.Location = new System.Drawing.Point(239, 27);
            this._filesBelowLargerCombo.Name = "_filesBelowLargerCombo";
            this._filesBelowLargerCombo.Size = new System.Drawing.Size(80, 21);
            this._filesBelowLargerCombo.TabIndex = 3;
            this._filesBelowLargerCombo.SelectedIndexChanged += new System.EventHandler(this._filesLargerThenMinimalSizeEditer_TextChanged);
            // 
            // _filterIncludeCheckBox
            // 
            this._filterIncludeCheckBox.AutoSize = true;
            this._filterIncludeCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this._filterIncludeCheckBox.Location = new System.Drawing.Point(3, 54);
            this._filterIncludeCheckBox.Name = "_filterIncludeCheckBox";
            this._filterIncludeCheckBox.Size = new System.Drawing.Size(199, 18);
            this._filterIncludeCheckBox.TabIndex = 4;
            this._filterIncludeCheckBox.Text = "Files which match these patterns:";
            this._filterIncludeCheckBox.UseVisualStyleBackColor = true;
            this._filterIncludeCheckBox.CheckedChanged += new System.EventHandler(this._filterIncludeCheckBox_CheckedChanged);
            // 
            // _filterExcludeCheckBox
            // 
            this._filterExcludeCheckBox.AutoSize = true;
            this._filterExcludeCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this._filterExcludeCheckBox.Location = new System.Drawing.Point(3, 102);
            this._filterExcludeCheckBox.Name = "_filterExcludeCheckBox";
            this._filterExcludeCheckBox.Size = new System.Drawing.Size(201, 18);
            this._filterExcludeCheckBox.TabIndex = 6;
            this._filterExcludeCheckBox.Text = "Exclude files that match patterns:";
            this._filterExcludeCheckBox.UseVisualStyleBackColor = true;
            this._filterExcludeCheckBox.CheckedChanged += new System.EventHandler(this._filterExcludeCheckBox_CheckedChanged);
            // 
            // _excludeFoldersCheckBox
            // 
            this._excludeFoldersCheckBox.AutoSize = true;
            this._excludeFoldersCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this._excludeFoldersCheckBox.Location = new System.Drawing.Point(3, 150);
            this._excludeFoldersCheckBox.Name = "_excludeFoldersCheckBox";
            this._excludeFoldersCheckBox.Size = new System.Drawing.Size(215, 18);
            this._excludeFoldersCheckBox.TabIndex = 8;
            this._excludeFoldersCheckBox.Text = "Exclude folders that match patterns:";
            this._excludeFoldersCheckBox.UseVisualStyleBackColor = true;
            this._excludeFoldersCheckBox.CheckedChanged += new System.EventHandler(this._excludeFoldersCheckBox_CheckedChanged);
            // 
            // FolderFilterPageControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this._compareAttributesCheckBox);
            this.Controls.Add(this._skipLargeFilesCheckBox);
            this.Controls.Add(this._fileSizeLimitMoreThenEdit);
            this.Controls.Add(this._filesBelowLargerCombo);
            this.Controls.Add(this._filterIncludeCheckBox);
            this.Controls.Add(this._filterIncludeEdit);
            this.Controls.Add(this._filterExcludeCheckBox);
            this.Controls.Add(this._filterExcludeEdit);
            this.Controls.Add(this._excludeFoldersCheckBox);
            this.Controls.Add(this._excludeFolderEdit);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.Name = "FolderFilterPageControl";
            this.Size = new System.Drawing.Size(443, 290);
            this.Load += new System.EventHandler(this.FolderFilterPageControl_Load);
            ((System.ComponentModel.ISupportInitialize)(this._fileSizeLimitMoreThenEdit)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
	}
}
