/*
 * Always-enabled action whose Execute calls ActivateSide(true, true) on the shared
 * FolderCompareControl, with the side flag true as in ActivateFirstAction, and returns true
 * whatever that call does.
 */
#region Using Directives

using Devart.IoC;

#endregion

namespace Devart.FolderCompare
{
  public class ActivateFirstPathAction : IAction
  {
    private readonly FolderCompareControl compareControl;

    public ActivateFirstPathAction(FolderCompareControl compareControl)
    {
      this.compareControl = compareControl;
    }

    public bool Enabled
    {
      get { return true; }
    }

    public string Description
    {
      get { return "ActivateFirstPath"; }
    }

    public bool Execute(params object[] args)
    {
      compareControl.ActivateSide(true, true);
      return true;
    }
  }
}
