/*
 * Looks up the key binding text of Visual Studio commands through the EnvDTE command list. The
 * constructor scans that list once and caches every command whose GUID matches one of three module
 * GUIDs. A lookup by type asks the dispatcher for a GUID and id, searches the cache, and then
 * falls back to a full scan whose hit is added to the cache. Binding strings are returned without
 * their scope prefix. GetShortcutsForCommand scans the full list directly and never reads or fills
 * the cache.
 */
using System;
using System.Collections.Generic;
#region Using directives

using System.Runtime.InteropServices;

using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Shell.Interop;

using Devart.Shell.Compare;
using Devart.Shell;
using Devart.CodeCompare.Vs;

using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Outlining;

#endregion

internal sealed class CommandShortcutProvider : IShortcutProvider
{
  private readonly CommandDispatcher commandDispatcher;
  /// <summary>
  /// Only grows. The constructor fills it, and GetCommand(string, int) appends each command it
  /// finds outside it. Nothing is ever removed.
  /// </summary>
  private readonly List<EnvDTE.Command> cachedCommands = new List<Command>();

  public CommandShortcutProvider(CommandDispatcher commandDispatcher) {
    this.commandDispatcher = commandDispatcher;

    // All three are upper-case braced strings, so the plain == comparison below works only because
    // command.Guid is upper-cased first.
    string textEditorGuid = CreateModuleGuid(Guids.SecondaryGuid);

    string textEditorGuid2 = CreateModuleGuid(Guids.QuinaryGuid);
    string guidFind = CreateModuleGuid(Guids.OctonaryGuid); 

    DTE2 dte = VsDocumentUtils.DTE as DTE2;

    foreach (Command command in dte.Commands) {
      // A null Guid becomes empty so ToUpper cannot throw. Upper-casing matches the format that
      // CreateModuleGuid produces.
      string guidString = (command.Guid ?? string.Empty).ToUpper();
      if (guidString == textEditorGuid || guidString == textEditorGuid2 || guidString == guidFind)
      {
        cachedCommands.Add(command);
      }
    }
  }    

  #region IShortcutProvider Members
  /// <summary>
  /// Returns the first binding, or an empty string when the type has no command key, the command is
  /// not found, or it has no bindings.
  /// </summary>
  public string GetShortcut(Type type) {
    List<string> shortcutList = GetShortcuts(GetCommand(type));
    if ((shortcutList != null) && (shortcutList.Count > 0)) {
      return shortcutList[0];
    }
    return string.Empty;
  }

  /// <summary>
  /// Returns null when no command matches. The GUID comparison here is case-sensitive, unlike the
  /// fallback scan in GetCommand(string, int).
  /// </summary>
  public List<string> GetShortcutsForCommand(int commandId, Guid packageId) {
    string guid = CreateModuleGuid(packageId);

    DTE2 dte = VsDocumentUtils.DTE as DTE2;

    foreach (Command command in dte.Commands) {
      if (command.ID == commandId && string.Equals(command.Guid, guid, StringComparison.InvariantCulture)) {
        return GetShortcuts(command);
      }
    }

    return null;
  }

  public List<string> GetShortcuts(Type type) {
    return GetShortcuts(GetCommand(type));
  }

  #endregion

  /// <summary>
  /// The doubled braces in the format are literal, so a Guid becomes an upper-case string wrapped
  /// in braces.
  /// </summary>
  private string CreateModuleGuid(Guid guid) {
    return string.Format(@"{{{0}}}", guid.ToString().ToUpper());
  }
      
  private Command GetCommand(Type type) {
    Guid guid;
    int commandId;

    // A type the dispatcher does not know yields null, which GetShortcuts then turns into a null
    // list.
    if (commandDispatcher.TryGetCommandKey(type, out guid, out commandId)) {
      string guidString = CreateModuleGuid(guid);
      return GetCommand(guidString, commandId);
    }
    return null;
  }

  private Command GetCommand(string guid, int commandId) {
    // The first pass compares GUIDs exactly against the cache. The second pass ignores case over
    // all DTE commands and caches its hit, so a repeated lookup for the same key stops at the
    // cache.
    foreach (EnvDTE.Command command in cachedCommands) {
      if ((command.Guid == guid) && (command.ID == commandId)) {
        return command;
      }
    }
    DTE2 dte = VsDocumentUtils.DTE as DTE2;

    foreach (Command command in dte.Commands) {
      if (string.Equals(command.Guid, guid, StringComparison.InvariantCultureIgnoreCase) && command.ID == commandId) {
        cachedCommands.Add(command);
        return command;
      }
    }

    return null;      
  }

  /// <summary>
  /// Bindings entries have the form "scope::keys", and only the text after the first "::" is kept.
  /// An entry without "::" gives IndexOf -1, so Substring(1) drops only its first character. Null
  /// or empty entries are skipped.
  /// </summary>
  private List<string> GetShortcuts(Command command) {
    if (command != null) {
      object[] bindings = command.Bindings as object[];
      if (bindings != null && bindings.Length > 0) {
        List<string> list = new List<string>();
        foreach (object o in bindings) {
          string s = (o != null) ? o.ToString() : string.Empty;
          if (!string.IsNullOrEmpty(s)) {
            list.Add(s.Substring((s.IndexOf("::") + 2)));
          }
          
        }
        // Non-null here, but empty if every entry was null or empty. A null command or a missing
        // or empty Bindings array returns null instead.
        return list;
      }
    }
    return null;
  }


}
