using Devart.Shell.Compare;

namespace Devart.FileCompare {
	/// <summary>
	/// Extension methods of <see cref="Devart.Shell.Compare.ComparedItemInfo"/> files
	/// </summary>
	public static class ComparedItemInfoExtension {
		/// <summary>
		/// Converts the file to <see cref="Devart.FileCompare.ComparedFile"/> container
		/// </summary>
		/// <param name="itemInfo"><see cref="Devart.Shell.Compare.ComparedItemInfo"/> instance</param>
		/// <returns><see cref="Devart.FileCompare.ComparedFile"/> instance</returns>
		public static ComparedFile ConvertToComparedFile(this ComparedItemInfo itemInfo) {
			// Types the switch does not list fall back to File.
			ComparedItemType type = ComparedItemType.File;
			switch (itemInfo.Type) {
				case ComparedItemType.TempFolder:
					type = ComparedItemType.TempFolder;
					break;
				case ComparedItemType.TempFile:
					type = ComparedItemType.TempFile;
					break;
				case ComparedItemType.Folder:
					type = ComparedItemType.Folder;
					break;
				case ComparedItemType.VirtualFile:
					type = ComparedItemType.VirtualFile;
					break;
			}
			return new ComparedFile(itemInfo.FileName, itemInfo.Title, itemInfo.LangExt, type, itemInfo.IsTempFile, itemInfo.OriginalFilePath, itemInfo.RepositoryFilePath, itemInfo.Revision);
		}
	}
}
