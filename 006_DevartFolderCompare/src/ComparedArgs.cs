/*
 * Pairs the source and target folder of a comparison with an optional handler that runs when the
 * comparison closes. Equality and hashing use only the two ComparedFolder values, so two args with
 * different handlers compare equal.
 */
using System;
using Devart.Shell.Compare;

namespace Devart.FolderCompare
{
  public class ComparedArgs : IEquatable<ComparedArgs>
  {
    private readonly CodeCompareCloseHandler closeHandler;
    private ComparedFolder sourceComparedFolder;
    private ComparedFolder targetComparedFolder;

    /// <summary>
    /// No close handler and two empty folders; this is what Empty returns, and what ComparedArgsMap
    /// returns for unknown monikers.
    /// </summary>
    public ComparedArgs()
      : this(null, ComparedFolder.Empty, ComparedFolder.Empty)
    {
    }

    public ComparedArgs(CodeCompareCloseHandler closeHandler, string sourceComparedFolder, string targetFolder)
      : this (closeHandler, new ComparedFolder(sourceComparedFolder), new ComparedFolder(targetFolder))
    {
    }

    public ComparedArgs(CodeCompareCloseHandler closeHandler, ComparedFolder sourceComparedFolder, ComparedFolder targetComparedFolder)
    {
      this.sourceComparedFolder = sourceComparedFolder;
      this.targetComparedFolder = targetComparedFolder;
      this.closeHandler = closeHandler;
    }

    /// <summary>
    /// Builds a new instance on each call, so test against it with == or Equals, not with reference
    /// equality.
    /// </summary>
    public static ComparedArgs Empty
    {
      get { return new ComparedArgs(); }
    }
    
    public ComparedFolder SourceComparedFolder
    {
      get { return sourceComparedFolder; }
      set { sourceComparedFolder = value; }
    }
    
    public ComparedFolder TargetComparedFolder
    {
      get { return targetComparedFolder; }
      set { targetComparedFolder = value; }
    }

    /// <summary>
    /// Does nothing without a handler; the sender is this args object.
    /// </summary>
    public void OnCloseCompare()
    {
      if (closeHandler != null)
      {
        closeHandler(this, new CodeCompareCloseEventArgs());
      }
    }
    
    /// <summary>
    /// Null equals only null; otherwise Equals decides.
    /// </summary>
    public static bool operator ==(ComparedArgs first, ComparedArgs second)
    {
      if (Object.ReferenceEquals(first, null))
      {
        return Object.ReferenceEquals(second, null);
      }
      return first.Equals(second);
    }

    public static bool operator !=(ComparedArgs first, ComparedArgs second)
    {
      return !(first == second);
    }

    public override bool Equals(object obj)
    {
      return Equals(obj as ComparedArgs);
    }

    public override int GetHashCode()
    {
      return sourceComparedFolder.GetHashCode() ^ targetComparedFolder.GetHashCode();
    }

    #region IEquatable<CompareArgs> Members

    /// <summary>
    /// The folders are compared with ComparedFolder's ==, which compares path and title.
    /// </summary>
    public bool Equals(ComparedArgs other)
    {
      return other != null && (sourceComparedFolder == other.SourceComparedFolder && targetComparedFolder == other.TargetComparedFolder);
    }

    #endregion
  }
}
