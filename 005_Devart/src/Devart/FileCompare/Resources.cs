namespace Devart.FileCompare
{
  /// <summary>
  /// The resource texts as the files of this namespace name them: Resources.OpenFirstFile... and
  /// (FileCompare.)Resources.Strings.*, both read from the Resources.Strings resource set.
  /// </summary>
  internal static class Resources
  {
    internal static string OpenFirstFile
    {
      get { return global::Resources.Strings.OpenFirstFile; }
    }

    internal static string OpenSecondFile
    {
      get { return global::Resources.Strings.OpenSecondFile; }
    }

    internal static string OpenThirdFile
    {
      get { return global::Resources.Strings.OpenThirdFile; }
    }

    /// <summary>
    /// The same texts as global::Resources.Strings (its static members are reached through this name).
    /// </summary>
    internal sealed class Strings : global::Resources.Strings
    {
      private Strings()
      {
      }
    }
  }
}
