// Stand-in for the shell framework's own texts (Devart.Shell.CommonRes, Devart.Shell.GlossaryRes),
// written from their callers: the button captions and view names callers take from GlossaryRes,
// and the captions and messages of the shell's own menus and dialogs.
namespace Devart.Shell
{
  public static class GlossaryRes
  {
    public static string OkButton { get { return "OK"; } }
    public static string CancelButton { get { return "Cancel"; } }
    public static string YesButton { get { return "&Yes"; } }
    public static string NoButton { get { return "&No"; } }
    public static string Code { get { return "Code"; } }
    public static string Design { get { return "Design"; } }
  }
}

namespace Devart.Shell.CommonRes
{
  public static class ShellRes
  {
    public static string FileMenu { get { return "&File"; } }
    public static string EditMenu { get { return "&Edit"; } }
    public static string ViewMenu { get { return "&View"; } }
    public static string ToolsMenu { get { return "&Tools"; } }
    public static string WindowMenu { get { return "&Window"; } }
    public static string HelpMenu { get { return "&Help"; } }
    public static string StandardToolbar { get { return "Standard"; } }
    public static string CodeEditorBar { get { return "Text Editor"; } }

    public static string FileNew { get { return "&New File"; } }
    public static string FileOpen { get { return "&Open File..."; } }
    public static string FileClose { get { return "&Close"; } }
    public static string FileSave { get { return "&Save"; } }
    public static string FileSaveAs { get { return "Save &As..."; } }
    public static string FileRecentFiles { get { return "Recent &Files"; } }
    public static string FileExit { get { return "E&xit"; } }
    public static string EditUndo { get { return "&Undo"; } }
    public static string EditRedo { get { return "&Redo"; } }
    public static string EditCut { get { return "Cu&t"; } }
    public static string EditCopy { get { return "&Copy"; } }
    public static string EditPaste { get { return "&Paste"; } }
    public static string EditSelectAll { get { return "Select &All"; } }
    public static string EditListMembers { get { return "List &Members"; } }
    public static string EditParameterInfo { get { return "&Parameter Info"; } }
    public static string EditQuickInfo { get { return "&Quick Info"; } }
    public static string EditCompleteWord { get { return "Complete &Word"; } }
    public static string EditToggleOutlining { get { return "&Toggle Outlining Expansion"; } }
    public static string EditToggleAllOutlining { get { return "Toggle &All Outlining"; } }
    public static string EditStopOutlining { get { return "&Stop Outlining"; } }
    public static string EditCollapseToDefinitions { get { return "&Collapse to Definitions"; } }
    public static string EditCommentSelection { get { return "Co&mment Selection"; } }
    public static string EditUncommentSelection { get { return "&Uncomment Selection"; } }
    public static string EditGoToDefinition { get { return "&Go To Definition"; } }
    public static string ViewToolbars { get { return "&Toolbars"; } }
    public static string ViewStatusBar { get { return "&Status Bar"; } }
    public static string ViewOtherWindows { get { return "Other &Windows"; } }
    public static string ViewSkins { get { return "S&kins"; } }
    public static string ToolsOptions { get { return "&Options..."; } }
    public static string WindowCloseAll { get { return "C&lose All Documents"; } }
    public static string WindowList { get { return "&Windows"; } }
    public static string HelpContents { get { return "&Contents"; } }
    public static string HelpCheckUpdates { get { return "Check for &Updates"; } }
    public static string HelpAbout { get { return "&About"; } }

    public static string Ready { get { return "Ready"; } }
    public static string AllFilesFilter { get { return "All Files (*.*)|*.*"; } }
    public static string OptionsCaption { get { return "Options"; } }
    public static string OptionsImport { get { return "&Import..."; } }
    public static string OptionsExport { get { return "&Export..."; } }
    public static string OptionsReset { get { return "&Reset"; } }
    public static string OptionsResetQuestion { get { return "Reset all settings to their defaults?"; } }
    public static string OptionsFilter { get { return "Settings (*.xml)|*.xml|All Files (*.*)|*.*"; } }
    public static string OptionsNoPages { get { return "No option pages are defined."; } }
    public static string HelpButton { get { return "&Help"; } }
    public static string Close { get { return "&Close"; } }
    public static string CloseAllButThis { get { return "Close All &But This"; } }

    public static string SaveChangesQuestion { get { return "Save changes to {0}?"; } }
    public static string DocumentCannotBeSaved { get { return "{0} cannot be saved to a file."; } }
    public static string BinaryFileQuestion { get { return "{0} looks like a binary file. Open it as text anyway?"; } }
    public static string NoFactory { get { return "No document type opens {0}."; } }
    public static string HelpFileMissing { get { return "The help file {0} is not installed."; } }
    public static string NoUpdateSource { get { return "The product names no page to look for updates on."; } }
    public static string AboutText { get { return "{0}\nVersion {1}"; } }
    public static string ErrorCaption { get { return "Error"; } }
  }
}
