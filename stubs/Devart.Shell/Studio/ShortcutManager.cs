// Stand-in for the shell framework's keyboard shortcuts (Devart.Shell.Studio), written from their
// callers: one scheme of shortcut tables, one per shortcut context ("CommandPanel" is the global
// one), consulted for the context of the active command target first; a shortcut may be a chord
// of two keys.
using System;
using Devart.Shell.Interfaces;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Devart.Shell.Studio
{
  internal sealed class ShortcutTableEntry : IShortcutTableEntry
  {
    public ShortcutTableEntry(string commandName, string commandGroup, Keys firstKey, Keys secondKey)
    {
      CommandName = commandName;
      CommandGroup = commandGroup;
      FirstKey = (int)firstKey;
      SecondKey = (int)secondKey;
    }

    public string CommandName { get; private set; }
    public string CommandGroup { get; private set; }
    public int FirstKey { get; private set; }
    public int SecondKey { get; private set; }

    public override string ToString()
    {
      KeysConverter converter = new KeysConverter();
      string text = converter.ConvertToString((Keys)FirstKey);
      if ((Keys)SecondKey != Keys.None)
        text += ", " + converter.ConvertToString((Keys)SecondKey);
      return text;
    }
  }

  internal sealed class ShortcutTable : IShortcutTable
  {
    private readonly List<IShortcutTableEntry> entries = new List<IShortcutTableEntry>();

    public ShortcutTable(string context)
    {
      Context = context;
    }

    public string Context { get; private set; }

    public IList<IShortcutTableEntry> Entries
    {
      get { return entries; }
    }

    /// <summary>A later binding of the same keys replaces the earlier one.</summary>
    public void Bind(string commandName, string commandGroup, Keys firstKey, Keys secondKey)
    {
      entries.RemoveAll(entry => (Keys)entry.FirstKey == firstKey && (Keys)entry.SecondKey == secondKey);
      entries.Add(new ShortcutTableEntry(commandName, commandGroup, firstKey, secondKey));
    }

    public IShortcutTableEntry FindEntry(ICommand command)
    {
      return entries.Find(entry => entry.CommandName == command.Name && entry.CommandGroup == command.Group);
    }
  }

  internal sealed class ShortcutScheme : IShortcutScheme, IShortcutTableCollection
  {
    private readonly Dictionary<string, ShortcutTable> tables = new Dictionary<string, ShortcutTable>(StringComparer.OrdinalIgnoreCase);

    public string Name
    {
      get { return "Default"; }
    }

    public IShortcutTableCollection ShortcutTables
    {
      get { return this; }
    }

    public IShortcutTable this[string context]
    {
      get
      {
        ShortcutTable table;
        tables.TryGetValue(context ?? string.Empty, out table);
        return table;
      }
    }

    public ShortcutTable GetOrAdd(string context)
    {
      ShortcutTable table;
      if (!tables.TryGetValue(context, out table))
        tables[context] = table = new ShortcutTable(context);
      return table;
    }
  }

  internal sealed class ShortcutContext : IShortcutContext
  {
    public ShortcutContext(string name)
    {
      Name = name;
    }

    public string Name { get; private set; }
  }

  internal sealed class ShortcutManager : IShortcutManager
  {
    public const string GlobalContext = "CommandPanel";

    private readonly StudioShell shell;
    private readonly ShortcutScheme scheme = new ShortcutScheme();
    private Keys pendingFirstKey;

    public ShortcutManager(StudioShell shell)
    {
      this.shell = shell;
    }

    public IShortcutScheme ActiveScheme
    {
      get { return scheme; }
    }

    public ShortcutScheme Scheme
    {
      get { return scheme; }
    }

    public IShortcutContext ActiveContext
    {
      get
      {
        string name = shell.CommandService.GetActiveShortcutContext();
        return string.IsNullOrEmpty(name) ? null : new ShortcutContext(name);
      }
    }

    /// <summary>The tables in lookup order: the active context's, then the global one.</summary>
    private List<IShortcutTable> GetTables()
    {
      List<IShortcutTable> result = new List<IShortcutTable>();
      IShortcutContext context = ActiveContext;
      if (context != null && scheme[context.Name] != null)
        result.Add(scheme[context.Name]);
      IShortcutTable global = scheme[GlobalContext];
      if (global != null && !result.Contains(global))
        result.Add(global);
      return result;
    }

    /// <summary>The shortcut text of a command, for its menu item; empty when it has none.</summary>
    public string GetShortcutText(ICommand command)
    {
      IShortcutTable global = scheme[GlobalContext];
      IShortcutTableEntry entry = global != null ? global.FindEntry(command) : null;
      if (entry == null)
        foreach (IShortcutTable table in GetTables())
          if ((entry = table.FindEntry(command)) != null)
            break;
      return entry != null ? entry.ToString() : string.Empty;
    }

    /// <summary>
    /// Runs the command bound to the key (or to the chord it completes); true when a command ran,
    /// so that the key goes no further.
    /// </summary>
    public bool ProcessKey(Keys keyData)
    {
      if (keyData == Keys.None)
        return false;
      Keys first = pendingFirstKey;
      pendingFirstKey = Keys.None;
      foreach (IShortcutTable table in GetTables())
      {
        foreach (IShortcutTableEntry entry in table.Entries)
        {
          if (first != Keys.None)
          {
            if ((Keys)entry.FirstKey == first && (Keys)entry.SecondKey == keyData)
              return Run(entry);
            continue;
          }
          if ((Keys)entry.FirstKey != keyData)
            continue;
          if ((Keys)entry.SecondKey != Keys.None)
          {
            pendingFirstKey = keyData;
            return true;
          }
          if (Run(entry))
            return true;
        }
      }
      return false;
    }

    private bool Run(IShortcutTableEntry entry)
    {
      ICommand command = shell.CommandService.FindCommand(entry.CommandGroup, entry.CommandName);
      return command != null && shell.CommandService.InvokeCommand(command, null);
    }
  }
}
