/*
 * Implements node access and node info lookup over the real file system under a base folder. Every
 * NodePath is joined to basePath before the matching System.IO call runs. IOException and
 * UnauthorizedAccessException are logged through an optional ILogService and turned into a false
 * or null result, while other exceptions propagate. Node length and modified date use sentinel
 * values to cache lookups and to mark failures.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Devart.FolderCompare;
using Devart.IoC;
using Devart.Shell.Utils;

internal sealed class FileSystemNodeInfoProvider : IFileSystemAccess, INodeInfoProvider
{
	private readonly IocServiceProvider serviceProvider;
	private readonly string basePath;
	/// <summary>
	/// Resolved lazily and cached; it stays null when no ILogService is registered.
	/// </summary>
	private ILogService logService;
	public FileSystemNodeInfoProvider(IocServiceProvider serviceProvider, string basePath)
	{
		this.serviceProvider = serviceProvider;
		this.basePath = basePath;
	}
	/// <summary>
	/// While the field is null, CanResolve is asked again on each call, so a service registered
	/// later is still found.
	/// </summary>
	private ILogService GetLogService()
	{
		if (this.logService == null && this.serviceProvider.CanResolve(typeof(ILogService)))
		{
			this.logService = this.serviceProvider.Resolve<ILogService>();
		}
		return this.logService;
	}
	/// <summary>
	/// Messages are dropped when there is no log service. The text is written as it is and is not
	/// used as a format string.
	/// </summary>
	private void LogMessage(string fmt)
	{
		if (this.GetLogService() != null)
		{
			this.GetLogService().WriteMessage(fmt);
		}
	}
	/// <summary>
	/// Path.Combine returns the second part alone when that part is rooted, so a rooted FullPath
	/// bypasses basePath.
	/// </summary>
	private string CreateFullPath(NodePath path)
	{
		return Path.Combine(this.basePath, path.FullPath);
	}
	/// <summary>
	/// Each path part is tested on its own against Path.GetInvalidFileNameChars.
	/// </summary>
	private bool CheckPathForSupport(NodePath path)
	{
		char[] invalidChars = Path.GetInvalidFileNameChars();
		foreach (string part in path.Parts)
		{
			if (part.IndexOfAny(invalidChars) != -1)
			{
				return false;
			}
		}
		return true;
	}
	/// <summary>
	/// Only directories are checked. Example: with "New" and "New 1" existing, the calls try "New"
	/// and then "New 1", and return "New 2".
	/// </summary>
	private string GetUniqueName(string basePath, string name, int checkedCounter)
	{
		string newName = name;
		if (checkedCounter > 0)
		{
			newName = String.Format("{0} {1}", name, checkedCounter);
		}
		string newPath = Path.Combine(basePath, newName);
		if (Directory.Exists(newPath))
		{
			return this.GetUniqueName(basePath, name, checkedCounter + 1);
		}
		return newName;
	}
	/// <summary>
	/// Only IO and access errors are logged and swallowed, which lets callers return false or null.
	/// Any other exception is rethrown.
	/// </summary>
	private void HandleException(Exception exc, string info)
	{
		if (exc is IOException || exc is UnauthorizedAccessException)
		{
			this.LogMessage(info);
		}
		else
		{
			throw exc;
		}
	}
	/// <summary>
	/// A null node is unavailable. Otherwise existence is checked as a folder or as a file,
	/// according to the node's kind.
	/// </summary>
	public bool IsNodeAvailable(CompareNode node)
	{
		if (node == null)
		{
			return false;
		}
		NodePath path = NodePath.FromNode(node);
		return this.NodeExists(path, node is IFolderNode);
	}
	public bool NodeExists(NodePath path, bool isFolder)
	{
		string fullPath = this.CreateFullPath(path);
		if (isFolder)
		{
			return Directory.Exists(fullPath);
		}
		return File.Exists(fullPath);
	}
	/// <summary>
	/// Creates the folder, or an empty file after creating its parent folder. An existing file is
	/// truncated by FileInfo.Create.
	/// </summary>
	public bool TryCreateNode(NodePath path, bool isFolder)
	{
		if (path.IsEmpty)
		{
			throw new ArgumentException("Path is empty!");
		}
		bool res = false;
		string fullPath = this.CreateFullPath(path);
		try
		{
			if (isFolder)
			{
				Directory.CreateDirectory(fullPath);
			}
			else
			{
				// The parent folder is created first, because creating the file inside a missing
				// folder would fail.
				string folderPath = Path.GetDirectoryName(fullPath);
				if (!Directory.Exists(folderPath))
				{
					Directory.CreateDirectory(folderPath);
				}
				FileInfo fileInfo = new FileInfo(fullPath);
				// The returned stream is disposed at once so the new file is not left open.
				using (fileInfo.Create())
				{
				}
			}
			res = true;
		}
		catch (Exception exc)
		{
			this.HandleException(exc, String.Format("{0} [{1}] creation failed. {2}", (isFolder ? "Folder" : "File"), path, exc.Message));
		}
		return res;
	}
	public System.IO.Stream OpenRead(NodePath path)
	{
		bool cancelled;
		// No preparation callback is given, so read-only files are never altered here, and the
		// cancel flag is discarded.
		return this.OpenStream(path, FileAccess.Read, null, out cancelled);
	}
	public System.IO.Stream OpenStream(NodePath path, FileAccess fileAccess, Func<string, OperationStatus> prepareFileFunc, out bool cancelled)
	{
		if (path.IsEmpty)
		{
			throw new ArgumentException("Path is empty!");
		}
		string fullPath = this.CreateFullPath(path);
		cancelled = false;
		try
		{
			// Only a write request on an existing read-only file calls prepareFileFunc with the
			// full path. OK clears the ReadOnly attribute and opening proceeds. Any other status
			// returns null, with cancelled set to true only for Cancel.
			if (prepareFileFunc != null && (fileAccess & FileAccess.Write) != 0 && File.Exists(fullPath))
			{
				FileAttributes attrs = File.GetAttributes(fullPath);
				if ((attrs & FileAttributes.ReadOnly) != 0)
				{
					var operationStatus = prepareFileFunc(fullPath);
					if(operationStatus == OperationStatus.OK)
					{
						attrs &= ~FileAttributes.ReadOnly;
						File.SetAttributes(fullPath, attrs);
					}
					else
					{
						cancelled = (operationStatus == OperationStatus.Cancel);
						return null;
					}
				}
			}
			// FileMode.Open fails on a missing file, and that failure is logged and yields null.
			// Pure reads share read access, while any write access locks the file exclusively.
			return new FileStream(fullPath, FileMode.Open, fileAccess, fileAccess == FileAccess.Read ? FileShare.Read : FileShare.None);
		}
		catch (Exception exc)
		{
			this.HandleException(exc, String.Format("File '{0}' opening failed. {1}", fullPath, exc.Message));
		}
		return null;
	}
	/// <summary>
	/// Deletes the node. A node that does not exist counts as already deleted and returns true.
	/// </summary>
	public bool TryDeleteNode(NodePath path, bool isFolder, bool useSh)
	{
		if (!this.NodeExists(path, isFolder))
		{
			return true;
		}
		bool res = false;
		string fullPath = this.CreateFullPath(path);
		if (useSh)
		{
			// The shell delete's result is returned directly. The call sits outside the try, so
			// its exceptions are not handled here.
			res = ShellFileOperations.DeleteFile(fullPath, ShellFileOperations.FileOperationFlags.FOF_NO_UI);
		}
		else
		{
			try
			{
				if (isFolder)
				{
					Directory.Delete(fullPath, true);
				}
				else
				{
					File.Delete(fullPath);
				}
				res = true;
			}
			catch (Exception exc)
			{
				this.HandleException(exc, String.Format("{0} [{1}] deletion failed. {2}", (isFolder ? "Folder" : "File"), path.Name, exc.Message));
			}
		}
		return res;
	}
	public bool TryRenameNode(NodePath source, NodePath target, bool isFolder)
	{
		if (source.IsEmpty)
		{
			throw new ArgumentException("NodePath source is empty!");
		}
		if (target.IsEmpty)
		{
			throw new ArgumentException("NodePath dest is empty!");
		}
		bool res = false;
		// Only the target's parts are checked. An unsupported target is logged and returns false
		// without touching the disk.
		if (!this.CheckPathForSupport(target))
		{
			this.LogMessage(String.Format("{0}'{1}' moving failed. Target path is not supported.", (isFolder ? "Folder" : "File"), source.Name));
		}
		else
		{
			string srcFullPath = this.CreateFullPath(source);
			string dstFullPath = this.CreateFullPath(target);
			try
			{
				if (isFolder)
				{
					Directory.Move(srcFullPath, dstFullPath);
				}
				else
				{
					File.Move(srcFullPath, dstFullPath);
				}
				res = true;
			}
			catch (Exception exc)
			{
				this.HandleException(exc, String.Format("{0}'{1}' moving failed. {2}", (isFolder ? "Folder" : "File"), source.Name, exc.Message));
			}
		}
		return res;
	}
	public string GetUniqueName(NodePath folderPath, string folderName)
	{
		// Starts at counter zero, so the plain name is returned when no folder has it yet.
		return this.GetUniqueName(this.CreateFullPath(folderPath), folderName, 0);
	}
	/// <summary>
	/// The snapshot gets defaults first, so on failure it holds "now" as the write time and false
	/// flags.
	/// </summary>
	public bool TryGetFileState(NodePath path, ref FileStateSnapshot fileInfoData)
	{
		if (path.IsEmpty)
		{
			throw new ArgumentException("Path is empty!");
		}
		string fullPath = this.CreateFullPath(path);
		fileInfoData.IsReadOnly = false;
		fileInfoData.IsHidden = false;
		fileInfoData.LastWriteTime = DateTime.Now;
		try
		{
			FileInfo fileInfo = new FileInfo(fullPath);
			if ((fileInfo.Attributes & FileAttributes.ReadOnly) != 0)
			{
				fileInfoData.IsReadOnly = true;
			}
			if ((fileInfo.Attributes & FileAttributes.Hidden) != 0)
			{
				fileInfoData.IsHidden = true;
			}
			// IsSystem, IsArchive and IsTemporary are only ever set to true here and are not reset
			// first, so they keep the caller's values when the attribute is absent.
			if ((fileInfo.Attributes & FileAttributes.System) != 0)
			{
				fileInfoData.IsSystem = true;
			}
			if ((fileInfo.Attributes & FileAttributes.Archive) != 0)
			{
				fileInfoData.IsArchive = true;
			}
			if ((fileInfo.Attributes & FileAttributes.Temporary) != 0)
			{
				fileInfoData.IsTemporary = true;
			}
			fileInfoData.LastWriteTime = fileInfo.LastWriteTime;
			return true;
		}
		catch (Exception exc)
		{
			this.HandleException(exc, String.Format("FileInfo for file '{0}' loading failed. {1}", fullPath, exc.Message));
		}
		return false;
	}
	public bool TrySetFileState(NodePath path, FileStateSnapshot fileInfoData)
	{
		if (path.IsEmpty)
		{
			throw new ArgumentException("Path is empty!");
		}
		string fullPath = this.CreateFullPath(path);
		try
		{
			FileInfo fileInfo = new FileInfo(fullPath);
			// Attributes are first reset to Normal, which drops every flag the file had. Only the
			// snapshot's flags are added back, after the write time is set.
			fileInfo.Attributes = FileAttributes.Normal;
			fileInfo.LastWriteTime = fileInfoData.LastWriteTime;
			if (fileInfoData.IsSystem)
			{
				fileInfo.Attributes |= FileAttributes.System;
			}
			if (fileInfoData.IsHidden)
			{
				fileInfo.Attributes |= FileAttributes.Hidden;
			}
			if (fileInfoData.IsReadOnly)
			{
				fileInfo.Attributes |= FileAttributes.ReadOnly;
			}
			if (fileInfoData.IsArchive)
			{
				fileInfo.Attributes |= FileAttributes.Archive;
			}
			if (fileInfoData.IsTemporary)
			{
				fileInfo.Attributes |= FileAttributes.Temporary;
			}
			return true;
		}
		catch (Exception exc)
		{
			this.HandleException(exc, String.Format("FileInfo for file '{0}' applying failed. {1}", fullPath, exc.Message));
		}
		return false;
	}
	public string GetFilePath(NodePath path, out bool isTempFile)
	{
		// Files are used in place, so the returned path is never a temporary one.
		isTempFile = false;
		return this.CreateFullPath(path);
	}
	public string GetDisplayName(NodePath path)
	{
		return this.CreateFullPath(path);
	}
	public string GetRootPath()
	{
		return this.basePath;
	}
	/// <summary>
	/// Restores the unloaded sentinels, a MinValue date and a length of -1, so the next Check call
	/// reads them again.
	/// </summary>
	void INodeInfoProvider.ClearInfo(CompareNode node)
	{
		if (node == null)
		{
			throw new ArgumentNullException("node");
		}
		node.ModifiedDate = DateTime.MinValue;
		if (node is IFileNode)
		{
			((IFileNode)node).Length = -1;
		}
	}
	/// <summary>
	/// Length -1 means not read yet and -2 means unreadable, and the file is read only at -1.
	/// Example: access denied stores -2, and later calls return false without touching the disk
	/// until ClearInfo resets it.
	/// </summary>
	bool INodeInfoProvider.CheckFileNodeLength(IFileNode node)
	{
		if (node == null)
		{
			throw new ArgumentNullException("node");
		}
		if (node.Length == -1)
		{
			string fullPath = this.CreateFullPath(NodePath.FromNode(node as CompareNode));
			try
			{
				node.Length = (new FileInfo(fullPath)).Length;
			}
			catch (UnauthorizedAccessException)
			{
				node.Length = -2;
			}
			catch (IOException)
			{
				node.Length = -2;
			}
		}
		return node.Length != -2;
	}
	/// <summary>
	/// MinValue marks an unread date. A missing node keeps MinValue and returns true, so it is
	/// checked again next time. Access or IO errors store MaxValue and return false, and an
	/// out-of-range time falls back to MinValue.
	/// </summary>
	bool INodeInfoProvider.CheckNodeModifiedDate(CompareNode node)
	{
		if (node == null)
		{
			throw new ArgumentNullException("node");
		}
		if (node.ModifiedDate == DateTime.MinValue)
		{
			bool isFolder = (node is IFolderNode);
			string fullPath = this.CreateFullPath(NodePath.FromNode(node));
			if (String.IsNullOrEmpty(fullPath) || !this.IsNodeAvailable(node))
			{
				node.ModifiedDate = DateTime.MinValue;
				return true;
			}
			try
			{
				if (isFolder)
				{
					node.ModifiedDate = FileUtils.GetDirectoryLastWriteTime(fullPath);
				}
				else
				{
					node.ModifiedDate = FileUtils.GetFileLastWriteTime(fullPath);
				}
			}
			catch (ArgumentOutOfRangeException)
			{
				node.ModifiedDate = DateTime.MinValue;
			}
			catch (UnauthorizedAccessException)
			{
				node.ModifiedDate = DateTime.MaxValue;
			}
			catch (IOException)
			{
				node.ModifiedDate = DateTime.MaxValue;
			}
		}
		return node.ModifiedDate != DateTime.MaxValue;
	}
}
