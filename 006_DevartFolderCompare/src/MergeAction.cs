using System.Collections.Generic;
using Devart.Shell.Compare;
using Devart.IoC;

namespace Devart.FolderCompare
{
	/// <summary>
	/// Merge action.
	/// </summary>
	public abstract class MergeAction : IAction
	{
		#region Fields
		private readonly IocServiceProvider _context;
		private readonly FolderCompareControl _compareControl;
		/// <summary>
		/// Subclasses may add or remove states. The list itself can only be replaced from inside
		/// this class.
		/// </summary>
		private List<ComparisonState> _supportedStates;
		#endregion

		#region Constructors
		/// <summary>
		/// Creates new instance of <see cref="MergeAction"/>.
		/// </summary>
		/// <param name="serviceProvider">Service provider.</param>
		/// <param name="compareControl"><see cref="FolderCompareControl"/>.</param>
		public MergeAction(IocServiceProvider serviceProvider, FolderCompareControl compareControl)
		{
			_context = serviceProvider;
			_compareControl = compareControl;
			// All four states start supported, so any row in one of them enables the action.
			_supportedStates = new List<ComparisonState>(4);
			SupportedStates.Add(ComparisonState.Modified);
			SupportedStates.Add(ComparisonState.Identical);
			SupportedStates.Add(ComparisonState.OnlyInSource);
			SupportedStates.Add(ComparisonState.OnlyInTarget);
		}
		#endregion

		#region Properties
		/// <summary>
		/// Returns <see cref="FolderCompareControl"/>.
		/// </summary>
		protected FolderCompareControl CompareControl
		{
			get { return _compareControl; }
		}


		protected List<ComparisonState> SupportedStates
		{
			get { return _supportedStates; }
			private set { _supportedStates = value; }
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
				if (_compareControl.HasBusySession())
					return false;

				// Both folders must be chosen before anything can be transferred.
				if ((string.IsNullOrEmpty(_compareControl.SourceFolder)) || (string.IsNullOrEmpty(_compareControl.TargetFolder)))
					return false;

				// Enabled as soon as one row from GetComparisonRows has a supported state. An
				// empty row list disables the action.
				foreach (CompareItem nodeView in GetComparisonRows())
				{
					if (SupportedStates.Contains(nodeView.GetResult().State))
						return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Gets an action descriptions.
		/// </summary>
		public string Description
		{
			get { return "Merge source and target folders"; }
		}

		/// <summary>
		/// Executes this action.
		/// </summary>
		/// <param name="args">Action arguments.</param>
		public bool Execute(params object[] args)
		{
			// Rows and whether extra items are kept come from the subclass; the result of
			// TransferItems is returned unchanged.
			return _compareControl.GetActions().TransferItems(GetComparisonRows(), KeepExtraItems());
		}
		#endregion

		internal abstract List<CompareItem> GetComparisonRows();
		internal abstract bool KeepExtraItems();
	}
}
