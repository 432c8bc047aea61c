using System;
using System.Drawing;
using System.Windows.Forms;
using Devart.Shell.Controls;

namespace Devart.CodeCompare.Studio
{
	partial class TextEditorOptionsPageAdvanced
	{
		private System.ComponentModel.IContainer components;
		private CheckBox chkEnableSyntaxHighlight;
		private Label lbSyntaxHighlightMaxSize;
		private ComboBox cbSyntaxHighlightMaxSize;
		private CheckBox chkEnableAdvancedTextEditorFeatures;
		private ComboBox cbAdvancedTextEditorFeatureMaxSize;
		private Label lbAdvancedTextEditorFeatureMaxSize;
		private Label lbEditorPerformance;
		private LineControl lbEditorPerformanceLine;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			chkEnableSyntaxHighlight = new CheckBox();
			lbSyntaxHighlightMaxSize = new Label();
			cbSyntaxHighlightMaxSize = new ComboBox();
			chkEnableAdvancedTextEditorFeatures = new CheckBox();
			cbAdvancedTextEditorFeatureMaxSize = new ComboBox();
			lbAdvancedTextEditorFeatureMaxSize = new Label();
			lbEditorPerformance = new Label();
			lbEditorPerformanceLine = new LineControl();
			SuspendLayout();
			// 
			// chkEnableSyntaxHighlight
			// 
			chkEnableSyntaxHighlight.AutoSize = true;
			chkEnableSyntaxHighlight.FlatStyle = FlatStyle.System;
			chkEnableSyntaxHighlight.Location = new Point(16, 16);
			chkEnableSyntaxHighlight.Name = ResourceStrings.LoadString(1148280150);
			chkEnableSyntaxHighlight.Size = new Size(140, 18);
			chkEnableSyntaxHighlight.TabIndex = 2;
			chkEnableSyntaxHighlight.Text = ResourceStrings.LoadString(1148280183);
			chkEnableSyntaxHighlight.UseVisualStyleBackColor = true;
			chkEnableSyntaxHighlight.CheckedChanged += new EventHandler(chkEnableSyntaxHighlight_CheckedChanged);
			// 
			// lbSyntaxHighlightMaxSize
			// 
			lbSyntaxHighlightMaxSize.AutoSize = true;
			lbSyntaxHighlightMaxSize.FlatStyle = FlatStyle.System;
			lbSyntaxHighlightMaxSize.Location = new Point(24, 37);
			lbSyntaxHighlightMaxSize.Name = ResourceStrings.LoadString(1148280084);
			lbSyntaxHighlightMaxSize.Size = new Size(130, 13);
			lbSyntaxHighlightMaxSize.TabIndex = 3;
			lbSyntaxHighlightMaxSize.Text = ResourceStrings.LoadString(1148280117);
			// 
			// cbSyntaxHighlightMaxSize
			// 
			cbSyntaxHighlightMaxSize.DropDownStyle = ComboBoxStyle.DropDownList;
			cbSyntaxHighlightMaxSize.FlatStyle = FlatStyle.System;
			cbSyntaxHighlightMaxSize.FormattingEnabled = true;
			cbSyntaxHighlightMaxSize.Location = new Point(140, 34);
			cbSyntaxHighlightMaxSize.Name = ResourceStrings.LoadString(1148280107);
			cbSyntaxHighlightMaxSize.Size = new Size(76, 21);
			cbSyntaxHighlightMaxSize.TabIndex = 4;
			cbSyntaxHighlightMaxSize.SelectedIndexChanged += new EventHandler(cbSyntaxHighlightMaxSize_SelectedIndexChanged);
			// 
			// chkEnableAdvancedTextEditorFeatures
			// 
			chkEnableAdvancedTextEditorFeatures.AutoSize = true;
			chkEnableAdvancedTextEditorFeatures.FlatStyle = FlatStyle.System;
			chkEnableAdvancedTextEditorFeatures.Location = new Point(16, 61);
			chkEnableAdvancedTextEditorFeatures.Name = ResourceStrings.LoadString(1148280008);
			chkEnableAdvancedTextEditorFeatures.Size = new Size(264, 18);
			chkEnableAdvancedTextEditorFeatures.TabIndex = 5;
			chkEnableAdvancedTextEditorFeatures.Text = ResourceStrings.LoadString(1148279954);
			chkEnableAdvancedTextEditorFeatures.UseVisualStyleBackColor = true;
			chkEnableAdvancedTextEditorFeatures.CheckedChanged += new EventHandler(chkEnableAdvancedTextEditorFeatures_CheckedChanged);
			// 
			// cbAdvancedTextEditorFeatureMaxSize
			// 
			cbAdvancedTextEditorFeatureMaxSize.DropDownStyle = ComboBoxStyle.DropDownList;
			cbAdvancedTextEditorFeatureMaxSize.FlatStyle = FlatStyle.System;
			cbAdvancedTextEditorFeatureMaxSize.FormattingEnabled = true;
			cbAdvancedTextEditorFeatureMaxSize.Location = new Point(140, 79);
			cbAdvancedTextEditorFeatureMaxSize.Name = ResourceStrings.LoadString(1148279978);
			cbAdvancedTextEditorFeatureMaxSize.Size = new Size(76, 21);
			cbAdvancedTextEditorFeatureMaxSize.TabIndex = 7;
			cbAdvancedTextEditorFeatureMaxSize.SelectedIndexChanged += new EventHandler(cbAdvancedTextEditorFeatureMaxSize_SelectedIndexChanged);
			// 
			// lbAdvancedTextEditorFeatureMaxSize
			// 
			lbAdvancedTextEditorFeatureMaxSize.AutoSize = true;
			lbAdvancedTextEditorFeatureMaxSize.FlatStyle = FlatStyle.System;
			lbAdvancedTextEditorFeatureMaxSize.Location = new Point(24, 82);
			lbAdvancedTextEditorFeatureMaxSize.Name = ResourceStrings.LoadString(1148279925);
			lbAdvancedTextEditorFeatureMaxSize.Size = new Size(130, 13);
			lbAdvancedTextEditorFeatureMaxSize.TabIndex = 6;
			lbAdvancedTextEditorFeatureMaxSize.Text = ResourceStrings.LoadString(1148279836);
			// 
			// lbEditorPerformance
			// 
			lbEditorPerformance.AutoSize = true;
			lbEditorPerformance.Location = new Point(8, 0);
			lbEditorPerformance.Name = ResourceStrings.LoadString(1148279858);
			lbEditorPerformance.Size = new Size(96, 13);
			lbEditorPerformance.TabIndex = 0;
			lbEditorPerformance.Text = ResourceStrings.LoadString(1148279852);
			// 
			// lbEditorPerformanceLine
			// 
			lbEditorPerformanceLine.Location = new Point(10, 6);
			lbEditorPerformanceLine.Name = ResourceStrings.LoadString(1148280775);
			lbEditorPerformanceLine.Size = new Size(421, 2);
			lbEditorPerformanceLine.Vertical = false;
			// 
			// TextEditorOptionsPageAdvanced
			// 
			Controls.Add(lbEditorPerformance);
			Controls.Add(lbEditorPerformanceLine);
			Controls.Add(cbAdvancedTextEditorFeatureMaxSize);
			Controls.Add(lbAdvancedTextEditorFeatureMaxSize);
			Controls.Add(chkEnableAdvancedTextEditorFeatures);
			Controls.Add(cbSyntaxHighlightMaxSize);
			Controls.Add(lbSyntaxHighlightMaxSize);
			Controls.Add(chkEnableSyntaxHighlight);
			Name = ResourceStrings.LoadString(1148280805);
			Size = new Size(434, 313);
			ResumeLayout(false);
			PerformLayout();
		}

		#endregion
	}
}
