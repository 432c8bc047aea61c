/*
 * A modal dialog that collects a destination folder and one of three structure copy modes. The
 * caller sets TargetFolder and CopyMode before showing it and reads them back afterwards. The
 * browse button seeds a FolderBrowserDialog from the typed path, or from its nearest existing
 * ancestor, and writes the chosen path back into the text box. Both the title-bar help button and
 * F1 open the same help topic.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Devart.Shell.Compare;

namespace Devart.FolderCompare
{

	public class FolderCopyDialog : Form
	{
		private IContainer components = null;
		private Label label1;
		private RadioButton radioRelative;
		private RadioButton radioBase;
		private RadioButton radioName;
		private Button cmdOK;
		private Button cmdCancel;
		private TextBox folderTargetTextBox;
		private Button btnCatalog;

		public FolderCopyDialog()
		{
			InitializeComponent();
		}

		public string TargetFolder
		{
			get { return folderTargetTextBox.Text; }
			set { folderTargetTextBox.Text = value; }
		}

		public StructureCopyMode CopyMode
		{
			get
			{
				// Base is tested before Relative; when neither is checked, the result is None,
				// which radioName stands for.
				if (radioBase.Checked)
					return StructureCopyMode.Base;
				else if (radioRelative.Checked)
					return StructureCopyMode.Relative;
				else
					return StructureCopyMode.None;
			}
			set
			{
				switch (value)
				{
				case StructureCopyMode.Relative:
					radioRelative.Checked = true;
					break;
				case StructureCopyMode.Base:
					radioBase.Checked = true;
					break;
				// None and any unlisted mode select radioName, matching the getter's fallback.
				default:
					radioName.Checked = true;
					break;
				}
			}
		}

		private void OnHelpButtonClicked(object sender, CancelEventArgs e)
		{
			ChmHelpProvider.ShowHelp(this, ChmHelpProvider.FolderCompare);
		}

		private void OnHelpRequested(object sender, HelpEventArgs hlpevent)
		{
			ChmHelpProvider.ShowHelp(this, ChmHelpProvider.FolderCompare);
		}

		private void btnCatalog_Click(object sender, EventArgs e)
		{
			string initialCatalog = TargetFolder;
			if (AskCatalog(ref initialCatalog))
				TargetFolder = initialCatalog;
		}

		private bool AskCatalog(ref string initialCatalog)
		{
			string rootPath = initialCatalog;
			// Walks up the path until a folder exists: C:\a\b\new with only C:\a present ends at
			// C:\a. An empty or malformed path makes GetParent throw, and at a root it returns
			// null so FullName throws. Either way the catch clears rootPath and the browser opens
			// without a preselection.
			while (!Directory.Exists(rootPath))
			{
				try
				{ rootPath = Directory.GetParent(rootPath).FullName; }
				catch
				{
					rootPath = String.Empty;
					break;
				}
			}
			using (FolderBrowserDialog dlg = new FolderBrowserDialog())
			{
				dlg.Description = @"Destination folder";
				if (!String.IsNullOrEmpty(rootPath))
				{
					dlg.SelectedPath = rootPath;
				}
				if (dlg.ShowDialog() == DialogResult.OK)
				{
					initialCatalog = dlg.SelectedPath;
					return true;
				}
			}

			return false;
		}

		private void folderTargetTextBox_TextChanged(object sender, EventArgs e)
		{
			cmdOK.Enabled = folderTargetTextBox.Text != null;
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.radioRelative = new System.Windows.Forms.RadioButton();
			this.radioBase = new System.Windows.Forms.RadioButton();
			this.radioName = new System.Windows.Forms.RadioButton();
			this.cmdOK = new System.Windows.Forms.Button();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.folderTargetTextBox = new System.Windows.Forms.TextBox();
			this.btnCatalog = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label1.Location = new System.Drawing.Point(12, 18);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(158, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Select Destination Directory:";
			// 
			// radioRelative
			// 
			this.radioRelative.AutoSize = true;
			this.radioRelative.Checked = true;
			this.radioRelative.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.radioRelative.Location = new System.Drawing.Point(12, 60);
			this.radioRelative.Name = "radioRelative";
			this.radioRelative.Size = new System.Drawing.Size(166, 18);
			this.radioRelative.TabIndex = 3;
			this.radioRelative.TabStop = true;
			this.radioRelative.Text = "Copy relative folder structure";
			this.radioRelative.UseVisualStyleBackColor = true;
			// 
			// radioBase
			// 
			this.radioBase.AutoSize = true;
			this.radioBase.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.radioBase.Location = new System.Drawing.Point(12, 82);
			this.radioBase.Name = "radioBase";
			this.radioBase.Size = new System.Drawing.Size(155, 18);
			this.radioBase.TabIndex = 4;
			this.radioBase.Text = "Copy base folder name";
			this.radioBase.UseVisualStyleBackColor = true;
			// 
			// radioName
			// 
			this.radioName.AutoSize = true;
			this.radioName.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.radioName.Location = new System.Drawing.Point(12, 106);
			this.radioName.Name = "radioName";
			this.radioName.Size = new System.Drawing.Size(163, 18);
			this.radioName.TabIndex = 5;
			this.radioName.Text = "Copy folder structure only";
			this.radioName.UseVisualStyleBackColor = true;
			// 
			// cmdOK
			// 
			this.cmdOK.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
			this.cmdOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.cmdOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.cmdOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cmdOK.Location = new System.Drawing.Point(210, 118);
			this.cmdOK.Name = "cmdOK";
			this.cmdOK.Size = new System.Drawing.Size(75, 23);
			this.cmdOK.TabIndex = 6;
			this.cmdOK.Text = "OK";
			this.cmdOK.UseVisualStyleBackColor = true;
			// 
			// cmdCancel
			// 
			this.cmdCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cmdCancel.Location = new System.Drawing.Point(291, 118);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size(75, 23);
			this.cmdCancel.TabIndex = 7;
			this.cmdCancel.Text = "&Cancel";
			this.cmdCancel.UseVisualStyleBackColor = true;
			// 
			// folderTargetTextBox
			// 
			this.folderTargetTextBox.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Append;
			this.folderTargetTextBox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.FileSystem;
			this.folderTargetTextBox.Location = new System.Drawing.Point(12, 34);
			this.folderTargetTextBox.Name = "folderTargetTextBox";
			this.folderTargetTextBox.Size = new System.Drawing.Size(325, 20);
			this.folderTargetTextBox.TabIndex = 1;
			this.folderTargetTextBox.TextChanged += new System.EventHandler(this.folderTargetTextBox_TextChanged);
			// 
			// btnCatalog
			// 
			this.btnCatalog.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCatalog.Location = new System.Drawing.Point(343, 33);
			this.btnCatalog.Name = "btnCatalog";
			this.btnCatalog.Size = new System.Drawing.Size(23, 22);
			this.btnCatalog.TabIndex = 2;
			this.btnCatalog.Text = "...";
			this.btnCatalog.UseVisualStyleBackColor = true;
			this.btnCatalog.Click += new System.EventHandler(this.btnCatalog_Click);
			// 
			// FolderCopyDialog
			// 
			this.AcceptButton = this.cmdOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new System.Drawing.Size(378, 153);
			this.Controls.Add(this.btnCatalog);
			this.Controls.Add(this.folderTargetTextBox);
			this.Controls.Add(this.cmdCancel);
			this.Controls.Add(this.cmdOK);
			this.Controls.Add(this.radioRelative);
			this.Controls.Add(this.radioName);
			this.Controls.Add(this.radioBase);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.HelpButton = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FolderCopyDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = @"Copy files to Folder";
			this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.OnHelpButtonClicked);
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.OnHelpRequested);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
