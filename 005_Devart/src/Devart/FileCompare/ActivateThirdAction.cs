/*
 * Activates the unit at the Third display position, after UnitsMapping turns that ordinal into the
 * unit's actual index. It is always enabled, ignores its arguments and returns true.
 */
namespace Devart.FileCompare
{
  using Devart.IoC;
  using Devart.Shell.TextCompare;

  public class ActivateThirdAction : IAction
  {
    private readonly FileCompareControl _compareControl;

    public ActivateThirdAction(FileCompareControl compareControl)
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
        return "Activate Third";
      }
    }

    public bool Execute(params object[] args)
    {
      _compareControl.Activate(_compareControl.UnitsMapping.GetUnitIndexByOrdinaryIndex(UnitIndex.Third));
      return true;
    }
  }
}
