namespace Devart.FileCompare
{
	/// <summary>
	/// Service helps to handle mode when compare unit is created from source control like file.
	/// </summary>
	public interface IStudioFilesHelper
	{
		/// <summary>
		/// Is file just created.
		/// </summary>
		/// <param name="compareUnit">Compare unit.</param>
		/// <returns>True if file is new.</returns>
		bool IsFileNew(FileCompareUnit compareUnit);

		/// <summary>
		/// Set has file just created.
		/// </summary>
		/// <param name="compareUnit">Compare unit.</param>
		/// <param name="isFileNew">Is file new.</param>
		void SetFileNew(FileCompareUnit compareUnit, bool isFileNew);
	}
}
