using System;
using Devart.Shell.Compare;
using Devart.IoC;

namespace Devart.FolderCompare
{
	/// <summary>
	/// Base action for select different types nodes.
	/// </summary>
	public class SelectBaseAction : IAction, ICaptionProvider
	{
		#region Fields
		private readonly FolderCompareControl _compareControl;
		#endregion

		#region Constructors
		/// <summary>
		/// Creates new instance of <see cref="SelectBaseAction"/>.
		/// </summary>
		/// <param name="compareControl">Instance of owner compare control.</param>
		public SelectBaseAction(FolderCompareControl compareControl)
		{
			_compareControl = compareControl;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets a state of node, that should be select.
		/// </summary>
		/// <value>Value is <see cref="ComparisonState.Unknown"/>.</value>
		protected virtual ComparisonState StateToSelect
		{
			// The base value is Unknown; subclasses override it with the state to select.
			get { return ComparisonState.Unknown; }
		}

		/// <summary>
		/// Gets a value indicating, whether action is enabled.
		/// </summary>
		public bool Enabled
		{
			get
			{
				return _compareControl.GetCurrentResult() != null && _compareControl.GetCurrentResult().Count > 0 &&
						!_compareControl.HasBusySession();
			}
		}

		/// <summary>
		/// Gets a description of action.
		/// </summary>
		public virtual string Description
		{
			get { return "Modified"; }
		}
		#endregion

		/// <summary>
		/// Executes this action.
		/// </summary>
		public bool Execute(params object[] args)
		{
			Predicate<CompareItem> IsMatchNodeFunc = null;
			if (_compareControl != null)
			{
				// Items that exist only in the source or only in the target appear on one side, so
				// that side is made active first.
				if (StateToSelect == ComparisonState.OnlyInSource)
				{
					TrySelectSource(true);
				}
				if (StateToSelect == ComparisonState.OnlyInTarget)
				{
					TrySelectSource(false);
				}
				_compareControl.GetActions().SelectItems(IsMatchNodeFunc ?? (IsMatchNodeFunc = IsMatchNode));
			}

			return true;
		}

		private void TrySelectSource(bool isSource)
		{
			if (_compareControl.IsLeftActive() != isSource)
			{
				// The selection is cleared before switching, so rows selected on the other side do
				// not stay selected.
				_compareControl.GetActions().ClearSelection();
				_compareControl.SetActiveSide(isSource);
			}
		}

		#region ICaptionProvider Members
		/// <summary>
		/// Gets dynamic caption text.
		/// </summary>
		public string Caption
		{
			// Caption follows Description, so subclasses override only Description.
			get { return Description; }
		}
		#endregion

		private bool IsMatchNode(CompareItem nodeView)
		{
			// Empty rows, rows without a result and rows in another state are never selected.
			return nodeView != null
				&& !nodeView.IsEmpty()
				&& nodeView.GetResult() != null
				&& nodeView.GetResult().State == StateToSelect;
		}

	}
}
