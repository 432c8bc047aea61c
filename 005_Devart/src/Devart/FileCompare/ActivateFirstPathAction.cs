/*
 * Calls ActivateBrowseControl for the unit at the First ordinal position, after UnitsMapping
 * converts that ordinal into the unit's actual index. It is always enabled, ignores its arguments
 * and returns true.
 */
namespace Devart.FileCompare
{
  using Devart.IoC;
  using Devart.Shell.TextCompare;

  public class ActivateFirstPathAction : IAction
  {
    private readonly FileCompareControl _compareControl;

    public ActivateFirstPathAction(FileCompareControl compareControl)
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
        return "Activate First Path";
      }
    }

    public bool Execute(params object[] args)
    {
      _compareControl.ActivateBrowseControl(_compareControl.UnitsMapping.GetUnitIndexByOrdinaryIndex(UnitIndex.First));
      return true;
    }
  }
}
