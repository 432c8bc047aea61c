/*
 * Implements weak event subscription: a wrapper reaches the subscriber only through a
 * WeakReference and an open-instance delegate, and the event holds the wrapper's forwarding
 * delegate instead. MakeWeakInternal builds a wrapper by reflection, and UnregisterInternal finds
 * it again in an invocation list. When the target is found collected, during Invoke or a sweep
 * after GCNotifier.GarbageCollected, the wrapper raises its unregister callback once so the owner
 * can detach it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Devart.Common {
  public static class WeakEventHandlerBase {
    public static THandler MakeWeakInternal<THandler, TArgs>(Type wehType, Delegate eventHandler, UnregisterCallback<THandler> unregister) where THandler : class where TArgs : EventArgs {
      if (eventHandler == null)
        throw new ArgumentNullException("eventHandler");
      // Static methods and target-less delegates are rejected because there is no instance to hold
      // weakly.
      if (eventHandler.Method.IsStatic || eventHandler.Target == null)
        throw new ArgumentException("Only instance methods are supported.", "eventHandler");

      Type weakType = wehType;
      // Each wrapper type needs a public constructor taking (THandler,
      // UnregisterCallback<THandler>), as the subclasses declare.
      ConstructorInfo constructorInfo = weakType.GetConstructor(new Type[] { typeof(THandler), typeof(UnregisterCallback<THandler>) });

      IWeakEventHandler<THandler> weh = (IWeakEventHandler<THandler>)constructorInfo.Invoke(new object[] { eventHandler, unregister });

      return weh.Handler;
    }

    public static void UnregisterInternal<THandler, TArgs>(Delegate sourceHandler, Delegate value, ref THandler handler) where THandler : class where TArgs : EventArgs {
      if (value.Method.IsStatic || value.Target == null)
        throw new ArgumentException("Only instance methods are supported.", "value");

      if (sourceHandler != null) {
        foreach (Delegate d in sourceHandler.GetInvocationList()) {
          var weh = d.Target as IWeakEventHandler<THandler>;
          if (weh != null) {
            object target = weh.TargetRef.Target;
            // When several wrappers in the list share this target, the last one found is returned.
            if (target != null && ReferenceEquals(target, value.Target))
              handler = weh.Handler;
          }
        }
      }
    }
  }

  /// <summary>
  /// Represents a method that is called when a handler is no longer needed.
  /// </summary>
  /// <param name="eventHandler">Weak event handler that should be passed to the event's remove method.</param>
  public delegate void UnregisterCallback<THandler>(THandler eventHandler) where THandler : class;

  /// <summary>
  /// Provides a weak reference event handler.
  /// </summary>
  public abstract class WeakEventHandlerBase<T, THandler, TArgs>: IWeakEventHandler<THandler> where T : class where THandler : class where TArgs: EventArgs {
    protected THandler handler;
    protected UnregisterCallback<THandler> unregister;
    
    /// <summary>
    /// Static fields exist once per closed generic type, so each combination of T, THandler and
    /// TArgs has its own list, lock and GC subscription.
    /// </summary>
    private static readonly object syncRoot = new object();
    private static List<WeakReference> weakRefs;
    private WeakReference weakRef;
    private ActionDelegate action;

    static WeakEventHandlerBase() {
      // A non-delegate THandler makes the type initializer fail, so any use of that closed type
      // throws.
      if (!typeof(THandler).IsSubclassOf(typeof(Delegate)))
        throw new InvalidOperationException(typeof(THandler).Name + " is not Delegate");

      weakRefs = new List<WeakReference>();
      GCNotifier.GarbageCollected += CleanUp;
    }

    /// <summary>
    /// Initializes a new instance of the WeakEventHandlerBase class.
    /// </summary>
    /// <param name="eventHandler">Event handler instance.</param>
    /// <param name="unregister">Callback to make available for the event removal.</param>
    public WeakEventHandlerBase(Delegate eventHandler, UnregisterCallback<THandler> unregister) {
      weakRef = new WeakReference(eventHandler.Target);
      // Bound with a null target, the delegate is open over the instance: it takes the subscriber
      // as its first argument and holds no reference to it.
      action = (ActionDelegate)Delegate.CreateDelegate(typeof(ActionDelegate), null, eventHandler.Method);
      
      // Called from the base constructor, so overrides run before derived constructor bodies and
      // must not rely on derived fields.
      handler = GetInvokeDelegate();
      this.unregister = unregister;
      lock (syncRoot) {
        weakRefs.Add(new WeakReference(this));
      }
    }

    public WeakReference TargetRef {
      get { return weakRef; }
    }

    public THandler Handler {
      get { return handler; }
    }

    public static implicit operator THandler (WeakEventHandlerBase<T, THandler, TArgs> weh) {
      return weh.handler;
    }

    public void Invoke(object sender, TArgs e) {
      T target = (T)weakRef.Target;
      // If the subscriber was collected, the call is skipped and the unregister callback runs
      // instead.
      if (target != null)
        action(target, sender, e);
      else
        CleanUp();
    }

    private static void CleanUp(object sender, EventArgs e) {
      List<WeakReference> activeWeakRefs;
      WeakReference[] allWeakRefs;

      try {
        lock (syncRoot) {
          activeWeakRefs = new List<WeakReference>(weakRefs.Count);
          // The list is snapshotted under the lock and scanned outside it, so callbacks run
          // without holding syncRoot.
          allWeakRefs = weakRefs.ToArray();
        }
      } catch {
        return;
      }

      foreach (WeakReference weh in allWeakRefs) {
        // Wrappers that were themselves collected give a null Target and drop out of the rebuilt
        // list.
        var handler = weh.Target as WeakEventHandlerBase<T, THandler, TArgs>;
        if (handler != null) {
          if (handler.weakRef.IsAlive) {
            activeWeakRefs.Add(weh);
          }
          else {
            try {
              // Exceptions from an unregister callback are swallowed, and the sweep continues with
              // the next wrapper.
              handler.CleanUp();
            }
            catch {
            }
          }
        }
      }

      // rebuild list
      lock (syncRoot) {
        weakRefs = activeWeakRefs;
      }
    }

    private void CleanUp() {
      // Clearing unregister after the call limits the callback to one run per wrapper, whether
      // Invoke or the sweep triggers it.
      if (unregister != null) {
        unregister(handler);
        unregister = null;
      }
    }
    
    protected abstract THandler GetInvokeDelegate();
    private delegate void ActionDelegate(T obj, object sender, TArgs e);
  }
}
