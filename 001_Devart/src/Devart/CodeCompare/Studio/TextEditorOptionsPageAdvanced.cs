/*
 * Options page for editor performance: two check boxes turn syntax highlighting and advanced
 * editing on or off, and two combo boxes set their file size limits. LoadToOptionsControl reads a
 * FileCompareOptionGroup into the controls and ApplyChanges writes them back, both mapping combo
 * indexes through numberFileSize. The selection handlers keep the advanced limit at or below the
 * highlighting limit, and SetEnableStates makes the advanced controls depend on the highlighting
 * check box.
 */
using System;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.IoC;

namespace Devart.CodeCompare.Studio
{
	public partial class TextEditorOptionsPageAdvanced : ShellOptionsPageBase
	{
		public TextEditorOptionsPageAdvanced(String optionsGroupId)
			: base(optionsGroupId)
		{
			InitializeComponent();
			// Both combos get the same labels, so index i in either one means numberFileSize[i].
			cbSyntaxHighlightMaxSize.Items.AddRange(textFileSize);
			cbAdvancedTextEditorFeatureMaxSize.Items.AddRange(textFileSize);
		}

		#region Load from/Save to option container overridable methods

		protected sealed override void LoadToOptionsControl(IOptionGroup optionGroup)
		{
			if (optionGroup is FileCompareOptionGroup)
			{
				chkEnableSyntaxHighlight.Checked = (bool)optionGroup.GetValue(ResourceStrings.LoadString(1148281798));
				// Array.IndexOf gives -1 for a stored size not in numberFileSize, which leaves the
				// combo with no selection.
				cbSyntaxHighlightMaxSize.SelectedIndex = Array.IndexOf(numberFileSize, ParseFileSizeLimit(optionGroup, ResourceStrings.LoadString(1148281826)));
				chkEnableAdvancedTextEditorFeatures.Checked = (bool)optionGroup.GetValue(ResourceStrings.LoadString(1148281758));
				cbAdvancedTextEditorFeatureMaxSize.SelectedIndex = Array.IndexOf(numberFileSize, ParseFileSizeLimit(optionGroup, ResourceStrings.LoadString(1148281767)));
			}

			// Called directly because setting Checked to its current value does not fire
			// CheckedChanged.
			SetEnableStates();
		}

		/// <summary>
		/// Option values are written before base.ApplyChanges runs.
		/// </summary>
		public override void ApplyChanges()
		{
			if (OptionGroup is FileCompareOptionGroup)
			{
				OptionGroup.SetValue(ResourceStrings.LoadString(1148281798), chkEnableSyntaxHighlight.Checked);
				OptionGroup.SetValue(ResourceStrings.LoadString(1148281826), numberFileSize[cbSyntaxHighlightMaxSize.SelectedIndex]);
				OptionGroup.SetValue(ResourceStrings.LoadString(1148281758), chkEnableAdvancedTextEditorFeatures.Checked);
				OptionGroup.SetValue(ResourceStrings.LoadString(1148281767), numberFileSize[cbAdvancedTextEditorFeatureMaxSize.SelectedIndex]);
			}

			base.ApplyChanges();
		}

		#endregion

		const int oneKb = 1024;
		const int oneMb = 1024 * 1024;
		/// <summary>
		/// Parallel to numberFileSize: each label describes the size at the same index.
		/// </summary>
		readonly string[] textFileSize = new string[]
			{
				ResourceStrings.LoadString(1148280301), 
				ResourceStrings.LoadString(1148280216), 
				ResourceStrings.LoadString(1148280197), 
				ResourceStrings.LoadString(1148280206),
				ResourceStrings.LoadString(1148280250), 
				ResourceStrings.LoadString(1148280230)
			};

		/// <summary>
		/// Ascending order is what lets the selection handlers compare indexes as sizes; 512 *
		/// oneKb is 524288, and int.MaxValue is the largest choice.
		/// </summary>
		readonly int[] numberFileSize = new int[] 
			{
				512 * oneKb,
				1 * oneMb,
				5 * oneMb,
				10 * oneMb,
				50 * oneMb,
				int.MaxValue
			};

		public override string HelpKeyword
		{
			get
			{
				return HelpKeywords.ShellHelpKey;
			}		
		}

		#region Event handling

		private void chkEnableSyntaxHighlight_CheckedChanged(object sender, EventArgs e)
		{
			SetEnableStates();
		}

		private void chkEnableAdvancedTextEditorFeatures_CheckedChanged(object sender, EventArgs e)
		{
			SetEnableStates();
		}
		#endregion

		private void cbSyntaxHighlightMaxSize_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Lowering the highlighting limit drags the advanced limit down with it: index 3 for
			// advanced and 1 for highlighting sets advanced to 1. The change fires the other
			// handler, whose test is then false, so it does not loop.
			if (cbSyntaxHighlightMaxSize.SelectedIndex < cbAdvancedTextEditorFeatureMaxSize.SelectedIndex)
			{
				cbAdvancedTextEditorFeatureMaxSize.SelectedIndex = cbSyntaxHighlightMaxSize.SelectedIndex;
			}
		}

		private void cbAdvancedTextEditorFeatureMaxSize_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Raising the advanced limit above the highlighting limit raises the highlighting
			// limit to match.
			if (cbAdvancedTextEditorFeatureMaxSize.SelectedIndex > cbSyntaxHighlightMaxSize.SelectedIndex)
			{
				cbSyntaxHighlightMaxSize.SelectedIndex = cbAdvancedTextEditorFeatureMaxSize.SelectedIndex;
			}
		}

		/// <summary>
		/// The advanced check box depends only on highlighting, while its combo needs both boxes
		/// checked.
		/// </summary>
		private void SetEnableStates()
		{
			cbSyntaxHighlightMaxSize.Enabled = chkEnableSyntaxHighlight.Checked;
			chkEnableAdvancedTextEditorFeatures.Enabled = chkEnableSyntaxHighlight.Checked;
			cbAdvancedTextEditorFeatureMaxSize.Enabled = chkEnableSyntaxHighlight.Checked && chkEnableAdvancedTextEditorFeatures.Checked;
		}

		/// <summary>
		/// Returns the stored limit, or the default when the stored value does not parse, or 0 when
		/// neither does.
		/// </summary>
		private int ParseFileSizeLimit(IOptionGroup optionGroup, string optionId)
		{
			int result;
			if (int.TryParse(optionGroup.GetValue(optionId).ToString(), out result))
				return result;
			int.TryParse(optionGroup.GetDefaultValue(optionId).ToString(), out result);
			return result;
		}
	}
}
