// Stand-in for QWhale.Syntax.Lexer (the QWhale syntax library's lexer): token styles and a lexer
// for the C-family languages (C#, Java, JavaScript, C/C++) and Visual Basic. Tokens never span a
// line: a comment or string that runs over several lines gives one token per line.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;

namespace QWhale.Syntax.Lexer
{
  /// <summary>
  /// Lexer styles of the tokens (GetLexerStyle gives one of these).
  /// </summary>
  public enum LexToken
  {
    Whitespace,
    Any,
    LineComment,
    BlockComment,
    Identifier,
    Keyword,
    String,
    Delimiter,
    Number,
    Operator
  }

  /// <summary>
  /// One token: its style, text and start (X = column, Y = line, both from 0).
  /// </summary>
  public struct LexerToken
  {
    public LexerToken(LexToken style, string text, Point position)
    {
      Style = style;
      Text = text;
      Position = position;
    }

    public LexToken Style;
    public string Text;
    public Point Position;

    /// <summary>
    /// Whitespace and comments, which the declaration readers skip.
    /// </summary>
    public bool IsTrivia
    {
      get { return Style == LexToken.Whitespace || Style == LexToken.LineComment || Style == LexToken.BlockComment; }
    }
  }

  /// <summary>
  /// What differs between the languages: keywords, comment and string forms.
  /// </summary>
  public sealed class LexerScheme
  {
    public LexerScheme(bool caseSensitive, IEnumerable<string> keywords)
    {
      CaseSensitive = caseSensitive;
      Keywords = new HashSet<string>(keywords, caseSensitive ? StringComparer.Ordinal : StringComparer.OrdinalIgnoreCase);
      LineComment = "//";
      BlockComments = true;
      QuoteChars = "\"'";
      BackslashEscapes = true;
    }

    public bool CaseSensitive { get; private set; }
    public HashSet<string> Keywords { get; private set; }
    /// <summary>Text that starts a comment to the end of the line.</summary>
    public string LineComment { get; set; }
    /// <summary>Whether /* */ comments exist.</summary>
    public bool BlockComments { get; set; }
    public string QuoteChars { get; set; }
    /// <summary>Backslash escapes in strings (else a doubled quote stands for itself, as in VB).</summary>
    public bool BackslashEscapes { get; set; }
    /// <summary>C# verbatim strings @"..." (may span lines, "" is a quote).</summary>
    public bool VerbatimStrings { get; set; }
    /// <summary>JavaScript template strings `...` (may span lines).</summary>
    public bool TemplateStrings { get; set; }
    /// <summary>JavaScript regular expression literals.</summary>
    public bool RegexLiterals { get; set; }
    /// <summary>'#' at the start of a line begins a directive keyword (#region, #include, #If).</summary>
    public bool Directives { get; set; }
    /// <summary>VB: REM starts a comment.</summary>
    public bool RemComments { get; set; }
  }

  /// <summary>
  /// Splits a text into tokens and counts the errors met (unterminated strings and comments).
  /// </summary>
  public sealed class Lexer
  {
    const string Delimiters = "()[]{},;.";
    const string Operators = "+-*/%=<>!&|^~?:@$\\";

    readonly LexerScheme scheme;
    readonly List<LexerToken> tokens = new List<LexerToken>();
    int errorCount;

    // state carried between lines
    bool inBlockComment;
    char openString;          // '\0' or the quote of a string that continues on the next line
    bool openBackslash;
    bool openDoubled;

    public Lexer(LexerScheme scheme)
    {
      this.scheme = scheme;
    }

    public IList<LexerToken> Tokens
    {
      get { return tokens; }
    }

    public int ErrorCount
    {
      get { return errorCount; }
    }

    public static string[] SplitLines(string text)
    {
      return (text ?? string.Empty).Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
    }

    public void Tokenize(string text)
    {
      tokens.Clear();
      errorCount = 0;
      inBlockComment = false;
      openString = '\0';
      string[] lines = SplitLines(text);
      for (int y = 0; y < lines.Length; y++)
        TokenizeLine(lines[y], y);
      if (inBlockComment || openString != '\0')
        errorCount++;
    }

    void Add(LexToken style, string line, int start, int end, int y)
    {
      if (end > start)
        tokens.Add(new LexerToken(style, line.Substring(start, end - start), new Point(start, y)));
    }

    bool IsKeyword(string word)
    {
      return scheme.Keywords.Contains(word);
    }

    LexerToken? LastSignificant()
    {
      for (int i = tokens.Count - 1; i >= 0; i--)
        if (!tokens[i].IsTrivia)
          return tokens[i];
      return null;
    }

    void TokenizeLine(string line, int y)
    {
      int i = 0;
      int n = line.Length;
      if (inBlockComment)
      {
        int close = line.IndexOf("*/", StringComparison.Ordinal);
        if (close < 0)
        {
          Add(LexToken.BlockComment, line, 0, n, y);
          return;
        }
        Add(LexToken.BlockComment, line, 0, close + 2, y);
        inBlockComment = false;
        i = close + 2;
      }
      else if (openString != '\0')
      {
        int end = ScanString(line, 0, openString, openBackslash, openDoubled, true);
        Add(LexToken.String, line, 0, end, y);
        i = end;
      }

      bool lineStart = line.Substring(0, i).Trim().Length == 0;
      while (i < n)
      {
        char c = line[i];
        int start = i;
        if (char.IsWhiteSpace(c) || c == '\0')
        {
          while (i < n && (char.IsWhiteSpace(line[i]) || line[i] == '\0'))
            i++;
          Add(LexToken.Whitespace, line, start, i, y);
          continue;
        }

        if (scheme.Directives && lineStart && c == '#')
        {
          i++;
          while (i < n && char.IsWhiteSpace(line[i]))
            i++;
          while (i < n && char.IsLetter(line[i]))
            i++;
          Add(LexToken.Keyword, line, start, i, y);
          lineStart = false;
          continue;
        }
        lineStart = false;

        if (scheme.LineComment != null && string.CompareOrdinal(line, i, scheme.LineComment, 0, scheme.LineComment.Length) == 0)
        {
          Add(LexToken.LineComment, line, i, n, y);
          return;
        }
        if (scheme.RemComments && (i + 3 <= n) && string.Compare(line, i, "REM", 0, 3, StringComparison.OrdinalIgnoreCase) == 0
          && (i + 3 == n || char.IsWhiteSpace(line[i + 3])) && (i == 0 || !IsIdentifierPart(line[i - 1])))
        {
          Add(LexToken.LineComment, line, i, n, y);
          return;
        }
        if (scheme.BlockComments && c == '/' && i + 1 < n && line[i + 1] == '*')
        {
          int close = line.IndexOf("*/", i + 2, StringComparison.Ordinal);
          if (close < 0)
          {
            Add(LexToken.BlockComment, line, i, n, y);
            inBlockComment = true;
            return;
          }
          i = close + 2;
          Add(LexToken.BlockComment, line, start, i, y);
          continue;
        }

        if (scheme.VerbatimStrings && c == '@' && i + 1 < n && line[i + 1] == '"')
        {
          i = ScanString(line, i + 2, '"', false, true, true);
          Add(LexToken.String, line, start, i, y);
          continue;
        }
        if (scheme.VerbatimStrings && c == '$' && i + 1 < n && line[i + 1] == '"')
        {
          i = ScanString(line, i + 2, '"', true, false, false);
          Add(LexToken.String, line, start, i, y);
          continue;
        }
        if (scheme.QuoteChars.IndexOf(c) >= 0 || (scheme.TemplateStrings && c == '`'))
        {
          i = ScanString(line, i + 1, c, scheme.BackslashEscapes, !scheme.BackslashEscapes, c == '`');
          Add(LexToken.String, line, start, i, y);
          continue;
        }
        if (scheme.RegexLiterals && c == '/' && RegexMayStart())
        {
          int end = ScanRegex(line, i + 1);
          if (end > 0)
          {
            i = end;
            Add(LexToken.String, line, start, i, y);
            continue;
          }
        }

        if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(line[i + 1])))
        {
          bool hex = c == '0' && i + 1 < n && (line[i + 1] == 'x' || line[i + 1] == 'X');
          i++;
          while (i < n && (char.IsLetterOrDigit(line[i]) || line[i] == '.' || line[i] == '_'
            || (!hex && (line[i] == '+' || line[i] == '-') && (line[i - 1] == 'e' || line[i - 1] == 'E'))))
            i++;
          Add(LexToken.Number, line, start, i, y);
          continue;
        }
        if (IsIdentifierStart(c))
        {
          i++;
          while (i < n && IsIdentifierPart(line[i]))
            i++;
          string word = line.Substring(start, i - start);
          Add(IsKeyword(word) ? LexToken.Keyword : LexToken.Identifier, line, start, i, y);
          continue;
        }
        if (Delimiters.IndexOf(c) >= 0)
        {
          i++;
          Add(LexToken.Delimiter, line, start, i, y);
          continue;
        }
        if (Operators.IndexOf(c) >= 0)
        {
          i++;
          // operators of several characters (==, !=, &&, +=, ->, ...) make one token
          while (i < n && Operators.IndexOf(line[i]) >= 0 && line[i] != '@' && line[i] != '$'
            && !(line[i] == '/' && i + 1 < n && (line[i + 1] == '/' || line[i + 1] == '*')))
            i++;
          Add(LexToken.Operator, line, start, i, y);
          continue;
        }
        i++;
        Add(LexToken.Any, line, start, i, y);
      }
    }

    static bool IsIdentifierStart(char c)
    {
      return char.IsLetter(c) || c == '_';
    }

    static bool IsIdentifierPart(char c)
    {
      return char.IsLetterOrDigit(c) || c == '_';
    }

    /// <summary>
    /// Scans a string body from <paramref name="i"/> (after the opening quote) to after the closing
    /// quote. A multi-line string left open at the end of the line goes on on the next one; any
    /// other string open there is an error.
    /// </summary>
    int ScanString(string line, int i, char quote, bool backslash, bool doubled, bool multiline)
    {
      int n = line.Length;
      openString = '\0';
      while (i < n)
      {
        char c = line[i];
        if (backslash && c == '\\')
        {
          i += 2;
          continue;
        }
        if (c == quote)
        {
          if (doubled && i + 1 < n && line[i + 1] == quote)
          {
            i += 2;
            continue;
          }
          return i + 1;
        }
        i++;
      }
      if (multiline)
      {
        openString = quote;
        openBackslash = backslash;
        openDoubled = doubled;
      }
      else
        errorCount++;
      return n;
    }

    bool RegexMayStart()
    {
      LexerToken? last = LastSignificant();
      if (last == null)
        return true;
      LexerToken t = last.Value;
      if (t.Style == LexToken.Operator)
        return true;
      if (t.Style == LexToken.Delimiter)
        return t.Text != ")" && t.Text != "]" && t.Text != "}";
      return t.Style == LexToken.Keyword && t.Text != "this";
    }

    static int ScanRegex(string line, int i)
    {
      bool inClass = false;
      for (; i < line.Length; i++)
      {
        char c = line[i];
        if (c == '\\')
          i++;
        else if (c == '[')
          inClass = true;
        else if (c == ']')
          inClass = false;
        else if (c == '/' && !inClass)
        {
          i++;
          while (i < line.Length && char.IsLetter(line[i]))
            i++;
          return i;
        }
      }
      return -1;
    }
  }
}
