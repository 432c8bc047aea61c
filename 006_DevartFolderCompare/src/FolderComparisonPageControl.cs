/*
 * Provides the content-comparison options page. SetOptions must be called first. It clones the
 * given options, and the page's checkbox and radio-button handlers then edit only that copy.
 * GetOptions copies the edited comparison settings back into the caller's object through
 * AssignComparisonOptions, leaving the caller's other settings untouched.
 */
using System;
using System.ComponentModel;

namespace Devart.FolderCompare
{
	public class FolderComparisonPageControl : System.Windows.Forms.UserControl
	{
		private FolderCompareOptions folderCompareOptions;
		private IContainer components;
		private System.Windows.Forms.CheckBox cbCompareOnlyNamesAndSizes;
		private System.Windows.Forms.RadioButton rbBinary;
		private System.Windows.Forms.RadioButton rbRuleBased;
		private System.Windows.Forms.CheckBox cbIgnoreSpaces;
		private System.Windows.Forms.CheckBox cbIgnoreCase;
		private System.Windows.Forms.CheckBox cbIgnoreLineBreaks;

		public FolderComparisonPageControl()
		{
			InitializeComponent();
		}

		public void SetOptions(FolderCompareOptions folderCompareOptions)
		{
			// Cloning keeps the edits made on this page away from the caller's object until
			// GetOptions runs.
			this.folderCompareOptions = (FolderCompareOptions)folderCompareOptions.Clone();
			this.UpdateVisuals();
		}

		public void GetOptions(FolderCompareOptions folderCompareOptions)
		{
			folderCompareOptions.AssignComparisonOptions(this.folderCompareOptions);
		}
		
		public void UpdateVisuals()
		{
			// Changing Checked here fires the matching CheckedChanged handler, which writes the
			// value back to the copy. The options setters skip any value that is unchanged.
			this.cbCompareOnlyNamesAndSizes.Checked = !folderCompareOptions.CompareContentIfSizesAndDatesEqual;
			this.rbBinary.Checked = folderCompareOptions.CompareContentMode == CompareContentMode.Binary;
			this.rbRuleBased.Checked = folderCompareOptions.CompareContentMode == CompareContentMode.RulesBased;

			this.cbIgnoreCase.Checked = folderCompareOptions.CompareContentRulesBasedIgnoreCase;
			this.cbIgnoreSpaces.Checked = folderCompareOptions.CompareContentRulesBasedIgnoreSpaces;
			this.cbIgnoreLineBreaks.Checked = folderCompareOptions.CompareContentRulesBasedIgnoreLineBreaks;
		}

		private void cbCompareOnlyNamesAndSizes_CheckedChanged(object sender, EventArgs e)
		{
			// This box works in reverse: checked means CompareContentIfSizesAndDatesEqual is
			// false. For example, ticking it turns off content comparison when sizes and dates
			// match.
			folderCompareOptions.CompareContentIfSizesAndDatesEqual = !cbCompareOnlyNamesAndSizes.Checked;
		}

		private void rbBinary_CheckedChanged(object sender, EventArgs e)
		{
			// This handler runs both when the button is checked and when it is unchecked, and it
			// sets the three ignore boxes' Enabled in either case. rbRuleBased_CheckedChanged
			// below does the same.
			if (rbBinary.Checked)
				folderCompareOptions.CompareContentMode = CompareContentMode.Binary;

			cbIgnoreCase.Enabled = false;
			cbIgnoreSpaces.Enabled = false;
			cbIgnoreLineBreaks.Enabled = false;
		}

		private void rbRuleBased_CheckedChanged(object sender, EventArgs e)
		{
			if (rbRuleBased.Checked)
				folderCompareOptions.CompareContentMode = CompareContentMode.RulesBased;

			cbIgnoreCase.Enabled = true;
			cbIgnoreSpaces.Enabled = true;
			cbIgnoreLineBreaks.Enabled = true;
		}

		private void cbIgnoreSpaces_CheckedChanged(object sender, EventArgs e)
		{
			folderCompareOptions.CompareContentRulesBasedIgnoreSpaces = cbIgnoreSpaces.Checked;
		}

		private void cbIgnoreCase_CheckedChanged(object sender, EventArgs e)
		{
			folderCompareOptions.CompareContentRulesBasedIgnoreCase = cbIgnoreCase.Checked;
		}

		private void cbIgnoreLineBreaks_CheckedChanged(object sender, EventArgs e)
		{
			folderCompareOptions.CompareContentRulesBasedIgnoreLineBreaks = cbIgnoreLineBreaks.Checked;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates the six controls, indents the three ignore boxes at x = 19 below the radio
		/// buttons, and wires each CheckedChanged event to its handler. The control names, texts
		/// and font name come from StringResolver lookups.
		/// </summary>
		private void InitializeComponent()
		{
			this.cbCompareOnlyNamesAndSizes = new System.Windows.Forms.CheckBox();
			this.rbBinary = new System.Windows.Forms.RadioButton();
			this.rbRuleBased = new System.Windows.Forms.RadioButton();
			this.cbIgnoreSpaces = new System.Windows.Forms.CheckBox();
			this.cbIgnoreCase = new System.Windows.Forms.CheckBox();
			this.cbIgnoreLineBreaks = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// cbCompareOnlyNamesAndSizes
			// 
			this.cbCompareOnlyNamesAndSizes.AutoSize = true;
			this.cbCompareOnlyNamesAndSizes.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbCompareOnlyNamesAndSizes.Location = new System.Drawing.Point(3, 3);
			this.cbCompareOnlyNamesAndSizes.Name = StringResolver.LookupString(755388079);
			this.cbCompareOnlyNamesAndSizes.Size = new System.Drawing.Size(273, 18);
			this.cbCompareOnlyNamesAndSizes.TabIndex = 0;
			this.cbCompareOnlyNamesAndSizes.Text = StringResolver.LookupString(755388063);
			this.cbCompareOnlyNamesAndSizes.UseVisualStyleBackColor = true;
			this.cbCompareOnlyNamesAndSizes.CheckedChanged += new System.EventHandler(this.cbCompareOnlyNamesAndSizes_CheckedChanged);
			// 
			// rbBinary
			// 
			this.rbBinary.AutoSize = true;
			this.rbBinary.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbBinary.Location = new System.Drawing.Point(3, 27);
			this.rbBinary.Name = StringResolver.LookupString(755388228);
			this.rbBinary.Size = new System.Drawing.Size(118, 18);
			this.rbBinary.TabIndex = 1;
			this.rbBinary.TabStop = true;
			this.rbBinary.Text = StringResolver.LookupString(755388205);
			this.rbBinary.UseVisualStyleBackColor = true;
			this.rbBinary.CheckedChanged += new System.EventHandler(this.rbBinary_CheckedChanged);
			// 
			// rbRuleBased
			// 
			this.rbRuleBased.AutoSize = true;
			this.rbRuleBased.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbRuleBased.Location = new System.Drawing.Point(3, 50);
			this.rbRuleBased.Name = StringResolver.LookupString(755388170);
			this.rbRuleBased.Size = new System.Drawing.Size(151, 18);
			this.rbRuleBased.TabIndex = 2;
			this.rbRuleBased.TabStop = true;
			this.rbRuleBased.Text = StringResolver.LookupString(755388183);
			this.rbRuleBased.UseVisualStyleBackColor = true;
			this.rbRuleBased.CheckedChanged += new System.EventHandler(this.rbRuleBased_CheckedChanged);
			// 
			// cbIgnoreSpaces
			// 
			this.cbIgnoreSpaces.AutoSize = true;
			this.cbIgnoreSpaces.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbIgnoreSpaces.Location = new System.Drawing.Point(19, 96);
			this.cbIgnoreSpaces.Name = StringResolver.LookupString(755388406);
			this.cbIgnoreSpaces.Size = new System.Drawing.Size(126, 18);
			this.cbIgnoreSpaces.TabIndex = 4;
			this.cbIgnoreSpaces.Text = StringResolver.LookupString(755388376);
			this.cbIgnoreSpaces.UseVisualStyleBackColor = true;
			this.cbIgnoreSpaces.CheckedChanged += new System.EventHandler(this.cbIgnoreSpaces_CheckedChanged);
			// 
			// cbIgnoreCase
			// 
			this.cbIgnoreCase.AutoSize = true;
			this.cbIgnoreCase.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbIgnoreCase.Location = new System.Drawing.Point(19, 73);
			this.cbIgnoreCase.Name = StringResolver.LookupString(755388326);
			this.cbIgnoreCase.Size = new System.Drawing.Size(89, 18);
			this.cbIgnoreCase.TabIndex = 3;
			this.cbIgnoreCase.Text = StringResolver.LookupString(755388298);
			this.cbIgnoreCase.UseVisualStyleBackColor = true;
			this.cbIgnoreCase.CheckedChanged += new System.EventHandler(this.cbIgnoreCase_CheckedChanged);
			// 
			// cbIgnoreLineBreaks
			// 
			this.cbIgnoreLineBreaks.AutoSize = true;
			this.cbIgnoreLineBreaks.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbIgnoreLineBreaks.Location = new System.Drawing.Point(19, 119);
			this.cbIgnoreLineBreaks.Name = StringResolver.LookupString(755388313);
			this.cbIgnoreLineBreaks.Size = new System.Drawing.Size(118, 18);
			this.cbIgnoreLineBreaks.TabIndex = 5;
			this.cbIgnoreLineBreaks.Text = StringResolver.LookupString(755387495);
			this.cbIgnoreLineBreaks.UseVisualStyleBackColor = true;
			this.cbIgnoreLineBreaks.CheckedChanged += new System.EventHandler(this.cbIgnoreLineBreaks_CheckedChanged);
			// 
			// FolderComparisonPageControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.cbCompareOnlyNamesAndSizes);
			this.Controls.Add(this.rbBinary);
			this.Controls.Add(this.rbRuleBased);
			this.Controls.Add(this.cbIgnoreCase);
			this.Controls.Add(this.cbIgnoreSpaces);
			this.Controls.Add(this.cbIgnoreLineBreaks);
			this.Font = new System.Drawing.Font(StringResolver.LookupString(755387469), 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.Name = StringResolver.LookupString(755387486);
			this.Size = new System.Drawing.Size(443, 290);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
