// Stand-in for small pieces of the shell framework's comparison side (Devart.Shell.Compare),
// written from their callers (006 folder comparison): the texts of the folder tree's columns and
// commands, argument error texts, and the value holders the folder view keeps settings in while it
// swaps or reapplies them.
namespace Devart.Shell.Compare
{
  public static class Res
  {
    public static string STCompareColumnName { get { return "Name"; } }
    public static string STCompareColumnLength { get { return "Size"; } }
    public static string STCompareColumnLastWriteTime { get { return "Modified"; } }
    public static string HideIdenticalFiles { get { return "Hide Identical Files"; } }
  }

  public static class DefaultErrors
  {
    public static string STParamCantNull { get { return "The parameter can't be null."; } }
  }

  public static class SRCommon
  {
    public static string nodeSourceCantBeNull { get { return "The source node can't be null."; } }
    public static string nodeTargetCantBeNull { get { return "The target node can't be null."; } }
  }

  /// <summary>The four settings of a path bar, kept while two bars swap theirs.</summary>
  public sealed class BrowseSettings<T1, T2, T3, T4>
  {
    private readonly T1 item1;
    private readonly T2 item2;
    private readonly T3 item3;
    private readonly T4 item4;

    public BrowseSettings(T1 item1, T2 item2, T3 item3, T4 item4)
    {
      this.item1 = item1;
      this.item2 = item2;
      this.item3 = item3;
      this.item4 = item4;
    }

    public T1 GetItem1() { return item1; }
    public T2 GetItem2() { return item2; }
    public T3 GetItem3() { return item3; }
    public T4 GetItem4() { return item4; }
  }

  /// <summary>Two option values kept while the options are reassigned.</summary>
  public sealed class OptionsSnapshot<T1, T2>
  {
    private readonly T1 item1;
    private readonly T2 item2;

    public OptionsSnapshot(T1 item1, T2 item2)
    {
      this.item1 = item1;
      this.item2 = item2;
    }

    public T1 GetItem1() { return item1; }
    public T2 GetItem2() { return item2; }
  }
}
