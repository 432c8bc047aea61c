/*
 * Structure element describing an import; it only fixes its Type as Import.
 */
using Devart.Shell.Compare;

namespace Devart.FileCompare
{
  public class ImportDescription : ElementDescriptionBase
  {
    public ImportDescription(string nameSpace)
      : base(nameSpace)
    {
    }
    public override ElementType Type
    {
      get { return ElementType.Import; }
    }
  }
}
