/*
 * A settings page for the display options of FolderCompareOptions, working on a private clone like
 * the filter page does. SetOptions clones and paints, handlers write each change into the clone,
 * and GetOptions copies the misc settings back. The _updatingFromCode flag stops the level and
 * column handlers from reacting while UpdateVisuals sets the controls.
 */
using System;
using System.Windows.Forms;

namespace Devart.FolderCompare
{
	public partial class FolderMiscPageControl : UserControl
	{
		FolderCompareOptions _options;
		private bool _updatingFromCode;

		public FolderMiscPageControl()
		{
			InitializeComponent();
		}

		public void SetOptions(FolderCompareOptions folderCompareOptions)
		{
			_options = (FolderCompareOptions)folderCompareOptions.Clone();
			UpdateVisuals();
		}

		public void GetOptions(FolderCompareOptions folderCompareOptions)
		{
			folderCompareOptions.AssignMiscOptions(_options);
		}

		public void UpdateVisuals()
		{
			_updatingFromCode = true;
			_showModifiedCheckBox.Checked = _options.HighlightModifiedWhenCollapsed;
			_expandModifiedCheckBox.Checked = _options.ExpandModifiedAutomatically;
			_hideIdenticalFilesCheckBox.Checked = _options.IsHideIdenticalFiles;
			_hideEmptyFoldersCheckBox.Checked = _options.IsHideEmptyFolders;
			_expamdModifiedToLavelMoreEdit.Enabled = _options.ExpandModifiedAutomatically;
			_expamdModifiedToLavelMoreEdit.Maximum = 15;
			_expamdModifiedToLavelMoreEdit.Minimum = 0;
			// The level box spans 0 to 15, and NumericUpDown throws when Value falls outside that
			// range. A stored level such as 20 is therefore reset to 0 in the clone before it is
			// shown.
			if (_options.ExpandModifiedToLevel < _expamdModifiedToLavelMoreEdit.Minimum || _options.ExpandModifiedToLevel > _expamdModifiedToLavelMoreEdit.Maximum)
				_options.ExpandModifiedToLevel = 0;
			_expamdModifiedToLavelMoreEdit.Value = _options.ExpandModifiedToLevel;

			// The Name column is held at Indeterminate so it shows as always on; only Size and
			// Modified map to options.
			_columnsCheckedListBox.SetItemCheckState(0, CheckState.Indeterminate);
			_columnsCheckedListBox.SetItemCheckState(1, _options.IsShowSizeColumn ? CheckState.Checked : CheckState.Unchecked);
			_columnsCheckedListBox.SetItemCheckState(2, _options.IsShowModifiedDateColumn ? CheckState.Checked : CheckState.Unchecked);

			_updatingFromCode = false;
		}

		private void _showModifiedCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			_options.HighlightModifiedWhenCollapsed = _showModifiedCheckBox.Checked;
		}

		private void _expandAutomaticalyCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			_options.ExpandModifiedAutomatically = _expandModifiedCheckBox.Checked;
			_expamdModifiedToLavelMoreEdit.Enabled = _expandModifiedCheckBox.Checked;
		}

		private void _expamdModifiedToLavelMoreEdit_ValueChanged(object sender, EventArgs e)
		{
			if (_updatingFromCode)
				return;
			_options.ExpandModifiedToLevel = (int)_expamdModifiedToLavelMoreEdit.Value;
		}

		private void _columnsCheckedListBox_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			if (_updatingFromCode)
				return;
			// Overwriting NewValue pins the Name item so a click cannot change its state.
			if (e.Index == 0)
				e.NewValue = CheckState.Indeterminate;
			else if (e.Index == 1)
				_options.IsShowSizeColumn = e.NewValue == CheckState.Checked;
			else if (e.Index == 2)
				_options.IsShowModifiedDateColumn = e.NewValue == CheckState.Checked;
		}

		private void _hideEmptyFoldersCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			_options.IsHideEmptyFolders = _hideEmptyFoldersCheckBox.Checked;
		}

		private void _hideIdenticalFilesCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			_options.IsHideIdenticalFiles = _hideIdenticalFilesCheckBox.Checked;
		}

		private void FolderMiscPageControl_Load(object sender, EventArgs e)
		{
			// Routing TextChanged to the value handler makes typed levels reach the options as the
			// text changes; the handler still reads the control's Value, not the text.
			_expamdModifiedToLavelMoreEdit.TextChanged += _expamdModifiedToLavelMoreEdit_ValueChanged;
		}
	}
}
