namespace Devart.FolderCompare
  {
	/// <summary>
	/// Specifies an operation status
	/// </summary>
	public enum OperationStatus
	{
		/// <summary>
		/// Continue operation without additional prompt.
		/// </summary>
		OK,

		/// <summary>
		/// Skip an object.
		/// </summary>
		No,

		/// <summary>
		/// Stop operation.
		/// </summary>
		Cancel
	}
}
