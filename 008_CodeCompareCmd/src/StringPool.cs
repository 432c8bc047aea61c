namespace CodeCompareCmd
{
  /// <summary>
  /// Lookup of the program's hidden strings. Their encoded resource is not part of this build,
  /// so each id gives its placeholder, the same in every part of the program.
  /// </summary>
  public static class StringPool
  {
    public static readonly StringTable Strings = new StringTable();

    public sealed class StringTable
    {
      public string this[int id]
      {
        get { return new System.Guid(id, 0, 0, new byte[8]).ToString(); }
      }
    }
  }
}
