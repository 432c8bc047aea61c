/*
 * Holds the folder-comparison settings as properties that report their changes, on top of
 * CompareOptionsBase. Every setter stores a value only when it differs from the current one. It
 * then calls the inherited OnOptionChanged with ComparisonCriticalCategory, with
 * VisualTreeCriticalCategory, or with no category, so listeners can tell what kind of change
 * happened. The three Assign* methods each copy one group of properties from another instance
 * inside a BeginUpdate/EndUpdate pair. AssignInternal chains all three after the base copy.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using Devart.Shell.Compare;

namespace Devart.FolderCompare
{
	[SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
	public class FolderCompareOptions : CompareOptionsBase
	{
		/// <summary>
		/// Category tokens are told apart by object identity, and each is a distinct plain object.
		/// This one goes with every filter and content-comparison setter, and also with
		/// IsHideEmptyFolders.
		/// </summary>
		public static readonly object ComparisonCriticalCategory = new object();
		/// <summary>
		/// Only IsHideIdenticalFiles sends this category. Display toggles such as the column flags
		/// call OnOptionChanged with no category at all.
		/// </summary>
		public static readonly object VisualTreeCriticalCategory = new object();
		
		private bool compareSystemFiles;
		private bool compareHiddenFiles;        
		private bool hideIdenticalFiles;
		private bool hideEmptyFolders;
		
		private bool isSkipFilesMoreThenBytes;
		/// <summary>
		/// The default is 1048576*10 = 10,485,760 bytes. The paired flag isSkipFilesMoreThenBytes
		/// starts false.
		/// </summary>
		private long skippingFilesMoreThenBytes = 1048576*10;

		private bool useIncludeFileFilter = true;
		/// <summary>
		/// The include filter defaults to "*.*", and the two exclusion lists below hold
		/// semicolon-separated patterns. All three Use* flags start true.
		/// </summary>
		private string includeFileFilter = "*.*";

		private bool useExcludeFileFilter = true;
		private string excudeFileFilter = "*.tmp;*.bak";

		private bool useExcludeFolderFilter = true;
		private string excludeFolderFilter = "_ReSharper*;CVS;.svn;obj";

		private bool compareContentIfSizesAndDatesEqual = true;
		/// <summary>
		/// Content comparison starts in Binary mode, and the three RulesBased ignore flags start
		/// false.
		/// </summary>
		private  CompareContentMode compareContentMode = CompareContentMode.Binary;
		private bool compareContentRulesBasedIgnoreCase;
		private bool compareContentRulesBasedIgnoreSpaces;
		private bool compareContentRulesBasedIgnoreLineBreaks;
		
		private bool highlightModifiedWhenCollapsed = true;
		private bool expandModifiedAutomatically = true;
		/// <summary>
		/// Starts at zero, like the two column flags below, because int and bool fields begin at
		/// their default values.
		/// </summary>
		private int expandModifiedToLevel;

		private bool isShowSizeColumn;
		private bool isShowModifiedDateColumn;

		public FolderCompareOptions()
		{
		}

		public bool CompareSystemFiles
		{
			get { return compareSystemFiles; }
			set
			{
				// Comparing before assigning means that setting the same value again raises no
				// notification. Every setter in this class uses the same guard.
				if (compareSystemFiles != value)
				{
					compareSystemFiles = value;
					OnOptionChanged(ComparisonCriticalCategory);
				}
			}
		}

		public bool CompareHiddenFiles
		{
			get { return compareHiddenFiles; }
			set
			{
				if (compareHiddenFiles != value)
				{
					compareHiddenFiles = value;
					OnOptionChanged(ComparisonCriticalCategory);
				}
			}
		}

		public bool IsSkipFilesMoreThenBytes
		{
			get { return isSkipFilesMoreThenBytes; }
			set
			{
				if (isSkipFilesMoreThenBytes != value)
				{
					isSkipFilesMoreThenBytes = value;
					OnOptionChanged(ComparisonCriticalCategory);
				}
			}
		}

		public long SkippingFilesMoreThenBytes
		{
			get { return skippingFilesMoreThenBytes; }
			set
			{
				if (skippingFilesMoreThenBytes != value)
				{
					skippingFilesMoreThenBytes = value;
					OnOptionChanged(ComparisonCriticalCategory);
				}
			}
		}

		public bool UseIncludeFileFilter
		{
			get { return useIncludeFileFilter; }
			set
			{
				if (useIncludeFileFilter != value)
				{
					useIncludeFileFilter = value;
					OnOptionChanged(ComparisonCriticalCategory);
				}
			}
		}

		public string IncludeFileFilter
		{
			get { return includeFileFilter; }
			set
			{
				// In C#, string != compares contents, so assigning an equal string built elsewhere
				// raises nothing. Null and "" count as different values.
				if (includeFileFilter != value)
				{
					includeFileFilter = value;
					OnOptionChanged(ComparisonCriticalCategory);
				}
			}
		}

		public bool UseExcludeFileFilter
		{
			get { return useExcludeFileFilter; }
			set
			{
				if (useExcludeFileFilter != value)
				{
					useExcludeFileFilter = value;
					OnOptionChanged(ComparisonCriticalCategory);
				}
			}
		}

		public string ExcludeFileFilter
		{
			get { return excudeFileFilter; }
			set
			{
				if (excudeFileFilter != value)
				{
					excudeFileFilter = value;
					OnOptionChanged(ComparisonCriticalCategory);
				}
			}
		}

		public bool UseExcludeFolderFilter
		{
			get { return useExcludeFolderFilter; }
			set
			{
				if (useExcludeFolderFilter != value)
				{
					useExcludeFolderFilter = value;
					OnOptionChanged(ComparisonCriticalCategory);
				}
			}
		}

		public string ExcludeFolderFilter
		{
			get { return excludeFolderFilter; }
			set
			{
				if (excludeFolderFilter != value)
				{
					excludeFolderFilter = value;
					OnOptionChanged(ComparisonCriticalCategory);
				}
			}
		}


		public bool CompareContentIfSizesAndDatesEqual
		{
			get { return compareContentIfSizesAndDatesEqual; }
			set
			{
				if (compareContentIfSizesAndDatesEqual != value)
				{
					compareContentIfSizesAndDatesEqual = value;
					OnOptionChanged(ComparisonCriticalCategory);
				}
			}
		}

		public CompareContentMode CompareContentMode
		{
			get { return compareContentMode; }
			set
			{
				if (compareContentMode != value)
				{
					compareContentMode = value;
					OnOptionChanged(ComparisonCriticalCategory);
				}
			}
		}

		public bool CompareContentRulesBasedIgnoreCase
		{
			get { return compareContentRulesBasedIgnoreCase; }
			set
			{
				if (compareContentRulesBasedIgnoreCase != value)
				{
					compareContentRulesBasedIgnoreCase = value;
					OnOptionChanged(ComparisonCriticalCategory);
				}
			}
		}

		public bool CompareContentRulesBasedIgnoreSpaces
		{
			get { return compareContentRulesBasedIgnoreSpaces; }
			set
			{
				if (compareContentRulesBasedIgnoreSpaces != value)
				{
					compareContentRulesBasedIgnoreSpaces = value;
					OnOptionChanged(ComparisonCriticalCategory);
				}
			}
		}

		public bool CompareContentRulesBasedIgnoreLineBreaks
		{
			get { return compareContentRulesBasedIgnoreLineBreaks; }
			set
			{
				if (compareContentRulesBasedIgnoreLineBreaks != value)
				{
					compareContentRulesBasedIgnoreLineBreaks = value;
					OnOptionChanged(ComparisonCriticalCategory);
				}
			}
		}


		public bool HighlightModifiedWhenCollapsed
		{
			get { return highlightModifiedWhenCollapsed; }
			set
			{
				if (highlightModifiedWhenCollapsed != value)
				{
					highlightModifiedWhenCollapsed = value;
					OnOptionChanged();
				}
			}
		}

		public bool ExpandModifiedAutomatically
		{
			get { return expandModifiedAutomatically; }
			set
			{
				if (expandModifiedAutomatically != value)
				{
					expandModifiedAutomatically = value;
					OnOptionChanged();
				}
			}
		}

		public int ExpandModifiedToLevel
		{
			get { return expandModifiedToLevel; }
			set
			{
				if (expandModifiedToLevel != value)
				{
					expandModifiedToLevel = value;
					OnOptionChanged();
				}
			}
		}

		public bool IsHideIdenticalFiles
		{
			get { return hideIdenticalFiles; }
			set
			{
				if (hideIdenticalFiles != value)
				{
					hideIdenticalFiles = value;
					OnOptionChanged(VisualTreeCriticalCategory);
				}
			}
		}

		public bool IsHideEmptyFolders
		{
			get { return hideEmptyFolders; }
			set
			{
				if (hideEmptyFolders != value)
				{
					hideEmptyFolders = value;
					// Unlike IsHideIdenticalFiles, this setter reports ComparisonCriticalCategory.
					OnOptionChanged(ComparisonCriticalCategory);
				}
			}
		}

		public bool IsShowSizeColumn
		{
			get { return isShowSizeColumn; }
			set
			{
				if (isShowSizeColumn != value)
				{
					isShowSizeColumn = value;
					OnOptionChanged();
				}
			}
		}

		public bool IsShowModifiedDateColumn
		{
			get { return isShowModifiedDateColumn; }
			set
			{
				if (isShowModifiedDateColumn != value)
				{
					isShowModifiedDateColumn = value;
					OnOptionChanged();
				}
			}
		}

		/// <summary>
		/// Copies the file-selection settings: the attribute flags, the size limit, and the three
		/// filter strings with their Use flags. If fco is null, the first read throws
		/// NullReferenceException after BeginUpdate has run but before any value changes.
		/// </summary>
		public void AssignFilterOptions(FolderCompareOptions fco)
		{
			// The finally block makes sure EndUpdate runs even if a setter or a listener throws,
			// so BeginUpdate and EndUpdate stay paired. Each setter still calls OnOptionChanged
			// only for values that actually differ.
			BeginUpdate();

			try
			{
				CompareHiddenFiles = fco.CompareHiddenFiles;
				CompareSystemFiles = fco.CompareSystemFiles;

				IsSkipFilesMoreThenBytes = fco.IsSkipFilesMoreThenBytes;
				SkippingFilesMoreThenBytes = fco.SkippingFilesMoreThenBytes;

				ExcludeFileFilter = fco.ExcludeFileFilter;
				ExcludeFolderFilter = fco.ExcludeFolderFilter;
				IncludeFileFilter = fco.IncludeFileFilter;

				UseExcludeFileFilter = fco.UseExcludeFileFilter;
				UseExcludeFolderFilter = fco.UseExcludeFolderFilter;
				UseIncludeFileFilter = fco.UseIncludeFileFilter;
			}
			finally
			{
				EndUpdate();
			}
		}

		/// <summary>
		/// Copies only the content-comparison settings. FolderComparisonPageControl uses this
		/// method to write its edited copy back.
		/// </summary>
		public void AssignComparisonOptions(FolderCompareOptions fco)
		{
			BeginUpdate();

			try
			{
				CompareContentIfSizesAndDatesEqual = fco.CompareContentIfSizesAndDatesEqual;
				CompareContentMode = fco.CompareContentMode;
				CompareContentRulesBasedIgnoreCase = fco.CompareContentRulesBasedIgnoreCase;
				CompareContentRulesBasedIgnoreSpaces = fco.CompareContentRulesBasedIgnoreSpaces;
				CompareContentRulesBasedIgnoreLineBreaks = fco.CompareContentRulesBasedIgnoreLineBreaks;
			}
			finally
			{
				EndUpdate();
			}
		}

		/// <summary>
		/// Copies the tree-display settings. IsHideIdenticalFiles and IsHideEmptyFolders are
		/// included here, so they travel with this group rather than with the filter group.
		/// </summary>
		public void AssignMiscOptions(FolderCompareOptions fco)
		{
			BeginUpdate();

			try
			{
				HighlightModifiedWhenCollapsed = fco.HighlightModifiedWhenCollapsed;
				ExpandModifiedAutomatically = fco.ExpandModifiedAutomatically;
				ExpandModifiedToLevel = fco.ExpandModifiedToLevel;
				IsHideIdenticalFiles = fco.IsHideIdenticalFiles;
				IsHideEmptyFolders = fco.IsHideEmptyFolders;
				IsShowModifiedDateColumn = fco.IsShowModifiedDateColumn;
				IsShowSizeColumn = fco.IsShowSizeColumn;
			}
			finally
			{
				EndUpdate();
			}

		}

		/// <summary>
		/// Runs the base copy first, then copies all three groups if other is a
		/// FolderCompareOptions. For any other CompareOptionsBase, only the base part is copied.
		/// Each group opens its own BeginUpdate/EndUpdate pair, nested inside whatever update the
		/// caller already holds.
		/// </summary>
		protected override void AssignInternal(CompareOptionsBase other)
		{
			base.AssignInternal(other);
			FolderCompareOptions fco = other as FolderCompareOptions;
			if (fco != null)
			{
				AssignFilterOptions(fco);
				AssignComparisonOptions(fco);
				AssignMiscOptions(fco);
			}
		}
	}
}
