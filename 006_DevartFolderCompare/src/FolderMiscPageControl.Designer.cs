using System.Drawing;
using System.Windows.Forms;

namespace Devart.FolderCompare
{
	partial class FolderMiscPageControl
	{
		private System.ComponentModel.IContainer components = null;
		private CheckBox _showModifiedCheckBox;
		private CheckBox _expandModifiedCheckBox;
		private NumericUpDown _expamdModifiedToLavelMoreEdit;
		private Label _levelLabel;
		private CheckedListBox _columnsCheckedListBox;
		private Label label1;
		private CheckBox _hideEmptyFoldersCheckBox;
		private CheckBox _hideIdenticalFilesCheckBox;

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
			this._showModifiedCheckBox = new System.Windows.Forms.CheckBox();
			this._expandModifiedCheckBox = new System.Windows.Forms.CheckBox();
			this._expamdModifiedToLavelMoreEdit = new System.Windows.Forms.NumericUpDown();
			this._levelLabel = new System.Windows.Forms.Label();
			this._columnsCheckedListBox = new System.Windows.Forms.CheckedListBox();
			this.label1 = new System.Windows.Forms.Label();
			this._hideEmptyFoldersCheckBox = new System.Windows.Forms.CheckBox();
			this._hideIdenticalFilesCheckBox = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this._expamdModifiedToLavelMoreEdit)).BeginInit();
			this.SuspendLayout();
			// 
			// _showModifiedCheckBox
			// 
			this._showModifiedCheckBox.AutoSize = true;
			this._showModifiedCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this._showModifiedCheckBox.Location = new System.Drawing.Point(3, 3);
			this._showModifiedCheckBox.Name = "_showModifiedCheckBox";
			this._showModifiedCheckBox.Size = new System.Drawing.Size(215, 18);
			this._showModifiedCheckBox.TabIndex = 0;
			this._showModifiedCheckBox.Text = "Highlight &Modified When Collapsed";
			this._showModifiedCheckBox.UseVisualStyleBackColor = true;
			this._showModifiedCheckBox.CheckedChanged += new System.EventHandler(this._showModifiedCheckBox_CheckedChanged);
			// 
			// _expandModifiedCheckBox
			// 
			this._expandModifiedCheckBox.AutoSize = true;
			this._expandModifiedCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this._expandModifiedCheckBox.Location = new System.Drawing.Point(3, 27);
			this._expandModifiedCheckBox.Name = "_expandModifiedCheckBox";
			this._expandModifiedCheckBox.Size = new System.Drawing.Size(179, 18);
			this._expandModifiedCheckBox.TabIndex = 1;
			this._expandModifiedCheckBox.Text = "Expand All Modified Automatically";
			this._expandModifiedCheckBox.UseVisualStyleBackColor = true;
			this._expandModifiedCheckBox.CheckedChanged += new System.EventHandler(this._expandAutomaticalyCheckBox_CheckedChanged);
			// 
			// _expamdModifiedToLavelMoreEdit
			// 
			this._expamdModifiedToLavelMoreEdit.Location = new System.Drawing.Point(19, 51);
			this._expamdModifiedToLavelMoreEdit.Name = "_expamdModifiedToLavelMoreEdit";
			this._expamdModifiedToLavelMoreEdit.Size = new System.Drawing.Size(71, 21);
			this._expamdModifiedToLavelMoreEdit.TabIndex = 2;
			this._expamdModifiedToLavelMoreEdit.ValueChanged += new System.EventHandler(this._expamdModifiedToLavelMoreEdit_ValueChanged);
			// 
			// _levelLabel
			// 
			this._levelLabel.AutoSize = true;
			this._levelLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this._levelLabel.Location = new System.Drawing.Point(96, 55);
			this._levelLabel.Name = "_levelLabel";
			this._levelLabel.Size = new System.Drawing.Size(65, 13);
			this._levelLabel.TabIndex = 3;
			this._levelLabel.Text = "Expand Tree";
			// 
			// _columnsCheckedListBox
			// 
			this._columnsCheckedListBox.CheckOnClick = true;
			this._columnsCheckedListBox.FormattingEnabled = true;
			this._columnsCheckedListBox.Items.AddRange(new object[] {
            "Name",
            "Size",
            "Modified"});
			this._columnsCheckedListBox.Location = new System.Drawing.Point(6, 145);
			this._columnsCheckedListBox.Name = "_columnsCheckedListBox";
			this._columnsCheckedListBox.Size = new System.Drawing.Size(119, 52);
			this._columnsCheckedListBox.TabIndex = 7;
			this._columnsCheckedListBox.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this._columnsCheckedListBox_ItemCheck);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(3, 127);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(78, 13);
			this.label1.TabIndex = 6;
			this.label1.Text = "&Columns:";
			// 
			// _hideEmptyFoldersCheckBox
			// 
			this._hideEmptyFoldersCheckBox.AutoSize = true;
			this._hideEmptyFoldersCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this._hideEmptyFoldersCheckBox.Location = new System.Drawing.Point(3, 102);
			this._hideEmptyFoldersCheckBox.Name = "_hideEmptyFoldersCheckBox";
			this._hideEmptyFoldersCheckBox.Size = new System.Drawing.Size(222, 18);
			this._hideEmptyFoldersCheckBox.TabIndex = 5;
			this._hideEmptyFoldersCheckBox.Text = "&Hide Empty Folders at Startup";
			this._hideEmptyFoldersCheckBox.UseVisualStyleBackColor = true;
			this._hideEmptyFoldersCheckBox.CheckedChanged += new System.EventHandler(this._hideEmptyFoldersCheckBox_CheckedChanged);
			// 
			// _hideIdenticalFilesCheckBox
			// 
			this._hideIdenticalFilesCheckBox.AutoSize = true;
			this._hideIdenticalFilesCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this._hideIdenticalFilesCheckBox.Location = new System.Drawing.Point(3, 78);
			this._hideIdenticalFilesCheckBox.Name = "_hideIdenticalFilesCheckBox";
			this._hideIdenticalFilesCheckBox.Size = new System.Drawing.Size(117, 18);
			this._hideIdenticalFilesCheckBox.TabIndex = 4;
			this._hideIdenticalFilesCheckBox.Text = "Hide Identical Files";
			this._hideIdenticalFilesCheckBox.UseVisualStyleBackColor = true;
			this._hideIdenticalFilesCheckBox.CheckedChanged += new System.EventHandler(this._hideIdenticalFilesCheckBox_CheckedChanged);
			// 
			// FolderMiscPageControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this._showModifiedCheckBox);
			this.Controls.Add(this._expandModifiedCheckBox);
			this.Controls.Add(this._expamdModifiedToLavelMoreEdit);
			this.Controls.Add(this._levelLabel);
			this.Controls.Add(this._hideIdenticalFilesCheckBox);
			this.Controls.Add(this._hideEmptyFoldersCheckBox);
			this.Controls.Add(this.label1);
			this.Controls.Add(this._columnsCheckedListBox);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.Name = "FolderMiscPageControl";
			this.Size = new System.Drawing.Size(443, 290);
			this.Load += new System.EventHandler(this.FolderMiscPageControl_Load);
			((System.ComponentModel.ISupportInitialize)(this._expamdModifiedToLavelMoreEdit)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
