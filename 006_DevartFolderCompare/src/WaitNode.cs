using System.Collections.Generic;

namespace Devart.FolderCompare
{
	/// <summary>
	/// Placeholder folder node that never has children.
	/// </summary>
	public class WaitNode: CompareNode, IFolderNode
	{
		/// <summary>
		/// Creates an instance of a WaitNode.
		/// </summary>
		/// <param name="name">The name of the item.</param>
		public WaitNode(string name) : base(name) { }


		#region IFolderNode
		/// <summary>
		/// Gets an empty list of child nodes.
		/// </summary>
		public IList<CompareNode> Children
		{
			get
			{
				// A new empty list is returned on each access, so items added to it are not kept.
				return new List<CompareNode>();
			}
		}
		#endregion
	}
}
