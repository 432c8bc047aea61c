/*
 * Represents an XML attribute as an Other-type structure element that matches another element only
 * when the names are equal.
 */
using Devart.FileCompare;

internal sealed class AttributeDescription : ElementDescriptionBase
{
  public AttributeDescription(string name, string value)
    : base(name)
  {
    // The value is kept in the base DisplayName, which the override below reads back and formats
    // together with the name.
    base.DisplayName = value;
  }

  public override string DisplayName
  {
    get
    {
      return string.Format(StringResolver.ResolveString(-2083862507), Name, base.DisplayName);
    }
  }

  public override ElementType Type
  {
    get
    {
      return ElementType.Other;
    }
  }

  public override int GetRelevance(ElementDescriptionBase other)
  {
    if (Name == other.Name)
    {
      return 100;
    }

    return 0;
  }
}
