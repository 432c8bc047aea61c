/*
 * Specializes OpenFileBaseAction for the first unit of a FileCompareControl. Both constructor
 * arguments pass unchanged to the base, and only the unit index and the resource-backed
 * description are overridden.
 */
using Devart.Shell.Actions;
using Devart.IoC;
using Devart.Shell.Interfaces;
using Devart.Shell.Services;
using System.Windows.Forms;
using Devart.Shell.Tab;
using Devart.Shell.TextCompare;
using Devart.Shell.TextEditor.Interfaces;

namespace Devart.FileCompare
{
  public class OpenFirstFileAction : OpenFileBaseAction
  {
    public OpenFirstFileAction(IocServiceProvider serviceProvider, FileCompareControl compareControl)
      : base(serviceProvider, compareControl)
    {
    }

    /// <summary>
    /// This value is fixed per subclass, and it is mainly what separates the first, second and
    /// third open-file actions.
    /// </summary>
    protected override UnitIndex OrdinalUnitIndex
    {
      get
      {
        return UnitIndex.First;
      }
    }

    public override string Description
    {
      get
      {
        return Resources.OpenFirstFile;
      }
    }
  }
}
