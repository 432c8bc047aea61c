namespace Devart.Common.Ipc {
  /// <summary>
  /// Standalone is the first member, so it is the default value, 0.
  /// </summary>
  public enum ListenerType {
    Standalone,
    VisualStudio,
    CommandLine,
  }
}
