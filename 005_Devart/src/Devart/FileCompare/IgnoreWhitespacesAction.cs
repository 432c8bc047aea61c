/*
 * Latched action that toggles IgnoreSpaces on the compare control's options; Latched reads that
 * same flag back.
 */
using Devart.IoC;

namespace Devart.FileCompare
{
  public class IgnoreWhitespacesAction : IAction, ILatchedAction
  {
    private readonly FileCompareControl compareControl;
    public IgnoreWhitespacesAction(FileCompareControl compareControl)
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
      get { return CompareControl.Options.IgnoreSpaces; }
    }
    public string Description
    {
      get { return "Ignore whitespaces when comparing"; }
    }
    public bool Execute(params object[] args)
    {
      // Each call flips the stored value, so consecutive calls alternate, and it never reports
      // failure.
      CompareControl.Options.IgnoreSpaces = !CompareControl.Options.IgnoreSpaces;
      return true;
    }
  }
}
