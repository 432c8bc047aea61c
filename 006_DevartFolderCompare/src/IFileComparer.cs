using System;

namespace Devart.FolderCompare
{
  /// <summary>
  /// Represents a file comparer.
  /// </summary>
  public interface IFileComparer : IDisposable
  {
    /// <summary>
    /// Compares two files.
    /// </summary>
    /// <param name="sourceFilePath">Path to the first file.</param>
    /// <param name="targetFilePath">Path to the second file.</param>
    /// <param name="sourceFileTitle">Separator of the first file.</param>
    /// <param name="targetFileTitle">Separator of the second file.</param>
    /// <param name="isLeftFileTemp">True if left file is created temporarily}</param>
    /// <param name="isRightFileTemp">True if right file is created temporarily}</param>
    void Compare(string sourceFilePath, string targetFilePath, string sourceFileTitle, string targetFileTitle, bool isLeftFileTemp, bool isRightFileTemp);

    /// <summary>
    /// Event handler  called on the completion of the file comparison  
    /// </summary>
    event EventHandler<FileComparisonCompletedEventArgs> ComparisonCompleted;
  }
}
