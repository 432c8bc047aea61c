using System.Collections.Generic;
using Devart.Shell.Compare;
using Devart.IoC;

namespace Devart.FolderCompare
{
	/// <summary>
	/// Rename node action.
	/// </summary>
	public class RenameAction : IAction, ICaptionProvider
	{
		#region Fields
		private readonly FolderCompareControl _compareControl;
		#endregion

		#region Constructors
		/// <summary>
		/// Creates new instance of <see cref="RenameAction"/>.
		/// </summary>
		/// <param name="compareControl">Folder compare control.</param>
		public RenameAction(FolderCompareControl compareControl)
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
				if (!_compareControl.HasTreeFocus())
					return false;

				if (_compareControl.HasBusySession())
					return false;

				InlineEditBoxService editService = _compareControl.GetService(typeof(InlineEditBoxService)) as InlineEditBoxService;
				// Only one inline editor may exist at a time, and InlineEditBoxService.StartEdit
				// throws if one is already open.
				if (editService.IsInEditing)
					return false;

				List<CompareItem> selectedViews = _compareControl.GetSelectedItems();
				CompareNode node = null;
				// Exactly one selected row is required, and the node is taken from the active
				// side.
				if (selectedViews.Count == 1)
				{
					node = _compareControl.IsLeftActive() ? selectedViews[0].GetResult().SourceNode : selectedViews[0].GetResult().TargetNode;
				}

				if (node is WaitNode)
					return false;

				// A missing or unnamed node disables renaming.
				return (node != null && !string.IsNullOrEmpty(node.Name));
			}
		}

		/// <summary>
		/// Gets an action descriptions.
		/// </summary>
		public string Description
		{
			get { return "Rename selected item"; }
		}

		/// <summary>
		/// Executes this action.
		/// </summary>
		/// <param name="args">Action arguments.</param>
		public bool Execute(params object[] args)
		{
			// Relies on Enabled having ensured exactly one selected row. The side comes from the
			// row itself, not from the active side.
			CompareItem selectedView = _compareControl.GetSelectedItems()[0];
			_compareControl.GetActions().BeginRename(selectedView.GetResult(), selectedView.IsLeftSide());
			return true;
		}
		#endregion

		#region ICaptionProvider Members
		/// <summary>
		/// Gets dynamic caption text.
		/// </summary>
		public string Caption
		{
			get { return "Rename"; }
		}
		#endregion
	}
}
