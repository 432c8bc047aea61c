namespace Devart.FileCompare
{
  /// <summary>
  /// Namespace element; its body starts at the line given.
  /// </summary>
  public class NamespaceDescription : ElementDescriptionBase, IBodyContainer
  {
    private int bodyStartLine;

    public NamespaceDescription(string namespaceName, int bodyStartLine)
      : base(namespaceName)
    {
      this.bodyStartLine = bodyStartLine;
    }

    public override ElementType Type
    {
      get { return ElementType.Namespace; }
    }

    public int BodyStartLine
    {
      get { return bodyStartLine; }
      set { bodyStartLine = value; }
    }
  }
}
