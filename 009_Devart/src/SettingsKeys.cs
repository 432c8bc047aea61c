/*
 * Picks, once in the static constructor, one of two fixed sets of hive name, value prefix, cache
 * key name, product name and service prefix, depending on whether the Visual Studio user-settings
 * registry key name contains a decoded marker. The marked set leaves ProductName empty, which
 * PromotionTooltips treats as a reason to show nothing.
 */
using System;
using Devart.CodeCompare.Vs;

/// <summary>
/// Holds the names used to store the product settings.
/// </summary>
internal static class SettingsKeys
{
  public static readonly string HiveName;
  public static readonly string ValuePrefix;
  public static readonly string CacheKeyName;
  public static readonly string ProductName;
  public static readonly string ServicePrefix;

  static SettingsKeys()
  {
    string registryKeyName = null;
    try {
      // If the key name cannot be obtained, the error is ignored and the second set is used.
      registryKeyName = VsUtils.GetUserSettingsRegistryKeyName();
    } catch {
    }

    // Fields are assigned only here, so every later reader sees the same set for the life of the
    // process.
    if (registryKeyName != null && registryKeyName.Contains(StringResolver.DecodeString(-1947990503))) {
      HiveName = StringResolver.DecodeString(-1947990427);
      ValuePrefix = StringResolver.DecodeString(-1947990409);
      CacheKeyName = StringResolver.DecodeString(-1947990463);
      ProductName = string.Empty;
      ServicePrefix = StringResolver.DecodeString(-1947990443);
      return;
    }

    HiveName = StringResolver.DecodeString(-1947990389);
    ValuePrefix = StringResolver.DecodeString(-1947990369);
    CacheKeyName = StringResolver.DecodeString(-1947990295);
    ProductName = StringResolver.DecodeString(-1947990331);
    ServicePrefix = StringResolver.DecodeString(-1947990719);
  }
}
