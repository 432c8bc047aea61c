/*
 * Latched action that toggles IgnoreNewLines on the compare control's options, reporting that flag
 * as its latched state.
 */
using Devart.IoC;

namespace Devart.FileCompare
{
  public class IgnoreLineBreaksAction : IAction, ILatchedAction
  {
    private readonly FileCompareControl compareControl;
    public IgnoreLineBreaksAction(FileCompareControl compareControl)
    {
      this.compareControl = compareControl;
    }
    protected FileCompareControl CompareControl { get { return compareControl; } }
    public bool Enabled
    {
      get { return true; }
    }
    public bool Latched
    {
      get { return CompareControl.Options.IgnoreNewLines; }
    }
    public string Description
    {
      get { return "Ignore line breaks when comparing"; }
    }
    public bool Execute(params object[] args)
    {
      // Inverts the flag on each call, so consecutive calls alternate on and off, and always
      // reports success.
      CompareControl.Options.IgnoreNewLines = !CompareControl.Options.IgnoreNewLines;
      return true;
    }
  }
}
