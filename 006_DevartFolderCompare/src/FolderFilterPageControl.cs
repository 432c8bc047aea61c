/*
 * A settings page that edits the filter part of FolderCompareOptions on a private clone.
 * SetOptions copies the options in and paints the controls, each handler writes its change into
 * the clone, and GetOptions copies the filter settings back out. SetOptions therefore has to run
 * before any handler fires. The _updatingFromCode flag marks the painting pass so the size
 * handlers do not recompute the byte limit from half-updated controls.
 */
using System;
using System.Windows.Forms;

namespace Devart.FolderCompare
{
	public partial class FolderFilterPageControl : UserControl
	{
		FolderCompareOptions _options;
		private bool _updatingFromCode;

		public FolderFilterPageControl()
		{
			InitializeComponent();
		}

		public void SetOptions(FolderCompareOptions folderCompareOptions)
		{
			// Cloning keeps edits away from the caller's object until GetOptions is called.
			_options = (FolderCompareOptions)folderCompareOptions.Clone();
			UpdateVisuals();
		}

		public void GetOptions(FolderCompareOptions folderCompareOptions)
		{
			folderCompareOptions.AssignFilterOptions(_options);
		}

		public void UpdateVisuals()
		{
			_updatingFromCode = true;
			_compareAttributesCheckBox.Checked = _options.CompareSystemFiles || _options.CompareHiddenFiles;
			_skipLargeFilesCheckBox.Checked = _options.IsSkipFilesMoreThenBytes;
			_filesBelowLargerCombo.Enabled = _options.IsSkipFilesMoreThenBytes;
			// Setting SelectedIndex fires the unit handler; the flag makes it return early,
			// otherwise it would multiply the old numeric value by the new unit and overwrite the
			// stored limit.
			_filesBelowLargerCombo.SelectedIndex = _getIndex();

			// Raised before Value is assigned so a large byte count fits, since NumericUpDown
			// rejects values above Maximum.
			_fileSizeLimitMoreThenEdit.Maximum = long.MaxValue;
			_fileSizeLimitMoreThenEdit.Enabled = _options.IsSkipFilesMoreThenBytes;
			// Shows the limit in the chosen unit: 3145728 bytes with index 2 displays 3.
			_fileSizeLimitMoreThenEdit.Value = (decimal)(_options.SkippingFilesMoreThenBytes / Math.Pow(1024, _filesBelowLargerCombo.SelectedIndex));

			_filterIncludeCheckBox.Checked = _options.UseIncludeFileFilter;
			_filterIncludeEdit.Enabled = _options.UseIncludeFileFilter;
			_filterIncludeEdit.Text = _options.IncludeFileFilter;

			_filterExcludeCheckBox.Checked = _options.UseExcludeFileFilter;
			_filterExcludeEdit.Enabled = _options.UseExcludeFileFilter;
			_filterExcludeEdit.Text = _options.ExcludeFileFilter;

			_excludeFoldersCheckBox.Checked = _options.UseExcludeFolderFilter;
			_excludeFolderEdit.Enabled = _options.UseExcludeFolderFilter;
			_excludeFolderEdit.Text = _options.ExcludeFolderFilter;
			_updatingFromCode = false;
		}

		/// <summary>
		/// Picks the largest unit in which the limit is a whole number by returning one index below
		/// the first power of 1024 that does not divide it. For 3145728, the divisors 1, 1024 and
		/// 1048576 divide but 1073741824 does not, giving 2 (MegaBytes); for 1536, 1024 fails and
		/// the result is 0. A limit of 0 is divisible by every power, so the loop finishes and 0 is
		/// returned.
		/// </summary>
		private int _getIndex()
		{
			for (int i = 0; i <= _filesBelowLargerCombo.Items.Count; i++)
			{
				long p = (long)Math.Pow(1024, i);
				if (_options.SkippingFilesMoreThenBytes % p != 0)
					return (i == 0) ? 0 : i - 1;
			}
			return 0;
		}

		private void _compareHiddenFilesCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			_options.CompareSystemFiles = _compareAttributesCheckBox.Checked;
			_options.CompareHiddenFiles = _compareAttributesCheckBox.Checked;
		}

		private void _skipLargeFilesCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			_options.IsSkipFilesMoreThenBytes = _skipLargeFilesCheckBox.Checked;
			_fileSizeLimitMoreThenEdit.Enabled = _skipLargeFilesCheckBox.Checked;
			_filesBelowLargerCombo.Enabled = _skipLargeFilesCheckBox.Checked;
		}

		private void _filesLargerThenMinimalSizeEditer_TextChanged(object sender, EventArgs e)
		{
			if (_updatingFromCode)
				return;
			// Converts the shown value back to bytes: 3 with index 2 gives 3 * 1048576 = 3145728.
			_options.SkippingFilesMoreThenBytes = (long)((double)_fileSizeLimitMoreThenEdit.Value * Math.Pow(1024, _filesBelowLargerCombo.SelectedIndex));
		}

		private void _filterIncludeEdit_TextChanged(object sender, EventArgs e)
		{
			_options.IncludeFileFilter = _filterIncludeEdit.Text;
		}

		private void _filterExcludeEdit_TextChanged(object sender, EventArgs e)
		{
			_options.ExcludeFileFilter = _filterExcludeEdit.Text;
		}

		private void _excludeFolderEdit_TextChanged(object sender, EventArgs e)
		{
			_options.ExcludeFolderFilter = _excludeFolderEdit.Text;
		}

		private void _filterIncludeCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			_options.UseIncludeFileFilter = _filterIncludeCheckBox.Checked;
			_filterIncludeEdit.Enabled = _filterIncludeCheckBox.Checked;
		}

		private void _filterExcludeCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			_options.UseExcludeFileFilter = _filterExcludeCheckBox.Checked;
			_filterExcludeEdit.Enabled = _filterExcludeCheckBox.Checked;
		}

		private void _excludeFoldersCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			_options.UseExcludeFolderFilter = _excludeFoldersCheckBox.Checked;
			_excludeFolderEdit.Enabled = _excludeFoldersCheckBox.Checked;
		}

		private void FolderFilterPageControl_Load(object sender, EventArgs e)
		{
			// Hooked here rather than in the designer; every change to the number's text
			// recomputes the limit the same way a unit change does.
			_fileSizeLimitMoreThenEdit.TextChanged += delegate
			{
				if (_updatingFromCode)
					return;
				_options.SkippingFilesMoreThenBytes = (long)((double)_fileSizeLimitMoreThenEdit.Value * Math.Pow(1024, _filesBelowLargerCombo.SelectedIndex));
			};
		}
	}
}
