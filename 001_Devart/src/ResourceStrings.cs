/// <summary>
/// Lookup of the program's hidden strings. Their encoded resource is not part of this build, so
/// each id gives its placeholder, the same in every part of the program.
/// </summary>
internal static class ResourceStrings
{
  public static string LoadString(int id)
  {
    return new System.Guid(id, 0, 0, new byte[8]).ToString();
  }

  public static string LookupString(int id)
  {
    return LoadString(id);
  }
}
