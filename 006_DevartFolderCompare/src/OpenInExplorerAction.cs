/*
 * Opens the selected or current compare row in Windows Explorer: a folder is opened directly, and
 * a file is shown selected inside its folder. The active side (left for source, right for target)
 * picks which node is used, and the matching tree turns that node's path into a display name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Devart.Shell.Compare;
using Devart.IoC;

namespace Devart.FolderCompare
{
	/// <summary>
	/// Open file in explorer.
	/// </summary>
	public class OpenInExplorerAction : IAction, ICaptionProvider
	{
		#region Fields
		private readonly FolderCompareControl _compareControl;
		#endregion

		#region Constructors
		/// <summary>
		/// Creates new instance of <see cref="OpenInExplorerAction"/>.
		/// </summary>
		/// <param name="compareControl">Folder compare control.</param>
		public OpenInExplorerAction(FolderCompareControl compareControl)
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

				List<CompareItem> selectedViews = _compareControl.GetSelectedItems();
				FolderComparerResult result = null;
				// Exactly one selected row, or no selection with the current result as fallback,
				// can enable the action; two or more selected rows leave result null and disable
				// it.
				if (selectedViews.Count == 1)
				{
					result = selectedViews[0].GetResult();
				}
				else if (selectedViews.Count == 0)
				{
					result = _compareControl.GetCurrentResult();
				}

				CompareNode node = null;
				if (result != null)
				{
					node = _compareControl.IsLeftActive() ? result.SourceNode : result.TargetNode;
				}

				// Nodes of type WaitNode are refused, and a node that is missing on the active
				// side or has no name also disables the action.
				if (node is WaitNode)
					return false;

				return (node != null && !string.IsNullOrEmpty(node.Name));
			}
		}

		/// <summary>
		/// Gets an action descriptions.
		/// </summary>
		public string Description
		{
			get { return "Open folder in explorer"; }
		}

		/// <summary>
		/// Executes this action.
		/// </summary>
		/// <param name="args">Action arguments.</param>
		public bool Execute(params object[] args)
		{
			FolderComparerResult result = null;
			// Unlike Enabled, any non-empty selection takes its first item here, so with several
			// rows selected the first one is used; a null result is not checked, so Enabled must
			// have allowed the action first.
			if (_compareControl.GetSelectedItems().Count > 0)
			{
				result = _compareControl.GetSelectedItems()[0].GetResult();
			}
			else
			{
				result = _compareControl.GetCurrentResult();
			}

			bool isSource = _compareControl.IsLeftActive();
			CompareNode node = isSource ? result.SourceNode : result.TargetNode;
			// When CanModifyNode refuses the node, Execute returns false and nothing is opened.
			if (!_compareControl.GetActions().CanModifyNode(isSource, node, false))
				return false;
			string fullName = string.Empty;
			if (isSource)
			{
				fullName = _compareControl.GetLeftTree().GetDisplayName(NodePath.FromNode(node));
			}
			else
			{
				fullName = _compareControl.GetRightTree().GetDisplayName(NodePath.FromNode(node));
			}
			// An empty display name opens nothing but still returns true.
			if (!string.IsNullOrEmpty(fullName))
			{
				// Folders go straight to Process.Start so the shell opens them; files go to
				// explorer.exe with the /select switch, which opens the parent folder with the
				// file highlighted, and the quotes keep paths with spaces intact.
				if (result.IsFolder)
					Process.Start(fullName);
				else
					Process.Start("explorer.exe", string.Format("/select,\"{0}\"", fullName));
			}

			return true;
		}
		#endregion

		#region ICaptionProvider Members
		/// <summary>
		/// Gets dynamic caption text.
		/// </summary>
		public string Caption
		{
			get { return "Open in Explorer"; }
		}
		#endregion
	}
}
