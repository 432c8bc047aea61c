/*
 * Shows the structure navigator tool window when the action is executed. The trial check runs
 * first, and a failed check stops the action with false. After that, the package is asked for the
 * navigator pane and its frame is shown.
 */
using Devart.IoC;
using Devart.Shell.Compare;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace Devart.CodeCompare.Vs
{
  public class VsShowDiffExplorerAction : IAction
  {
    private readonly Package package;
    private readonly IocServiceProvider serviceProvider;

    public VsShowDiffExplorerAction(IocServiceProvider serviceProvider)
    {
      package = serviceProvider.Resolve<Package>();
      this.serviceProvider = serviceProvider;
    }

    #region Implementation of IAction

    public bool Enabled
    {
      get { return true; }
    }

    public string Description
    {
      get { return Vs.DiffExplorerDescription; }
    }

    public bool Execute(params object[] args)
    {
      if (!serviceProvider.Resolve<ITrialChecker>().CheckTrial(true))
      {
        return false;
      }

      return ToggleNavigatorWindow();
    }

    #endregion

    private bool ToggleNavigatorWindow()
    {
      // The value true for the create argument makes the package build instance 0 of the pane if
      // it does not yet exist. The method returns false only when the pane or its frame cannot be
      // obtained.
      VsStructureNavigatorPane structureNavigatorPane = package.FindToolWindow(typeof(VsStructureNavigatorPane), 0, true) as VsStructureNavigatorPane;
      if (structureNavigatorPane != null)
      {
        var windowFrame = structureNavigatorPane.Frame as IVsWindowFrame;
        if (windowFrame != null)
        {
          // A failing HRESULT from Show is raised as an exception rather than returned as false.
          ErrorHandler.ThrowOnFailure(windowFrame.Show());
          return true;
        }
      }
      return false;
    }

  }
}
