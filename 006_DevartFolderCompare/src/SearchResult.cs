using Devart.Shell.Compare;

namespace Devart.FolderCompare
{
	/// <summary>
	/// Search result.
	/// </summary>
	public class SearchResult
	{
		#region Fields
		/// <summary>
		/// Stored as a path rather than a node reference, so GoTo can find the item again by
		/// location in the current tree.
		/// </summary>
		private readonly NodePath _location;
		private readonly ComparisonState _state;
		#endregion

		#region Constructors
		/// <summary>
		/// Creates new instance of <see cref="SearchResult"/>.
		/// </summary>
		/// <param name="result">Result of folder comparison.</param>
		public SearchResult(FolderComparerResult result)
		{
			// The source side is preferred; the target node is used only when there is no source
			// node.
			if (result.SourceNode != null)
			{
				_location = NodePath.FromNode(result.SourceNode);
			}
			else if (result.TargetNode != null)
			{
				_location = NodePath.FromNode(result.TargetNode);
			}
			else
				_location = new NodePath();
			// The state is captured now and is not updated if the item changes later.
			_state = result.State;
		}

		/// <summary>
		/// Creates new instance of <see cref="SearchResult"/>.
		/// </summary>
		/// <param name="location">Instance of <see cref="NodePath"/>.</param>
		/// <param name="state">Instance of <see cref="ComparisonState"/>.</param>
		public SearchResult(NodePath location, ComparisonState state)
		{
			_location = location;
			_state = state;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets a location of search.
		/// </summary>
		public NodePath Location
		{
			get { return _location; }
		}
		/// <summary>
		/// Gets a state of search.
		/// </summary>
		public ComparisonState State
		{
			get { return _state; }
		}
		#endregion
	}
}
