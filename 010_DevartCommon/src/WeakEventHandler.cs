/*
 * Provides weak subscription for EventHandler and EventHandler<TArgs>. MakeWeak builds a wrapper
 * whose delegate is what gets attached to the event. Unregister finds that wrapper delegate again
 * in the event's invocation list so it can be detached.
 */
using System;

namespace Devart.Common {

  public static class WeakEventHandler {
    public static EventHandler<TArgs> MakeWeak<TArgs>(this EventHandler<TArgs> eventHandler, UnregisterCallback<EventHandler<TArgs>> unregister) where TArgs: EventArgs {
      // For example, an instance method declared in class C with TArgs MouseEventArgs yields a
      // WeakEventHandler<C, MouseEventArgs> wrapper.
      return WeakEventHandlerBase.MakeWeakInternal<EventHandler<TArgs>, TArgs>(typeof(WeakEventHandler<,>).MakeGenericType(eventHandler.Method.DeclaringType, typeof(TArgs)), eventHandler, unregister);
    }

    public static EventHandler<TArgs> Unregister<TArgs>(EventHandler<TArgs> sourceHandler, EventHandler<TArgs> value) where TArgs : EventArgs {
      WeakEventHandlerBase.UnregisterInternal<EventHandler<TArgs>, TArgs>(sourceHandler, value, ref value);
      return value;
    }

    public static EventHandler MakeWeak(this EventHandler eventHandler, UnregisterCallback<EventHandler> unregister) {
      return WeakEventHandlerBase.MakeWeakInternal<EventHandler, EventArgs>(typeof(WeakEventHandler<>).MakeGenericType(eventHandler.Method.DeclaringType), eventHandler, unregister);
    }

    public static EventHandler Unregister(EventHandler sourceHandler, EventHandler value) {
      // Matching uses only the target object, so the delegate handed back is the wrapper attached
      // for value's instance; with no match, value itself returns.
      WeakEventHandlerBase.UnregisterInternal<EventHandler, EventArgs>(sourceHandler, value, ref value);
      return value;
    }
  }

  /// <summary>
  /// Concrete wrappers only supply a delegate of their event's type bound to the base Invoke
  /// method.
  /// </summary>
  public class WeakEventHandler<T>: WeakEventHandlerBase<T, EventHandler, EventArgs> where T : class {
    public WeakEventHandler(EventHandler eventHandler, UnregisterCallback<EventHandler> unregister) : base(eventHandler, unregister) {
    }

    protected override EventHandler GetInvokeDelegate() { return new EventHandler(Invoke); }
  }

  public class WeakEventHandler<T, TArgs>: WeakEventHandlerBase<T, EventHandler<TArgs>, TArgs> where T : class where TArgs: EventArgs {
    public WeakEventHandler(EventHandler<TArgs> eventHandler, UnregisterCallback<EventHandler<TArgs>> unregister) : base(eventHandler, unregister) {
    }

    protected override EventHandler<TArgs> GetInvokeDelegate() { return new EventHandler<TArgs>(Invoke); }
  }
}
