namespace Devart.FolderCompare
{
  /// <summary>
  /// Specifies the mode how the parent structure(directories)
  /// should be copied when moving or copying selected file(directory)
  /// </summary>
  public enum StructureCopyMode
  {
    /// <summary>
    /// No structure should be copied
    /// </summary>
    None = 0,

    /// <summary>
    /// No structure should be copied.
    /// Copied files and directories will be placed in parent directory
    /// (Parent directory of viewed files) in the target(other) panel. 
    /// </summary>
    Base = 2,

    /// <summary>
    /// Copies relative structure when copying files and directories.
    /// The folder structure that the copied files and directories are a part of
    /// (directories that are hierarchical parents of the copied files and directories)
    /// is recreated at the target(other) panel. 
    /// </summary>
    Relative = 1
  }
}
