using System.ComponentModel;

namespace Devart.FolderCompare
{
  /// <summary>
  /// Specifies the content comparing mode
  /// </summary>
  public enum CompareContentMode
  {
    /// <summary>
    /// Binary comparison of the content
    /// </summary>
    [Description("Binary")]
    Binary = 1,
    
    /// <summary>
    /// Rules-based comparison of the content (i.e. empty string == or != string.Emtpy)
    /// </summary>
    [Description("Rules-based")]
    RulesBased = 2
  }
}
