using Devart.Shell.Compare;
using Devart.IoC;

namespace Devart.FolderCompare
{
	/// <summary>
	/// Navigate to next action.
	/// </summary>
	public class NavigateToNextAction : IAction
	{
		#region Fields
		private readonly FolderCompareControl _compareControl;
		#endregion

		#region Constructors
		/// <summary>
		/// Creates new instance of <see cref="NavigateToNextAction"/>.
		/// </summary>
		/// <param name="compareControl">Folder compare control.</param>
		public NavigateToNextAction(FolderCompareControl compareControl)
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
				// Requires a non-empty result and no busy session.
				return _compareControl.GetCurrentResult() != null && _compareControl.GetCurrentResult().Count > 0 && 
					!_compareControl.HasBusySession();
			}
		}

		/// <summary>
		/// Gets an action descriptions.
		/// </summary>
		public string Description
		{
			get { return "Go to the next difference"; }
		}

		bool IAction.Execute(object[] args)
		{
			if (_compareControl != null)
			{
				SearchService service = _compareControl.SearchHelper;
				bool IsFindAllOperation = false;
				bool backwardSearch = false;
				// Cached in a static field shared by all instances. IsMatchNode is static, so the
				// delegate holds no instance.
				if (_matchFunc == null)
					_matchFunc = new SearchService.MatchFunc(IsMatchNode);

				// Forward, single-step search. It starts at the focused row, tests that row itself
				// on the first search, and wraps around the tree at most once.
				SearchResult result = service.Find(IsFindAllOperation, backwardSearch, _matchFunc);
				if (result != null)
					_compareControl.SearchHelper.GoTo(result);
			}

			// Reports success even when no matching row was found.
			return true;
		}
		#endregion

		#region Private Methods
		static SearchService.MatchFunc _matchFunc;
		
		private static bool IsMatchNode(FolderComparerResult compareResult)
		{
			// Only differing files count; folders and identical files are skipped.
			return !compareResult.IsFolder && !(compareResult.State == ComparisonState.Identical); 
		}
		#endregion
	}
}
