/*
 * Always-enabled action whose Execute calls SetActiveSide(true) on the shared
 * FolderCompareControl, making the source side active as BrowseAction does for isSource, and
 * always reports success.
 */
#region Using Directives

using Devart.IoC;

#endregion

namespace Devart.FolderCompare
{
  public class ActivateFirstAction : IAction
  {
    private readonly FolderCompareControl compareControl;

    public ActivateFirstAction(FolderCompareControl compareControl)
    {
      this.compareControl = compareControl;
    }

    public bool Enabled
    {
      get { return true; }
    }

    public string Description
    {
      get { return "ActivateFirst"; }
    }

    public bool Execute(params object[] args)
    {
      compareControl.SetActiveSide(true);
      return true;
    }
  }
}
