namespace Devart.FileCompare
{
	/// <summary>
	/// Builds the code element tree of a compared file.
	/// </summary>
	public interface IStructureParser
	{
		/// <summary>
		/// Obtain code tree for compared file.
		/// </summary>
		CodeElement GetCodeTree();
	}
}
