/// <summary>
/// Lookup of this part's hidden strings. Their encoded resource is not part of this build, so each
/// id gives its placeholder, the same in every part of the program.
/// </summary>
internal static class StringResolver
{
  public static string DecodeString(int id)
  {
    return new System.Guid(id, 0, 0, new byte[8]).ToString();
  }
}
