/*
 * Activates the unit at the First display position, after UnitsMapping turns that ordinal into the
 * unit's actual index. The action is always enabled.
 */
namespace Devart.FileCompare
{
  using Devart.IoC;
  using Devart.Shell.TextCompare;

  public class ActivateFirstAction : IAction
  {
    private readonly FileCompareControl _compareControl;

    public ActivateFirstAction(FileCompareControl compareControl)
    {
      _compareControl = compareControl;
    }

    public bool Enabled
    {
      get
      {
        return true;
      }
    }

    public string Description
    {
      get
      {
        return "Activate First";
      }
    }

    /// <summary>
    /// This is an explicit interface implementation, reachable only through IAction; it ignores its
    /// arguments and returns true.
    /// </summary>
    bool IAction.Execute(params object[] args)
    {
      _compareControl.Activate(_compareControl.UnitsMapping.GetUnitIndexByOrdinaryIndex(UnitIndex.First));
      return true;
    }
  }
}
