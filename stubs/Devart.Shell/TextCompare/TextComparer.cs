// Stand-in for the shell framework's comparison runner (Devart.Shell.TextCompare), written from its
// callers: a TextComparer compares the texts of two panes with the control's engine (005's
// CodeComparer overrides its hooks to add the structure comparison), and the ComparerManager runs it
// for each pair of neighbouring panes, keeps the last result of each pair and reports each finished
// comparison.
using System;
using System.Collections.Generic;

namespace Devart.Shell.TextCompare
{
  /// <summary>What a comparison of two panes gave: each side's blocks and the moved blocks.</summary>
  public class CompareCompletedResult
  {
    public CompareCompletedResult(IComparedBlocks sourceResults, IComparedBlocks targetResults, IComparedBlocks sourceMoveLinks, IComparedBlocks targetMoveLinks)
    {
      SourceResults = sourceResults ?? new ComparedBlocks();
      TargetResults = targetResults ?? new ComparedBlocks();
      SourceMoveLinks = sourceMoveLinks ?? new ComparedBlocks();
      TargetMoveLinks = targetMoveLinks ?? new ComparedBlocks();
    }

    public IComparedBlocks SourceResults { get; private set; }
    public IComparedBlocks TargetResults { get; private set; }
    public IComparedBlocks SourceMoveLinks { get; private set; }
    public IComparedBlocks TargetMoveLinks { get; private set; }

    /// <summary>The number of changed blocks.</summary>
    public int ChangeCount
    {
      get
      {
        int count = 0;
        foreach (ComparedBlock block in SourceResults)
          if (block.State != ComparisonState.Identical && block.State != ComparisonState.None)
            count++;
        return count;
      }
    }
  }

  public class CompareCompletedEventArgs : EventArgs
  {
    public CompareCompletedEventArgs(CompareUnit sourceUnit, CompareUnit targetUnit, CompareCompletedResult result)
    {
      SourceUnit = sourceUnit;
      TargetUnit = targetUnit;
      Result = result;
    }

    public CompareUnit SourceUnit { get; private set; }
    public CompareUnit TargetUnit { get; private set; }
    public CompareCompletedResult Result { get; private set; }
  }

  public delegate void CompareCompletedEventHandler(object sender, CompareCompletedEventArgs e);

  public class TextComparer
  {
    private readonly TextCompareControl compareControl;

    /// <summary>The texts of the panes being compared, set before OnPrepareCompare.</summary>
    protected string sourceText;
    protected string targetText;

    private IComparedBlocks defaultSourceResults;
    private IComparedBlocks defaultTargetResults;

    public TextComparer(TextCompareControl compareControl)
    {
      this.compareControl = compareControl;
    }

    protected TextCompareControl CompareControl
    {
      get { return compareControl; }
    }

    /// <summary>
    /// Compares the panes' texts: the default results first (all lines as one identical block),
    /// then the engine's. A comparison that fails or is cancelled gives the default results.
    /// </summary>
    public CompareCompletedResult Compare(CompareUnit sourceUnit, CompareUnit targetUnit)
    {
      sourceText = sourceUnit.Editor != null ? sourceUnit.Editor.Text : string.Empty;
      targetText = targetUnit.Editor != null ? targetUnit.Editor.Text : string.Empty;
      SetDefaultResults(StringSplitHelper.GetLines(sourceText).Length, StringSplitHelper.GetLines(targetText).Length);
      IComparedBlocks sourceResults = defaultSourceResults;
      IComparedBlocks targetResults = defaultTargetResults;
      IComparedBlocks sourceLinks = new ComparedBlocks();
      IComparedBlocks targetLinks = new ComparedBlocks();
      OnPrepareCompare(sourceUnit, targetUnit);
      try
      {
        CompareWorker(sourceText, targetText, out sourceResults, out targetResults, out sourceLinks, out targetLinks);
      }
      catch (OperationCanceledException)
      {
        sourceResults = defaultSourceResults;
        targetResults = defaultTargetResults;
      }
      finally
      {
        OnReleaseCompare();
      }
      return CreateCompareCompletedResult(sourceResults, targetResults, sourceLinks, targetLinks);
    }

    /// <summary>The results before (or without) a comparison: each side one identical block.</summary>
    protected virtual void SetDefaultResults(int sourceLineCount, int targetLineCount)
    {
      IComparedBlockResult result = new ComparedBlockResult(ComparisonState.Identical);
      defaultSourceResults = new ComparedBlocks();
      defaultTargetResults = new ComparedBlocks();
      defaultSourceResults.Add(new ComparedBlock(new BlockScope(0, sourceLineCount), result));
      defaultTargetResults.Add(new ComparedBlock(new BlockScope(0, targetLineCount), result));
    }

    protected virtual CompareCompletedResult CreateCompareCompletedResult(IComparedBlocks sourceResults, IComparedBlocks targetResults, IComparedBlocks sourceMoveResults, IComparedBlocks targetMoveResults)
    {
      return new CompareCompletedResult(sourceResults, targetResults, sourceMoveResults, targetMoveResults);
    }

    /// <summary>Called before the comparison of two panes, with the texts set.</summary>
    protected virtual void OnPrepareCompare(CompareUnit sourceUnit, CompareUnit targetUnit)
    {
    }

    /// <summary>Called after the comparison of two panes, also when it failed.</summary>
    protected virtual void OnReleaseCompare()
    {
    }

    /// <summary>The engine's line comparison of the two texts; no moved blocks.</summary>
    protected virtual void CompareWorker(string sourceText, string targetText, out IComparedBlocks newSourceResults, out IComparedBlocks newTargetResults, out IComparedBlocks newSourceScopeLinks, out IComparedBlocks newTargetScopeLinks)
    {
      ITextCompareResults results = compareControl.Engine.CompareTexts(StringSplitHelper.GetLines(sourceText), StringSplitHelper.GetLines(targetText), null, null);
      ConvertResults(results, out newSourceResults, out newTargetResults);
      newSourceScopeLinks = new ComparedBlocks();
      newTargetScopeLinks = new ComparedBlocks();
    }

    /// <summary>The ranges compared inside each structure result, in source order.</summary>
    protected ITextCompareResults ConvertResultsToFlatForm(List<StructureResult> structureResults)
    {
      List<TextCompareResult> all = new List<TextCompareResult>();
      foreach (StructureResult structureResult in structureResults)
      {
        if (structureResult.Results.Count == 0)
        {
          ComparisonState state = structureResult.State == ComparisonState.None ? ComparisonState.Identical : structureResult.State;
          all.Add(new TextCompareResult(structureResult.SourceScope, structureResult.TargetScope, state));
          continue;
        }
        foreach (TextCompareResult result in structureResult.Results)
          all.Add(result);
      }
      int[] order = new int[all.Count];
      for (int i = 0; i < order.Length; i++)
        order[i] = i;
      Array.Sort(order, (a, b) =>
      {
        int result = all[a].SourceScope.CompareTo(all[b].SourceScope);
        if (result == 0)
          result = all[a].TargetScope.CompareTo(all[b].TargetScope);
        return result != 0 ? result : a.CompareTo(b);
      });
      TextCompareResults flat = new TextCompareResults();
      foreach (int i in order)
        flat.Add(all[i]);
      return flat;
    }

    /// <summary>Each range as a pair of blocks (one per side) sharing one result, both lists in line order.</summary>
    protected void ConvertResults(ITextCompareResults results, out IComparedBlocks sourceResults, out IComparedBlocks targetResults)
    {
      sourceResults = new ComparedBlocks();
      targetResults = new ComparedBlocks();
      foreach (TextCompareResult result in results)
      {
        ComparedBlockResult shared = new ComparedBlockResult(result.State);
        shared.SourceSpans.AddRange(result.SourceSpans);
        shared.TargetSpans.AddRange(result.TargetSpans);
        sourceResults.Add(new ComparedBlock(result.SourceScope, shared));
        targetResults.Add(new ComparedBlock(result.TargetScope, shared));
      }
      sourceResults.Sort();
      targetResults.Sort();
    }
  }

  public class ComparerManager
  {
    private readonly TextCompareControl compareControl;
    private readonly Dictionary<KeyValuePair<CompareUnit, CompareUnit>, CompareCompletedResult> results = new Dictionary<KeyValuePair<CompareUnit, CompareUnit>, CompareCompletedResult>();
    private TextComparer comparer;
    private int pending;

    public event CompareCompletedEventHandler CompareCompleted;

    public ComparerManager(TextCompareControl compareControl)
    {
      this.compareControl = compareControl;
    }

    /// <summary>The comparer of the control (made by its CreateTextComparer on first use).</summary>
    public TextComparer Comparer
    {
      get
      {
        if (comparer == null)
          comparer = compareControl.CreateTextComparerInternal();
        return comparer;
      }
    }

    /// <summary>True while comparisons of a round are still to finish.</summary>
    public bool HasComparisons
    {
      get { return pending > 0; }
    }

    /// <summary>The last result of comparing source against target, or null.</summary>
    public CompareCompletedResult GetCurrentCompareCompletedResult(CompareUnit sourceUnit, CompareUnit targetUnit)
    {
      if (sourceUnit == null || targetUnit == null)
        return null;
      CompareCompletedResult result;
      return results.TryGetValue(new KeyValuePair<CompareUnit, CompareUnit>(sourceUnit, targetUnit), out result) ? result : null;
    }

    /// <summary>Compares each pair in turn; CompareCompleted follows each, HasComparisons is false at the last.</summary>
    internal void Compare(IList<KeyValuePair<CompareUnit, CompareUnit>> pairs)
    {
      results.Clear();
      pending = pairs.Count;
      try
      {
        foreach (KeyValuePair<CompareUnit, CompareUnit> pair in pairs)
        {
          CompareCompletedResult result;
          try
          {
            result = Comparer.Compare(pair.Key, pair.Value);
          }
          catch (Exception e)
          {
            pending--;
            compareControl.OnOperationFailed(e);
            continue;
          }
          results[pair] = result;
          compareControl.ApplyResult(pair.Key, pair.Value, result);
          pending--;
          compareControl.OnCompareCompletedInternal(pair.Key, pair.Value, result);
          CompareCompletedEventHandler handler = CompareCompleted;
          if (handler != null)
            handler(this, new CompareCompletedEventArgs(pair.Key, pair.Value, result));
        }
      }
      finally
      {
        pending = 0;
      }
    }
  }
}
