// Stand-in for QWhale.Syntax (the QWhale syntax library): the parser contract (ISyntaxParser,
// SyntaxParser with its ParseFailed event), the syntax tree and its nodes. A parser reads its text
// token by token (NextToken) and builds the declaration tree on ReparseText.
using System;
using System.Collections.Generic;
using System.Drawing;
using QWhale.Syntax.Lexer;

namespace QWhale.Syntax
{
  /// <summary>
  /// Kinds of syntax node (ISyntaxNode.NodeType).
  /// </summary>
  public enum NetNodeType
  {
    Unknown,
    Unit,
    Namespace,
    Using,
    Class,
    Interface,
    Enum,
    Struct,
    Method,
    Constructor,
    Property,
    Field,
    Function,
    Variable,
    Parameter
  }

  public interface ISyntaxNode
  {
    int NodeType { get; }
    string Name { get; }
    /// <summary>Modifiers and annotations as written (public, static, @Override...).</summary>
    IList<string> Modifiers { get; }
    /// <summary>Type of a field, parameter or property, return type of a method.</summary>
    string TypeName { get; }
    /// <summary>Extended and implemented types of a type.</summary>
    IList<string> BaseTypes { get; }
    /// <summary>Initializer text of a field or variable.</summary>
    string Initializer { get; }
    ISyntaxNode Parent { get; }
    int ChildCount { get; }
    IList<ISyntaxNode> ChildList { get; }
    /// <summary>Syntax errors met in this node and below.</summary>
    int ErrorCount { get; }
    /// <summary>Start (X column, Y line, from 0).</summary>
    Point Position { get; }
    /// <summary>Extent: Height is the last line minus the first, Width the end column.</summary>
    Size Size { get; }
    /// <summary>Position of the opening brace of the body, or Empty when there is none.</summary>
    Point BodyPosition { get; }
  }

  public interface ISyntaxTree
  {
    ISyntaxNode Root { get; }
  }

  public interface ISyntaxParser
  {
    ISyntaxTree SyntaxTree { get; }
    /// <summary>Parses the whole text again and rebuilds SyntaxTree.</summary>
    void ReparseText();
  }

  public class SyntaxNode : ISyntaxNode
  {
    readonly List<ISyntaxNode> children = new List<ISyntaxNode>();
    readonly List<string> modifiers = new List<string>();
    readonly List<string> baseTypes = new List<string>();
    int ownErrors;

    public SyntaxNode(NetNodeType nodeType, string name, Point position)
    {
      NodeType = (int)nodeType;
      Name = name ?? string.Empty;
      Position = position;
      TypeName = string.Empty;
      Initializer = string.Empty;
    }

    public int NodeType { get; set; }
    public string Name { get; set; }
    public List<string> Modifiers { get { return modifiers; } }
    IList<string> ISyntaxNode.Modifiers { get { return modifiers; } }
    public string TypeName { get; set; }
    public List<string> BaseTypes { get { return baseTypes; } }
    IList<string> ISyntaxNode.BaseTypes { get { return baseTypes; } }
    public string Initializer { get; set; }
    public ISyntaxNode Parent { get; private set; }
    public int ChildCount { get { return children.Count; } }
    public IList<ISyntaxNode> ChildList { get { return children; } }
    public Point Position { get; set; }
    public Size Size { get; set; }
    public Point BodyPosition { get; set; }

    public int ErrorCount
    {
      get
      {
        int count = ownErrors;
        foreach (ISyntaxNode child in children)
          count += child.ErrorCount;
        return count;
      }
    }

    public void AddError()
    {
      ownErrors++;
    }

    public void AddChild(SyntaxNode node)
    {
      node.Parent = this;
      children.Add(node);
    }

    /// <summary>
    /// Sets Size so that the node ends at <paramref name="end"/> (line and column).
    /// </summary>
    public void SetEnd(Point end)
    {
      Size = new Size(end.X, Math.Max(0, end.Y - Position.Y));
    }
  }

  public class SyntaxTree : ISyntaxTree
  {
    public SyntaxTree(ISyntaxNode root)
    {
      Root = root;
    }

    public ISyntaxNode Root { get; private set; }
  }

  public class OperationFailedEventArgs : EventArgs
  {
    public OperationFailedEventArgs(Exception exception)
    {
      Exception = exception;
    }

    public Exception Exception { get; private set; }
    public bool Handled { get; set; }
  }

  /// <summary>
  /// Base of the language parsers: holds the text, hands out its tokens one by one and builds the
  /// syntax tree. A failure while parsing is reported through ParseFailed; when no handler marks it
  /// handled it is thrown on.
  /// </summary>
  public abstract class SyntaxParser : ISyntaxParser, IDisposable
  {
    public static event EventHandler<OperationFailedEventArgs> ParseFailed;

    readonly LexerScheme scheme;
    string text = string.Empty;
    IList<LexerToken> tokens;
    int index = -1;
    ISyntaxTree syntaxTree;

    protected SyntaxParser(LexerScheme scheme)
    {
      this.scheme = scheme;
    }

    /// <summary>
    /// The text to parse; setting it starts the token reading over.
    /// </summary>
    public string Text
    {
      get { return text; }
      set
      {
        text = value ?? string.Empty;
        tokens = null;
        index = -1;
        syntaxTree = null;
      }
    }

    public LexerScheme Scheme
    {
      get { return scheme; }
    }

    IList<LexerToken> GetTokens()
    {
      if (tokens == null)
      {
        var lexer = new QWhale.Syntax.Lexer.Lexer(scheme);
        lexer.Tokenize(text);
        tokens = lexer.Tokens;
      }
      return tokens;
    }

    /// <summary>
    /// The current token (its lexer style number), or -1 before the first and after the last.
    /// </summary>
    public int Token
    {
      get
      {
        IList<LexerToken> list = GetTokens();
        return index >= 0 && index < list.Count ? (int)list[index].Style : -1;
      }
    }

    public string TokenString
    {
      get
      {
        IList<LexerToken> list = GetTokens();
        return index >= 0 && index < list.Count ? list[index].Text : string.Empty;
      }
    }

    public Point CurrentPosition
    {
      get
      {
        IList<LexerToken> list = GetTokens();
        if (index >= 0 && index < list.Count)
          return list[index].Position;
        return list.Count > 0 && index >= list.Count ? list[list.Count - 1].Position : Point.Empty;
      }
    }

    /// <summary>
    /// Moves to the next token and returns it, or -1 when no token remains.
    /// </summary>
    public int NextToken()
    {
      IList<LexerToken> list = GetTokens();
      if (index < list.Count)
        index++;
      return Token;
    }

    public int GetLexerStyle(int token)
    {
      return token;
    }

    public ISyntaxTree SyntaxTree
    {
      get
      {
        if (syntaxTree == null)
          ReparseText();
        return syntaxTree;
      }
    }

    public void ReparseText()
    {
      var lexer = new QWhale.Syntax.Lexer.Lexer(scheme);
      try
      {
        lexer.Tokenize(text);
        var root = new SyntaxNode(NetNodeType.Unit, string.Empty, Point.Empty);
        for (int i = 0; i < lexer.ErrorCount; i++)
          root.AddError();
        var significant = new List<LexerToken>();
        foreach (LexerToken t in lexer.Tokens)
          if (!t.IsTrivia)
            significant.Add(t);
        BuildTree(root, significant);
        string[] lines = QWhale.Syntax.Lexer.Lexer.SplitLines(text);
        root.SetEnd(new Point(lines[lines.Length - 1].Length, lines.Length - 1));
        syntaxTree = new SyntaxTree(root);
      }
      catch (Exception e)
      {
        var args = new OperationFailedEventArgs(e);
        EventHandler<OperationFailedEventArgs> handler = ParseFailed;
        if (handler != null)
          handler(this, args);
        if (!args.Handled)
          throw;
        var root = new SyntaxNode(NetNodeType.Unit, string.Empty, Point.Empty);
        root.AddError();
        syntaxTree = new SyntaxTree(root);
      }
    }

    /// <summary>
    /// Adds the declarations found in <paramref name="tokens"/> (comments and whitespace left out)
    /// to <paramref name="root"/>. The plain parser finds none and checks only that brackets pair up.
    /// </summary>
    protected virtual void BuildTree(SyntaxNode root, IList<LexerToken> tokens)
    {
      var open = new Stack<string>();
      foreach (LexerToken t in tokens)
      {
        if (t.Style != LexToken.Delimiter)
          continue;
        if (t.Text == "(" || t.Text == "[" || t.Text == "{")
          open.Push(t.Text);
        else if (t.Text == ")" || t.Text == "]" || t.Text == "}")
        {
          string expected = t.Text == ")" ? "(" : t.Text == "]" ? "[" : "{";
          if (open.Count == 0 || open.Pop() != expected)
            root.AddError();
        }
      }
      if (open.Count > 0)
        root.AddError();
    }

    public virtual void Dispose()
    {
      tokens = null;
      syntaxTree = null;
    }
  }
}
