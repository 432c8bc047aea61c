// Stand-in for the shell framework's command contracts (Devart.Shell), written from their callers:
// commands a module adds by name and group, the bars and menus that show them, the handlers a
// command target registers for a command (execute, then status), and the UI contexts that show
// bars and tool windows automatically.
using System;
using System.Collections;
using System.Drawing;

namespace Devart.Shell
{
  /// <summary>
  /// What a handler or a command target reports. NotSupported and Unknown leave the command to the
  /// next target; Enabled and Disabled set the command's state; Handled and Executed end the
  /// search, with the state the handler set on the command.
  /// </summary>
  public enum CommandStatus
  {
    Unknown,
    Enabled,
    Disabled,
    Executed,
    Handled,
    NotSupported
  }

  [Flags]
  public enum CommandBehaviour
  {
    None = 0,
    BeginGroup = 1,
    CheckAsRadio = 2,
    /// <summary>A command with a list of values (IListCommand): a submenu of them, or a combo box.</summary>
    SubMenu = 4,
    MenuItem = 8,
    ExecuteCommand = 16
  }

  public enum CommandBarType
  {
    MenuBar,
    Toolbar,
    Popup
  }

  public enum CommandBarControlType
  {
    StandardMenuItem,
    MenuItem,
    /// <summary>The recent files of the shell, one item each.</summary>
    DynamicMRUFilesGroup,
    ComboBox
  }

  [Flags]
  public enum CommandBarItemFlags
  {
    None = 0,
    BeginGroup = 1
  }

  /// <summary>
  /// The argument is what the caller passed: null from a menu, toolbar or shortcut.
  /// </summary>
  public delegate void CommandHandler(ICommand command, ref CommandStatus status, object argument);

  public interface ICommand
  {
    string Name { get; }
    string Group { get; }
    string Category { get; }
    /// <summary>For a list command, the value chosen when the command is executed.</summary>
    string Text { get; set; }
    string ToolTip { get; set; }
    int ImageIndex { get; }
    CommandBehaviour Behaviour { get; }
    bool Enabled { get; set; }
    bool Visible { get; set; }
    bool Checked { get; set; }
  }

  public interface IListCommand : ICommand
  {
    IList Items { get; }
    int SelectedIndex { get; set; }
  }

  public interface ICommandTarget
  {
    /// <summary>
    /// The shortcut table that applies while this target is active; empty for the global one.
    /// </summary>
    string ShortcutContext { get; }

    void RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler invokeHandler, CommandHandler updateHandler);

    CommandStatus UpdateCommand(ICommand command, object arguments);

    CommandStatus InvokeCommand(ICommand command, object arguments);
  }

  public interface ICommandService
  {
    /// <summary>
    /// Commands of the group go to the module with this GUID when no active window handles them.
    /// </summary>
    void RegisterCommandGroup(string group, Guid moduleId);

    ICommand AddCommand(string name, string group, string category, string text, string toolTip, int imageIndex, CommandBehaviour behaviour);

    ICommand FindCommand(string group, string name);

    /// <summary>
    /// Asks the command targets for the command's state; false when it is disabled or hidden.
    /// </summary>
    bool UpdateCommand(ICommand command);

    /// <summary>
    /// Runs the command through the first command target that handles it; false when none does.
    /// </summary>
    bool InvokeCommand(ICommand command, object argument);
  }

  public interface ICommandBarService
  {
    /// <summary>
    /// A toolbar goes on the main window; a popup is a submenu of its parent (a popup with no parent
    /// is shown on demand only). A parent that no one created becomes a menu of the main menu,
    /// captioned with its name. Visible is the state before any UI context shows or hides the bar;
    /// a non-empty uiContext shows it only while the UI context with that GUID is active.
    /// </summary>
    void AddCommandBar(CommandBarType type, string name, string displayName, string parentBar, int position, bool visible,
      Image image, string toolTip, Guid uiContext);

    void AddBarControl(CommandBarControlType type, string commandName, string commandGroup, string parentBar, int position);

    void AddBarControl(CommandBarControlType type, string commandName, string commandGroup, string parentBar, int position,
      CommandBarItemFlags flags);

    /// <summary>
    /// The caption replaces the command's text on this control; null keeps the command's text.
    /// </summary>
    void AddBarControl(CommandBarControlType type, string commandName, string commandGroup, string parentBar, int position,
      string caption);

    void AddBarComboBox(CommandBarControlType type, string commandName, string commandGroup, string parentBar, int position,
      int width, bool dropDownList);
  }

  public interface IUIContextsService
  {
    void RegisterUIContext(string name, Guid id);

    void SetCommandBarAutoVisibility(string barName, string uiContext);

    void SetToolWindowAutoVisibility(Guid toolWindow, string uiContext);

    bool IsUIContextActive(string name);
  }
}
