// Stand-in for the shell framework's command routing (Devart.Shell.Studio), written from its
// callers: the commands modules add, and the way a status or execute call finds its handler —
// the active window (its view control, else its document), then the module that registered the
// command's group, then the other modules, then the shell's own commands.
using System;
using Devart.Shell.Interfaces;
using System.Collections;
using System.Collections.Generic;

namespace Devart.Shell.Studio
{
  internal sealed class Command : IListCommand
  {
    private readonly ArrayList items = new ArrayList();

    public Command(string name, string group, string category, string text, string toolTip, int imageIndex, CommandBehaviour behaviour)
    {
      Name = name;
      Group = group;
      Category = category;
      Text = text;
      ToolTip = toolTip;
      ImageIndex = imageIndex;
      Behaviour = behaviour;
      Enabled = true;
      Visible = true;
      SelectedIndex = -1;
    }

    public string Name { get; private set; }
    public string Group { get; private set; }
    public string Category { get; private set; }
    public string Text { get; set; }
    public string ToolTip { get; set; }
    public int ImageIndex { get; private set; }
    public CommandBehaviour Behaviour { get; private set; }
    public bool Enabled { get; set; }
    public bool Visible { get; set; }
    public bool Checked { get; set; }

    public IList Items
    {
      get { return items; }
    }

    public int SelectedIndex { get; set; }

    /// <summary>What a menu or button shows: the text, else the tooltip, else the name.</summary>
    public string DisplayText
    {
      get
      {
        if (!string.IsNullOrEmpty(Text) && (Behaviour & CommandBehaviour.SubMenu) == 0)
          return Text;
        if (!string.IsNullOrEmpty(ToolTip))
          return ToolTip;
        return !string.IsNullOrEmpty(Text) ? Text : Name;
      }
    }
  }

  internal sealed class CommandService : ICommandService
  {
    private readonly StudioShell shell;
    private readonly Dictionary<KeyValuePair<string, string>, Command> commands = new Dictionary<KeyValuePair<string, string>, Command>();
    private readonly List<Command> commandList = new List<Command>();
    private readonly Dictionary<string, Guid> groupOwners = new Dictionary<string, Guid>();

    public CommandService(StudioShell shell)
    {
      this.shell = shell;
    }

    public IList<Command> AllCommands
    {
      get { return commandList.AsReadOnly(); }
    }

    public void RegisterCommandGroup(string group, Guid moduleId)
    {
      groupOwners[group ?? string.Empty] = moduleId;
    }

    /// <summary>Adding a command again (same name and group) returns the first one.</summary>
    public ICommand AddCommand(string name, string group, string category, string text, string toolTip, int imageIndex, CommandBehaviour behaviour)
    {
      KeyValuePair<string, string> key = Key(group, name);
      Command command;
      if (commands.TryGetValue(key, out command))
        return command;
      command = new Command(name, group, category, text, toolTip, imageIndex, behaviour);
      commands.Add(key, command);
      commandList.Add(command);
      return command;
    }

    public ICommand FindCommand(string group, string name)
    {
      Command command;
      commands.TryGetValue(Key(group, name), out command);
      return command;
    }

    /// <summary>
    /// The targets in the order they are asked. The active window comes first: a focused tool
    /// window, else the active document window.
    /// </summary>
    internal IEnumerable<ICommandTarget> GetTargets(ICommand command)
    {
      List<ICommandTarget> targets = new List<ICommandTarget>();
      WindowService windows = shell.WindowService;
      if (windows != null)
      {
        ICommandTarget toolWindowTarget = windows.FocusedToolWindowTarget;
        if (toolWindowTarget != null)
          targets.Add(toolWindowTarget);
        ICommandTarget documentWindow = windows.ActiveDocumentWindow as ICommandTarget;
        if (documentWindow != null && !targets.Contains(documentWindow))
          targets.Add(documentWindow);
      }
      Guid owner;
      if (groupOwners.TryGetValue(command.Group ?? string.Empty, out owner))
      {
        ICommandTarget ownerTarget = shell.LoadModule(owner) as ICommandTarget;
        if (ownerTarget != null && !targets.Contains(ownerTarget))
          targets.Add(ownerTarget);
      }
      foreach (IModule module in shell.Modules)
      {
        ICommandTarget target = module as ICommandTarget;
        if (target != null && !targets.Contains(target))
          targets.Add(target);
      }
      targets.Add(shell.ShellCommands);
      return targets;
    }

    /// <summary>
    /// Starts from visible, enabled and unchecked; the first target that answers sets the state.
    /// A command no target answers is disabled.
    /// </summary>
    public bool UpdateCommand(ICommand command)
    {
      command.Visible = true;
      command.Checked = false;
      command.Enabled = true;
      bool answered = false;
      foreach (ICommandTarget target in GetTargets(command))
      {
        CommandStatus status;
        try
        {
          status = target.UpdateCommand(command, null);
        }
        catch (Exception e)
        {
          ServiceManager.TraceException(e);
          status = CommandStatus.Disabled;
        }
        if (status == CommandStatus.NotSupported || status == CommandStatus.Unknown)
          continue;
        if (status == CommandStatus.Enabled)
          command.Enabled = true;
        else if (status == CommandStatus.Disabled)
          command.Enabled = false;
        answered = true;
        break;
      }
      if (!answered)
        command.Enabled = false;
      return command.Enabled && command.Visible;
    }

    public bool InvokeCommand(ICommand command, object argument)
    {
      if (!UpdateCommand(command))
        return false;
      foreach (ICommandTarget target in GetTargets(command))
      {
        CommandStatus status;
        try
        {
          status = target.InvokeCommand(command, argument);
        }
        catch (Exception e)
        {
          ServiceManager.HandleException(this, e);
          return true;
        }
        if (status != CommandStatus.NotSupported && status != CommandStatus.Unknown)
          return true;
      }
      return false;
    }

    /// <summary>The shortcut context of the first target that names one, or empty.</summary>
    internal string GetActiveShortcutContext()
    {
      WindowService windows = shell.WindowService;
      if (windows == null)
        return string.Empty;
      ICommandTarget target = windows.FocusedToolWindowTarget ?? windows.ActiveDocumentWindow as ICommandTarget;
      if (target == null)
        return string.Empty;
      try
      {
        return target.ShortcutContext ?? string.Empty;
      }
      catch (Exception e)
      {
        ServiceManager.TraceException(e);
        return string.Empty;
      }
    }

    private static KeyValuePair<string, string> Key(string group, string name)
    {
      return new KeyValuePair<string, string>(group ?? string.Empty, name ?? string.Empty);
    }
  }

  internal sealed class UIContextsService : IUIContextsService
  {
    private readonly Dictionary<string, Guid> contexts = new Dictionary<string, Guid>();
    private readonly Dictionary<string, List<string>> barContexts = new Dictionary<string, List<string>>();
    private readonly Dictionary<Guid, List<string>> toolWindowContexts = new Dictionary<Guid, List<string>>();
    private HashSet<string> active = new HashSet<string>();

    /// <summary>Raised with the contexts that became active and those that stopped being active.</summary>
    public event Action<ICollection<string>, ICollection<string>> ActiveContextsChanged;

    public void RegisterUIContext(string name, Guid id)
    {
      contexts[name] = id;
    }

    public void SetCommandBarAutoVisibility(string barName, string uiContext)
    {
      Add(barContexts, barName, uiContext);
    }

    public void SetToolWindowAutoVisibility(Guid toolWindow, string uiContext)
    {
      Add(toolWindowContexts, toolWindow, uiContext);
    }

    public bool IsUIContextActive(string name)
    {
      return name != null && active.Contains(name);
    }

    public string GetContextName(Guid id)
    {
      foreach (KeyValuePair<string, Guid> pair in contexts)
        if (pair.Value == id)
          return pair.Key;
      return null;
    }

    /// <summary>The contexts a bar shows in; null when it has none and keeps its own visibility.</summary>
    public IList<string> GetBarContexts(string barName)
    {
      List<string> result;
      barContexts.TryGetValue(barName, out result);
      return result;
    }

    public IList<Guid> GetToolWindows(string uiContext)
    {
      List<Guid> result = new List<Guid>();
      foreach (KeyValuePair<Guid, List<string>> pair in toolWindowContexts)
        if (pair.Value.Contains(uiContext))
          result.Add(pair.Key);
      return result;
    }

    public void SetActiveContexts(IEnumerable<string> names)
    {
      HashSet<string> next = new HashSet<string>();
      foreach (string name in names)
        if (!string.IsNullOrEmpty(name))
          next.Add(name);
      List<string> activated = new List<string>();
      foreach (string name in next)
        if (!active.Contains(name))
          activated.Add(name);
      List<string> deactivated = new List<string>();
      foreach (string name in active)
        if (!next.Contains(name))
          deactivated.Add(name);
      active = next;
      if ((activated.Count > 0 || deactivated.Count > 0) && ActiveContextsChanged != null)
        ActiveContextsChanged(activated, deactivated);
    }

    private static void Add<TKey>(Dictionary<TKey, List<string>> map, TKey key, string uiContext)
    {
      List<string> list;
      if (!map.TryGetValue(key, out list))
        map[key] = list = new List<string>();
      if (!list.Contains(uiContext))
        list.Add(uiContext);
    }
  }
}
