/*
 * Adapts the VB and JavaScript lexers to one IWrappedParser interface so tokens can be walked the
 * same way, with TokenMapper turning each lexer style into a LexemType. A caller sets Options,
 * then loops on NextToken and reads TokenType, Token, Line and IsCompoundToken for the current
 * token. How tokens are mapped depends on whether the options are the code-specific kind.
 * ParserFactory2 separately picks a comparer by parser kind.
 */
using System;
using Devart.FileCompare;
using Devart.Shell;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;
using QWhale.Syntax.Lexer;
using QWhale.Syntax.Parsers;

internal sealed class VbWrappedParser : VbParser, IWrappedParser, IDisposable
{
    /// <summary>
    /// Null until a caller assigns IWrappedParser.Options; Token and IsCompoundToken read it, so it
    /// must be set before them.
    /// </summary>
    private ILexicalParserOptions options;

    public VbWrappedParser()
    {
    }

    #region IWrappedParser Members

    LexemType IWrappedParser.TokenType
    {
        // Inside the class, this.Token names the base parser's member, not the explicit interface
        // property, so the current token's lexer style is looked up and cast to LexToken.
        get { return TokenMapper.ToLexemType(((IWrappedParser)this).Options, (LexToken)this.GetLexerStyle(this.Token), this.TokenString); }
    }

    string IWrappedParser.Token
    {
        // Passes false as the case-sensitivity flag for VB; the result still depends only on
        // Options.IgnoreCase.
        get { return TokenMapper.GetToken(((IWrappedParser)this).Options, false, this.TokenString, ((IWrappedParser)this).TokenType); }
    }

    int IWrappedParser.Line
    {
        get { return this.CurrentPosition.Y; }
    }

    bool IWrappedParser.IsCompoundToken
    {
        get { return TokenMapper.IsCompoundToken(((IWrappedParser)this).Options, ((IWrappedParser)this).TokenType); }
    }

    ILexicalParserOptions IWrappedParser.Options
    {
        get { return this.options; }
        set { this.options = value; }
    }

    bool IWrappedParser.NextToken()
    {
        // The base NextToken returns -1 at end of input, which becomes false and ends the caller's
        // loop.
        return this.NextToken() != -1;
    }
    #endregion
}

internal static class ParserFactory2
{
    /// <summary>
    /// Only CodeParserEnum.Cpp yields an instance; every other value returns null, so callers must
    /// handle a missing comparer.
    /// </summary>
    public static TempFileCompareBase Create(CodeParserEnum parser)
    {
        switch (parser)
        {
            case CodeParserEnum.Cpp:
                {
                    return new CSharpStatementSplitter();
                }
            default:
                {
                    return null;
                }
        }
    }
}

internal sealed class JavaScriptWrappedParser : JavaScriptParser, IWrappedParser, IDisposable
{
    private ILexicalParserOptions options;

    public JavaScriptWrappedParser()
    {
    }

    #region IWrappedParser Members
    LexemType IWrappedParser.TokenType
    {
        get { return TokenMapper.ToLexemType(((IWrappedParser)this).Options, (LexToken)this.GetLexerStyle(this.Token), this.TokenString); }
    }

    string IWrappedParser.Token
    {
        // Same mapping as the VB wrapper, but passes true as the case-sensitivity flag.
        get { return TokenMapper.GetToken(((IWrappedParser)this).Options, true, this.TokenString, ((IWrappedParser)this).TokenType); }
    }

    int IWrappedParser.Line
    {
        get { return this.CurrentPosition.Y; }
    }

    bool IWrappedParser.IsCompoundToken
    {
        get { return TokenMapper.IsCompoundToken(((IWrappedParser)this).Options, ((IWrappedParser)this).TokenType); }
    }

    ILexicalParserOptions IWrappedParser.Options
    {
        get { return this.options; }
        set { this.options = value; }
    }

    bool IWrappedParser.NextToken()
    {
        return this.NextToken() != -1;
    }
    #endregion
}

internal static class TokenMapper
{
    /// <summary>
    /// Code options get a pre-pass: a Whitespace token holding any character other than whitespace
    /// or NUL is reclassified as Any, so " ;" maps to Operator while " \0 " stays whitespace. Then
    /// whitespace under IgnoreSpaces, and line or block comments under IgnoreComments, collapse to
    /// WhiteSpace; other option types go straight to the table.
    /// </summary>
    public static LexemType ToLexemType(ILexicalParserOptions options, LexToken token, string text)
    {
        if (options is CodeLexicalParserOptions)
        {
            CodeLexicalParserOptions codeOptions;
            codeOptions = options as CodeLexicalParserOptions;
            if (token == LexToken.Whitespace)
            {
                string value;
                value = text;
                for (int i = 0; i < value.Length; i++)
                {
                    var c = value[i];
                    if ((char.IsWhiteSpace(c) == false) && c != 0)
                    {
                        token = LexToken.Any;
                        break;
                    }
                }
            }

            if (codeOptions.IgnoreSpaces && token == LexToken.Whitespace)
            {
                return LexemType.WhiteSpace;
            }
            if (codeOptions.IgnoreComments)
            {
                if (token == LexToken.LineComment || token == LexToken.BlockComment)
                {
                    return LexemType.WhiteSpace;
                }
            }
        }
        switch (token)
        {
            case LexToken.Identifier:
                {
                    return LexemType.Identifier;
                }
            case LexToken.Keyword:
                {
                    return LexemType.Keyword;
                }
            case LexToken.String:
                {
                    return LexemType.String;
                }
            case LexToken.Delimiter:
                {
                    return LexemType.Delimiter;
                }
            case LexToken.Number:
                {
                    return LexemType.Number;
                }
            case LexToken.BlockComment:
            case LexToken.LineComment:
                {
                    return LexemType.Comment;
                }
            case LexToken.Any:
                {
                    return LexemType.Operator;
                }
            // Without IgnoreSpaces, real whitespace is reported as a delimiter rather than
            // WhiteSpace.
            case LexToken.Operator:
            case LexToken.Whitespace:
                {
                    return LexemType.Delimiter;
                }
            default:
                {
                    return LexemType.Delimiter;
                }
        }
    }

    public static string GetToken(ILexicalParserOptions options, bool isCaseSensitiveLanguage, string text, LexemType type)
    {
        // With IgnoreCase the text is lowercased with invariant culture, e.g. "Dim" becomes "dim";
        // otherwise it is returned unchanged.
        if (options.IgnoreCase == false)
        {
            return text;
        }
        return text.ToLowerInvariant();
    }

    public static bool IsCompoundToken(ILexicalParserOptions options, LexemType type)
    {
        // True only for code options comparing symbols case-sensitively, and only for keyword,
        // identifier or string lexemes; any other options type gives false.
        return options is CodeLexicalParserOptions && ((options as CodeLexicalParserOptions).SymbolComparison == SymbolComparisonType.CaseSensitive && (type == LexemType.Keyword || type == LexemType.Identifier || type == LexemType.String));
    }
}
