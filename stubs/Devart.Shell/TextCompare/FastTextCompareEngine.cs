// Stand-in for the shell framework's text comparison engine (ITextCompareEngine in Devart.Shell, the
// rest in Devart.Shell.TextCompare), written from its callers: a line diff (Myers' O(ND) shortest
// edit script) over lines made comparable by the options (case, white space, blank lines) or, when
// lexical parsers are given, over each line's tokens (so comments can be ignored too); changed
// ranges are compared again inside by character or word for the editors' highlights. 005 hands it
// the ranges its structure comparison matched (ITextCompareEngineEx) and reads back each range's
// results and state.
using System;
using System.Collections.Generic;
using System.Text;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;

namespace Devart.Shell
{
  public interface ITextCompareEngine
  {
    bool IgnoreCase { get; set; }
    bool IgnoreSpaces { get; set; }
    bool IgnoreComments { get; set; }
    bool IgnoreLineBreaks { get; set; }
    SymbolComparisonType SymbolComparison { get; set; }

    /// <summary>
    /// The ranges of the two texts in source order, identical ones included. The parsers may be
    /// null (lines are then compared as text).
    /// </summary>
    ITextCompareResults CompareTexts(string[] sourceLines, string[] targetLines, ILexicalParser sourceParser, ILexicalParser targetParser);
  }
}

namespace Devart.Shell.TextCompare
{
  public interface ITextCompareEngineEx : ITextCompareEngine
  {
    /// <summary>In a changed range, pairs lines that look alike as modified, the others as added or deleted.</summary>
    bool FindSimilarLines { get; set; }

    /// <summary>Compares the lines inside each range pair and sets its Results and State.</summary>
    void CompareTexts(string[] sourceLines, string[] targetLines, List<StructureResult> structureResults, ILexicalParser sourceParser, ILexicalParser targetParser);
  }

  public class FastTextCompareEngine : ITextCompareEngineEx
  {
    /// <summary>Changed ranges with more characters than this are not compared inside.</summary>
    private const int MaxInnerCompareLength = 20000;

    public bool IgnoreCase { get; set; }
    public bool IgnoreSpaces { get; set; }
    public bool IgnoreComments { get; set; }
    public bool IgnoreLineBreaks { get; set; }
    public bool FindSimilarLines { get; set; }
    public SymbolComparisonType SymbolComparison { get; set; }

    public FastTextCompareEngine()
    {
      SymbolComparison = SymbolComparisonType.Word;
    }

    public ITextCompareResults CompareTexts(string[] sourceLines, string[] targetLines, ILexicalParser sourceParser, ILexicalParser targetParser)
    {
      LineKeys keys = new LineKeys(this, sourceLines, targetLines, sourceParser, targetParser);
      TextCompareResults results = new TextCompareResults();
      CompareRange(keys, 0, sourceLines.Length, 0, targetLines.Length, results);
      return results;
    }

    public void CompareTexts(string[] sourceLines, string[] targetLines, List<StructureResult> structureResults, ILexicalParser sourceParser, ILexicalParser targetParser)
    {
      LineKeys keys = new LineKeys(this, sourceLines, targetLines, sourceParser, targetParser);
      foreach (StructureResult structureResult in structureResults)
      {
        ThreadCanceler.CheckCancel();
        BlockScope source = Clip(structureResult.SourceScope, sourceLines.Length);
        BlockScope target = Clip(structureResult.TargetScope, targetLines.Length);
        CompareRange(keys, source.StartLine, source.EndLine, target.StartLine, target.EndLine, structureResult.Results);
        structureResult.State = GetState(structureResult.Results);
      }
    }

    private static BlockScope Clip(BlockScope scope, int count)
    {
      int start = Math.Max(0, Math.Min(scope.StartLine, count));
      int end = Math.Max(start, Math.Min(scope.EndLine, count));
      return new BlockScope(start, end);
    }

    private static ComparisonState GetState(ITextCompareResults results)
    {
      ComparisonState state = ComparisonState.None;
      foreach (TextCompareResult result in results)
      {
        if (state == ComparisonState.None || state == result.State)
          state = result.State;
        else
          return ComparisonState.Modified;
      }
      return state == ComparisonState.None ? ComparisonState.Identical : state;
    }

    private void CompareRange(LineKeys keys, int sourceStart, int sourceEnd, int targetStart, int targetEnd, ITextCompareResults results)
    {
      int[] a = new int[sourceEnd - sourceStart];
      int[] b = new int[targetEnd - targetStart];
      Array.Copy(keys.Source, sourceStart, a, 0, a.Length);
      Array.Copy(keys.Target, targetStart, b, 0, b.Length);
      List<Hunk> hunks = Diff(a, b);
      foreach (Hunk hunk in hunks)
      {
        BlockScope source = new BlockScope(sourceStart + hunk.AStart, sourceStart + hunk.AEnd);
        BlockScope target = new BlockScope(targetStart + hunk.BStart, targetStart + hunk.BEnd);
        if (hunk.Equal)
        {
          results.Add(new TextCompareResult(source, target, ComparisonState.Identical));
          continue;
        }
        if (keys.IsIgnorable(source, target))
        {
          results.Add(new TextCompareResult(source, target, ComparisonState.Identical));
          continue;
        }
        if (FindSimilarLines && !source.IsEmpty && !target.IsEmpty)
          AddSimilarLines(keys, source, target, results);
        else
          AddChange(keys, source, target, results);
      }
    }

    private void AddChange(LineKeys keys, BlockScope source, BlockScope target, ITextCompareResults results)
    {
      ComparisonState state = source.IsEmpty ? ComparisonState.Added : target.IsEmpty ? ComparisonState.Deleted : ComparisonState.Modified;
      TextCompareResult result = new TextCompareResult(source, target, state);
      if (state == ComparisonState.Modified && SymbolComparison != SymbolComparisonType.Line)
        CompareInside(keys.SourceLines, source, keys.TargetLines, target, result);
      results.Add(result);
    }

    /// <summary>
    /// Pairs the lines of a changed range by likeness (an alignment that keeps their order, pairs
    /// counting only when at least half of their characters match); runs of paired lines are
    /// modified, the lines left over added or deleted.
    /// </summary>
    private void AddSimilarLines(LineKeys keys, BlockScope source, BlockScope target, ITextCompareResults results)
    {
      int n = source.Length, m = target.Length;
      if ((long)n * m > 10000)
      {
        AddChange(keys, source, target, results);
        return;
      }
      double[,] score = new double[n + 1, m + 1];
      bool[,] similar = new bool[n, m];
      for (int i = 0; i < n; i++)
        for (int j = 0; j < m; j++)
          similar[i, j] = Similarity(keys.SourceLines[source.StartLine + i], keys.TargetLines[target.StartLine + j]) >= 0.5;
      for (int i = n - 1; i >= 0; i--)
        for (int j = m - 1; j >= 0; j--)
        {
          double best = Math.Max(score[i + 1, j], score[i, j + 1]);
          if (similar[i, j])
            best = Math.Max(best, score[i + 1, j + 1] + 1);
          score[i, j] = best;
        }
      int si = 0, sj = 0, x = 0, y = 0;
      while (x < n || y < m)
      {
        if (x < n && y < m && similar[x, y] && score[x, y] == score[x + 1, y + 1] + 1)
        {
          int px = x, py = y;
          while (x < n && y < m && similar[x, y] && score[x, y] == score[x + 1, y + 1] + 1)
          {
            x++;
            y++;
          }
          FlushUnpaired(keys, source, target, si, px, sj, py, results);
          AddChange(keys, new BlockScope(source.StartLine + px, source.StartLine + x), new BlockScope(target.StartLine + py, target.StartLine + y), results);
          si = x;
          sj = y;
        }
        else if (y >= m || (x < n && score[x + 1, y] >= score[x, y + 1]))
          x++;
        else
          y++;
      }
      FlushUnpaired(keys, source, target, si, n, sj, m, results);
    }

    private void FlushUnpaired(LineKeys keys, BlockScope source, BlockScope target, int si, int ei, int sj, int ej, ITextCompareResults results)
    {
      if (ei > si)
        AddChange(keys, new BlockScope(source.StartLine + si, source.StartLine + ei), new BlockScope(target.StartLine + sj, target.StartLine + sj), results);
      if (ej > sj)
        AddChange(keys, new BlockScope(source.StartLine + ei, source.StartLine + ei), new BlockScope(target.StartLine + sj, target.StartLine + ej), results);
    }

    private static double Similarity(string a, string b)
    {
      a = a.Trim();
      b = b.Trim();
      if (a.Length == 0 && b.Length == 0)
        return 1;
      if (a.Length == 0 || b.Length == 0)
        return 0;
      int[] ca = new int[a.Length];
      int[] cb = new int[b.Length];
      for (int i = 0; i < a.Length; i++)
        ca[i] = a[i];
      for (int i = 0; i < b.Length; i++)
        cb[i] = b[i];
      int common = 0;
      foreach (Hunk hunk in Diff(ca, cb))
        if (hunk.Equal)
          common += hunk.AEnd - hunk.AStart;
      return 2.0 * common / (a.Length + b.Length);
    }

    /// <summary>Marks the changed characters or words of a modified range on both sides.</summary>
    private void CompareInside(string[] sourceLines, BlockScope source, string[] targetLines, BlockScope target, TextCompareResult result)
    {
      List<Piece> a = Split(sourceLines, source);
      List<Piece> b = Split(targetLines, target);
      if (a.Count + b.Count > MaxInnerCompareLength)
        return;
      Dictionary<string, int> ids = new Dictionary<string, int>();
      int[] ka = Ids(a, ids);
      int[] kb = Ids(b, ids);
      foreach (Hunk hunk in Diff(ka, kb))
      {
        if (hunk.Equal)
          continue;
        AddSpans(a, hunk.AStart, hunk.AEnd, result.SourceSpans);
        AddSpans(b, hunk.BStart, hunk.BEnd, result.TargetSpans);
      }
    }

    private int[] Ids(List<Piece> pieces, Dictionary<string, int> ids)
    {
      int[] result = new int[pieces.Count];
      for (int i = 0; i < pieces.Count; i++)
      {
        string text = pieces[i].Text;
        if (IgnoreCase)
          text = text.ToLowerInvariant();
        if (IgnoreSpaces && text.Trim().Length == 0)
          text = " ";
        int id;
        if (!ids.TryGetValue(text, out id))
        {
          id = ids.Count;
          ids.Add(text, id);
        }
        result[i] = id;
      }
      return result;
    }

    private void AddSpans(List<Piece> pieces, int start, int end, List<LineSpan> spans)
    {
      for (int i = start; i < end; i++)
      {
        Piece piece = pieces[i];
        if (piece.Text == "\n" || (IgnoreSpaces && piece.Text.Trim().Length == 0))
          continue;
        if (spans.Count > 0)
        {
          LineSpan last = spans[spans.Count - 1];
          if (last.Line == piece.Line && last.EndColumn == piece.Column)
          {
            spans[spans.Count - 1] = new LineSpan(piece.Line, last.StartColumn, piece.Column + piece.Text.Length);
            continue;
          }
        }
        spans.Add(new LineSpan(piece.Line, piece.Column, piece.Column + piece.Text.Length));
      }
    }

    private struct Piece
    {
      public int Line;
      public int Column;
      public string Text;
    }

    /// <summary>The lines cut into characters (symbol level) or words, spaces and signs (word level), line ends kept.</summary>
    private List<Piece> Split(string[] lines, BlockScope scope)
    {
      List<Piece> pieces = new List<Piece>();
      for (int line = scope.StartLine; line < scope.EndLine; line++)
      {
        string text = lines[line];
        int i = 0;
        while (i < text.Length)
        {
          int start = i;
          if (SymbolComparison == SymbolComparisonType.Word && (char.IsLetterOrDigit(text[i]) || text[i] == '_'))
          {
            while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_'))
              i++;
          }
          else if (SymbolComparison == SymbolComparisonType.Word && char.IsWhiteSpace(text[i]))
          {
            while (i < text.Length && char.IsWhiteSpace(text[i]))
              i++;
          }
          else
            i++;
          pieces.Add(new Piece { Line = line, Column = start, Text = text.Substring(start, i - start) });
        }
        pieces.Add(new Piece { Line = line, Column = text.Length, Text = "\n" });
      }
      return pieces;
    }

    #region Diff

    internal struct Hunk
    {
      public int AStart, AEnd, BStart, BEnd;
      public bool Equal;
    }

    /// <summary>
    /// The ranges of a and b in order: equal runs and the changes between them (Myers' greedy
    /// linear-space algorithm on what is left after the common head and tail).
    /// </summary>
    internal static List<Hunk> Diff(int[] a, int[] b)
    {
      int n = a.Length, m = b.Length;
      int head = 0;
      while (head < n && head < m && a[head] == b[head])
        head++;
      int tail = 0;
      while (tail < n - head && tail < m - head && a[n - 1 - tail] == b[m - 1 - tail])
        tail++;

      List<KeyValuePair<int, int>> matches = new List<KeyValuePair<int, int>>();
      for (int i = 0; i < head; i++)
        matches.Add(new KeyValuePair<int, int>(i, i));
      Myers(a, head, n - tail, b, head, m - tail, matches);
      for (int i = tail; i > 0; i--)
        matches.Add(new KeyValuePair<int, int>(n - i, m - i));

      List<Hunk> hunks = new List<Hunk>();
      int x = 0, y = 0;
      int k = 0;
      while (k < matches.Count)
      {
        int mx = matches[k].Key, my = matches[k].Value;
        if (mx > x || my > y)
          hunks.Add(new Hunk { AStart = x, AEnd = mx, BStart = y, BEnd = my });
        int ex = mx, ey = my;
        while (k < matches.Count && matches[k].Key == ex && matches[k].Value == ey)
        {
          ex++;
          ey++;
          k++;
        }
        hunks.Add(new Hunk { AStart = mx, AEnd = ex, BStart = my, BEnd = ey, Equal = true });
        x = ex;
        y = ey;
      }
      if (x < n || y < m)
        hunks.Add(new Hunk { AStart = x, AEnd = n, BStart = y, BEnd = m });
      return hunks;
    }

    /// <summary>
    /// The matching pairs of a range, in order (Myers' linear-space refinement: the middle snake of
    /// the edit graph splits the range in two, each compared the same way).
    /// </summary>
    private static void Myers(int[] a, int aStart, int aEnd, int[] b, int bStart, int bEnd, List<KeyValuePair<int, int>> matches)
    {
      while (aStart < aEnd && bStart < bEnd && a[aStart] == b[bStart])
      {
        matches.Add(new KeyValuePair<int, int>(aStart, bStart));
        aStart++;
        bStart++;
      }
      int tail = 0;
      while (aEnd > aStart && bEnd > bStart && a[aEnd - 1] == b[bEnd - 1])
      {
        aEnd--;
        bEnd--;
        tail++;
      }
      if (aStart < aEnd && bStart < bEnd)
      {
        ThreadCanceler.CheckCancel();
        int startX, startY, endX, endY;
        if (MiddleSnake(a, aStart, aEnd, b, bStart, bEnd, out startX, out startY, out endX, out endY))
        {
          Myers(a, aStart, startX, b, bStart, startY, matches);
          for (int i = 0; i < endX - startX; i++)
            matches.Add(new KeyValuePair<int, int>(startX + i, startY + i));
          Myers(a, endX, aEnd, b, endY, bEnd, matches);
        }
      }
      for (int i = 0; i < tail; i++)
        matches.Add(new KeyValuePair<int, int>(aEnd + i, bEnd + i));
    }

    /// <summary>
    /// The middle snake of the range (both ends differ, so the edit script has at least two
    /// steps): where the furthest forward and backward paths meet, in absolute positions.
    /// </summary>
    private static bool MiddleSnake(int[] a, int a0, int a1, int[] b, int b0, int b1, out int startX, out int startY, out int endX, out int endY)
    {
      int n = a1 - a0, m = b1 - b0;
      int delta = n - m;
      bool odd = (delta & 1) != 0;
      int max = (n + m + 1) / 2;
      int offset = max + 1;
      int[] forward = new int[2 * max + 3];
      int[] backward = new int[2 * max + 3];
      for (int d = 0; d <= max; d++)
      {
        for (int k = -d; k <= d; k += 2)
        {
          int x = k == -d || (k != d && forward[offset + k - 1] < forward[offset + k + 1]) ? forward[offset + k + 1] : forward[offset + k - 1] + 1;
          int y = x - k;
          int x0 = x, y0 = y;
          while (x < n && y < m && a[a0 + x] == b[b0 + y])
          {
            x++;
            y++;
          }
          forward[offset + k] = x;
          int reverseK = delta - k;
          if (odd && reverseK >= -(d - 1) && reverseK <= d - 1 && x + backward[offset + reverseK] >= n)
          {
            startX = a0 + x0;
            startY = b0 + y0;
            endX = a0 + x;
            endY = b0 + y;
            return true;
          }
        }
        for (int k = -d; k <= d; k += 2)
        {
          int x = k == -d || (k != d && backward[offset + k - 1] < backward[offset + k + 1]) ? backward[offset + k + 1] : backward[offset + k - 1] + 1;
          int y = x - k;
          int x0 = x, y0 = y;
          while (x < n && y < m && a[a1 - 1 - x] == b[b1 - 1 - y])
          {
            x++;
            y++;
          }
          backward[offset + k] = x;
          int forwardK = delta - k;
          if (!odd && forwardK >= -d && forwardK <= d && x + forward[offset + forwardK] >= n)
          {
            startX = a0 + n - x;
            startY = b0 + m - y;
            endX = a0 + n - x0;
            endY = b0 + m - y0;
            return true;
          }
        }
      }
      // Not reached: paths of length max always meet. The whole range would count as changed.
      startX = endX = a1;
      startY = endY = b1;
      return false;
    }

    #endregion

    /// <summary>The lines of both texts as numbers: equal numbers for lines that compare equal under the options.</summary>
    private sealed class LineKeys
    {
      public readonly int[] Source;
      public readonly int[] Target;
      public readonly string[] SourceLines;
      public readonly string[] TargetLines;
      private readonly bool[] sourceIgnorable;
      private readonly bool[] targetIgnorable;

      public LineKeys(FastTextCompareEngine engine, string[] sourceLines, string[] targetLines, ILexicalParser sourceParser, ILexicalParser targetParser)
      {
        SourceLines = sourceLines;
        TargetLines = targetLines;
        Dictionary<string, int> ids = new Dictionary<string, int>();
        string[] sourceKeys = engine.MakeKeys(sourceLines, sourceParser);
        string[] targetKeys = engine.MakeKeys(targetLines, targetParser);
        Source = ToIds(sourceKeys, ids);
        Target = ToIds(targetKeys, ids);
        sourceIgnorable = Ignorable(engine, sourceLines, sourceKeys);
        targetIgnorable = Ignorable(engine, targetLines, targetKeys);
      }

      private static int[] ToIds(string[] keys, Dictionary<string, int> ids)
      {
        int[] result = new int[keys.Length];
        for (int i = 0; i < keys.Length; i++)
        {
          int id;
          if (!ids.TryGetValue(keys[i], out id))
          {
            id = ids.Count;
            ids.Add(keys[i], id);
          }
          result[i] = id;
        }
        return result;
      }

      /// <summary>
      /// A line whose compared content is empty is left out of the changes when blank lines are
      /// ignored, or when it is empty only because of what is ignored (spaces, comments).
      /// </summary>
      private static bool[] Ignorable(FastTextCompareEngine engine, string[] lines, string[] keys)
      {
        bool[] result = new bool[lines.Length];
        for (int i = 0; i < lines.Length; i++)
          result[i] = keys[i].Length == 0 && (engine.IgnoreLineBreaks || lines[i].Trim().Length > 0);
        return result;
      }

      public bool IsIgnorable(BlockScope source, BlockScope target)
      {
        for (int i = source.StartLine; i < source.EndLine; i++)
          if (!sourceIgnorable[i])
            return false;
        for (int i = target.StartLine; i < target.EndLine; i++)
          if (!targetIgnorable[i])
            return false;
        return true;
      }
    }

    private string[] MakeKeys(string[] lines, ILexicalParser parser)
    {
      string[] keys = null;
      if (parser != null)
        keys = MakeTokenKeys(lines, parser);
      if (keys == null)
      {
        keys = new string[lines.Length];
        for (int i = 0; i < lines.Length; i++)
          keys[i] = Normalize(lines[i]);
      }
      return keys;
    }

    private string Normalize(string line)
    {
      if (IgnoreSpaces)
      {
        StringBuilder builder = new StringBuilder(line.Length);
        foreach (char c in line)
          if (!char.IsWhiteSpace(c))
            builder.Append(c);
        line = builder.ToString();
      }
      else if (IgnoreLineBreaks && line.Trim().Length == 0)
        line = string.Empty;
      return IgnoreCase ? line.ToLowerInvariant() : line;
    }

    /// <summary>Each line's tokens other than white space, or null when the parser gives no tokens for the text.</summary>
    private string[] MakeTokenKeys(string[] lines, ILexicalParser parser)
    {
      string text = string.Join("\n", lines);
      IWrappedParser tokens = parser.CreateLexicalParser(text);
      if (tokens == null)
        return null;
      try
      {
        tokens.Options = new CodeLexicalParserOptions
        {
          IgnoreCase = IgnoreCase,
          IgnoreSpaces = IgnoreSpaces,
          IgnoreComments = IgnoreComments,
          SymbolComparison = SymbolComparison
        };
        StringBuilder[] builders = new StringBuilder[lines.Length];
        for (int i = 0; i < builders.Length; i++)
          builders[i] = new StringBuilder();
        while (tokens.NextToken())
        {
          if (tokens.TokenType == LexemType.WhiteSpace)
            continue;
          int line = tokens.Line;
          if (line < 0 || line >= builders.Length)
            continue;
          builders[line].Append(tokens.Token).Append('\u0001');
        }
        string[] keys = new string[lines.Length];
        for (int i = 0; i < keys.Length; i++)
          keys[i] = builders[i].ToString();
        return keys;
      }
      finally
      {
        IDisposable disposable = tokens as IDisposable;
        if (disposable != null)
          disposable.Dispose();
      }
    }
  }
}
