using Devart.IoC;

namespace Devart.FileCompare
{
  /// <summary>
  /// Difference Explorer toggle: hides the members that are identical and not moved. Latched
  /// mirrors DifferenceExplorerOptionsService.HideIdenticalMembers, which rebuilds the trees.
  /// </summary>
  public class SNHideIdenticalMembersAction : IAction, ILatchedAction
  {
    public SNHideIdenticalMembersAction(IocServiceProvider serviceProvider)
    {
      // The options are global (DifferenceExplorerOptionsService); the container is not needed.
    }

    public bool Enabled
    {
      get { return true; }
    }

    public bool Latched
    {
      get { return DifferenceExplorerOptionsService.HideIdenticalMembers; }
    }

    public string Description
    {
      get { return "Hide identical members"; }
    }

    public bool Execute(params object[] args)
    {
      DifferenceExplorerOptionsService.HideIdenticalMembers = !DifferenceExplorerOptionsService.HideIdenticalMembers;
      return true;
    }
  }
}
