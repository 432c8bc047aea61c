/*
 * Wraps a CancelParamEventHandler<TParam> so an event holds its subscriber only weakly, reusing
 * the shared weak-handler machinery with the cancel-parameter argument type.
 */
namespace Devart.Common {
  public static class WeakCancelParamEventHandler {
    public static CancelParamEventHandler<TParam> MakeWeak<TParam>(this CancelParamEventHandler<TParam> eventHandler, UnregisterCallback<CancelParamEventHandler<TParam>> unregister) {
      // The closed wrapper type takes the handler method's declaring class as T, so the subscriber
      // is cast to that class on each invocation.
      return WeakEventHandlerBase.MakeWeakInternal<CancelParamEventHandler<TParam>, CancelParamEventArgs<TParam>>(typeof(WeakCancelParamEventHandler<,>).MakeGenericType(eventHandler.Method.DeclaringType, typeof(TParam)), eventHandler, unregister);
    }

    public static CancelParamEventHandler<TParam> Unregister<TParam>(CancelParamEventHandler<TParam> sourceHandler, CancelParamEventHandler<TParam> value) {
      // value is replaced by the attached wrapper delegate for the same target, or returned
      // unchanged when none is found.
      WeakEventHandlerBase.UnregisterInternal<CancelParamEventHandler<TParam>, CancelParamEventArgs<TParam>>(sourceHandler, value, ref value);
      return value;
    }
  }

  public class WeakCancelParamEventHandler<T, TParam>: WeakEventHandlerBase<T, CancelParamEventHandler<TParam>, CancelParamEventArgs<TParam>> where T: class {

    public WeakCancelParamEventHandler(CancelParamEventHandler<TParam> eventHandler, UnregisterCallback<CancelParamEventHandler<TParam>> unregister) : base(eventHandler, unregister) {
    }

    protected override CancelParamEventHandler<TParam> GetInvokeDelegate() { return new CancelParamEventHandler<TParam>(Invoke); }

  }
}
