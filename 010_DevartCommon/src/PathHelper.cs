using System;
using System.IO;
using System.Linq;

namespace Devart.Common
{
	/// <summary>
	/// Provides static methods for working with file and directory paths.
	/// </summary>
	public static class PathHelper
	{
		/// <summary>
		/// The separator of folders in a path, as a string.
		/// </summary>
		public static readonly string PathSeparator = Path.DirectorySeparatorChar.ToString();

		/// <summary>
		/// True only for a rooted path that DirectoryInfo accepts; null, invalid characters or
		/// over-long paths give false instead of throwing.
		/// </summary>
		public static bool IsValidRootDirectory(string path)
		{
			try
			{
				// Constructed only to validate the syntax; existence on disk is not checked.
				new DirectoryInfo(path);
				return Path.IsPathRooted(path);
			}
			catch (ArgumentException)
			{
			}
			catch (PathTooLongException)
			{
			}
			catch (NotSupportedException)
			{
			}
			return false;
		}

		/// <summary>
		/// Combines directory path with relative path to get file path.
		/// </summary>
		/// <param name="directoryPath">Name of directory.</param>
		/// <param name="relativePath">Relative path.</param>
		public static string GetFilePath(string directoryPath, string relativePath)
		{
			PreparePath(ref directoryPath);
			PreparePath(ref relativePath);
			// A rooted relative path replaces the directory entirely.
			if (Path.IsPathRooted(relativePath))
				return relativePath;

			// The root is split off so ".." can never remove it: for "C:\a\b\c" the root is "C:\"
			// and the remaining segments are a, b and c.
			string result = directoryPath.Length > 0 ? Path.GetPathRoot(directoryPath) : string.Empty;
			directoryPath = directoryPath.TrimEnd(Path.DirectorySeparatorChar).Remove(0, Math.Min(result.Length, directoryPath.Length)).TrimStart(Path.DirectorySeparatorChar);
			relativePath = relativePath.Trim(Path.DirectorySeparatorChar);
			var separators = new[] { '\\', '/' };
            var directories = directoryPath.Split(separators, StringSplitOptions.RemoveEmptyEntries);
            var parts = relativePath.Split(separators, StringSplitOptions.RemoveEmptyEntries);
            result = result.TrimEnd(Path.DirectorySeparatorChar);

			int directoryCount = directories.Length;
			int upDirectoryCount = 0;
			// Each leading ".." drops one directory segment, and the first ordinary part ends the
			// scan. Extra ".." past the root make directoryCount negative; the loop below then
			// adds nothing, so the result stops at the root.
			foreach (string part in parts)
			{
				if (part == "")
				{
					upDirectoryCount++;
					break;
				}

				if (part == "..")
				{
					directoryCount--;
					upDirectoryCount++;
				}
				else
					break;
			}

			// Example: "C:\a\b\c" with "..\d\e.txt" gives "C:" + "\a\b" + "\d\e.txt" =
			// "C:\a\b\d\e.txt".
			for (int i = 0; i < directoryCount; i++)
				result += Path.DirectorySeparatorChar + directories[i];

			for (int i = upDirectoryCount; i < parts.Length; i++)
                result += Path.DirectorySeparatorChar + parts[i];         

            return result;
		}

		/// <summary>
		/// Checks whether the specified path is in the specified directory.
		/// </summary>
		/// <param name="filePath">Path to the file.</param>
		/// <param name="directory">Directory.</param>
		public static bool IsPathInDirectory(string filePath, string directory)
		{
			if (string.IsNullOrEmpty(filePath))
				return false;

			Uri directoryUri;
			Uri filePathUri;
			// IsBaseOf compares whole segments, so "C:\ab\f.txt" is not inside "C:\a".
			return TryGetDirectoryUris(directory, filePath, out directoryUri, out filePathUri) && directoryUri.IsBaseOf(filePathUri);
		}

		/// <summary>
		/// Checks whether the specified path is in the temorary directory.
		/// </summary>
		/// <param name="path">Path to the file.</param>
		public static bool IsInTempDirectory(string path)
		{
			string tempPath = Path.GetTempPath();

			// Matches when the trimmed temp path occurs anywhere in path, ignoring case, not only
			// at its start; null or empty input gives false.
			return !(string.IsNullOrEmpty(path) || string.IsNullOrEmpty(tempPath) || path.ToLowerInvariant().IndexOf(TrimPath(tempPath).ToLower()) < 0);
		}

        /// <summary>
        /// Removes leading and trailing white space from file path.
        /// </summary>
        /// <param name="path">The path to canonicalize.</param>
        /// <returns>The canonical path.</returns>
        public static string GetCanonicalFilePath(string path)
        {
            return GetNormalizedPath(path, false, false);
        }

        /// <summary>
        /// Removes leading and trailing white space and optionaly sets path to lowercase
        /// </summary>
        /// <param name="path">The path to canonicalize.</param>
        /// <param name="toLowerCase">True if path sholud be changed to lowercase.</param>
		/// <returns>The canonical path.</returns>
        public static string GetCanonicalFilePath(string path, bool toLowerCase)
        {
            return GetNormalizedPath(path, false, toLowerCase);
        }

        /// <summary>
        /// Ensures that path ends with directory separator character.
        /// </summary>
        /// <param name="path">The path to canonicalize.</param>
        /// <returns>The canonical path.</returns>
        public static string GetCanonicalDirectoryPath(string path)
        {
            return GetNormalizedPath(path, true, false);
        }

        /// <summary>
        /// Ensures that path ends with directory separator character and optionaly sets path
        /// to lowercase.
        /// </summary>
        /// <param name="path">The path to canonicalize.</param>
        /// <param name="toLowerCase">True if path should be changed to lowercase.</param>
        /// <returns>The canonical path.</returns>
        public static string GetCanonicalDirectoryPath(string path, bool toLowerCase)
        {
            return GetNormalizedPath(path, true, toLowerCase);
        }


        /// <summary>
        /// Removes leading and trailing spaces, tabs, enters and newlines
        /// </summary>
        public static string TrimPath(string path)
        {
            if (path == null)
                return null;

            // Only these four characters are trimmed, unlike string.Trim(), which removes all
            // white space.
            return path.Trim(new char[] { ' ', '\t', '\r', '\n' });
        }

        /// <summary>
        /// Returns a relative file path from a base directory to a specific folder or file.
        /// </summary>
        /// <param name="directoryPath">The path that is the starting point for the navigation.</param>
        /// <param name="filePath">The destination path.</param>
        /// <returns></returns>
        public static string GetRelativePath(string directoryPath, string filePath)
        {
            PreparePath(ref directoryPath);
            PreparePath(ref filePath);
            // A path starting with ".\" is already relative and is returned unchanged.
            if (filePath.Length > 2 && filePath.Substring(0, 2) == @".\")
                return filePath;
			directoryPath = directoryPath.Trim(Path.DirectorySeparatorChar);
			filePath = filePath.Trim(Path.DirectorySeparatorChar);
			var directories = directoryPath.Split(Path.DirectorySeparatorChar);
			var parts = filePath.Split(Path.DirectorySeparatorChar);

            
            // firstIndex counts the leading segments shared by both paths, compared
            // case-insensitively.
            int firstIndex = 0;            
            int min = Math.Min(directories.Length, parts.Length);
            for (int i = 0; i < min; i++)
            {
                if (directories[i].ToLower() != parts[i].ToLower())
                    break;
                firstIndex++;
            }

            // With no common first segment, e.g. different drives, the trimmed file path is
            // returned as is.
            if (firstIndex == 0)
                return filePath;

            // Example: "C:\a\b" and "C:\a\c\f.txt" share "C:" and "a", giving ".." + "\c\f.txt" =
            // "..\c\f.txt".
            string result = string.Empty;

            for (int i = firstIndex; i < directories.Length; i++)
            {
                if (i > firstIndex)
                    result += Path.DirectorySeparatorChar;
                result += "..";
            }            
            for (int i = firstIndex; i < parts.Length; i++)
            {
                if (result.Length > 0)
                    result += Path.DirectorySeparatorChar;
                result += parts[i];
            }
            return result;                            

        }

        /// <summary>
        /// Returns last directory or file name from the path.
        /// </summary>
        public static string GetLastPart(string path)
        {
            if (path == null)
                return string.Empty;
			// Example: " C:\a\b\ " gives "b"; a path with no separator is returned trimmed.
			path = path.Trim();
			path = path.TrimEnd(Path.DirectorySeparatorChar);
			int index = path.LastIndexOf(Path.DirectorySeparatorChar);
			if (index >= 0)
				path = path.Substring(index + 1, path.Length - index - 1);
   
            return path;
        }

        /// <summary>
        /// Returns the absolute path for the specified file using the specified list of directories.
        /// </summary>
        /// <param name="fileName">File name.</param>
        /// <param name="pathVariable">Semicolon-separated list of directories.</param>
        public static string GetFullPath(string fileName, string pathVariable)
        {
            // fileName is first resolved against the current directory. Otherwise the listed
            // directories are tried in order and the first existing match wins; the result is null
            // when none matches.
            if (File.Exists(fileName))
                return Path.GetFullPath(fileName);

            if (!string.IsNullOrEmpty(pathVariable))
            {
				foreach (var item in pathVariable.Split(';'))
				{
					var directory = item.Trim();
					if (directory.Length > 0)
					{
						var path = Path.Combine(directory, fileName);
						if (File.Exists(path))
							return path;
					}
				}
            }
            return null;
        }

		/// <summary>
        /// Compares the file paths, normalized by NormalizePathForComparision method.
        /// </summary>
        public static bool PathsAreEqual(string path1, string path2)
        {
            return NormalizePathForComparision(path1) == NormalizePathForComparision(path2);
        }

        public static void SetCanonicalFolderPath(ref string folderPath)
        {
            if (string.IsNullOrEmpty(folderPath))
                return;
            // Only one trailing backslash is removed: "C:\a\" becomes "C:\a".
            if (folderPath[folderPath.Length - 1] == '\\')
                folderPath = folderPath.Substring(0, folderPath.Length - 1);
        }

        private static string NormalizePathForComparision(string path)
        {
            // null and empty both normalize to "", so they compare equal.
            if (string.IsNullOrEmpty(path))
                path = string.Empty;
            else
            {
                path = TrimPath(path).ToLowerInvariant();
                // ".\Dir\" and "dir" both normalize to "dir".
                if (path.IndexOf(@".\") == 0)
                    path = path.Substring(2);
                if (path.Length > 0 && path[path.Length - 1] == Path.DirectorySeparatorChar)
                    path = path.Substring(0, path.Length - 1);
            }
            return path;
        }

        private static string GetNormalizedPath(string path, bool directoryPath, bool toLowerCase)
        {
            if (path == null)
                return string.Empty;

            // Trim() here removes all white space, not only the characters TrimPath handles.
            path = path.Trim();

            if (directoryPath)
            {
				// An empty path stays empty rather than becoming a lone separator.
				if (path.Length > 0 && path[path.Length - 1] != Path.DirectorySeparatorChar)
					path += Path.DirectorySeparatorChar;
            }

            if (!toLowerCase)
				return path;

			return path.ToLowerInvariant();
        }

        private static bool TryGetDirectoryUris(string directoryPath, string filePath, out Uri directoryUri, out Uri filePathUri)
        {
            directoryUri = null;
            filePathUri = null;

            if (string.IsNullOrEmpty(directoryPath) || string.IsNullOrEmpty(filePath))
                return false;

            filePath = filePath.Trim();
            // A bare drive such as "C:" becomes "C:\", so it parses as the drive root.
            if (filePath.Length > 0 && filePath[filePath.Length - 1] == Path.VolumeSeparatorChar)
                filePath += Path.DirectorySeparatorChar;

            // A bare name cannot lie inside a directory that is given with separators.
            if (directoryPath.IndexOf(Path.DirectorySeparatorChar) >= 0 && filePath.IndexOf(Path.DirectorySeparatorChar) < 0)
                return false;

            try
            {
                // The trailing separator makes the Uri treat the last segment as a folder;
                // otherwise IsBaseOf would test against its parent.
                directoryPath = GetCanonicalDirectoryPath(directoryPath);
                // new Uri throws UriFormatException for relative or malformed paths, and that is
                // handled below as false.
                directoryUri = new Uri(directoryPath);
                filePathUri = new Uri(filePath);
                return true;
            }
            catch (UriFormatException)
            {
                directoryUri = null;
                filePathUri = null;
            }
			return false;
        }

        private static void PreparePath(ref string path)
        {
            if (path == null)
                path = string.Empty;
            path = TrimPath(path);
        }

    }
}
