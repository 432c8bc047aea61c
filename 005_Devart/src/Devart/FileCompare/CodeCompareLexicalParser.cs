/*
 * Supplies lexical parsers for one unit: the parser type is chosen once from the unit's language,
 * and each call asks the shared provider for a parser over the text.
 */
namespace Devart.FileCompare
{
  using Devart.Shell.Compare;
  using Devart.Shell.TextCompare;

  public class CodeCompareLexicalParser : CodeLexicalParser
  {
    private readonly QWParserProvider _parserProvider;
    private readonly CodeParserEnum _parserType;

    public CodeCompareLexicalParser(FileCompareControl compareControl, FileCompareUnit unit)
    {
      _parserProvider = compareControl.QWParserProvider;
      _parserType = compareControl.LanguageObtainService.GetLanguageParserType(unit);
    }

    public override IWrappedParser CreateLexicalParser(string text)
    {
      // The as-cast yields null when the provided parser does not implement IWrappedParser.
      return _parserProvider.GetParser(text, _parserType) as IWrappedParser;
    }
  }
}
