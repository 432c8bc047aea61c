// Stand-in for the shell framework's command target helper (Devart.Shell.Utils), written from its
// callers: modules derive from it and documents hold one; it keeps the handlers registered for a
// command (by name and group) and answers the shell's status and execute calls with them.
using System.Collections.Generic;

namespace Devart.Shell.Utils
{
  public class CommandTargetHelper : ICommandTarget
  {
    private sealed class Handlers
    {
      public CommandHandler Invoke;
      public CommandHandler Update;
    }

    private readonly Dictionary<KeyValuePair<string, string>, Handlers> handlers =
      new Dictionary<KeyValuePair<string, string>, Handlers>();

    public virtual string ShortcutContext
    {
      get { return string.Empty; }
    }

    /// <summary>
    /// A later registration for the same command replaces the earlier one; a null handler leaves
    /// that half to other targets.
    /// </summary>
    public virtual void RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler invokeHandler, CommandHandler updateHandler)
    {
      handlers[Key(commandName, commandGroup)] = new Handlers { Invoke = invokeHandler, Update = updateHandler };
    }

    public void UnregisterCommandHandlers(string commandName, string commandGroup)
    {
      handlers.Remove(Key(commandName, commandGroup));
    }

    /// <summary>
    /// NotSupported without a status handler; otherwise Handled unless the handler says else.
    /// A registration whose first name is a command group (its second names the group's command
    /// list) gives a status handler for every command of that group; it runs after the command's own.
    /// </summary>
    public virtual CommandStatus UpdateCommand(ICommand command, object arguments)
    {
      Handlers entry;
      CommandStatus result = CommandStatus.NotSupported;
      if (handlers.TryGetValue(Key(command.Name, command.Group), out entry) && entry.Update != null)
      {
        result = CommandStatus.Handled;
        entry.Update(command, ref result, arguments);
      }
      foreach (KeyValuePair<KeyValuePair<string, string>, Handlers> pair in handlers)
      {
        if (pair.Key.Key != (command.Group ?? string.Empty) || pair.Value.Update == null)
          continue;
        CommandStatus status = CommandStatus.Handled;
        pair.Value.Update(command, ref status, arguments);
        if (result == CommandStatus.NotSupported)
          result = status;
      }
      return result;
    }

    /// <summary>
    /// NotSupported without an execute handler; otherwise Handled unless the handler says else.
    /// </summary>
    public virtual CommandStatus InvokeCommand(ICommand command, object arguments)
    {
      Handlers entry;
      if (!handlers.TryGetValue(Key(command.Name, command.Group), out entry) || entry.Invoke == null)
        return CommandStatus.NotSupported;
      CommandStatus status = CommandStatus.Handled;
      entry.Invoke(command, ref status, arguments);
      return status;
    }

    private static KeyValuePair<string, string> Key(string commandName, string commandGroup)
    {
      return new KeyValuePair<string, string>(commandName ?? string.Empty, commandGroup ?? string.Empty);
    }
  }
}
