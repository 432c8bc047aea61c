// Stand-in for QWhale.Syntax.Parsers (the QWhale syntax library): the declaration readers behind
// the Java and JavaScript syntax trees. They walk the significant tokens (no comments or
// whitespace) and add a node for each declaration, with its start, end and body brace.
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using QWhale.Syntax.Lexer;

namespace QWhale.Syntax.Parsers
{
  abstract class DeclarationReader
  {
    protected readonly IList<LexerToken> tokens;
    protected int p;
    protected SyntaxNode root;

    protected DeclarationReader(IList<LexerToken> tokens)
    {
      this.tokens = tokens;
    }

    protected bool AtEnd
    {
      get { return p >= tokens.Count; }
    }

    protected LexerToken Current
    {
      get { return tokens[p]; }
    }

    protected bool Is(int index, string text)
    {
      return index >= 0 && index < tokens.Count && tokens[index].Text == text
        && tokens[index].Style != LexToken.String && tokens[index].Style != LexToken.Number;
    }

    protected bool IsName(int index)
    {
      return index < tokens.Count && tokens[index].Style == LexToken.Identifier;
    }

    protected static bool IsOpen(string text)
    {
      return text == "(" || text == "[" || text == "{";
    }

    protected static bool IsClose(string text)
    {
      return text == ")" || text == "]" || text == "}";
    }

    protected bool IsBracket(int index, bool open)
    {
      return index < tokens.Count && tokens[index].Style == LexToken.Delimiter && (open ? IsOpen(tokens[index].Text) : IsClose(tokens[index].Text));
    }

    /// <summary>
    /// From an opening bracket, moves past its closing one; returns the closing token's index, or
    /// -1 (with an error counted) when the text ends first.
    /// </summary>
    protected int SkipBalanced()
    {
      int depth = 0;
      for (; p < tokens.Count; p++)
      {
        if (IsBracket(p, true))
          depth++;
        else if (IsBracket(p, false))
        {
          depth--;
          if (depth == 0)
            return p++;
        }
      }
      root.AddError();
      return -1;
    }

    protected Point EndOf(int index)
    {
      if (index < 0 || index >= tokens.Count)
        index = tokens.Count - 1;
      if (index < 0)
        return Point.Empty;
      LexerToken t = tokens[index];
      return new Point(t.Position.X + t.Text.Length, t.Position.Y);
    }

    /// <summary>
    /// Joins tokens into text, with a space only between two words.
    /// </summary>
    protected string Join(int from, int to)
    {
      var text = new StringBuilder();
      for (int i = from; i < to && i < tokens.Count; i++)
      {
        if (i > from && IsWord(tokens[i]) && IsWord(tokens[i - 1]))
          text.Append(' ');
        text.Append(tokens[i].Text);
      }
      return text.ToString();
    }

    static bool IsWord(LexerToken t)
    {
      return t.Style == LexToken.Identifier || t.Style == LexToken.Keyword || t.Style == LexToken.Number;
    }

    /// <summary>
    /// Splits the bracketed list that starts at p ("(a, b)") into its items (token ranges) and moves
    /// past it. Angle brackets count as brackets when <paramref name="angles"/> is set.
    /// </summary>
    protected List<KeyValuePair<int, int>> ReadList(bool angles)
    {
      var items = new List<KeyValuePair<int, int>>();
      int start = p + 1;
      int depth = 0;
      for (; p < tokens.Count; p++)
      {
        string text = tokens[p].Text;
        bool delimiter = tokens[p].Style == LexToken.Delimiter;
        bool op = tokens[p].Style == LexToken.Operator;
        if (delimiter && IsOpen(text))
          depth++;
        else if (delimiter && IsClose(text))
        {
          depth--;
          if (depth == 0)
          {
            if (p > start)
              items.Add(new KeyValuePair<int, int>(start, p));
            p++;
            return items;
          }
        }
        else if (angles && op && text == "<")
          depth++;
        else if (angles && op && text.Replace(">", string.Empty).Length == 0)
        {
          depth -= text.Length;
          if (depth <= 0)
          {
            if (p > start)
              items.Add(new KeyValuePair<int, int>(start, p));
            p++;
            return items;
          }
        }
        else if (delimiter && text == "," && depth == 1)
        {
          items.Add(new KeyValuePair<int, int>(start, p));
          start = p + 1;
        }
      }
      root.AddError();
      return items;
    }
  }

  /// <summary>
  /// Reads Java declarations: package, imports, classes, interfaces, enums and annotation types with
  /// their constructors, methods and fields.
  /// </summary>
  sealed class JavaDeclarationReader : DeclarationReader
  {
    static readonly HashSet<string> modifierWords = new HashSet<string> {
      "public", "protected", "private", "static", "final", "abstract", "synchronized", "native",
      "transient", "volatile", "strictfp", "default" };

    public JavaDeclarationReader(IList<LexerToken> tokens)
      : base(tokens)
    {
    }

    public void Read(SyntaxNode unit)
    {
      root = unit;
      p = 0;
      ReadMembers(unit, null);
    }

    /// <summary>
    /// Reads members up to the '}' that closes the type (left for the caller) or to the end.
    /// </summary>
    void ReadMembers(SyntaxNode parent, string typeName)
    {
      while (!AtEnd)
      {
        if (Is(p, "}"))
        {
          if (typeName != null)
            return;
          root.AddError();
          p++;
          continue;
        }
        if (Is(p, ";"))
        {
          p++;
          continue;
        }
        int start = p;
        var modifiers = new List<string>();
        while (!AtEnd)
        {
          if (Current.Style == LexToken.Keyword && modifierWords.Contains(Current.Text))
          {
            modifiers.Add(Current.Text);
            p++;
          }
          else if (Is(p, "@") && !Is(p + 1, "interface"))
          {
            int from = p;
            p++;
            while (IsName(p) || Is(p, "."))
              p++;
            modifiers.Add(Join(from, p));
            if (Is(p, "("))
              SkipBalanced();
          }
          else
            break;
        }
        if (AtEnd)
        {
          root.AddError();
          return;
        }

        if (Is(p, "package") || Is(p, "import"))
        {
          bool package = Is(p, "package");
          p++;
          if (Is(p, "static"))
            p++;
          int from = p;
          while (!AtEnd && !Is(p, ";") && !Is(p, "}"))
            p++;
          var node = new SyntaxNode(package ? NetNodeType.Namespace : NetNodeType.Using, Join(from, p), tokens[start].Position);
          node.SetEnd(EndOf(p));
          if (Is(p, ";"))
            p++;
          else
            root.AddError();
          parent.AddChild(node);
          continue;
        }

        if (Is(p, "class") || Is(p, "interface") || Is(p, "enum") || (Is(p, "@") && Is(p + 1, "interface")))
        {
          ReadType(parent, start, modifiers);
          continue;
        }

        if (Is(p, "{"))
        {
          // an initializer block
          SkipBalanced();
          continue;
        }

        ReadMember(parent, start, modifiers, typeName);
      }
      if (typeName != null)
        root.AddError();
    }

    void ReadType(SyntaxNode parent, int start, List<string> modifiers)
    {
      if (Is(p, "@"))
        p++;
      string keyword = Current.Text;
      p++;
      var node = new SyntaxNode(keyword == "class" ? NetNodeType.Class : keyword == "enum" ? NetNodeType.Enum : NetNodeType.Interface,
        IsName(p) ? Current.Text : string.Empty, tokens[start].Position);
      node.Modifiers.AddRange(modifiers);
      if (!AtEnd)
        p++;
      if (Is(p, "<"))
        ReadList(true);
      while (!AtEnd && !Is(p, "{"))
      {
        if (Is(p, "extends") || Is(p, "implements") || Is(p, ","))
        {
          p++;
          int from = p;
          int depth = 0;
          while (!AtEnd && !Is(p, "{") && !(depth == 0 && (Is(p, ",") || Is(p, "implements"))))
          {
            if (Is(p, "<"))
              depth++;
            else if (Current.Style == LexToken.Operator && Current.Text.Replace(">", string.Empty).Length == 0)
              depth -= Current.Text.Length;
            p++;
          }
          node.BaseTypes.Add(Join(from, p));
        }
        else
          p++;
      }
      parent.AddChild(node);
      if (AtEnd)
      {
        root.AddError();
        node.SetEnd(EndOf(p));
        return;
      }
      node.BodyPosition = Current.Position;
      p++;
      if (keyword == "enum")
        SkipEnumConstants();
      ReadMembers(node, node.Name);
      node.SetEnd(EndOf(p));
      if (!AtEnd)
        p++;
    }

    void SkipEnumConstants()
    {
      int depth = 0;
      while (!AtEnd)
      {
        if (IsBracket(p, true))
          depth++;
        else if (IsBracket(p, false))
        {
          if (depth == 0)
            return;
          depth--;
        }
        else if (depth == 0 && Is(p, ";"))
        {
          p++;
          return;
        }
        p++;
      }
    }

    void ReadMember(SyntaxNode parent, int start, List<string> modifiers, string typeName)
    {
      int from = p;
      bool generic = false;
      if (Is(p, "<"))
      {
        generic = true;
        ReadList(true);
        from = p;
      }
      int depth = 0;
      while (!AtEnd)
      {
        if (depth == 0 && (Is(p, "(") || Is(p, "=") || Is(p, ";") || Is(p, ",") || Is(p, "{") || Is(p, "}")))
          break;
        if (Is(p, "<"))
          depth++;
        else if (Current.Style == LexToken.Operator && Current.Text.Replace(">", string.Empty).Length == 0)
          depth -= Current.Text.Length;
        p++;
      }
      if (AtEnd || p == from || Is(p, "{") || Is(p, "}"))
      {
        // not a declaration: count it and go on after it
        root.AddError();
        if (!AtEnd && !Is(p, "}"))
          p++;
        return;
      }
      int nameIndex = p - 1;
      string name = tokens[nameIndex].Text;
      string type = Join(from, nameIndex);

      if (Is(p, "("))
      {
        bool constructor = type.Length == 0 && name == typeName;
        var node = new SyntaxNode(constructor ? NetNodeType.Constructor : NetNodeType.Method, name, tokens[start].Position);
        node.Modifiers.AddRange(modifiers);
        if (generic)
          node.Modifiers.Add("<>");
        node.TypeName = type;
        foreach (KeyValuePair<int, int> item in ReadList(true))
          node.AddChild(ReadParameter(item.Key, item.Value));
        while (!AtEnd && !Is(p, "{") && !Is(p, ";") && !Is(p, "}"))
          p++;
        if (Is(p, "{"))
        {
          node.BodyPosition = Current.Position;
          node.SetEnd(EndOf(SkipBalanced()));
        }
        else
        {
          node.SetEnd(EndOf(p));
          if (Is(p, ";"))
            p++;
          else
            root.AddError();
        }
        parent.AddChild(node);
        return;
      }

      // fields: "Type a = 1, b[], c;"
      var fields = new List<SyntaxNode>();
      while (true)
      {
        var node = new SyntaxNode(NetNodeType.Field, name, tokens[start].Position);
        node.Modifiers.AddRange(modifiers);
        node.TypeName = type;
        fields.Add(node);
        parent.AddChild(node);
        if (Is(p, "="))
        {
          p++;
          int init = p;
          int level = 0;
          while (!AtEnd && !(level == 0 && (Is(p, ",") || Is(p, ";") || Is(p, "}"))))
          {
            if (IsBracket(p, true))
              level++;
            else if (IsBracket(p, false))
              level--;
            p++;
          }
          node.Initializer = Join(init, p);
        }
        if (Is(p, ","))
        {
          p++;
          int nameStart = p;
          while (!AtEnd && !Is(p, "=") && !Is(p, ",") && !Is(p, ";") && !Is(p, "}"))
            p++;
          name = p > nameStart ? tokens[nameStart].Text : string.Empty;
          continue;
        }
        break;
      }
      foreach (SyntaxNode field in fields)
        field.SetEnd(EndOf(p));
      if (Is(p, ";"))
        p++;
      else
        root.AddError();
    }

    SyntaxNode ReadParameter(int from, int to)
    {
      while (from < to && (Is(from, "final") || Is(from, "@")))
      {
        if (Is(from, "@"))
        {
          from++;
          while (from < to && (IsName(from) || Is(from, ".")))
            from++;
        }
        else
          from++;
      }
      int nameIndex = to - 1;
      while (nameIndex > from && (Is(nameIndex, "]") || Is(nameIndex, "[")))
        nameIndex--;
      var node = new SyntaxNode(NetNodeType.Parameter, tokens[nameIndex].Text, tokens[from < to ? from : nameIndex].Position);
      node.TypeName = Join(from, nameIndex);
      node.SetEnd(EndOf(to - 1));
      return node;
    }
  }

  /// <summary>
  /// Reads JavaScript declarations: function declarations and functions assigned to names, classes
  /// with methods, accessors and fields, and top-level var/let/const variables.
  /// </summary>
  sealed class JavaScriptDeclarationReader : DeclarationReader
  {
    public JavaScriptDeclarationReader(IList<LexerToken> tokens)
      : base(tokens)
    {
    }

    public void Read(SyntaxNode unit)
    {
      root = unit;
      p = 0;
      ReadBlock(unit, true);
    }

    /// <summary>
    /// Reads statements up to the '}' that closes the enclosing body (left for the caller) or to
    /// the end. Blocks of statements (if, loops) are looked into for further declarations.
    /// </summary>
    void ReadBlock(SyntaxNode parent, bool topLevel)
    {
      int depth = 0;
      while (!AtEnd)
      {
        if (Is(p, "}"))
        {
          if (depth == 0)
          {
            if (!topLevel)
              return;
            root.AddError();
          }
          else
            depth--;
          p++;
          continue;
        }
        if (Is(p, "{") || Is(p, "(") || Is(p, "["))
        {
          // functions written inside brackets ("(function () {...})()") are values, not
          // declarations, and are passed over with them
          if (Is(p, "{"))
          {
            depth++;
            p++;
          }
          else
            SkipBalanced();
          continue;
        }
        int start = p;
        if (Is(p, "async") && Is(p + 1, "function"))
          p++;
        if (Is(p, "function") && (IsName(p + 1) || (Is(p + 1, "*") && IsName(p + 2))))
        {
          p++;
          if (Is(p, "*"))
            p++;
          string name = Current.Text;
          p++;
          ReadFunction(parent, NetNodeType.Function, name, start);
          continue;
        }
        p = start;
        if (Is(p, "class") && IsName(p + 1))
        {
          ReadClass(parent, start);
          continue;
        }
        if (topLevel && depth == 0 && (Is(p, "var") || Is(p, "let") || Is(p, "const")))
        {
          p++;
          ReadVariables(parent, start);
          continue;
        }
        if (depth == 0 && IsName(p) && (p == 0 || !Is(p - 1, ".")))
        {
          int from = p;
          p++;
          while (Is(p, ".") && (IsName(p + 1) || (p + 1 < tokens.Count && tokens[p + 1].Style == LexToken.Keyword)))
            p += 2;
          if (Is(p, "=") && IsFunctionAt(p + 1))
          {
            string name = Join(from, p);
            p++;
            ReadFunctionValue(parent, name, start);
            continue;
          }
          continue;
        }
        p++;
      }
      if (!topLevel)
        root.AddError();
    }

    bool IsFunctionAt(int index)
    {
      if (Is(index, "async"))
        index++;
      if (Is(index, "function"))
        return true;
      if (IsName(index) && Is(index + 1, "=>"))
        return true;
      if (!Is(index, "("))
        return false;
      int level = 0;
      for (int i = index; i < tokens.Count; i++)
      {
        if (IsBracket(i, true))
          level++;
        else if (IsBracket(i, false))
        {
          level--;
          if (level == 0)
            return Is(i + 1, "=>");
        }
      }
      return false;
    }

    /// <summary>
    /// Reads "function [name](...) {...}" or an arrow function at p, as the value of a name.
    /// </summary>
    void ReadFunctionValue(SyntaxNode parent, string name, int start)
    {
      if (Is(p, "async"))
        p++;
      if (Is(p, "function"))
      {
        p++;
        if (Is(p, "*"))
          p++;
        if (IsName(p))
          p++;
        ReadFunction(parent, NetNodeType.Function, name, start);
        return;
      }
      var node = new SyntaxNode(NetNodeType.Function, name, tokens[start].Position);
      if (IsName(p))
      {
        node.AddChild(new SyntaxNode(NetNodeType.Parameter, Current.Text, Current.Position));
        p++;
      }
      else
        AddParameters(node);
      if (Is(p, "=>"))
        p++;
      parent.AddChild(node);
      if (Is(p, "{"))
        ReadBody(node);
      else
      {
        SkipExpression();
        node.SetEnd(EndOf(p - 1));
      }
    }

    /// <summary>
    /// Reads "(params) {body}" at p for a function, method or accessor named <paramref name="name"/>.
    /// </summary>
    SyntaxNode ReadFunction(SyntaxNode parent, NetNodeType type, string name, int start)
    {
      var node = new SyntaxNode(type, name, tokens[start].Position);
      parent.AddChild(node);
      if (Is(p, "("))
        AddParameters(node);
      else
        root.AddError();
      if (Is(p, "{"))
        ReadBody(node);
      else
      {
        root.AddError();
        node.SetEnd(EndOf(p));
      }
      return node;
    }

    void AddParameters(SyntaxNode node)
    {
      foreach (KeyValuePair<int, int> item in ReadList(false))
      {
        int nameIndex = item.Key;
        if (Is(nameIndex, "..."))
          nameIndex++;
        var parameter = new SyntaxNode(NetNodeType.Parameter, Join(nameIndex, IsName(nameIndex) ? nameIndex + 1 : item.Value), tokens[item.Key].Position);
        int eq = nameIndex + 1;
        if (Is(eq, "="))
          parameter.Initializer = Join(eq + 1, item.Value);
        node.AddChild(parameter);
      }
    }

    void ReadBody(SyntaxNode node)
    {
      node.BodyPosition = Current.Position;
      p++;
      ReadBlock(node, false);
      node.SetEnd(EndOf(p));
      if (!AtEnd)
        p++;
    }

    /// <summary>
    /// Moves past an expression: to a ',' or ';' at its own level (not taken) or the '}' or ')'
    /// that closes the enclosing brackets, or to a new line that can't continue it.
    /// </summary>
    void SkipExpression()
    {
      int level = 0;
      int startLine = AtEnd ? 0 : Current.Position.Y;
      while (!AtEnd)
      {
        if (level == 0 && (Is(p, ",") || Is(p, ";") || IsBracket(p, false)))
          return;
        if (level == 0 && p > 0 && Current.Position.Y > tokens[p - 1].Position.Y && EndsStatement(p - 1) && StartsStatement(p))
          return;
        if (IsBracket(p, true))
          level++;
        else if (IsBracket(p, false))
          level--;
        p++;
      }
    }

    bool EndsStatement(int index)
    {
      LexToken style = tokens[index].Style;
      return style == LexToken.Identifier || style == LexToken.Number || style == LexToken.String
        || Is(index, ")") || Is(index, "]") || Is(index, "}");
    }

    bool StartsStatement(int index)
    {
      LexToken style = tokens[index].Style;
      return style == LexToken.Identifier || style == LexToken.Keyword;
    }

    void ReadVariables(SyntaxNode parent, int start)
    {
      while (!AtEnd)
      {
        int nameStart = p;
        string name;
        if (IsBracket(p, true))
        {
          SkipBalanced();
          name = Join(nameStart, p);
        }
        else
        {
          name = Current.Text;
          p++;
        }
        if (Is(p, "=") && IsFunctionAt(p + 1))
        {
          p++;
          ReadFunctionValue(parent, name, start);
        }
        else
        {
          var node = new SyntaxNode(NetNodeType.Variable, name, tokens[start].Position);
          if (Is(p, "="))
          {
            p++;
            int init = p;
            SkipExpression();
            node.Initializer = Join(init, p);
          }
          node.SetEnd(EndOf(p - 1));
          parent.AddChild(node);
        }
        if (Is(p, ","))
        {
          p++;
          continue;
        }
        if (Is(p, ";"))
          p++;
        return;
      }
    }

    void ReadClass(SyntaxNode parent, int start)
    {
      p++;
      var node = new SyntaxNode(NetNodeType.Class, Current.Text, tokens[start].Position);
      p++;
      if (Is(p, "extends"))
      {
        p++;
        int from = p;
        while (!AtEnd && !Is(p, "{"))
          p++;
        node.BaseTypes.Add(Join(from, p));
      }
      parent.AddChild(node);
      if (!Is(p, "{"))
      {
        root.AddError();
        node.SetEnd(EndOf(p));
        return;
      }
      node.BodyPosition = Current.Position;
      p++;
      while (!AtEnd && !Is(p, "}"))
      {
        if (Is(p, ";"))
        {
          p++;
          continue;
        }
        int memberStart = p;
        var modifiers = new List<string>();
        while ((Is(p, "static") || Is(p, "async") || Is(p, "get") || Is(p, "set") || Is(p, "*"))
          && !Is(p + 1, "(") && !Is(p + 1, "=") && !Is(p + 1, ";"))
        {
          modifiers.Add(Current.Text);
          p++;
        }
        if (AtEnd)
          break;
        int nameStart = p;
        if (Is(p, "["))
          SkipBalanced();
        else
          p++;
        string name = Join(nameStart, p);
        if (Is(p, "("))
        {
          bool accessor = modifiers.Contains("get") || modifiers.Contains("set");
          SyntaxNode member = null;
          if (accessor)
          {
            // a getter and a setter of one name make one property
            foreach (ISyntaxNode child in node.ChildList)
              if (child.Name == name && child.NodeType == (int)NetNodeType.Property)
                member = (SyntaxNode)child;
          }
          if (member != null)
          {
            foreach (string modifier in modifiers)
              member.Modifiers.Add(modifier);
            var body = new SyntaxNode(NetNodeType.Function, name, tokens[memberStart].Position);
            if (Is(p, "("))
              AddParameters(body);
            if (Is(p, "{"))
              ReadBody(body);
            else
              body.SetEnd(EndOf(p - 1));
            // the property now runs to the end of the later accessor
            member.SetEnd(new Point(body.Size.Width, body.Position.Y + body.Size.Height));
          }
          else
          {
            SyntaxNode method = ReadFunction(node, accessor ? NetNodeType.Property : NetNodeType.Method, name, memberStart);
            method.Modifiers.AddRange(modifiers);
          }
          continue;
        }
        var field = new SyntaxNode(NetNodeType.Field, name, tokens[memberStart].Position);
        field.Modifiers.AddRange(modifiers);
        if (Is(p, "="))
        {
          p++;
          int init = p;
          SkipExpression();
          field.Initializer = Join(init, p);
        }
        field.SetEnd(EndOf(p - 1));
        node.AddChild(field);
        if (Is(p, ";") || Is(p, ","))
          p++;
      }
      node.SetEnd(EndOf(p));
      if (AtEnd)
        root.AddError();
      else
        p++;
    }
  }
}
