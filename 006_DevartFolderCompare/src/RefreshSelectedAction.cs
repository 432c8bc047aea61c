using System;
using System.Collections.Generic;
using Devart.Shell.Compare;
using Devart.IoC;

namespace Devart.FolderCompare
{
	/// <summary>
	/// Refresh current selection.
	/// </summary>
	public class RefreshSelectedAction : IAction, IVisibleAction, ICaptionProvider
	{
		#region Fields
		private readonly FolderCompareControl _compareControl;
		#endregion

		#region Constructors
		/// <summary>
		/// Creates new instance of <see cref="RefreshSelectedAction"/>.
		/// </summary>
		/// <param name="compareControl">Folder compare control.</param>
		public RefreshSelectedAction(FolderCompareControl compareControl)
		{
			_compareControl = compareControl;
		}
		#endregion

		#region IAction Members
		/// <summary>
		/// Gets a value indicating, whether action is enabled.
		/// </summary>
		public bool Enabled
		{
			get
			{
				// Only a busy session disables it; visibility depends on the selection instead.
				return !_compareControl.HasBusySession();
			}
		}

		/// <summary>
		/// Gets an action descriptions.
		/// </summary>
		public string Description
		{
			get { return "Refresh the current selection"; }
		}

		/// <summary>
		/// Executes this action.
		/// </summary>
		/// <param name="args">Action arguments.</param>
		public bool Execute(params object[] args)
		{
			// The results of all selected rows are gathered and applied together in a single
			// ApplyResults call.
			List<FolderComparerResult> selection = new List<FolderComparerResult>();
			foreach (CompareItem view in _compareControl.GetSelectedItems())
			{
				selection.Add(view.GetResult());
			}
			_compareControl.GetActions().ApplyResults(selection);
			return true;
		}
		#endregion

		#region IVisibleAction Members
		/// <summary>
		/// Gets dynamic caption text.
		/// </summary>
		public string Caption
		{
			get { return "Refresh Selected"; }
		}

		/// <summary>
		/// Gets a value indicating, whether action is visible.
		/// </summary>
		public bool Visible
		{
			// Hidden when nothing is selected, so the command appears only when there is something
			// to refresh.
			get { return _compareControl.GetSelectedItems().Count > 0; }
		}
		#endregion
	}
}
