// Stand-in for the shell framework's compared-item description (Devart.Shell.Compare), written
// from its callers: one side of a comparison as the command line and IPC pass it on.
namespace Devart.Shell.Compare
{
  public enum ComparedItemType
  {
    Unknown,
    File,
    Folder,
    TempFile,
    TempFolder,
    VirtualFile,
    OpenFile,
    Text,
    Content,
    Empty,
    Nothing,
    Undefined,
    Added,
    Changed,
    ChangedFormat,
    Deleted
  }

  public enum ComparisonLayout
  {
    RightToLeft,
    SinglePanel,
    SourceBaseTarget,
    BaseLeftTargetRight
  }

  /// <summary>
  /// A value type; Empty is an item with an empty path, and two items are equal when all fields are.
  /// </summary>
  public struct ComparedItemInfo : System.IEquatable<ComparedItemInfo>
  {
    public static readonly ComparedItemInfo Empty = new ComparedItemInfo { FileName = string.Empty };

    public string FileName;
    public string Title;
    public string Revision;
    public string RepositoryFilePath;
    public string LangExt;
    public string OriginalFilePath;
    public ComparedItemType Type;
    public bool IsTempFile;

    public bool Equals(ComparedItemInfo other)
    {
      return FileName == other.FileName && Title == other.Title && Revision == other.Revision &&
        RepositoryFilePath == other.RepositoryFilePath && LangExt == other.LangExt &&
        OriginalFilePath == other.OriginalFilePath && Type == other.Type && IsTempFile == other.IsTempFile;
    }

    public override bool Equals(object obj)
    {
      return obj is ComparedItemInfo && Equals((ComparedItemInfo)obj);
    }

    public override int GetHashCode()
    {
      return (FileName ?? string.Empty).GetHashCode() ^ (int)Type;
    }

    public static bool operator ==(ComparedItemInfo left, ComparedItemInfo right)
    {
      return left.Equals(right);
    }

    public static bool operator !=(ComparedItemInfo left, ComparedItemInfo right)
    {
      return !left.Equals(right);
    }
  }
}
