namespace Devart.FolderCompare
{
	/// <summary>
	/// Represents an interface of the object which cache, access, and updates the node information.
	/// </summary>
	public interface INodeInfoProvider
	{
		/// <summary>
		/// Clears the information about the comparison results of each subnode.
		/// </summary>
		/// <param name="node">Folder node which contains the information.</param>
		void ClearInfo( CompareNode node ) ;

    /// <summary>
    /// Checks the stored length of a file node; the meaning of the result is defined by the
    /// implementation.
    /// </summary>
    bool CheckFileNodeLength(IFileNode node);

    /// <summary>
    /// Checks if the node was modified since the last check
    /// </summary>
    /// <param name="node">The node that is checked</param>
    /// <returns>True if the node was modified</returns>
    bool CheckNodeModifiedDate(CompareNode node);
	}
}
