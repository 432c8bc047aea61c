/*
 * Contract exposing a weak wrapper's weakly held target and its forwarding delegate.
 */
using System;

namespace Devart.Common {
  public interface IWeakEventHandler<THandler> where THandler : class {
    WeakReference TargetRef { get; }
    THandler Handler { get; }
  }
}
