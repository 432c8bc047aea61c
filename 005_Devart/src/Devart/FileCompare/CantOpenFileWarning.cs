/*
 * A warning built from the can't-open-file resource text and always flagged as critical.
 */
namespace Devart.FileCompare
{
  public class CantOpenFileWarning : Warning
  {
    public CantOpenFileWarning()
      : base(Resources.Strings.CantOpenFileWarningText)
    {
    }

    public override bool IsCritical
    {
      get { return true; }
    }
  }
}
