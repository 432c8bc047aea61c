/*
 * Latched action that toggles IgnoreComments on the compare control's options; Latched mirrors the
 * stored flag.
 */
using Devart.IoC;

namespace Devart.FileCompare
{
  public class IgnoreCommentsAction : IAction, ILatchedAction
  {
    private readonly FileCompareControl compareControl;
    public IgnoreCommentsAction(FileCompareControl compareControl)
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
      get { return CompareControl.Options.IgnoreComments; }
    }
    public string Description
    {
      get { return "Ignore comments when comparing"; }
    }
    public bool Execute(params object[] args)
    {
      // Inverts the current value rather than setting it, so repeated calls alternate, and success
      // is always returned.
      CompareControl.Options.IgnoreComments = !CompareControl.Options.IgnoreComments;
      return true;
    }
  }
}
