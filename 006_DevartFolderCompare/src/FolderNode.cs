/*
 * A compare-tree node for a folder, holding its child nodes in a list that callers edit directly.
 */
using System.Collections.Generic;

namespace Devart.FolderCompare
{
	public class FolderNode : CompareNode, IFolderNode
	{
		private readonly List<CompareNode> _children = new List<CompareNode>();

		public FolderNode(string name)
			: base(name)
		{
		}

		public IList<CompareNode> Children { get { return _children; } }
	}
}
