/*
 * Declares node-level file system operations addressed by NodePath: existence and availability
 * checks, creation, reading, opening, deletion, renaming, unique naming and timestamp and
 * attribute access, plus display names and a root path. FileStateSnapshot holds the write time and
 * attribute flags passed through TryGetFileState and TrySetFileState.
 */
using System;
using System.IO;
using Devart.FolderCompare;

internal interface IFileSystemAccess
{
	bool IsNodeAvailable(CompareNode node);
	bool NodeExists(NodePath path, bool isFolder);
	bool TryCreateNode(NodePath path, bool isFolder);
	Stream OpenRead(NodePath path);
	/// <summary>
	/// Reports through cancelled whether the user cancelled; prepareFileFunc receives a message and
	/// returns how to proceed.
	/// </summary>
	Stream OpenStream(NodePath path, FileAccess fileAccess, Func<string, OperationStatus> prepareFileFunc, out bool cancelled);
	bool TryDeleteNode(NodePath path, bool isFolder, bool useSh);
	bool TryRenameNode(NodePath sourcePath, NodePath targetPath, bool isFolder);
	string GetUniqueName(NodePath path, string defaultValue);
	/// <summary>
	/// The snapshot is passed by ref, so the caller's value goes in and the implementation may
	/// overwrite it.
	/// </summary>
	bool TryGetFileState(NodePath path, ref FileStateSnapshot state);
	bool TrySetFileState(NodePath path, FileStateSnapshot state);
	/// <summary>
	/// isTempFile tells the caller whether the returned path names a temporary file.
	/// </summary>
	string GetFilePath(NodePath path, out bool isTempFile);
	string GetDisplayName(NodePath path);
	string GetRootPath();
}

internal struct FileStateSnapshot {
    
    public DateTime LastWriteTime;
    
    public bool IsReadOnly;
    
    public bool IsHidden;
    
    public bool IsSystem;
    
    public bool IsArchive;
    
    public bool IsTemporary;
}
