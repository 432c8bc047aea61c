/*
 * Third-unit variant of the open-file action. Unlike the first and second variants, it also
 * overrides Enabled and Visible, so it is shown only when the compare control displays more than
 * two units.
 */
using Devart.Shell.Actions;
using Devart.IoC;
using Devart.Shell.TextCompare;

namespace Devart.FileCompare
{
  public class OpenThirdFileAction : OpenFileBaseAction
  {
    public OpenThirdFileAction(IocServiceProvider serviceProvider, FileCompareControl compareControl) : base(serviceProvider, compareControl)
    {
    }

    protected override UnitIndex OrdinalUnitIndex
    {
      get
      {
        return UnitIndex.Third;
      }
    }

    public override bool Enabled
    {
      get
      {
        // The action is enabled unconditionally, and whether it is shown is left to Visible.
        return true;
      }
    }

    public override bool Visible
    {
      get
      {
        // A two-way comparison with VisibleCount 2 hides this action, while a three-way comparison
        // with VisibleCount 3 shows it.
        return CompareControl.UnitsContainer.VisibleCount > 2;
      }
    }

    public override string Description
    {
      get
      {
        return Resources.OpenThirdFile;
      }
    }
  }
}
