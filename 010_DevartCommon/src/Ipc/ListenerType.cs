namespace Devart.CodeCompare.Ipc {
  /// <summary>
  /// Standalone is the first member, so it is the default value, 0.
  /// </summary>
  public enum ListenerType {
    Standalone,
    VisualStudio,
    CommandLine,
    // The names the GUI (001) and the Visual Studio package (002) use for the same listeners.
    CodeCompareGUI = Standalone,
    Multicast = Standalone,
    IpcListener = VisualStudio,
  }
}
