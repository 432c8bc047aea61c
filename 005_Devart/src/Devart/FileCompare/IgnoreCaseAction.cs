/*
 * Toolbar-style latched action that flips the compare control's IgnoreCase option; Latched reports
 * its current value.
 */
using Devart.IoC;

namespace Devart.FileCompare
{
  public class IgnoreCaseAction : IAction, ILatchedAction
  {
    private readonly FileCompareControl compareControl;
    public IgnoreCaseAction(FileCompareControl compareControl)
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
      get { return CompareControl.Options.IgnoreCase; }
    }
    public string Description
    {
      get { return "Ignore character case when comparing"; }
    }
    public bool Execute(params object[] args)
    {
      // Each call inverts the flag, so two calls restore the original setting, and it always
      // reports success.
      CompareControl.Options.IgnoreCase = !CompareControl.Options.IgnoreCase;
      return true;
    }
  }
}
