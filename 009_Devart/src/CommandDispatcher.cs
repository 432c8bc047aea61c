/*
 * Routes Visual Studio command execution and status queries to handlers registered under a
 * (command set GUID, command id) key. A derived class fills two maps in RegisterCommands, which
 * the constructor calls. Each key maps to a type: either an ICommandHandler that is instantiated
 * per call, or an action type looked up in the caller's IActionService. A key that is not
 * registered here, or an action the service lacks, is passed to the parent dispatcher, and the
 * root of the chain answers OLECMDERR_E_NOTSUPPORTED.
 */
using Devart.CodeCompare.Vs;
using Devart.IoC;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using OLECMDTEXT = Microsoft.VisualStudio.OLE.Interop.OLECMDTEXT;
using System;
using System.Collections.Generic;

internal abstract class CommandDispatcher
{
	private const int OLECMDERR_E_NOTSUPPORTED = unchecked((int)0x80040100);

	private readonly CommandDispatcher parent;

	protected abstract void RegisterCommands();

	/// <summary>
	/// RegisterCommands runs inside this base constructor, before any derived constructor body. The
	/// two maps already exist at that point because they are field initializers.
	/// </summary>
	public CommandDispatcher(CommandDispatcher parent)
	{
		this.parent = parent;
		RegisterCommands();
	}

	#region CommandKey struct

	/// <summary>
	/// Used as a dictionary key, so equality comes from the default struct comparison of both
	/// fields.
	/// </summary>
	protected struct CommandKey
	{
		private Guid commandSet;

		private int commandId;

		public CommandKey(Guid commandSet, int commandId)
		{
			this.commandSet = commandSet;
			this.commandId = commandId;
		}

		public Guid GetCommandSet()
		{
			return commandSet;
		}

		public int GetCommandId()
		{
			return commandId;
		}
	}

	#endregion

	/// <summary>
	/// Forward map used by dispatch; each key can be registered only once.
	/// </summary>
	private readonly Dictionary<CommandKey, Type> typeObject = new Dictionary<CommandKey, Type>();

	/// <summary>
	/// Reverse map used by TryGetCommandKey; it keeps only the first key registered for each type.
	/// </summary>
	private readonly Dictionary<Type, CommandKey> objectType = new Dictionary<Type, CommandKey>();

	protected interface ICommandHandler
	{
		int Execute(CommandDispatcher commandTarget, IActionService actionService, CommandKey commandKey, IntPtr pvaIn, IntPtr pvaOut);

		int QueryStatus(CommandDispatcher commandTarget, IActionService actionService, CommandKey commandKey, OLECMD[] prgCmds, IntPtr pCmdText);
	}

	protected void RegisterCommand(Guid commandSet, int commandId, Type type)
	{
		CommandKey commandKey = new CommandKey(commandSet, commandId);
		// Add throws on a duplicate key. If a type is registered under id 5 and then id 7,
		// objectType keeps 5.
		typeObject.Add(commandKey, type);
		if (!objectType.ContainsKey(type))
			objectType.Add(type, commandKey);
	}

	public int ExecuteCommand(IActionService actionService, ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
	{
		CommandKey commandKey = new CommandKey(pguidCmdGroup, (int)nCmdID);
		if (this.typeObject.ContainsKey(commandKey))
		{
			Type actionType = typeObject[commandKey];
			// A type implementing ICommandHandler gets a new instance on every call, so it needs a
			// parameterless constructor and keeps no state between calls.
			if (Array.IndexOf(actionType.GetInterfaces(), typeof(ICommandHandler)) != -1)
			{
				ICommandHandler targetCommandTarget = Activator.CreateInstance(actionType) as ICommandHandler;
				return targetCommandTarget.Execute(this, actionService, commandKey, pvaIn, pvaOut);
			}
			else
			{
				if (actionService.HasAction(actionType))
				{
					var action = actionService.GetAction(actionType);
					// A disabled action still returns S_OK, so the command counts as handled and
					// is not passed to the parent.
					if (action.Enabled)
						action.Execute(new object[0]);
					return VSConstants.S_OK;
				}
			}
		}
		if (this.parent != null)
			return parent.ExecuteCommand(actionService, ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut);

		return OLECMDERR_E_NOTSUPPORTED;
	}

	public int QueryCommandStatus(IActionService actionService, ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText)
	{
		// Only the first entry of prgCmds is looked up and written.
		CommandKey commandKey = new CommandKey(pguidCmdGroup, (int)prgCmds[0].cmdID);
		if (this.typeObject.ContainsKey(commandKey))
		{
			Type actionType = typeObject[commandKey];
			if (Array.IndexOf(actionType.GetInterfaces(), typeof(ICommandHandler)) != -1)
			{
				ICommandHandler targetCommandTarget = Activator.CreateInstance(actionType) as ICommandHandler;
				return targetCommandTarget.QueryStatus(this, actionService, commandKey, prgCmds, pCmdText);
			}
			else
			{
				if (actionService.HasAction(actionType))
				{
					SetCommandStatus(actionService.GetAction(actionType), prgCmds, pCmdText);
					return VSConstants.S_OK;
				}
			}
		}
		if (this.parent != null)
			return parent.QueryCommandStatus(actionService, ref pguidCmdGroup, cCmds, prgCmds, pCmdText);

		return OLECMDERR_E_NOTSUPPORTED;
	}

	public bool TryGetCommandKey(Type action, out Guid cmdGroup, out int cmd)
	{
		// On a miss the outputs are Guid.Empty and -1.
		cmdGroup = Guid.Empty;
		cmd = -1;
		CommandKey cc;
		if (this.objectType.TryGetValue(action, out cc))
		{
			cmdGroup = cc.GetCommandSet();
			cmd = cc.GetCommandId();
			return true;
		}
		return false;
	}

	internal void SetCommandStatus(IAction action, OLECMD[] prgCmds, IntPtr pCmdText)
	{
		// A null action leaves prgCmds and pCmdText untouched.
		if (action == null)
			return;
		// Flags accumulate: an enabled, latched action reports SUPPORTED|ENABLED|LATCHED.
		// INVISIBLE is added only for an IVisibleAction whose Visible is false.
		OLECMDF cmdf = OLECMDF.OLECMDF_SUPPORTED;
		if (action.Enabled)
			cmdf |= OLECMDF.OLECMDF_ENABLED;
		if (action is ILatchedAction && (action as ILatchedAction).Latched)
			cmdf |= OLECMDF.OLECMDF_LATCHED;
		if (action is IVisibleAction && !(action as IVisibleAction).Visible)
			cmdf |= OLECMDF.OLECMDF_INVISIBLE;
		if (action is IDynamicTextAction)
			VsDocumentUtils.SetVsCommandText((action as IDynamicTextAction).Text, ref pCmdText);
		prgCmds[0].cmdf = (uint)cmdf;
	}
}
