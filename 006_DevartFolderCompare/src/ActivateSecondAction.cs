/*
 * Always-enabled action whose Execute calls SetActiveSide(false) on the shared
 * FolderCompareControl, making the target side active as BrowseAction does when isSource is false,
 * and always reports success.
 */
#region Using Directives

using Devart.IoC;

#endregion

namespace Devart.FolderCompare
{
  public class ActivateSecondAction : IAction
  {
    private readonly FolderCompareControl compareControl;

    public ActivateSecondAction(FolderCompareControl compareControl)
    {
      this.compareControl = compareControl;
    }

    public bool Enabled
    {
      get { return true; }
    }

    public string Description
    {
      get { return "ActivateSecond"; }
    }

    public bool Execute(params object[] args)
    {
      compareControl.SetActiveSide(false);
      return true;
    }
  }
}
