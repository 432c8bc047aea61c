/*
 * Action captioned "Collapse All" whose Execute asks the control's actions object to
 * CollapseAllNodes and then reports success.
 */
#region Using Directives

using Devart.IoC;
using Devart.Shell.Compare;

#endregion

namespace Devart.FolderCompare
{
  public class CollapseAllAction : IAction, ICaptionProvider
  {
    private readonly FolderCompareControl compareControl;

    public CollapseAllAction(FolderCompareControl compareControl)
    {
      this.compareControl = compareControl;
    }

    public bool Enabled
    {
      // Enabled only when a current result exists, holds at least one entry and no session is
      // busy. GetCurrentResult is called twice.
      get { return compareControl.GetCurrentResult() != null && compareControl.GetCurrentResult().Count > 0 && !compareControl.HasBusySession(); }
    }

    public string Description
    {
      get { return "CollapseAll"; }
    }

    public bool Execute(params object[] args)
    {
      compareControl.GetActions().CollapseAllNodes();
      return true;
    }
    
    public string Caption 
    {
      get { return "Collapse All"; }
    }
  }
}
