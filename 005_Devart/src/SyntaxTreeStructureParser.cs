/*
 * Builds the structure tree from a full syntax parse. The source text is reparsed, a warning is
 * added when the syntax tree has errors, and each syntax node the description factory recognizes
 * becomes a CodeElement under its parent. Nodes without a description are dropped together with
 * everything beneath them.
 */
using System.Drawing;
using Devart.FileCompare;
using Devart.Shell.TextCompare;
using QWhale.Syntax;

// класс, выделяющий структуру файлов.
internal sealed class SyntaxTreeStructureParser : CodeStructureParser
{
  private readonly QWParserProvider _parserProvider;
  private readonly QWElementDescriptionFactory _elementDescriptionFactory = new QWElementDescriptionFactory();

  public SyntaxTreeStructureParser(string actualCode, FileCompareControl compareControl, FileCompareUnit unit)
    : base(actualCode, compareControl, unit)
  {
    _parserProvider = compareControl.QWParserProvider;
  }

  protected override void OnCodeTreeCreated(CodeElement compareRoot)
  {
    BackgroundChecker.StartBackgroundWorker();

    ISyntaxParser parser = _parserProvider.GetParser(GetSourceText(), GetParserType());
    parser.ReparseText();
    
    ISyntaxTree parseTree = parser.SyntaxTree;

    if (parseTree.Root.ErrorCount != 0)
    {
      // Errors do not stop the build; the tree is still filled from the nodes the parse produced.
      AddWarning(Resources.Strings.SyntaxErrorsStructureWarningText);
    }
    else
    {
      ClearWarnings();
    }

    if (parseTree.Root.ChildCount > 0)
    {
      foreach (ISyntaxNode node in parseTree.Root.ChildList)
      {
        CodeElement element = CreateCodeElement(compareRoot, node);

        if (element != null)
        {
          compareRoot.Children.Add(element);
        }
      }
    }
  }

  private CodeElement CreateCodeElement(CodeElement codeElementParent, ISyntaxNode codeFragment)
  {
    bool hasChildren;
    ElementDescriptionBase description = _elementDescriptionFactory.CreateElementDescription(codeFragment, out hasChildren);

    if (description == null)
      return null;

    var newScopes = new BlockScope(codeFragment.Position.Y, codeFragment.Position.Y + codeFragment.Size.Height + 1);
    var newCodeElement = new CodeElement(codeElementParent, description, newScopes);

    // Child nodes are visited only when the factory reports that this node can hold them.
    if (hasChildren)
    {
      // В QW код вложен в код
      foreach (ISyntaxNode node in codeFragment.ChildList)
      {
        CodeElement childElement = CreateCodeElement(newCodeElement, node);

        if (childElement != null)
        {
          newCodeElement.Children.Add(childElement);
        }
      }
    }

    return newCodeElement;
  }
}
