/*
 * Holds process-wide GUIDs, each built once from a resource string when the class initializes,
 * alongside the characters that file names may not contain.
 */
using System;

internal static class GuidRegistry
{
  /// <summary>
  /// A malformed resource string makes the Guid constructor throw during static initialization, so
  /// the first access to any member of this class then fails with a type initialization error.
  /// </summary>
  public static readonly Guid ServiceGuid = new Guid(ResourceStrings.LoadString(1148280541));
  public static readonly Guid ProviderGuid = new Guid(ResourceStrings.LoadString(1148280550));

  /// <summary>
  /// Invalid file name symbols
  /// </summary>
  public static readonly char[] InvalidFileNameChars =
    {'\\', '|', '/', ':', '*', '?', '"', '<', '>'};

  public static readonly Guid LanguageServiceGuid = new Guid(ResourceStrings.LoadString(1148280499));
  public static readonly Guid SettingsGuid = new Guid(ResourceStrings.LoadString(1148280414));
  public static readonly Guid MenuGuid = new Guid(ResourceStrings.LoadString(1148280429));
  public static readonly Guid CommandGuid = new Guid(ResourceStrings.LoadString(1148280376));
  public static readonly Guid ResourceGuid = new Guid(ResourceStrings.LoadString(1148279237));
  public static readonly Guid PageGuid = new Guid(ResourceStrings.LoadString(1148279278));
}
