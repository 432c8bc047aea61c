using System.Collections.Generic;
using Devart.Shell;
using Devart.Shell.TextCompare;

namespace Devart.FileCompare
{
  /// <summary>
  /// One entry of the Difference Explorer tree: a code element with its comparison state and the
  /// unit and line to go to.
  /// </summary>
  public class NavigateItem
  {
    private readonly List<NavigateItem> children = new List<NavigateItem>();
    private CodeElement codeElement;

    public List<NavigateItem> Children
    {
      get { return children; }
    }

    public string Text { get; set; }

    public int IconIndex { get; set; }

    public bool IsMoved { get; set; }

    public bool IsMerged { get; set; }

    /// <summary>
    /// Position of the element among its siblings in the file.
    /// </summary>
    public int OrderNumber { get; set; }

    /// <summary>
    /// The unit whose text holds the element; None when there is nowhere to go.
    /// </summary>
    public UnitIndex OrdinalUnitIndex { get; set; }

    public int StartLine { get; set; }

    public ComparisonState State { get; set; }

    public CodeElement GetCodeElement()
    {
      return codeElement;
    }

    public void SetCodeElement(CodeElement value)
    {
      codeElement = value;
    }
  }
}
