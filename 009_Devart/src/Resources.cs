// The package's plain-text resources: the keys the code reads, with short plain values.
namespace Resources
{
  internal static class CommonUIStrings
  {
    /// <summary>
    /// One placeholder, {0}, filled by string.Format; the text reads it as a count of windows.
    /// </summary>
    public const string UnsavedDataInCodeCompareWindowsMessageFormat = "{0} windows hold unsaved changes. Save them before closing?";
  }

  internal static class CodeCompareSR
  {
    /// <summary>
    /// Needs one format argument for {0}.
    /// </summary>
    public const string PackageDescription = "File and folder comparison and merge. Licences: {0}";
  }
}

namespace Devart.CodeCompare
{
  /// <summary>
  /// Relative, with two segments; Path.Combine puts the directory separator between them.
  /// </summary>
  internal static class Constants
  {
    /// <summary>The package's folder under the user's application data.</summary>
    public static readonly string LOCATION_IN_APP_DATA = System.IO.Path.Combine("Devart", ProductPaths.ConfigFolderName);
  }
}

namespace Devart.CodeCompare.Vs
{
  /// <summary>
  /// Texts for the Difference Explorer's caption and its command description.
  /// </summary>
  internal static class Vs
  {
    public const string DiffExplorerCaption = "Difference Explorer";
    public const string DiffExplorerDescription = "Show the Difference Explorer";
  }

  /// <summary>
  /// Text shown while no comparison supplies differences.
  /// </summary>
  internal static class Loc
  {
    public const string CaptionDifference = "Open a file comparison to see its differences here.";
  }

  internal static class VsConstants
  {
    /// <summary>
    /// Includes the leading dot.
    /// </summary>
    public const string CSharpExtension = ".cs";
  }
}

namespace Devart.CodeCompare.Vs.Properties
{
  internal static class Resources
  {
    /// <summary>
    /// Takes two format arguments, {0} and {1}; string.Format with fewer throws FormatException.
    /// </summary>
    public const string FailedToWrapEditor = "The editor of the {0} file ({1}) cannot be shown in a comparison.";
    public const string FileNameTitle = "File {0}";
  }
}
