namespace Devart.FileCompare
{
  /// <summary>
  /// Element of no particular kind (the base of macros and typedefs); it pairs by name only.
  /// </summary>
  public class OtherDescription : ElementDescriptionBase
  {
    public OtherDescription(string elementName)
      : base(elementName)
    {
    }

    public override ElementType Type
    {
      get { return ElementType.Other; }
    }
  }
}
