using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Devart.FolderCompare
{
	/// <summary>
	/// Builds the node tree of one folder on disk, with the items the options let through: hidden
	/// and system items only when asked for, folders outside the exclude filter, files that match
	/// the include filter, miss the exclude filter and are within the size limit. Folders come
	/// before files, each sorted by name. The root node is named after the folder, so that a
	/// subtree built for a subfolder can replace that subfolder's node.
	/// </summary>
	internal sealed class FolderTreeProvider : ITreeProvider
	{
		private readonly string path;
		private readonly INodeInfoProvider infoProvider;

		public FolderTreeProvider(string path, INodeInfoProvider infoProvider)
		{
			this.path = path;
			this.infoProvider = infoProvider;
		}

		/// <summary>
		/// An empty or missing folder gives a root with no children.
		/// </summary>
		public CompareNode PrepareTree(FolderCompareOptions options)
		{
			string folder = path ?? string.Empty;
			string name = Path.GetFileName(folder.TrimEnd('\\', '/'));
			CompareNode root = CompareNode.Create(true, name, null, folder.Length > 0 ? infoProvider : null);
			if (folder.Length > 0 && Directory.Exists(folder))
			{
				Filter filter = new Filter(options);
				AddChildren(new DirectoryInfo(folder), root, filter);
			}
			return root;
		}

		private void AddChildren(DirectoryInfo directory, CompareNode folderNode, Filter filter)
		{
			FileSystemInfo[] entries;
			try
			{
				entries = directory.GetFileSystemInfos();
			}
			catch (UnauthorizedAccessException)
			{
				return;
			}
			catch (IOException)
			{
				return;
			}

			Array.Sort(entries, CompareEntries);
			foreach (FileSystemInfo entry in entries)
			{
				DirectoryInfo subdirectory = entry as DirectoryInfo;
				if (!filter.Accepts(entry))
					continue;
				CompareNode node = CompareNode.Create(subdirectory != null, entry.Name, folderNode, infoProvider);
				// Links to folders are listed but not walked, so that a link cycle can't loop.
				if (subdirectory != null && (entry.Attributes & FileAttributes.ReparsePoint) == 0)
					AddChildren(subdirectory, node, filter);
			}
		}

		private static int CompareEntries(FileSystemInfo x, FileSystemInfo y)
		{
			bool xFolder = x is DirectoryInfo;
			bool yFolder = y is DirectoryInfo;
			if (xFolder != yFolder)
				return xFolder ? -1 : 1;
			return StringComparer.OrdinalIgnoreCase.Compare(x.Name, y.Name);
		}

		/// <summary>
		/// The options' item filters. Patterns are separated by ';' (or ','), use '*' and '?', and
		/// match whole names regardless of case; "*.*" matches every name.
		/// </summary>
		internal sealed class Filter
		{
			private readonly FolderCompareOptions options;
			private readonly Regex includeFiles;
			private readonly Regex excludeFiles;
			private readonly Regex excludeFolders;

			public Filter(FolderCompareOptions options)
			{
				this.options = options;
				includeFiles = options.UseIncludeFileFilter ? CreatePattern(options.IncludeFileFilter) : null;
				excludeFiles = options.UseExcludeFileFilter ? CreatePattern(options.ExcludeFileFilter) : null;
				excludeFolders = options.UseExcludeFolderFilter ? CreatePattern(options.ExcludeFolderFilter) : null;
			}

			public bool Accepts(FileSystemInfo entry)
			{
				FileAttributes attributes = entry.Attributes;
				if ((attributes & FileAttributes.Hidden) != 0 && !options.CompareHiddenFiles)
					return false;
				if ((attributes & FileAttributes.System) != 0 && !options.CompareSystemFiles)
					return false;

				if (entry is DirectoryInfo)
					return excludeFolders == null || !excludeFolders.IsMatch(entry.Name);

				if (includeFiles != null && !includeFiles.IsMatch(entry.Name))
					return false;
				if (excludeFiles != null && excludeFiles.IsMatch(entry.Name))
					return false;
				if (options.IsSkipFilesMoreThenBytes && ((FileInfo)entry).Length > options.SkippingFilesMoreThenBytes)
					return false;
				return true;
			}

			/// <summary>
			/// Null for a filter with no patterns, which then filters nothing out.
			/// </summary>
			internal static Regex CreatePattern(string filter)
			{
				List<string> alternatives = new List<string>();
				foreach (string part in (filter ?? string.Empty).Split(';', ','))
				{
					string pattern = part.Trim();
					if (pattern.Length == 0)
						continue;
					if (pattern == "*.*")
						pattern = "*";
					StringBuilder regex = new StringBuilder();
					foreach (char ch in pattern)
					{
						if (ch == '*')
							regex.Append(".*");
						else if (ch == '?')
							regex.Append('.');
						else
							regex.Append(Regex.Escape(ch.ToString()));
					}
					alternatives.Add(regex.ToString());
				}
				if (alternatives.Count == 0)
					return null;
				return new Regex("^(?:" + string.Join("|", alternatives.ToArray()) + ")$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
			}
		}
	}
}
