/*
 * Extends the interface description with abstract and static flags, which add small relevance
 * bonuses when both classes agree on them.
 */
namespace Devart.FileCompare
{
  using System.Collections.Generic;

  public class ClassDescription : InterfaceDescription
  {
    private bool _isAbstract;
    private bool _isStatic;

    public ClassDescription(string className, AccessType visibilityModifier, List<string> baseTypes, bool isAbstract, int bodyStartLine, bool isStatic)
      : base(className, visibilityModifier, baseTypes, bodyStartLine)
    {
      _isAbstract = isAbstract;
      _isStatic = isStatic;
    }

    public override ElementType Type
    {
      get
      {
        return ElementType.Class;
      }
    }

    public bool IsAbstract
    {
      get
      {
        return _isAbstract;
      }
    }

    public override bool IsStatic
    {
      get
      {
        return _isStatic;
      }
    }

    public override int GetRelevance(ElementDescriptionBase other)
    {
      int result = base.GetRelevance(other);
      var elementDesc = other as ClassDescription;

      // A matching flag adds 2 when set and 1 when clear, so two static non-abstract classes score
      // the base plus 1 plus 2; a non-class element gets only the base score.
      if (elementDesc != null)
      {
        if (IsAbstract == elementDesc.IsAbstract)
        {
          result += IsAbstract ? 2 : 1;
        }

        if (IsStatic == elementDesc.IsStatic)
        {
          result += IsStatic ? 2 : 1;
        }
      }

      return result;
    }
  }
}
