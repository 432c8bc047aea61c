using QWhale.Syntax;

namespace Devart.FileCompare
{
  /// <summary>
  /// Gives a QWhale parser over a text for a language: a new one each time, so comparisons
  /// running side by side never share one. Each parser also reads its text token by token as an
  /// IWrappedParser. Languages without a parser (plain text, XML) give null.
  /// </summary>
  public class QWParserProvider
  {
    public ISyntaxParser GetParser(string text, CodeParserEnum parserType)
    {
      SyntaxParser parser;
      switch (parserType)
      {
        case CodeParserEnum.CSharp:
          parser = new CsWrappedParser();
          break;
        case CodeParserEnum.VisualBasic:
          parser = new VbWrappedParser();
          break;
        case CodeParserEnum.Cpp:
          parser = new CParserAdapter();
          break;
        case CodeParserEnum.Java:
          parser = new JsWrappedParser();
          break;
        case CodeParserEnum.JavaScript:
          parser = new JavaScriptWrappedParser();
          break;
        default:
          return null;
      }
      parser.Text = text;
      return parser;
    }
  }
}
