// Stand-in for the shell framework's text comparison results (Devart.Shell, Devart.Shell.TextCompare),
// written from their callers: line ranges (BlockScope, end exclusive), pairs of ranges that the
// structure comparison of 005 builds (StructureResult), the blocks of one side of a comparison with
// their shared result (ComparedBlock, ComparedBlockResult) and the flat list of compared ranges an
// engine gives (ITextCompareResults).
using System;
using System.Collections;
using System.Collections.Generic;
using Devart.Shell.TextCompare;

namespace Devart.Shell
{
  /// <summary>
  /// The state of a compared range of text. Added: only the target side has the lines; Deleted: only
  /// the source side has them. The other names are the ones callers use for the same states (the
  /// Difference Explorer's palette asks NewAdded, Missing and Unchanged of the states the tree
  /// builder sets as Added, Deleted and Identical; the state propagation sets Modified where the
  /// palette asks Changed).
  /// </summary>
  public enum ComparisonState
  {
    None = 0,
    Identical,
    Modified,
    Added,
    Deleted,
    Moved,
    Changed = Modified,
    NewAdded = Added,
    Inserted = Added,
    Missing = Deleted,
    Unchanged = Identical
  }
}

namespace Devart.Shell.TextCompare
{
  /// <summary>Lines StartLine up to EndLine, EndLine excluded; an empty scope marks a place.</summary>
  public struct BlockScope : IComparable<BlockScope>
  {
    private int startLine;
    private int endLine;

    public BlockScope(int startLine, int endLine)
    {
      this.startLine = startLine;
      this.endLine = endLine;
    }

    public int StartLine
    {
      get { return startLine; }
      set { startLine = value; }
    }

    public int EndLine
    {
      get { return endLine; }
      set { endLine = value; }
    }

    public int Length
    {
      get { return endLine - startLine; }
    }

    public bool IsEmpty
    {
      get { return endLine <= startLine; }
    }

    public bool Contains(int line)
    {
      return line >= startLine && line < endLine;
    }

    public int CompareTo(BlockScope other)
    {
      int result = startLine.CompareTo(other.startLine);
      return result != 0 ? result : endLine.CompareTo(other.endLine);
    }

    public override string ToString()
    {
      return string.Format("[{0}, {1})", startLine, endLine);
    }
  }

  /// <summary>A word-level difference inside a line: columns StartColumn up to EndColumn.</summary>
  public struct LineSpan
  {
    public LineSpan(int line, int startColumn, int endColumn)
    {
      Line = line;
      StartColumn = startColumn;
      EndColumn = endColumn;
    }

    public readonly int Line;
    public readonly int StartColumn;
    public readonly int EndColumn;
  }

  /// <summary>One compared range pair: source lines against target lines, with its state.</summary>
  public class TextCompareResult
  {
    public TextCompareResult(BlockScope sourceScope, BlockScope targetScope, ComparisonState state)
    {
      SourceScope = sourceScope;
      TargetScope = targetScope;
      State = state;
      SourceSpans = new List<LineSpan>();
      TargetSpans = new List<LineSpan>();
    }

    public BlockScope SourceScope { get; set; }
    public BlockScope TargetScope { get; set; }
    public ComparisonState State { get; set; }

    /// <summary>The changed words of a Modified range, on each side.</summary>
    public List<LineSpan> SourceSpans { get; private set; }
    public List<LineSpan> TargetSpans { get; private set; }
  }

  /// <summary>The ranges of a comparison in source order, identical ones included.</summary>
  public interface ITextCompareResults : IEnumerable<TextCompareResult>
  {
    int Count { get; }
    TextCompareResult this[int index] { get; }
    void Add(TextCompareResult result);
  }

  public class TextCompareResults : ITextCompareResults
  {
    private readonly List<TextCompareResult> items = new List<TextCompareResult>();

    public int Count
    {
      get { return items.Count; }
    }

    public TextCompareResult this[int index]
    {
      get { return items[index]; }
    }

    public void Add(TextCompareResult result)
    {
      items.Add(result);
    }

    public IEnumerator<TextCompareResult> GetEnumerator()
    {
      return items.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return items.GetEnumerator();
    }
  }

  /// <summary>
  /// A pair of ranges that the structure comparison matched (a member against its counterpart, or
  /// the lines between members). The engine compares the lines inside and fills Results and State.
  /// </summary>
  public class StructureResult
  {
    public StructureResult(BlockScope sourceScope, BlockScope targetScope)
    {
      SourceScope = sourceScope;
      TargetScope = targetScope;
      Results = new TextCompareResults();
    }

    public BlockScope SourceScope { get; set; }
    public BlockScope TargetScope { get; set; }

    /// <summary>None until compared; then Identical, Added, Deleted or Modified.</summary>
    public ComparisonState State { get; set; }

    public ITextCompareResults Results { get; private set; }
  }

  /// <summary>The result two paired blocks share (one on each side).</summary>
  public interface IComparedBlockResult
  {
    ComparisonState State { get; }
    List<LineSpan> SourceSpans { get; }
    List<LineSpan> TargetSpans { get; }
  }

  public class ComparedBlockResult : IComparedBlockResult
  {
    public ComparedBlockResult(ComparisonState state)
    {
      State = state;
      SourceSpans = new List<LineSpan>();
      TargetSpans = new List<LineSpan>();
    }

    public ComparisonState State { get; private set; }
    public List<LineSpan> SourceSpans { get; private set; }
    public List<LineSpan> TargetSpans { get; private set; }
  }

  public class ComparedBlock : IComparable<ComparedBlock>
  {
    public ComparedBlock(BlockScope scope, IComparedBlockResult result)
    {
      Scope = scope;
      Result = result;
    }

    public BlockScope Scope { get; set; }
    public IComparedBlockResult Result { get; private set; }

    public ComparisonState State
    {
      get { return Result.State; }
    }

    public int CompareTo(ComparedBlock other)
    {
      return Scope.CompareTo(other.Scope);
    }
  }

  /// <summary>The blocks of one side of a comparison, kept in line order after Sort.</summary>
  public interface IComparedBlocks : IEnumerable<ComparedBlock>
  {
    int Count { get; }
    ComparedBlock this[int index] { get; }
    void Add(ComparedBlock block);
    void Sort();
    void Clear();

    /// <summary>The block holding the line, or for an empty block the one standing at it; null when none.</summary>
    ComparedBlock FindBlock(int line);
  }

  public class ComparedBlocks : IComparedBlocks
  {
    private readonly List<ComparedBlock> blocks = new List<ComparedBlock>();

    public int Count
    {
      get { return blocks.Count; }
    }

    public ComparedBlock this[int index]
    {
      get { return blocks[index]; }
    }

    public void Add(ComparedBlock block)
    {
      blocks.Add(block);
    }

    public void Sort()
    {
      // A stable sort, so blocks at one place keep the order they were added in.
      List<ComparedBlock> sorted = new List<ComparedBlock>(blocks);
      int[] order = new int[sorted.Count];
      for (int i = 0; i < order.Length; i++)
        order[i] = i;
      Array.Sort(order, (a, b) =>
      {
        int result = sorted[a].CompareTo(sorted[b]);
        return result != 0 ? result : a.CompareTo(b);
      });
      blocks.Clear();
      foreach (int i in order)
        blocks.Add(sorted[i]);
    }

    public void Clear()
    {
      blocks.Clear();
    }

    public ComparedBlock FindBlock(int line)
    {
      foreach (ComparedBlock block in blocks)
      {
        if (block.Scope.Contains(line) || (block.Scope.IsEmpty && block.Scope.StartLine == line))
          return block;
      }
      return null;
    }

    public IEnumerator<ComparedBlock> GetEnumerator()
    {
      return blocks.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return blocks.GetEnumerator();
    }

    /// <summary>
    /// Joins paired blocks (the two sides share a result) that follow each other on both sides
    /// into one pair, so a moved member made of several ranges shows as one block. Both lists come
    /// back sorted.
    /// </summary>
    public static void CombineResults(ref IComparedBlocks sourceBlocks, ref IComparedBlocks targetBlocks)
    {
      Dictionary<IComparedBlockResult, ComparedBlock> targetByResult = new Dictionary<IComparedBlockResult, ComparedBlock>();
      foreach (ComparedBlock block in targetBlocks)
        targetByResult[block.Result] = block;

      List<ComparedBlock> sources = new List<ComparedBlock>(sourceBlocks);
      sources.Sort();
      ComparedBlocks newSource = new ComparedBlocks();
      ComparedBlocks newTarget = new ComparedBlocks();
      HashSet<ComparedBlock> pairedTargets = new HashSet<ComparedBlock>();
      ComparedBlock lastSource = null;
      ComparedBlock lastTarget = null;
      foreach (ComparedBlock source in sources)
      {
        ComparedBlock target;
        if (!targetByResult.TryGetValue(source.Result, out target))
        {
          newSource.Add(source);
          continue;
        }
        pairedTargets.Add(target);
        if (lastSource != null && lastSource.State == source.State &&
          lastSource.Scope.EndLine >= source.Scope.StartLine && lastTarget.Scope.EndLine >= target.Scope.StartLine &&
          lastTarget.Scope.StartLine <= target.Scope.StartLine)
        {
          lastSource.Scope = new BlockScope(lastSource.Scope.StartLine, Math.Max(lastSource.Scope.EndLine, source.Scope.EndLine));
          lastTarget.Scope = new BlockScope(lastTarget.Scope.StartLine, Math.Max(lastTarget.Scope.EndLine, target.Scope.EndLine));
          continue;
        }
        IComparedBlockResult shared = new ComparedBlockResult(source.State);
        lastSource = new ComparedBlock(source.Scope, shared);
        lastTarget = new ComparedBlock(target.Scope, shared);
        newSource.Add(lastSource);
        newTarget.Add(lastTarget);
      }
      foreach (ComparedBlock target in targetBlocks)
      {
        if (!pairedTargets.Contains(target))
          newTarget.Add(target);
      }
      newSource.Sort();
      newTarget.Sort();
      sourceBlocks = newSource;
      targetBlocks = newTarget;
    }
  }
}
