/*
 * Always-enabled action whose Execute calls ActivateSide(false, true) on the shared
 * FolderCompareControl, the target-side counterpart of ActivateFirstPathAction, and returns true
 * whatever that call does.
 */
#region Using Directives

using Devart.IoC;

#endregion

namespace Devart.FolderCompare
{
  public class ActivateSecondPathAction : IAction
  {
    private readonly FolderCompareControl compareControl;

    public ActivateSecondPathAction(FolderCompareControl compareControl)
    {
      this.compareControl = compareControl;
    }

    public bool Enabled
    {
      get { return true; }
    }

    public string Description
    {
      get { return "ActivateSecondPath"; }
    }

    public bool Execute(params object[] args)
    {
      compareControl.ActivateSide(false, true);
      return true;
    }
  }
}
