// Stand-in for the shell framework's own identifiers (Devart.Shell, Devart.Shell.Composition;
// Composition is a class, since 004 names Composition.VSShellConsts under "using Devart.Shell"),
// written from their callers: the group of the shell's standard commands, the editor commands an
// editor registers handlers for, and the names of the shell's own menus and bars that modules may
// name as parents.
namespace Devart.Shell
{
  public static class MenuManager
  {
    public static class Identifiers
    {
      public const string StandardCommandGroup = "Devart.Shell.Standard";

      public const string MainMenu = "MainMenu";
      public const string FileMenu = "File";
      public const string EditMenu = "Edit";
      public const string ViewMenu = "View";
      public const string ToolsMenu = "Tools";
      public const string WindowMenu = "Window";
      public const string HelpMenu = "Help";
      public const string CodeEditorBar = "CodeEditor";

      public const string FileNew = "FileNew";
      public const string FileOpen = "FileOpen";
      public const string FileClose = "FileClose";
      public const string FileSave = "FileSave";
      public const string FileSaveAs = "FileSaveAs";
      public const string FileRecentFiles = "FileRecentFiles";
      public const string FileExit = "FileExit";
      public const string EditUndo = "EditUndo";
      public const string EditRedo = "EditRedo";
      public const string EditCut = "EditCut";
      public const string EditCopy = "EditCopy";
      public const string EditPaste = "EditPaste";
      public const string EditSelectAll = "EditSelectAll";
      public const string ViewStatusBar = "ViewStatusBar";
      public const string ViewToolbars = "ViewToolbars";
      public const string ViewOtherWindows = "ViewOtherWindows";
      public const string ViewSkins = "ViewSkins";
      public const string ToolsOptions = "ToolsOptions";
      public const string WindowCloseAll = "WindowCloseAll";
      public const string WindowList = "WindowList";
      public const string HelpContents = "HelpContents";
      public const string HelpCheckUpdates = "HelpCheckUpdates";
      public const string HelpAbout = "HelpAbout";
    }
  }

  /// <summary>
  /// The editor commands of the shell's standard group; an editor registers handlers for them.
  /// </summary>
  public static class ContextMenuManager
  {
    public static class Identifiers
    {
      public const string EditorContextMenu = "EditorContextMenu";
      public const string QuickInfo = "QuickInfo";
      public const string CompleteWord = "CompleteWord";
      public const string ParameterInfo = "ParameterInfo";
      public const string CollapseToDefinitions = "CollapseToDefinitions";
      public const string ToggleOutlining = "ToggleOutlining";
      public const string ToggleAllOutlining = "ToggleAllOutlining";
      public const string StopOutlining = "StopOutlining";
      public const string CommentSelection = "CommentSelection";
      public const string UncommentSelection = "UncommentSelection";
      public const string GoToDefinition = "GoToDefinition";
    }
  }
}

namespace Devart.Shell
{
  public static class Composition
  {
    /// <summary>
    /// The Visual Studio names of the editor commands, as the shell's standard group has them.
    /// </summary>
    public static class VSShellConsts
    {
      public const string EditListMembersCmd = "ListMembers";
      public const string EditParameterInfoCmd = Devart.Shell.ContextMenuManager.Identifiers.ParameterInfo;
      public const string EditCompleteWordCmd = Devart.Shell.ContextMenuManager.Identifiers.CompleteWord;
      public const string EditQuickInfoCmd = Devart.Shell.ContextMenuManager.Identifiers.QuickInfo;
    }
  }
}
