namespace Devart.FolderCompare {
  /// <summary>
	/// Specifies states of compared data.
	/// </summary>
	public enum ComparisonState
	{
		/// <summary>
		/// Not compared.
		/// </summary>
		Unknown = 0,

		/// <summary>
		/// Compared directories/files are same.
		/// </summary>
		Identical = 1,

		/// <summary>
		/// Compared directories/files have a difference.
		/// </summary>
		Modified = 2,

		/// <summary>
		/// Compared directories/files are available only from the source directory.
		/// </summary>
		OnlyInSource = 3,

		/// <summary>
		/// Compared directories/files are available only from the target directory.
		/// </summary>
		OnlyInTarget = 4
	}
}
