namespace Devart.FolderCompare {
  /// <summary>
	/// Builds comparison result directory tree.
	/// </summary>
	public interface ITreeProvider
  {
		/// <summary>
		/// Builds the directory tree by comparison options.
		/// </summary>
		/// <param name="options"><see cref="FolderCompareOptions"/> for directories comparison.</param>
		/// <returns>Built directory tree.</returns>
		CompareNode PrepareTree( FolderCompareOptions options ) ;
	}
}
