/*
 * Warning whose text comes from the InapplicableStructureWarningText resource string.
 */
using Devart.Shell.Compare;

namespace Devart.FileCompare
{
  public class InapplicableStructureWarning : Warning
  {
    public InapplicableStructureWarning()
      : base(FileCompare.Resources.Strings.InapplicableStructureWarningText)
    {
    }
  }
}
