/*
 * Action that activates the tool window registered under ApplicationIdentity.ApplicationId, but
 * only after the resolved ITrialChecker's CheckTrial(true) succeeds; otherwise Execute returns
 * false and shows nothing. It is always enabled and ignores its arguments.
 */
using System;
using Devart.Shell.Compare;
using Devart.Shell;
using Devart.IoC;

namespace Devart.CodeCompare.Studio
{
  public class ShowDiffExplorerAction : IAction
  {
    private readonly IocServiceProvider serviceProvider;

    public ShowDiffExplorerAction(IocServiceProvider serviceProvider)
    {
      this.serviceProvider = serviceProvider;
    }

    public bool Enabled => true;

    public string Description => ResourceStrings.LoadString(1148277675);

    public bool Execute(params object[] args)
    {
      if (!serviceProvider.Resolve<ITrialChecker>().CheckTrial(true))
        return false;
      ((IWindow)ServiceManager.Windows.FindToolWindow(ApplicationIdentity.ApplicationId)).Activate();
      return true;
    }
  }
}
