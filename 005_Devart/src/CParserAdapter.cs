/*
 * Adapts the C parser to IWrappedParser by reporting the current token's type, text, line and
 * compound flag, each derived through TokenMapper from the lexer style and token string. Options
 * must be set before these properties are read, because every mapping call receives them.
 */
using Devart.FileCompare;
using Devart.Shell.TextCompare;

using QWhale.Syntax;
using QWhale.Syntax.Lexer;
using QWhale.Syntax.Parsers;

sealed class CParserAdapter : CParser, IWrappedParser {

  ILexicalParserOptions _options;

  public CParserAdapter() : base() { }

  #region IWrappedParser Members

  LexemType IWrappedParser.TokenType {
    get { return TokenMapper.ToLexemType(((IWrappedParser)this).Options, (LexToken)this.GetLexerStyle(this.Token), this.TokenString); }
  }

  string IWrappedParser.Token {
    // Reading Token maps the token type again first.
    get { return TokenMapper.GetToken(((IWrappedParser)this).Options, true, this.TokenString, ((IWrappedParser)this).TokenType); }
  }

  int IWrappedParser.Line {
    get { return this.CurrentPosition.Y; }
  }

  bool IWrappedParser.IsCompoundToken {
    get { return TokenMapper.IsCompoundToken(((IWrappedParser)this).Options, ((IWrappedParser)this).TokenType); }
  }

  ILexicalParserOptions IWrappedParser.Options {
    set { _options = value; }
    get { return _options; }
  }

  bool IWrappedParser.NextToken() {
    return (this.NextToken() != -1);
  }
  #endregion
}
