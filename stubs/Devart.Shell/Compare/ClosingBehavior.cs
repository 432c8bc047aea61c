// Stand-in for the shell framework's ClosingBehavior (Devart.Shell.Compare), written from its
// callers: 007 CodeCompareUtils.CloseComparisons, 001 IpcStudioModule and CloseCurrentTabAction.
namespace Devart.Shell.Compare
{
  /// <summary>
  /// What closing the main window does while comparisons are open. The default asks each time.
  /// 001's Esc handling names the asking behaviour Ask and plain closing Disabled.
  /// </summary>
  public enum ClosingBehavior
  {
    PromptAndDontRemember,
    PromptAndRemember,
    Hide,
    Close,
    Tray,
    Ask = PromptAndDontRemember,
    Disabled = Close
  }
}
