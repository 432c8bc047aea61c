namespace Devart.FolderCompare
{
	/// <summary>
	/// One row of a comparison tree, kept in the tree node's Tag: a comparison result seen from one
	/// side. The row's own node is the result's node on that side, null when the item exists only
	/// on the other side.
	/// </summary>
	public class CompareItem
	{
		private readonly FolderComparerResult result;
		private readonly bool isSource;

		public CompareItem(FolderComparerResult result, bool isSource)
		{
			this.result = result;
			this.isSource = isSource;
		}

		public FolderComparerResult Result
		{
			get { return result; }
		}

		public FolderComparerResult GetResult()
		{
			return result;
		}

		public FolderComparerResult GetItem()
		{
			return result;
		}

		internal FolderComparerResult bl()
		{
			return result;
		}

		/// <summary>
		/// Whether the row is in the source (left) tree.
		/// </summary>
		public bool IsSource()
		{
			return isSource;
		}

		public bool IsSourceSelected()
		{
			return isSource;
		}

		public bool IsLeftSide()
		{
			return isSource;
		}

		internal bool bp()
		{
			return isSource;
		}

		public CompareNode Node
		{
			get { return GetNode(); }
		}

		public CompareNode GetNode()
		{
			return result != null ? result.GetNode(isSource) : null;
		}

		/// <summary>
		/// The row's node, or the other side's for a row that is missing here, so that every row
		/// has a name and a path.
		/// </summary>
		public CompareNode GetPathNode()
		{
			if (result == null)
				return null;
			return result.GetNode(isSource) ?? result.GetNode(!isSource);
		}

		internal CompareNode GetSourceNode()
		{
			return result != null ? result.SourceNode : null;
		}

		internal CompareNode GetTargetNode()
		{
			return result != null ? result.TargetNode : null;
		}

		public bool IsFolder()
		{
			return result != null && result.IsFolder;
		}

		/// <summary>
		/// Whether the row stands for an item missing on its side.
		/// </summary>
		public bool IsEmpty()
		{
			return GetNode() == null;
		}
	}
}
