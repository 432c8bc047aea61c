using System;
using System.IO;

namespace Devart.CodeCompare
{
  /// <summary>
  /// Where the product keeps its settings: the registry key under HKEY_CURRENT_USER (or
  /// HKEY_LOCAL_MACHINE for the installation) and the folder in the user's application data.
  /// </summary>
  public static class ProductPaths
  {
    private const string CompanyName = "Devart";

    public static string ConfigFolderName
    {
      get { return CompareResources.ProductName(true); }
    }

    public static string RegistryKey
    {
      get { return @"Software\" + CompanyName + @"\" + ConfigFolderName; }
    }

    /// <summary>
    /// Made when missing.
    /// </summary>
    public static string UserAppDataFolder
    {
      get
      {
        string folder = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), CompanyName), ConfigFolderName);
        Directory.CreateDirectory(folder);
        return folder;
      }
    }
  }
}
