// Stand-in for the shell framework's own commands and menus (Devart.Shell.Studio), written from its
// callers: File, Edit, View, Tools, Window and Help, added through the same command and bar
// services the modules use (group MenuManager.Identifiers.StandardCommandGroup), handled last,
// after the active window and the modules; the start parameters turn items off.
using System;
using Devart.Shell.Interfaces;
using System.Collections.Generic;
using System.Windows.Forms;
using Devart.Shell.CommonRes;
using Devart.Shell.Utils;
using Ids = Devart.Shell.MenuManager.Identifiers;
using Editor = Devart.Shell.ContextMenuManager.Identifiers;

namespace Devart.Shell.Studio
{
  internal sealed class ShellCommands : CommandTargetHelper
  {
    private const string Group = Ids.StandardCommandGroup;

    private readonly StudioShell shell;

    public ShellCommands(StudioShell shell)
    {
      this.shell = shell;
    }

    public void Register()
    {
      ICommandService commands = shell.CommandService;
      CommandBarService bars = shell.CommandBarService;
      StudioUIParameters ui = shell.InitParameters.UI;
      StudioFeatures features = shell.InitParameters.Features;

      bars.AddCommandBar(CommandBarType.MenuBar, Ids.MainMenu, null, null, 0, true, null, null, Guid.Empty);
      bars.AddCommandBar(CommandBarType.Popup, Ids.FileMenu, ShellRes.FileMenu, Ids.MainMenu, 100, true, null, null, Guid.Empty);
      bars.AddCommandBar(CommandBarType.Popup, Ids.EditMenu, ShellRes.EditMenu, Ids.MainMenu, 200, true, null, null, Guid.Empty);
      bars.AddCommandBar(CommandBarType.Popup, Ids.ViewMenu, ShellRes.ViewMenu, Ids.MainMenu, 300, true, null, null, Guid.Empty);
      bars.AddCommandBar(CommandBarType.Popup, Ids.ToolsMenu, ShellRes.ToolsMenu, Ids.MainMenu, 800, true, null, null, Guid.Empty);
      bars.AddCommandBar(CommandBarType.Popup, Ids.WindowMenu, ShellRes.WindowMenu, Ids.MainMenu, 900, true, null, null, Guid.Empty);
      bars.AddCommandBar(CommandBarType.Popup, Ids.HelpMenu, ShellRes.HelpMenu, Ids.MainMenu, 950, true, null, null, Guid.Empty);

      bool newAndOpen = features.AllowNewFileAndOpenCommands;
      if (newAndOpen && ui.MenuFileNew)
        Add(Ids.FileNew, ShellRes.FileNew, Ids.FileMenu, 110, Keys.Control | Keys.N, FileNew, HasFactories);
      if (newAndOpen && ui.Opening)
        Add(Ids.FileOpen, ShellRes.FileOpen, Ids.FileMenu, 120, Keys.Control | Keys.O, FileOpen, HasFactories);
      Add(Ids.FileClose, ShellRes.FileClose, Ids.FileMenu, 210, Keys.Control | Keys.F4,
        delegate { shell.WindowService.ActiveDocumentWindow.Close(); }, () => shell.WindowService.ActiveDocumentWindow != null);
      Add(Ids.FileSave, ShellRes.FileSave, Ids.FileMenu, 310, Keys.Control | Keys.S,
        delegate { shell.DocumentService.SaveDocument(ActiveDocument, SaveOptions.SaveWithoutPrompt, null); },
        () => ActiveDocument != null && ActiveDocument.Modified && !ActiveDocument.ReadOnly);
      Add(Ids.FileSaveAs, ShellRes.FileSaveAs, Ids.FileMenu, 320, Keys.None,
        delegate { shell.DocumentService.SaveDocument(ActiveDocument, SaveOptions.Default, null); },
        () => ActiveDocument is IPersistFileFormat);
      if (ui.MenuRecentFiles)
      {
        bars.AddCommandBar(CommandBarType.Popup, Ids.FileRecentFiles, ShellRes.FileRecentFiles, Ids.FileMenu, 410, true, null, null, Guid.Empty);
        bars.SetFiller(Ids.FileRecentFiles, bars.FillRecentFiles);
      }
      Add(Ids.FileExit, ShellRes.FileExit, Ids.FileMenu, 910, Keys.None, delegate { shell.Exit(); }, null);

      Add(Ids.EditUndo, ShellRes.EditUndo, Ids.EditMenu, 110, Keys.Control | Keys.Z,
        delegate { FocusedTextBox.Undo(); }, () => FocusedTextBox != null && FocusedTextBox.CanUndo);
      Add(Ids.EditRedo, ShellRes.EditRedo, Ids.EditMenu, 120, Keys.Control | Keys.Y, Redo, () => FocusedRichTextBox != null && FocusedRichTextBox.CanRedo);
      // A focused editor's own clipboard commands stand beside a text box's.
      Add(Ids.EditCut, ShellRes.EditCut, Ids.EditMenu, 210, Keys.Control | Keys.X,
        delegate { if (FocusedTextBox != null) FocusedTextBox.Cut(); else FocusedClipboardUser.Cut(); },
        () => FocusedTextBox != null ? !FocusedTextBox.ReadOnly && FocusedTextBox.SelectionLength > 0 : FocusedClipboardUser != null && FocusedClipboardUser.CanCut);
      Add(Ids.EditCopy, ShellRes.EditCopy, Ids.EditMenu, 220, Keys.Control | Keys.C,
        delegate { if (FocusedTextBox != null) FocusedTextBox.Copy(); else FocusedClipboardUser.Copy(); },
        () => FocusedTextBox != null ? FocusedTextBox.SelectionLength > 0 : FocusedClipboardUser != null && FocusedClipboardUser.CanCopy);
      Add(Ids.EditPaste, ShellRes.EditPaste, Ids.EditMenu, 230, Keys.Control | Keys.V,
        delegate { if (FocusedTextBox != null) FocusedTextBox.Paste(); else FocusedClipboardUser.Paste(); },
        () => FocusedTextBox != null ? !FocusedTextBox.ReadOnly && Clipboard.ContainsText() : FocusedClipboardUser != null && FocusedClipboardUser.CanPaste);
      Add(Ids.EditSelectAll, ShellRes.EditSelectAll, Ids.EditMenu, 310, Keys.Control | Keys.A,
        delegate { FocusedTextBox.SelectAll(); }, () => FocusedTextBox != null);

      // The editor commands: editors register their handlers for them; they have no place on the
      // shell's menus, the editor modules put them where they want them.
      AddEditorCommand(Editor.QuickInfo, ShellRes.EditQuickInfo);
      AddEditorCommand(Editor.CompleteWord, ShellRes.EditCompleteWord);
      AddEditorCommand(Editor.ParameterInfo, ShellRes.EditParameterInfo);
      AddEditorCommand(Composition.VSShellConsts.EditListMembersCmd, ShellRes.EditListMembers);
      AddEditorCommand(Editor.CollapseToDefinitions, ShellRes.EditCollapseToDefinitions);
      AddEditorCommand(Editor.ToggleOutlining, ShellRes.EditToggleOutlining);
      AddEditorCommand(Editor.ToggleAllOutlining, ShellRes.EditToggleAllOutlining);
      AddEditorCommand(Editor.StopOutlining, ShellRes.EditStopOutlining);
      AddEditorCommand(Editor.CommentSelection, ShellRes.EditCommentSelection);
      AddEditorCommand(Editor.UncommentSelection, ShellRes.EditUncommentSelection);
      AddEditorCommand(Editor.GoToDefinition, ShellRes.EditGoToDefinition);
      // The editor's own bars, which editor modules fill: its toolbar and the context menu it shows.
      bars.AddCommandBar(CommandBarType.Toolbar, Ids.CodeEditorBar, ShellRes.CodeEditorBar, null, 40, true, null, null, Guid.Empty);
      bars.AddCommandBar(CommandBarType.Popup, Editor.EditorContextMenu, null, null, 0, true, null, null, Guid.Empty);

      bars.AddCommandBar(CommandBarType.Popup, Ids.ViewToolbars, ShellRes.ViewToolbars, Ids.ViewMenu, 110, true, null, null, Guid.Empty);
      bars.SetFiller(Ids.ViewToolbars, FillToolbars);
      AddCommand(Ids.ViewStatusBar, ShellRes.ViewStatusBar, Ids.ViewMenu, 120, Keys.None,
        delegate { shell.StatusBarService.Visible = !shell.StatusBarService.Visible; },
        delegate(ICommand command) { command.Checked = shell.StatusBarService.Visible; });
      if (ui.MenuViewOtherWindows)
      {
        bars.AddCommandBar(CommandBarType.Popup, Ids.ViewOtherWindows, ShellRes.ViewOtherWindows, Ids.ViewMenu, 210, true, null, null, Guid.Empty);
        bars.SetFiller(Ids.ViewOtherWindows, FillToolWindows);
      }
      if (!ui.HideMenuSkins)
      {
        bars.AddCommandBar(CommandBarType.Popup, Ids.ViewSkins, ShellRes.ViewSkins, Ids.ViewMenu, 310, true, null, null, Guid.Empty);
        bars.SetFiller(Ids.ViewSkins, FillSkins);
      }

      Add(Ids.ToolsOptions, ShellRes.ToolsOptions, Ids.ToolsMenu, 910, Keys.None, delegate { shell.OptionService.EditOptions(null); }, null);

      Add(Ids.WindowCloseAll, ShellRes.WindowCloseAll, Ids.WindowMenu, 110, Keys.None,
        delegate { shell.DocumentService.CloseDocuments(null, SaveOptions.NotDefined); }, () => shell.WindowService.OpenedTabsCount > 0);
      bars.SetFiller(Ids.WindowMenu, FillWindows);

      Add(Ids.HelpContents, ShellRes.HelpContents, Ids.HelpMenu, 110, Keys.F1, delegate { ShowContextHelp(); }, null);
      commands.AddCommand(Ids.HelpCheckUpdates, Group, Group, ShellRes.HelpCheckUpdates, null, -1, CommandBehaviour.MenuItem);
      RegisterCommandHandlers(Ids.HelpCheckUpdates, Group, shell.InvokeCheckUpdates, shell.UpdateCheckUpdates);
      bars.AddBarControl(CommandBarControlType.StandardMenuItem, Ids.HelpCheckUpdates, Group, Ids.HelpMenu, 210);
      Add(Ids.HelpAbout, ShellRes.HelpAbout, Ids.HelpMenu, 910, Keys.None, delegate { shell.ShowAbout(); }, null);
    }

    private IDocument ActiveDocument
    {
      get { return shell.DocumentService.ActiveDocument; }
    }

    /// <summary>New and Open need a document factory to make the document.</summary>
    private bool HasFactories()
    {
      return shell.DocumentService.FactoryCount > 0;
    }

    private void Add(string name, string text, string menu, int position, Keys keys, Action invoke, Func<bool> enabled)
    {
      AddCommand(name, text, menu, position, keys, invoke, delegate(ICommand command)
      {
        command.Enabled = enabled == null || enabled();
      });
    }

    private void AddCommand(string name, string text, string menu, int position, Keys keys, Action invoke, Action<ICommand> update)
    {
      shell.CommandService.AddCommand(name, Group, Group, text, null, -1, CommandBehaviour.MenuItem);
      RegisterCommandHandlers(name, Group,
        delegate(ICommand command, ref CommandStatus status, object argument)
        {
          invoke();
          status = CommandStatus.Executed;
        },
        delegate(ICommand command, ref CommandStatus status, object argument)
        {
          update(command);
          status = CommandStatus.Handled;
        });
      shell.CommandBarService.AddBarControl(CommandBarControlType.StandardMenuItem, name, Group, menu, position);
      if (keys != Keys.None)
        shell.ShortcutManager.Scheme.GetOrAdd(ShortcutManager.GlobalContext).Bind(name, Group, keys, Keys.None);
    }

    private void AddEditorCommand(string name, string text)
    {
      shell.CommandService.AddCommand(name, Group, Group, text, null, -1, CommandBehaviour.ExecuteCommand);
    }

    #region File and Edit

    private void FileNew()
    {
      IDocument document = shell.DocumentService.CreateDocument(string.Empty, null, Guid.Empty, true, null, null, null, false);
      shell.WindowService.CreateDocumentWindow(document);
    }

    private void FileOpen()
    {
      using (OpenFileDialog dialog = new OpenFileDialog { Filter = ShellRes.AllFilesFilter, Multiselect = true })
      {
        if (dialog.ShowDialog(shell.WindowService.DialogOwner) != DialogResult.OK)
          return;
        foreach (string file in dialog.FileNames)
          shell.OpenFile(file);
      }
    }

    /// <summary>The focused control of the main window, inside its containers.</summary>
    private Control FocusedControl
    {
      get
      {
        Control control = shell.MainForm.ActiveControl;
        while (control is ContainerControl && ((ContainerControl)control).ActiveControl != null)
          control = ((ContainerControl)control).ActiveControl;
        return control != null && control.Focused ? control : null;
      }
    }

    private TextBoxBase FocusedTextBox
    {
      get { return FocusedControl as TextBoxBase; }
    }

    private IClipboardUser FocusedClipboardUser
    {
      get { return FocusedControl as IClipboardUser; }
    }

    private RichTextBox FocusedRichTextBox
    {
      get { return FocusedControl as RichTextBox; }
    }

    private void Redo()
    {
      FocusedRichTextBox.Redo();
    }

    #endregion

    #region Dynamic menus

    private void FillToolbars(ToolStripItemCollection items)
    {
      foreach (BarInfo bar in shell.CommandBarService.Toolbars)
      {
        BarInfo current = bar;
        bool visible = bar.ToolStrip != null && bar.ToolStrip.Visible;
        items.Add(CommandBarService.CreateDynamicItem(bar.Text, visible,
          delegate { shell.CommandBarService.SetToolbarVisible(current, !visible); }));
      }
    }

    private void FillToolWindows(ToolStripItemCollection items)
    {
      foreach (ToolWindow window in shell.WindowService.ToolWindows)
      {
        ToolWindow current = window;
        items.Add(CommandBarService.CreateDynamicItem(window.Caption, window.Visible, delegate { current.Activate(); }));
      }
    }

    private void FillSkins(ToolStripItemCollection items)
    {
      foreach (VisualStyle style in Enum.GetValues(typeof(VisualStyle)))
      {
        VisualStyle current = style;
        items.Add(CommandBarService.CreateDynamicItem(style.ToString().Replace('_', ' '), shell.VisualStyleService.Style == style,
          delegate { shell.VisualStyleService.Style = current; }));
      }
    }

    private void FillWindows(ToolStripItemCollection items)
    {
      int number = 1;
      foreach (DocumentWindow window in shell.WindowService.TabWindows)
      {
        if (number == 1)
          items.Add(CommandBarService.CreateDynamicSeparator());
        DocumentWindow current = window;
        items.Add(CommandBarService.CreateDynamicItem("&" + number++ + " " + window.Caption,
          window == shell.WindowService.ActiveDocumentWindow, delegate { current.Activate(); }));
      }
    }

    #endregion

    /// <summary>
    /// The topic of the focused tool window or of the active document's view, else the shell's.
    /// </summary>
    private void ShowContextHelp()
    {
      string keyword = null;
      foreach (ToolWindow window in shell.WindowService.ToolWindows)
      {
        if (window.Visible && window.HostedControl.ContainsFocus)
        {
          IToolWindowControl control = window.HostedControl as IToolWindowControl;
          keyword = control != null ? control.HelpKeyword : null;
        }
      }
      IDocumentWindow documentWindow = shell.WindowService.ActiveDocumentWindow;
      if (keyword == null && documentWindow != null && documentWindow.ActiveView != null)
      {
        IHelpContextProvider provider = documentWindow.ActiveView.Control as IHelpContextProvider;
        IHelpContext context = provider != null ? provider.HelpContext : null;
        keyword = context != null ? context.HelpKeyword : null;
      }
      shell.HelpService.ShowHelpFromF1Keyword(keyword ?? shell.HelpKeyword);
    }
  }
}
