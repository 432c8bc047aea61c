using Devart.Shell.Compare;

namespace Devart.FolderCompare
{
	/// <summary>
	/// Search state information.
	/// </summary>
	public class SearchState
	{
		#region Fields
		private bool _isFirstSearch;
		/// <summary>
		/// Anchor for find-all searches. Find clears it while IsFirstSearch is still true.
		/// </summary>
		private FolderComparerResult _previousResult;
		#endregion

		#region Constructors
		/// <summary>
		/// Creates new instance of <see cref="SearchState"/>.
		/// </summary>
		public SearchState()
		{
			// Stays true until Find records its first match.
			IsFirstSearch = true;
			PreviousResult = null;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets a value indicating whether search perform first time.
		/// </summary>
		public bool IsFirstSearch
		{
			get { return _isFirstSearch; }
			set { _isFirstSearch = value; }
		}

		/// <summary>
		/// Gets a previous search result.
		/// </summary>
		public FolderComparerResult PreviousResult
		{
			get { return _previousResult; }
			set { _previousResult = value; }
		}
		#endregion
	}
}
