/*
 * Exposes the JavaScript parser through IWrappedParser, mapping lexer styles and token text
 * through TokenMapper with per-instance options; unlike the C# wrapper, it applies no Macro
 * remapping.
 */
using System;

using Devart.Shell.TextCompare;

using QWhale.Syntax.Lexer;
using QWhale.Syntax.Parsers;

internal sealed class JsWrappedParser : JsParser, IWrappedParser, IDisposable
{
  private ILexicalParserOptions _options;

  public JsWrappedParser()
  {
  }

  LexemType IWrappedParser.TokenType
  {
    get { return TokenMapper.ToLexemType(((IWrappedParser)this).Options, (LexToken)GetLexerStyle(Token), TokenString); }
  }

  string IWrappedParser.Token
  {
    get { return TokenMapper.GetToken(((IWrappedParser) this).Options, true, TokenString, ((IWrappedParser)this).TokenType); }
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
    // Any result other than -1 from the base NextToken counts as a token read.
    return NextToken() != -1;
  }
}
