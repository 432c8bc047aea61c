using Devart.IoC;

namespace Devart.FileCompare
{
  /// <summary>
  /// Difference Explorer toggle: sorts the members by kind and name instead of file order. Latched
  /// mirrors DifferenceExplorerOptionsService.SortByTypeAndAlphabetical, which rebuilds the trees.
  /// </summary>
  public class SNSortByTypeAndAlphabeticalAction : IAction, ILatchedAction
  {
    public SNSortByTypeAndAlphabeticalAction(IocServiceProvider serviceProvider)
    {
      // The options are global (DifferenceExplorerOptionsService); the container is not needed.
    }

    public bool Enabled
    {
      get { return true; }
    }

    public bool Latched
    {
      get { return DifferenceExplorerOptionsService.SortByTypeAndAlphabetical; }
    }

    public string Description
    {
      get { return "Sort by type and alphabetically"; }
    }

    public bool Execute(params object[] args)
    {
      DifferenceExplorerOptionsService.SortByTypeAndAlphabetical = !DifferenceExplorerOptionsService.SortByTypeAndAlphabetical;
      return true;
    }
  }
}
