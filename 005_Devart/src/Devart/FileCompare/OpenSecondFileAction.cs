/*
 * Follows the same pattern as the first-file action, but it is bound to UnitIndex.Second and takes
 * its description from the OpenSecondFile resource.
 */
using Devart.Shell.Actions;
using Devart.IoC;
using Devart.Shell.Interfaces;
using Devart.Shell.TextCompare;

namespace Devart.FileCompare
{
  public class OpenSecondFileAction : OpenFileBaseAction
  {
    public OpenSecondFileAction(IocServiceProvider serviceProvider, FileCompareControl compareControl) : base(serviceProvider, compareControl)
    {
    }

    protected override UnitIndex OrdinalUnitIndex
    {
      get
      {
        // The getter returns a constant, so this action targets the second unit every time.
        return UnitIndex.Second;
      }
    }

    public override string Description
    {
      get
      {
        return Resources.OpenSecondFile;
      }
    }
  }
}
