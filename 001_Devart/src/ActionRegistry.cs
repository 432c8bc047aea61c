/*
 * Binds command id and group pairs to action types and registers shell handlers that run those
 * actions. Register stores the pair in a dictionary and hooks execute and status handlers into the
 * ICommandTarget resolved from the container. Unless custom handlers are passed, the handlers are
 * this class's own methods, which look the action up by the command's name and group each time
 * they run. The action instance comes from IActionService only at that point. Add,
 * AddMenusCommands and the shorter Register overloads all pass through to the five-argument
 * Register, with null for any handler they omit.
 */
using System;
using System.Collections.Generic;
using Devart.IoC;
using Devart.Shell;

internal sealed class ActionRegistry
{
    /// <summary>
    /// Container that ICommandTarget and IActionService are resolved from on every registration or
    /// lookup; neither service is cached here.
    /// </summary>
    IocServiceProvider container;
    /// <summary>
    /// Maps each command and group pair to the action type bound to it. Keys compare by both
    /// strings; see CommandBinding.
    /// </summary>
    Dictionary<CommandBinding, Type> registeredActions;

    public ActionRegistry(IocServiceProvider container)
    {
        this.container = container;
        this.registeredActions = new Dictionary<CommandBinding, Type>();
    }

    public void Register(Type t, string command, string group)
    {
        Register(t, command, group, null);
    }

    public void Add(Type t, string command, string group)
    {
        Register(t, command, group);
    }

    public void Add(Type t, string command, string group, CommandHandler commandHandler, CommandHandler statusHandler)
    {
        Register(t, command, group, commandHandler, statusHandler);
    }

    public void AddMenusCommands(Type t, string command, string group)
    {
        Register(t, command, group);
    }

    public void Register(Type t, string command, string group, CommandHandler statusHandler)
    {
        Register(t, command, group, null, statusHandler);
    }

    /// <summary>
    /// Dictionary.Add throws ArgumentException for a pair that is already registered, and it does
    /// so before the command target is touched, so a duplicate leaves no handlers behind. A null id
    /// or group throws from the CommandBinding constructor.
    /// </summary>
    public void Register(Type t, string command, string group, CommandHandler commandHandler, CommandHandler statusHandler)
    {
        this.registeredActions.Add(new CommandBinding(command, group), t);
        this.container.Resolve<ICommandTarget>().RegisterCommandHandlers(command, group,
            commandHandler != null ? commandHandler : new CommandHandler(ExecuteCommandImpl),
            statusHandler != null ? statusHandler : new CommandHandler(GetCommandStatusImpl));
    }

    /// <summary>
    /// Returns null when the pair was never registered. Otherwise the instance comes from
    /// IActionService for the stored type and is resolved again on each call.
    /// </summary>
    public IAction GetAction(string name, string group)
    {
        Type type;
        if (this.registeredActions.TryGetValue(new CommandBinding(name, group), out type ))
            return this.container.Resolve<IActionService>().GetAction(type);
        else
            return null;                
    }

    public CommandBinding FindAction(Type type)
    {
        return GetNameAndGroup(type);
    }

    /// <summary>
    /// Scans the keys one by one and returns null when no key matches. When several pairs share one
    /// type, the key returned depends on the dictionary's enumeration order.
    /// </summary>
    public CommandBinding GetNameAndGroup(Type type)
    {
        foreach (var key in this.registeredActions.Keys)
        {
            if (this.registeredActions[key] == type)
            {
                return key;
            }
        }
        return null;
    }

    private void ExecuteCommandImpl(ICommand command, ref CommandStatus status, object argument)
    {
        var action = this.GetAction(command.Name, command.Group);
        if (action == null)
        {
            status = CommandStatus.Unknown;
            return;
        }
        action.Execute();
        status = CommandStatus.Executed;
    }

    private void GetCommandStatusImpl(ICommand command, ref CommandStatus status, object argument)
    {
        var action = this.GetAction(command.Name, command.Group);
        if (action == null)
        {
            status = CommandStatus.Unknown;
            return;
        }

        // Visible and Checked are written only for actions that implement the matching interfaces,
        // but Enabled is always written.
        if (action is IVisibleAction)
            command.Visible = ((IVisibleAction)action).Visible;

        command.Enabled = action.Enabled;

        if (action is ILatchedAction)
            command.Checked = ((ILatchedAction)action).Latched;

        // A disabled override-shortcut action reports Unknown. For every other action found,
        // status stays as the caller passed it.
        if (action is IOverrideEditorShortcutAction && !command.Enabled)
            status = CommandStatus.Unknown;
    }
}
