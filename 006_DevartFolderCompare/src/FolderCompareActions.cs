/*
 * Two actions each flip one boolean in the options of a shared FolderCompareControl: one hides
 * identical files, the other hides empty folders. Execute inverts the flag and reports success.
 * Latched reads the same flag back, so any pressed state a caller shows follows the option rather
 * than a separate field.
 */
using Devart.IoC;

namespace Devart.FolderCompare
{
	public class HideIdenticalFilesAction : IAction, ILatchedAction
	{
		private readonly FolderCompareControl _compareControl;

		public HideIdenticalFilesAction(FolderCompareControl compareControl)
		{
			_compareControl = compareControl;
		}

		#region Implementation of IAction

		public bool Enabled { get { return true; } }
		public string Description { get { return @"Hide Identical Files"; } }
		bool IAction.Execute(object[] args)
		{
			// Toggling rather than setting means two calls restore the original value. The write
			// goes straight into the control's options object.
			_compareControl.Options.IsHideIdenticalFiles = !_compareControl.Options.IsHideIdenticalFiles;
			return true;
		}

		#endregion

		#region Implementation of ILatchedAction

		public bool Latched
		{
			get { return _compareControl.Options.IsHideIdenticalFiles; }
		}

		#endregion
	}

	public class HideEmptyFoldersAction : IAction, ILatchedAction
	{
		private readonly FolderCompareControl _compareControl;
    
		public HideEmptyFoldersAction(FolderCompareControl compareControl)
		{
			_compareControl = compareControl;
		}

		#region Implementation of IAction

		public bool Enabled { get { return true; } }
		public string Description { get { return @"Hide Empty Folders"; } }
		bool IAction.Execute(object[] args)
		{
			_compareControl.Options.IsHideEmptyFolders = !_compareControl.Options.IsHideEmptyFolders;
			return true;
		}

		#endregion

		#region Implementation of ILatchedAction

		public bool Latched
		{
			get { return _compareControl.Options.IsHideEmptyFolders; }
		}

		#endregion
	}
}
