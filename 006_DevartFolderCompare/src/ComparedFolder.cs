/*
 * Holds a folder path and a display title, with value equality over both. The path setter makes
 * every non-empty path end with PathHelper.PathSeparator.
 */
using System;
using Devart.Common;
using Devart.Shell.Compare;

namespace Devart.FolderCompare
{
  public class ComparedFolder : IEquatable<ComparedFolder>
  {
    public ComparedFolder()
      : this(String.Empty, String.Empty)
    {
    }

    public ComparedFolder(string path) 
      : this(path, String.Empty)
    {
    }

    public ComparedFolder(string path, string title)
    {
      Path = path;
      this.title = title;
    }

    public static ComparedFolder Empty
    {
      get { return new ComparedFolder(); }
    }

    private string path;
    public string Path
    {
      get { return this.path; }
      set 
      { 
        this.path = value;
        // Null and empty paths stay as they are. Otherwise a missing trailing separator is
        // appended, so a path set with or without it stores the same text. The constructors go
        // through this setter too.
        if (!String.IsNullOrEmpty(this.path) && !this.path.EndsWith(PathHelper.PathSeparator))
        {
          this.path += PathHelper.PathSeparator;
        }
      }
    }
    
    private string title;
    public string Title
    {
      get { return this.title; }
      set { this.title = value; }
    }
    
    public static bool operator ==(ComparedFolder first, ComparedFolder second)
    {
      if (Object.ReferenceEquals(first, null))
      {
        return Object.ReferenceEquals(second, null);
      }
      return first.Equals(second);
    }

    public static bool operator !=(ComparedFolder first, ComparedFolder second)
    {
      return !(first == second);
    }

    public override bool Equals(object obj)
    {
      return Equals(obj as ComparedFolder);
    }

    public override int GetHashCode()
    {
      // Requires path and title to be non-null.
      return path.GetHashCode() ^ title.GetHashCode();
    }

    #region IEquatable<ComparedFolder> Members

    public bool Equals(ComparedFolder other)
    {
      // Compares path and title with ordinal, case-sensitive string equality, so folders that
      // differ only in letter case are unequal.
      return other != null && ( this.path == other.path && this.title == other.title);
    }
    #endregion
  }
}
