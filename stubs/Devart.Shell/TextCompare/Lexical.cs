// Stand-in for the shell framework's lexical layer of the text comparison (Devart.Shell.TextCompare),
// written from its callers: 005 wraps its language parsers as IWrappedParser (a token stream with
// the token's kind, text and line) and hands them to the engine through a CodeLexicalParser; plain
// text goes through TextLexicalParser. The options tell a wrapped parser what to report as white
// space (ignored) and how to fold case; SymbolComparisonType (Devart.Shell) is the level of the
// comparison inside changed lines.
using System;
using System.Text;

namespace Devart.Shell
{
  /// <summary>
  /// The level at which changed lines are compared inside: by symbol (character), by word, or as
  /// whole lines. The options page names the same levels Ignore, ContextInformation and Lines; the
  /// word level is the one with case-sensitive compound tokens.
  /// </summary>
  public enum SymbolComparisonType
  {
    Symbol = 0,
    Word = 1,
    Line = 2,
    Ignore = Symbol,
    ContextInformation = Word,
    CaseSensitive = Word,
    Lines = Line
  }
}

namespace Devart.Shell.TextCompare
{
  public enum LexemType
  {
    WhiteSpace,
    Comment,
    Identifier,
    Keyword,
    String,
    Delimiter,
    Number,
    Operator,
    Macro
  }

  public interface ILexicalParserOptions
  {
    bool IgnoreCase { get; set; }
  }

  public class CodeLexicalParserOptions : ILexicalParserOptions
  {
    public bool IgnoreCase { get; set; }
    public bool IgnoreSpaces { get; set; }
    public bool IgnoreComments { get; set; }
    public SymbolComparisonType SymbolComparison { get; set; }
  }

  /// <summary>
  /// A token stream over one text. Options are set before the first NextToken; Token is the text
  /// as compared (case folded when the options ignore case); WhiteSpace tokens are not compared.
  /// </summary>
  public interface IWrappedParser
  {
    LexemType TokenType { get; }
    string Token { get; }
    int Line { get; }
    bool IsCompoundToken { get; }
    ILexicalParserOptions Options { get; set; }
    bool NextToken();
  }

  /// <summary>Makes the token stream of a text; null when it has none for the text.</summary>
  public interface ILexicalParser
  {
    IWrappedParser CreateLexicalParser(string text);
  }

  public abstract class CodeLexicalParser : ILexicalParser
  {
    public abstract IWrappedParser CreateLexicalParser(string text);
  }

  /// <summary>Tokens of plain text: runs of letters and digits, runs of white space, single other characters.</summary>
  public class TextLexicalParser : ILexicalParser
  {
    public virtual IWrappedParser CreateLexicalParser(string text)
    {
      return new TextWrappedParser(text);
    }

    private sealed class TextWrappedParser : IWrappedParser
    {
      private readonly string text;
      private int position;
      private int line;
      private int tokenLine;
      private string token;
      private LexemType tokenType;

      public TextWrappedParser(string text)
      {
        this.text = text ?? string.Empty;
      }

      public LexemType TokenType
      {
        get { return tokenType; }
      }

      public string Token
      {
        get
        {
          ILexicalParserOptions options = Options;
          return options != null && options.IgnoreCase ? token.ToLowerInvariant() : token;
        }
      }

      public int Line
      {
        get { return tokenLine; }
      }

      public bool IsCompoundToken
      {
        get { return tokenType == LexemType.Identifier; }
      }

      public ILexicalParserOptions Options { get; set; }

      public bool NextToken()
      {
        if (position >= text.Length)
          return false;
        tokenLine = line;
        int start = position;
        char c = text[position];
        if (c == '\r' || c == '\n')
        {
          position++;
          if (c == '\r' && position < text.Length && text[position] == '\n')
            position++;
          line++;
          tokenType = LexemType.WhiteSpace;
        }
        else if (char.IsWhiteSpace(c))
        {
          while (position < text.Length && char.IsWhiteSpace(text[position]) && text[position] != '\r' && text[position] != '\n')
            position++;
          CodeLexicalParserOptions code = Options as CodeLexicalParserOptions;
          tokenType = code == null || code.IgnoreSpaces ? LexemType.WhiteSpace : LexemType.Delimiter;
        }
        else if (char.IsLetterOrDigit(c) || c == '_')
        {
          while (position < text.Length && (char.IsLetterOrDigit(text[position]) || text[position] == '_'))
            position++;
          tokenType = char.IsDigit(c) ? LexemType.Number : LexemType.Identifier;
        }
        else
        {
          position++;
          tokenType = LexemType.Operator;
        }
        token = text.Substring(start, position - start);
        return true;
      }
    }
  }
}
