/*
 * Exposes the C# parser through IWrappedParser, mapping lexer styles and token text to LexemType
 * values and normalized token strings through TokenMapper with per-instance options.
 */
using System;

using QWhale.Syntax.Lexer;
using QWhale.Syntax.Parsers;

using Devart.Shell.TextCompare;

internal sealed class CsWrappedParser : CsParser, IWrappedParser, IDisposable
{
  private ILexicalParserOptions _options;

  public CsWrappedParser()
    : base()
  {
  }

  LexemType IWrappedParser.TokenType
  {
    get
    {
      LexemType tokenType = TokenMapper.ToLexemType(((IWrappedParser)this).Options, (LexToken)GetLexerStyle(Token), TokenString);

      // Because of operator precedence, the token becomes Macro if it is a keyword equal to the
      // first resolved text, or, whatever its type, equal to the second.
      if (tokenType == LexemType.Keyword && (TokenString.ToLowerInvariant() == StringResolver.ResolveString(-2083858203)) || TokenString.ToLower() == StringResolver.ResolveString(-2083858197))
      {
        return LexemType.Macro;
      }

      return tokenType;
    }
  }

  string IWrappedParser.Token
  {
    // The token string is derived from the TokenType computed above, so the Macro remapping also
    // affects it.
    get { return TokenMapper.GetToken(((IWrappedParser) this).Options, true,TokenString, ((IWrappedParser)this).TokenType); }
  }

  int IWrappedParser.Line
  {
    get { return CurrentPosition.Y; }
  }

  bool IWrappedParser.IsCompoundToken
  {
    get { return TokenMapper.IsCompoundToken(((IWrappedParser)this).Options, ((IWrappedParser)this).TokenType); }
  }

  ILexicalParserOptions IWrappedParser.Options
  {
    get
    {
      return _options;
    }

    set
    {
      _options = value;
    }
  }

  bool IWrappedParser.NextToken()
  {
    return NextToken() != -1;
  }
}
