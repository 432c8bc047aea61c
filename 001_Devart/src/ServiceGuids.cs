/*
 * Three GUIDs parsed from resource strings when the class first initializes; a malformed string
 * fails that initialization.
 */
using System;

internal static class ServiceGuids
{
  public static readonly Guid ShellGuid = new Guid(ResourceStrings.LoadString(1148280660));
  public static readonly Guid ToolWindowGuid = new Guid(ResourceStrings.LoadString(1148280675));
  public static readonly Guid OptionPageGuid = new Guid(ResourceStrings.LoadString(1148280590));
}
