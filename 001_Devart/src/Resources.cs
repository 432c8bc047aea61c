/// <summary>
/// The program's plain-text resources: the keys the code reads, with short plain values.
/// </summary>
internal static class Resources
{
  public const string CodeCompareMonikerBase = "Compare:";
  public const string SmartUnitMonikerStr = ".smart";
  public const string LineDiffMonikerStr = ".linediff";
  public const string OpenDialogDescription = "Compare Files";
  public const string OpenCodeDialogDescription = "Code Files";
  /// <summary>
  /// Uses the file-dialog filter syntax: a description and its pattern separated by '|'. Any
  /// further filter appended to it needs another '|' between the pairs.
  /// </summary>
  public const string AllFiles = "All Files (*.*)|*.*";
  /// <summary>
  /// This is a composite format string whose {0} takes one argument through string.Format.
  /// Formatting it with no argument throws FormatException.
  /// </summary>
  public const string SaveChangesQuestion = "Save changes to {0}?";
  public const string StatusReadyText = "Ready";
  public const string ViewOpenTextFilesMode = "Text";
  // The command groups a comparison document gates are the comparison's own groups, as
  // ShellStrings hands them to its commands (A standard, B merge, C navigation).
  public const string StandardCommandsGroupGUIDstring = CodeCompareMonikerBase;
  public const string ComparisonCommandsGroupGUIDstring = "6c8e1d4a-3b1f-4f6e-9d0a-1a2b3c4d5e02";
  public const string MergeCommandsGroupGUIDstring = OpenDialogDescription;
  public const string NavigationCommandsGroupGUIDstring = AllFiles;
  public const string MergeByButtonCommandsGroupGUIDstring = OpenDialogDescription;
  public const string GlobalHelpCommandsGroupGUID = "6c8e1d4a-3b1f-4f6e-9d0a-1a2b3c4d5e06";
}

namespace Devart.Compare
{
  /// <summary>
  /// Inside the Devart.Compare namespace, the short name Resources binds to this class rather than
  /// the global one. There the global constants above are reachable only as global::Resources.
  /// </summary>
  internal static class Resources
  {
    /// <summary>
    /// The option of the Esc key's behaviour, as the file compare option group names it.
    /// </summary>
    public const string ClosingByEsc = "ClosingByEscBehavior";
  }
}

namespace Devart.CodeCompare.Properties
{
  internal static class Txt
  {
    /// <summary>
    /// Txt lives in its own namespace, so this caption is reached as Txt.DefaultMainFormCaption
    /// whichever Resources class is in scope.
    /// </summary>
    public const string DefaultMainFormCaption = "Compare";
  }
}

namespace Devart.CodeCompare.Studio
{
  /// <summary>
  /// In Devart.CodeCompare.Studio, code such as GeneralPageControl that writes Resources gets this
  /// class. Members like AllFiles or StatusReadyText are reached from there only through
  /// global::Resources.
  /// </summary>
  internal static class Resources
  {
    public const string DefaultDocumentCaption = "Comparison";
    public const string MessageHeader = "Compare";
    public const string CloseCurrentTabAction_Description = "Close the current tab";
    public const string DoYouwantToCloseCurrentWindowOrTab = "Do you want to close the current tab or the window?";
    public const string DoNotCloseWindow = "Do not close";
    public const string CloseAllTabs = "Close all tabs";
    public const string CloseActiveTab = "Close active tab";
    public const string Action_ChangeLanguage_Description = "Change language";
    public const string Languages_CSharp = "C#";
    public const string Languages_Cpp = "C++";
    public const string Languages_CSS = "CSS";
    public const string Languages_HTML = "HTML";
    public const string Languages_Java = "Java";
    public const string Languages_JScript = "JavaScript";
    public const string Languages_Pascal = "Pascal";
    public const string Languages_PHP = "PHP";
    public const string Languages_PlainText = "Text";
    public const string Languages_SQL = "SQL";
    public const string Languages_VisualBasic = "Visual Basic";
    public const string Languages_XML = "XML";
    /// <summary>
    /// The help keys are short lowercase words and no two are alike, so each key names exactly one
    /// help topic.
    /// </summary>
    public const string CompareHelpKey = "compare";
    public const string ContextHelpKey = "context";
    public const string EditorHelpKey = "editor";
    public const string SyntaxHelpKey = "syntax";
    public const string UnitHelpKey = "unit";
    public const string OptionsHelpKey = "options";
    public const string ShellHelpKey = "shell";
    public const string FolderHelpKey = "folder";
    public const string FileHelpKey = "file";
    public const string TextHelpKey = "text";
    public const string ViewHelpKey = "view";
    public const string MergeHelpKey = "merge";
    public const string SettingsHelpKey = "settings";
  }
}
