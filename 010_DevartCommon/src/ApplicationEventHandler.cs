/*
 * Declares the build-stage enum and three generic event-handler delegate types that receive typed
 * parameter argument objects.
 */
namespace Devart.Common {
  public enum BuildType {
    Alpha, Beta, Release, EarlyPreview
  }

  public delegate void CancelParamEventHandler<T>(object sender, CancelParamEventArgs<T> e);

  public delegate void ParamEventHandler<T>(object sender, ParamEventArgs<T> e);

  public delegate void ParamEventHandler<T1, T2>(object sender, ParamEventArgs<T1, T2> e);
}
