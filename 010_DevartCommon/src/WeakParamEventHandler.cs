/*
 * Applies the shared weak-handler machinery to ParamEventHandler<TParam>, so an event keeps its
 * subscriber only through a weak reference.
 */
namespace Devart.Common {
  public static class WeakParamEventHandler {
    public static ParamEventHandler<TParam> MakeWeak<TParam>(this ParamEventHandler<TParam> eventHandler, UnregisterCallback<ParamEventHandler<TParam>> unregister) {
      // The wrapper's T is bound at run time to the declaring type of the handler's method.
      return WeakEventHandlerBase.MakeWeakInternal<ParamEventHandler<TParam>, ParamEventArgs<TParam>>(typeof(WeakParamEventHandler<,>).MakeGenericType(eventHandler.Method.DeclaringType, typeof(TParam)), eventHandler, unregister);
    }

    public static ParamEventHandler<TParam> Unregister<TParam>(ParamEventHandler<TParam> sourceHandler, ParamEventHandler<TParam> value) {
      // Returns the attached wrapper delegate for value's target when sourceHandler contains one,
      // otherwise value itself.
      WeakEventHandlerBase.UnregisterInternal<ParamEventHandler<TParam>, ParamEventArgs<TParam>>(sourceHandler, value, ref value);
      return value;
    }
  }

  public class WeakParamEventHandler<T, TParam>: WeakEventHandlerBase<T, ParamEventHandler<TParam>, ParamEventArgs<TParam>> where T: class {

    public WeakParamEventHandler(ParamEventHandler<TParam> eventHandler, UnregisterCallback<ParamEventHandler<TParam>> unregister) : base(eventHandler, unregister) {
    }

    protected override ParamEventHandler<TParam> GetInvokeDelegate() { return new ParamEventHandler<TParam>(Invoke); }

  }

}
