using Devart.Shell.Compare;

namespace Devart.FileCompare
{
  /// <summary>
  /// Macro element; matching behaviour comes from OtherDescription.
  /// </summary>
  public class MacroDescription : OtherDescription
  {
    public MacroDescription(string elementName)
      : base(elementName)
    {
    }
    public override ElementType Type
    {
      get { return ElementType.Macro; }
    }
  }
}
