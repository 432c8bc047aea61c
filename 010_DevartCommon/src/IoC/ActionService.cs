using System;
using System.Collections.Generic;

namespace Devart.IoC {
  /// <summary>
  /// Actions keyed by type. An action registered by type is built by the provider on first use, so
  /// the services its constructor needs may be added after the registration.
  /// </summary>
  public class ActionService : IActionService {
    private readonly IocServiceProvider serviceProvider;
    private readonly IActionService parent;
    private readonly Dictionary<Type, Type> actionTypes = new Dictionary<Type, Type>();
    private readonly Dictionary<Type, IAction> actions = new Dictionary<Type, IAction>();

    public ActionService(IocServiceProvider serviceProvider) {
      this.serviceProvider = serviceProvider;
    }

    /// <summary>
    /// Actions not registered here are taken from the parent service.
    /// </summary>
    public ActionService(IocServiceProvider serviceProvider, IActionService parent) : this(serviceProvider) {
      this.parent = parent;
    }

    public IAction this[Type actionType] {
      get { return GetAction(actionType); }
    }

    public void RegisterAction<TAction>() where TAction : IAction {
      RegisterAction(typeof(TAction));
    }

    public void RegisterAction(Type actionType) {
      RegisterAction(actionType, actionType);
    }

    public void RegisterAction(Type actionType, IAction action) {
      lock (actions) {
        actionTypes.Remove(actionType);
        actions[actionType] = action;
      }
    }

    public void RegisterAction(Type actionType, Type actionInstanceType) {
      lock (actions) {
        actions.Remove(actionType);
        actionTypes[actionType] = actionInstanceType;
      }
    }

    public void UnregisterAction(Type actionType) {
      lock (actions) {
        actions.Remove(actionType);
        actionTypes.Remove(actionType);
      }
    }

    public bool HasAction(Type actionType) {
      lock (actions)
        if (actions.ContainsKey(actionType) || actionTypes.ContainsKey(actionType))
          return true;
      return parent != null && parent.HasAction(actionType);
    }

    public bool HasAction<T>() where T : IAction {
      return HasAction(typeof(T));
    }

    /// <summary>
    /// Null for an action that is not registered.
    /// </summary>
    public IAction GetAction(Type actionType) {
      lock (actions) {
        IAction action;
        if (!actions.TryGetValue(actionType, out action)) {
          Type instanceType;
          if (!actionTypes.TryGetValue(actionType, out instanceType))
            return parent != null ? parent.GetAction(actionType) : null;
          action = (IAction)serviceProvider.CreateInstance(instanceType);
          actions[actionType] = action;
        }
        return action;
      }
    }

    public T GetAction<T>() where T : IAction {
      return (T)GetAction(typeof(T));
    }

    /// <summary>
    /// False when the action is missing or disabled; otherwise what the action returns.
    /// </summary>
    public bool ExecuteAction(Type actionType, params object[] args) {
      IAction action = GetAction(actionType);
      return action != null && action.Enabled && action.Execute(args);
    }

    public bool ExecuteAction<T>(params object[] args) where T : IAction {
      return ExecuteAction(typeof(T), args);
    }
  }
}
