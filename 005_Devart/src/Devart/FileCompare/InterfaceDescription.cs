/*
 * Structure element for an interface, holding its visibility, base types and body start line, and
 * scoring how closely it matches another element.
 */
using Devart.Shell.Compare;
using System.Collections.Generic;

namespace Devart.FileCompare
{
  public class InterfaceDescription : ElementDescriptionBase, IBodyContainer, IModifierableElement
  {
    private AccessType accessType;
    private List<string> baseTypes;
    private int bodyStartLine;
    public InterfaceDescription(string interfaceName, AccessType visibilityModifier, List<string> baseTypes, int bodyStartLine)
      : base(interfaceName)
    {
      accessType = visibilityModifier;
      this.baseTypes = baseTypes;
      this.bodyStartLine = bodyStartLine;
    }
    public override ElementType Type
    {
      get { return ElementType.Interface; }
    }
    public AccessType VisibilityModifier
    {
      get { return accessType; }
    }
    public virtual bool IsStatic
    {
      get { return false; }
    }
    public string[] BaseTypes
    {
      // Returns a new array on each access, so callers cannot change the stored list through it.
      get { return baseTypes.ToArray(); }
    }
    /// <summary>
    /// Adds to the base score only when the other element is an interface: +2 for equal visibility,
    /// +2 for the same number of base types, and +5 for each of the other's base types found here.
    /// Example: bases [IA, IB] against [IB, IC] with the same visibility give base + 2 + 2 + 5 =
    /// base + 9. A base type repeated in the other list scores again each time.
    /// </summary>
    public override int GetRelevance(ElementDescriptionBase other)
    {
      int value;
      InterfaceDescription otherInterface = other as InterfaceDescription;
      value = base.GetRelevance(other);
      if (otherInterface != null)
      {
        if (VisibilityModifier == otherInterface.VisibilityModifier)
          value += 2;
        if (BaseTypes.Length == otherInterface.BaseTypes.Length)
          value += 2;
        foreach (var element in otherInterface.BaseTypes)
          if (baseTypes.Contains(element))
            value += 5;
      }
      return value;
    }
    public int BodyStartLine
    {
      get { return bodyStartLine; }
      set { bodyStartLine = value; }
    }
  }
}
