// Stand-in for the shell framework's actions of a text comparison (Devart.Shell.TextCompare), written
// from their callers: 001 binds commands to them by type, 005 registers some and derives from
// SymbolComparisonAction, SmartCollapseAction and OpenFileBaseAction. They act on the control that
// the service provider gives them: navigation between changes and conflicts, merging the change at
// the caret between neighbouring panes, swapping panes, view modes and layout, and options;
// OpenFileBaseAction (Devart.Shell.Actions) opens a file into a pane.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Devart.IoC;
using Devart.Shell.Compare;

namespace Devart.Shell.TextCompare
{
  public abstract class TextCompareAction : IAction
  {
    private readonly TextCompareControl compareControl;

    protected TextCompareAction(TextCompareControl compareControl)
    {
      this.compareControl = compareControl;
    }

    protected TextCompareControl CompareControl
    {
      get { return compareControl; }
    }

    /// <summary>The active pane, or the first shown one.</summary>
    protected CompareUnit CurrentUnit
    {
      get
      {
        CompareUnit unit = compareControl.ActiveUnit;
        if (unit == null || compareControl.UnitsMapping.GetOrdinaryIndex(unit) == UnitIndex.None)
          unit = compareControl.UnitsMapping.GetNextUnit(null);
        return unit;
      }
    }

    public virtual bool Enabled
    {
      get { return true; }
    }

    public abstract string Description { get; }

    public abstract bool Execute(params object[] args);
  }

  #region Navigation

  public abstract class NavigateAction : TextCompareAction
  {
    private readonly bool forward;
    private readonly bool conflictsOnly;

    protected NavigateAction(TextCompareControl compareControl, bool forward, bool conflictsOnly)
      : base(compareControl)
    {
      this.forward = forward;
      this.conflictsOnly = conflictsOnly;
    }

    public override bool Enabled
    {
      get { return FindTarget() != null; }
    }

    /// <summary>The changes of the pane in line order (the blocks against both neighbours).</summary>
    private List<ComparedBlock> GetChanges(CompareUnit unit)
    {
      List<ComparedBlock> changes = new List<ComparedBlock>();
      foreach (ResultsContainer container in unit.ResultsContainers)
        foreach (ComparedBlock block in container.Changes)
          if (!conflictsOnly || CompareControl.IsConflicting(block.Result))
            changes.Add(block);
      changes.Sort();
      return changes;
    }

    /// <summary>The change after (or before) the one at the caret, or after (before) the caret's line.</summary>
    private ComparedBlock FindTarget()
    {
      CompareUnit unit = CurrentUnit;
      if (unit == null || unit.Editor == null)
        return null;
      List<ComparedBlock> changes = GetChanges(unit);
      int line = unit.Editor.CaretPosition.Y;
      ComparedBlock current = null;
      foreach (ComparedBlock block in changes)
        if (block.Result == CompareControl.ActiveResult && (block.Scope.Contains(line) || block.Scope.StartLine == line))
          current = block;
      if (forward)
      {
        foreach (ComparedBlock block in changes)
        {
          if (current != null ? block.Scope.StartLine > current.Scope.StartLine || (block.Scope.StartLine == current.Scope.StartLine && block.Scope.EndLine > current.Scope.EndLine && block.Result != current.Result)
                              : block.Scope.StartLine > line || (block.Scope.StartLine == line && block.Result != CompareControl.ActiveResult))
            return block;
        }
        return null;
      }
      int limit = current != null ? current.Scope.StartLine : line;
      for (int i = changes.Count - 1; i >= 0; i--)
        if (changes[i].Scope.StartLine < limit)
          return changes[i];
      return null;
    }

    public override bool Execute(params object[] args)
    {
      ComparedBlock target = FindTarget();
      if (target == null)
        return false;
      CompareUnit unit = CurrentUnit;
      CompareControl.ActiveResult = target.Result;
      CompareControl.GoTo(unit, target.Scope.StartLine, true);
      CompareControl.ActiveResult = target.Result;
      return true;
    }
  }

  public class NavigateToNextAction : NavigateAction
  {
    public NavigateToNextAction(TextCompareControl compareControl)
      : base(compareControl, true, false)
    {
    }

    public override string Description
    {
      get { return "Next change"; }
    }
  }

  public class NavigateToPreviousAction : NavigateAction
  {
    public NavigateToPreviousAction(TextCompareControl compareControl)
      : base(compareControl, false, false)
    {
    }

    public override string Description
    {
      get { return "Previous change"; }
    }
  }

  public class NavigateToNextConflictAction : NavigateAction
  {
    public NavigateToNextConflictAction(TextCompareControl compareControl)
      : base(compareControl, true, true)
    {
    }

    public override string Description
    {
      get { return "Next conflict"; }
    }
  }

  public class NavigateToPreviousConflictAction : NavigateAction
  {
    public NavigateToPreviousConflictAction(TextCompareControl compareControl)
      : base(compareControl, false, true)
    {
    }

    public override string Description
    {
      get { return "Previous conflict"; }
    }
  }

  #endregion

  #region Merging

  /// <summary>
  /// Moves the change at the caret of the active pane between it and a neighbour. "To left" writes
  /// into the left one of the two panes: from the active pane into its left neighbour, or, for the
  /// leftmost pane, from its right neighbour into it ("to right" the same the other way).
  /// </summary>
  public abstract class MergeAction : TextCompareAction
  {
    protected enum MergeKind
    {
      Replace,
      InsertBefore,
      InsertAfter
    }

    private readonly bool toLeft;
    private readonly MergeKind kind;
    private readonly bool all;

    protected MergeAction(TextCompareControl compareControl, bool toLeft, MergeKind kind, bool all)
      : base(compareControl)
    {
      this.toLeft = toLeft;
      this.kind = kind;
      this.all = all;
    }

    /// <summary>The pair of panes: the one written and the one read, with the container of the active pane.</summary>
    private bool GetPanes(out CompareUnit destination, out CompareUnit source, out ResultsContainer container)
    {
      destination = source = null;
      container = null;
      CompareUnit unit = CurrentUnit;
      if (unit == null)
        return false;
      ResultsContainer toward = toLeft ? unit.LeftResultsContainer : unit.RightResultsContainer;
      ResultsContainer away = toLeft ? unit.RightResultsContainer : unit.LeftResultsContainer;
      if (!toward.IsEmpty)
      {
        container = toward;
        destination = toward.Partner;
        source = unit;
      }
      else if (!away.IsEmpty)
      {
        container = away;
        destination = unit;
        source = away.Partner;
      }
      return container != null && destination.Editor != null && source.Editor != null;
    }

    /// <summary>The block pairs to merge, the last one first: (block of the active pane, block of its neighbour).</summary>
    private List<KeyValuePair<ComparedBlock, ComparedBlock>> GetBlocks(CompareUnit unit, ResultsContainer container)
    {
      List<KeyValuePair<ComparedBlock, ComparedBlock>> blocks = new List<KeyValuePair<ComparedBlock, ComparedBlock>>();
      if (all)
      {
        foreach (ComparedBlock block in container.Changes)
        {
          ComparedBlock partner = container.GetPartnerBlock(block);
          if (partner != null)
            blocks.Insert(0, new KeyValuePair<ComparedBlock, ComparedBlock>(block, partner));
        }
      }
      else
      {
        ComparedBlock block = container.GetChangeAt(unit.Editor.CaretPosition.Y);
        if (block == null && CompareControl.ActiveResult != null)
        {
          foreach (ComparedBlock candidate in container.Changes)
            if (candidate.Result == CompareControl.ActiveResult)
              block = candidate;
        }
        ComparedBlock partner = container.GetPartnerBlock(block);
        if (block != null && partner != null)
          blocks.Add(new KeyValuePair<ComparedBlock, ComparedBlock>(block, partner));
      }
      return blocks;
    }

    public override bool Enabled
    {
      get
      {
        CompareUnit destination, source;
        ResultsContainer container;
        if (!GetPanes(out destination, out source, out container) || destination.Editor.ReadOnly)
          return false;
        return GetBlocks(CurrentUnit, container).Count > 0;
      }
    }

    public override bool Execute(params object[] args)
    {
      CompareUnit destination, source;
      ResultsContainer container;
      if (!GetPanes(out destination, out source, out container) || destination.Editor.ReadOnly)
        return false;
      CompareUnit unit = CurrentUnit;
      List<KeyValuePair<ComparedBlock, ComparedBlock>> blocks = GetBlocks(unit, container);
      if (blocks.Count == 0)
        return false;
      ITextEditor target = destination.Editor;
      int caretLine = -1;
      target.StartCompoundAction(Description);
      try
      {
        foreach (KeyValuePair<ComparedBlock, ComparedBlock> pair in blocks)
        {
          BlockScope destinationScope = destination == unit ? pair.Key.Scope : pair.Value.Scope;
          BlockScope sourceScope = destination == unit ? pair.Value.Scope : pair.Key.Scope;
          string[] lines = LineEditing.GetLines(source.Editor, sourceScope);
          switch (kind)
          {
            case MergeKind.Replace:
              LineEditing.ReplaceLines(target, destinationScope.StartLine, destinationScope.EndLine, lines);
              break;
            case MergeKind.InsertBefore:
              LineEditing.ReplaceLines(target, destinationScope.StartLine, destinationScope.StartLine, lines);
              break;
            case MergeKind.InsertAfter:
              LineEditing.ReplaceLines(target, destinationScope.EndLine, destinationScope.EndLine, lines);
              break;
          }
          caretLine = kind == MergeKind.InsertAfter ? destinationScope.EndLine : destinationScope.StartLine;
        }
      }
      finally
      {
        target.FinishCompoundAction();
      }
      CompareControl.RecompareTexts();
      if (caretLine >= 0)
        target.CaretPosition = new Point(0, Math.Min(caretLine, target.LinesCount - 1));
      return true;
    }
  }

  /// <summary>Reading and replacing whole lines of an editor.</summary>
  internal static class LineEditing
  {
    public static string[] GetLines(ITextEditor editor, BlockScope scope)
    {
      List<string> lines = new List<string>();
      for (int i = scope.StartLine; i < scope.EndLine && i < editor.LinesCount; i++)
        lines.Add(editor.GetLine(i));
      return lines.ToArray();
    }

    /// <summary>Replaces lines start up to end (excluded) with the given lines.</summary>
    public static void ReplaceLines(ITextEditor editor, int start, int end, string[] lines)
    {
      int count = editor.LinesCount;
      string newLine = Environment.NewLine;
      string text = string.Join(newLine, lines);
      if (end < count)
      {
        // Whole lines before line end: each new line ends with a line break.
        editor.ReplaceText(new Point(0, start), new Point(0, end), lines.Length > 0 ? text + newLine : string.Empty);
      }
      else if (start < count)
      {
        // Up to the end of the text: the break before the first replaced line goes too when nothing comes in.
        Point endPoint = new Point(editor.GetLineLength(count - 1), count - 1);
        if (lines.Length > 0)
          editor.ReplaceText(new Point(0, start), endPoint, text);
        else if (start > 0)
          editor.ReplaceText(new Point(editor.GetLineLength(start - 1), start - 1), endPoint, string.Empty);
        else
          editor.ReplaceText(Point.Empty, endPoint, string.Empty);
      }
      else if (lines.Length > 0)
      {
        Point endPoint = new Point(editor.GetLineLength(count - 1), count - 1);
        editor.ReplaceText(endPoint, endPoint, newLine + text);
      }
    }
  }

  public class MergeReplaceToLeftAction : MergeAction
  {
    public MergeReplaceToLeftAction(TextCompareControl compareControl)
      : base(compareControl, true, MergeKind.Replace, false)
    {
    }

    public override string Description
    {
      get { return "Replace the change on the left"; }
    }
  }

  public class MergeReplaceToRightAction : MergeAction
  {
    public MergeReplaceToRightAction(TextCompareControl compareControl)
      : base(compareControl, false, MergeKind.Replace, false)
    {
    }

    public override string Description
    {
      get { return "Replace the change on the right"; }
    }
  }

  public class MergeReplaceAllToLeftAction : MergeAction
  {
    public MergeReplaceAllToLeftAction(TextCompareControl compareControl)
      : base(compareControl, true, MergeKind.Replace, true)
    {
    }

    public override string Description
    {
      get { return "Replace all changes on the left"; }
    }
  }

  public class MergeReplaceAllToRightAction : MergeAction
  {
    public MergeReplaceAllToRightAction(TextCompareControl compareControl)
      : base(compareControl, false, MergeKind.Replace, true)
    {
    }

    public override string Description
    {
      get { return "Replace all changes on the right"; }
    }
  }

  public class MergeInsertBeforeToLeftAction : MergeAction
  {
    public MergeInsertBeforeToLeftAction(TextCompareControl compareControl)
      : base(compareControl, true, MergeKind.InsertBefore, false)
    {
    }

    public override string Description
    {
      get { return "Insert the change before, on the left"; }
    }
  }

  public class MergeInsertBeforeToRightAction : MergeAction
  {
    public MergeInsertBeforeToRightAction(TextCompareControl compareControl)
      : base(compareControl, false, MergeKind.InsertBefore, false)
    {
    }

    public override string Description
    {
      get { return "Insert the change before, on the right"; }
    }
  }

  public class MergeInsertAfterToLeftAction : MergeAction
  {
    public MergeInsertAfterToLeftAction(TextCompareControl compareControl)
      : base(compareControl, true, MergeKind.InsertAfter, false)
    {
    }

    public override string Description
    {
      get { return "Insert the change after, on the left"; }
    }
  }

  public class MergeInsertAfterToRightAction : MergeAction
  {
    public MergeInsertAfterToRightAction(TextCompareControl compareControl)
      : base(compareControl, false, MergeKind.InsertAfter, false)
    {
    }

    public override string Description
    {
      get { return "Insert the change after, on the right"; }
    }
  }

  /// <summary>Removes the lines of the change at the caret from the active pane.</summary>
  public class MergeRemoveCurrentBlockAction : TextCompareAction
  {
    public MergeRemoveCurrentBlockAction(TextCompareControl compareControl)
      : base(compareControl)
    {
    }

    public override string Description
    {
      get { return "Remove the change"; }
    }

    private ComparedBlock GetBlock(out CompareUnit unit)
    {
      unit = CurrentUnit;
      if (unit == null || unit.Editor == null || unit.Editor.ReadOnly)
        return null;
      ResultsContainer container;
      ComparedBlock block = unit.GetCurrentBlock(out container);
      return block != null && !block.Scope.IsEmpty ? block : null;
    }

    public override bool Enabled
    {
      get
      {
        CompareUnit unit;
        return GetBlock(out unit) != null;
      }
    }

    public override bool Execute(params object[] args)
    {
      CompareUnit unit;
      ComparedBlock block = GetBlock(out unit);
      if (block == null)
        return false;
      unit.Editor.StartCompoundAction(Description);
      try
      {
        LineEditing.ReplaceLines(unit.Editor, block.Scope.StartLine, block.Scope.EndLine, new string[0]);
      }
      finally
      {
        unit.Editor.FinishCompoundAction();
      }
      CompareControl.RecompareTexts();
      return true;
    }
  }

  #endregion

  #region Layout

  /// <summary>Exchanges the panes standing in two places of the layout.</summary>
  public abstract class SwapAction : TextCompareAction
  {
    private readonly int first;
    private readonly int second;

    /// <summary>Places: 0 left, 1 centre, 2 right (of the shown top row).</summary>
    protected SwapAction(TextCompareControl compareControl, int first, int second)
      : base(compareControl)
    {
      this.first = first;
      this.second = second;
    }

    private UnitIndex[] GetPlaces()
    {
      LayoutInfo layout = CompareControl.LayoutManager.Current;
      if (layout == null)
        return null;
      return new[] { layout.Left, layout.Middle, layout.Right, layout.Bottom };
    }

    /// <summary>
    /// With three panes shown the two places are exchanged; with two, any swap exchanges the two.
    /// </summary>
    private bool GetSlots(UnitIndex[] places, out int a, out int b)
    {
      List<int> shown = new List<int>();
      for (int i = 0; i < 3; i++)
        if (places[i] != UnitIndex.None)
          shown.Add(i);
      a = b = -1;
      if (shown.Count < 2)
        return false;
      if (shown.Count == 2)
      {
        a = shown[0];
        b = shown[1];
        return true;
      }
      a = shown[first];
      b = shown[second];
      return true;
    }

    public override bool Enabled
    {
      get
      {
        UnitIndex[] places = GetPlaces();
        int a, b;
        return places != null && GetSlots(places, out a, out b);
      }
    }

    public override bool Execute(params object[] args)
    {
      UnitIndex[] places = GetPlaces();
      int a, b;
      if (places == null || !GetSlots(places, out a, out b))
        return false;
      UnitIndex t = places[a];
      places[a] = places[b];
      places[b] = t;
      CompareControl.LayoutManager.Apply(new LayoutInfo(places[0], places[1], places[2], places[3]));
      return true;
    }
  }

  public class SwapLeftRightAction : SwapAction
  {
    public SwapLeftRightAction(TextCompareControl compareControl)
      : base(compareControl, 0, 2)
    {
    }

    public override string Description
    {
      get { return "Swap left and right"; }
    }
  }

  public class SwapLeftCenterAction : SwapAction
  {
    public SwapLeftCenterAction(TextCompareControl compareControl)
      : base(compareControl, 0, 1)
    {
    }

    public override string Description
    {
      get { return "Swap left and center"; }
    }
  }

  public class SwapRightCenterAction : SwapAction
  {
    public SwapRightCenterAction(TextCompareControl compareControl)
      : base(compareControl, 2, 1)
    {
    }

    public override string Description
    {
      get { return "Swap right and center"; }
    }
  }

  /// <summary>
  /// Shows a set of panes. ViewModeChanger is asked first (by any handler in the process); a
  /// handler that sets Cancel keeps the current view.
  /// </summary>
  public abstract class ViewModeAction : TextCompareAction, ILatchedAction
  {
    public static event EventHandler<CancelEventArgs> ViewModeChanger;

    protected ViewModeAction(TextCompareControl compareControl)
      : base(compareControl)
    {
    }

    protected abstract LayoutInfo Layout { get; }

    public bool Latched
    {
      get { return Layout.Equals(CompareControl.LayoutManager.Current); }
    }

    public override bool Execute(params object[] args)
    {
      EventHandler<CancelEventArgs> handler = ViewModeChanger;
      if (handler != null)
      {
        CancelEventArgs e = new CancelEventArgs();
        handler(this, e);
        if (e.Cancel)
          return false;
      }
      CompareControl.LayoutManager.Apply(Layout);
      return true;
    }
  }

  public class LeftCenterRightViewModeAction : ViewModeAction
  {
    public LeftCenterRightViewModeAction(TextCompareControl compareControl)
      : base(compareControl)
    {
    }

    protected override LayoutInfo Layout
    {
      get { return new LayoutInfo(UnitIndex.First, UnitIndex.Second, UnitIndex.Third, UnitIndex.None); }
    }

    public override string Description
    {
      get { return "Left, center and right"; }
    }
  }

  public class CenterRightViewModeAction : ViewModeAction
  {
    public CenterRightViewModeAction(TextCompareControl compareControl)
      : base(compareControl)
    {
    }

    protected override LayoutInfo Layout
    {
      get { return new LayoutInfo(UnitIndex.None, UnitIndex.Second, UnitIndex.Third, UnitIndex.None); }
    }

    public override string Description
    {
      get { return "Center and right"; }
    }
  }

  public class LeftCenterViewModeAction : ViewModeAction
  {
    public LeftCenterViewModeAction(TextCompareControl compareControl)
      : base(compareControl)
    {
    }

    protected override LayoutInfo Layout
    {
      get { return new LayoutInfo(UnitIndex.First, UnitIndex.Second, UnitIndex.None, UnitIndex.None); }
    }

    public override string Description
    {
      get { return "Left and center"; }
    }
  }

  public class LeftRightViewModeAction : ViewModeAction
  {
    public LeftRightViewModeAction(TextCompareControl compareControl)
      : base(compareControl)
    {
    }

    protected override LayoutInfo Layout
    {
      get { return new LayoutInfo(UnitIndex.First, UnitIndex.None, UnitIndex.Third, UnitIndex.None); }
    }

    public override string Description
    {
      get { return "Left and right"; }
    }
  }

  /// <summary>Left and right above, the centre (the base) below.</summary>
  public class LeftRightBottomViewModeAction : ViewModeAction
  {
    public LeftRightBottomViewModeAction(TextCompareControl compareControl)
      : base(compareControl)
    {
    }

    protected override LayoutInfo Layout
    {
      get { return new LayoutInfo(UnitIndex.First, UnitIndex.None, UnitIndex.Third, UnitIndex.Second); }
    }

    public override string Description
    {
      get { return "Left and right, center below"; }
    }
  }

  /// <summary>Panes one above the other instead of side by side.</summary>
  public class HorizontalLayoutAction : TextCompareAction, ILatchedAction
  {
    public HorizontalLayoutAction(TextCompareControl compareControl)
      : base(compareControl)
    {
    }

    public bool Latched
    {
      get { return CompareControl.LayoutManager.Horizontal; }
    }

    public override string Description
    {
      get { return "Horizontal layout"; }
    }

    public override bool Execute(params object[] args)
    {
      CompareControl.LayoutManager.Horizontal = !CompareControl.LayoutManager.Horizontal;
      return true;
    }
  }

  #endregion

  #region Options

  public class SynchronizeScrollbarsAction : TextCompareAction, ILatchedAction
  {
    public SynchronizeScrollbarsAction(TextCompareControl compareControl)
      : base(compareControl)
    {
    }

    public bool Latched
    {
      get { return CompareControl.Options.EnableScrollSynchronization; }
    }

    public override string Description
    {
      get { return "Synchronize scrolling"; }
    }

    public override bool Execute(params object[] args)
    {
      CompareControl.Options.EnableScrollSynchronization = !CompareControl.Options.EnableScrollSynchronization;
      CompareUnit unit = CurrentUnit;
      if (unit != null && CompareControl.Options.EnableScrollSynchronization)
        CompareControl.SynchronizeScrolling(unit, true);
      return true;
    }
  }

  /// <summary>Sets the level at which changed lines are compared inside.</summary>
  public class SymbolComparisonAction : TextCompareAction, ILatchedAction
  {
    private readonly SymbolComparisonType symbolComparison;

    public SymbolComparisonAction(TextCompareControl compareControl, SymbolComparisonType symbolComparison)
      : base(compareControl)
    {
      this.symbolComparison = symbolComparison;
    }

    protected TextCompareControl CompereControl
    {
      get { return CompareControl; }
    }

    protected virtual bool IsLatched
    {
      get { return CompereControl.SymbolComparison == symbolComparison; }
    }

    public bool Latched
    {
      get { return IsLatched; }
    }

    public override string Description
    {
      get { return "Compare by " + symbolComparison.ToString().ToLowerInvariant(); }
    }

    public override bool Execute(params object[] args)
    {
      CompereControl.SymbolComparison = symbolComparison;
      return true;
    }
  }

  public class SymbolComparisonBySymbolAction : SymbolComparisonAction
  {
    public SymbolComparisonBySymbolAction(TextCompareControl compareControl)
      : base(compareControl, SymbolComparisonType.Symbol)
    {
    }
  }

  /// <summary>
  /// Hides the unchanged lines (all but a few lines of context around each change) or shows them
  /// again, in the panes whose editors can collapse regions.
  /// </summary>
  public class SmartCollapseAction : TextCompareAction, ILatchedAction
  {
    public SmartCollapseAction(TextCompareControl compareControl)
      : base(compareControl)
    {
    }

    public bool Latched
    {
      get { return CompareControl.UnchangedRegionsCollapsed; }
    }

    public override string Description
    {
      get { return "Hide unchanged regions"; }
    }

    public override bool Execute(params object[] args)
    {
      CompareControl.UnchangedRegionsCollapsed = !CompareControl.UnchangedRegionsCollapsed;
      return true;
    }
  }

  #endregion
}

namespace Devart.Shell.Actions
{
  using Devart.Shell.TextCompare;

  /// <summary>Opens a file from a dialog into the pane at an ordinal place.</summary>
  public abstract class OpenFileBaseAction : IAction, IVisibleAction
  {
    private readonly IocServiceProvider serviceProvider;
    private readonly TextCompareControl compareControl;

    protected OpenFileBaseAction(IocServiceProvider serviceProvider, TextCompareControl compareControl)
    {
      this.serviceProvider = serviceProvider;
      this.compareControl = compareControl;
    }

    protected IocServiceProvider ServiceProvider
    {
      get { return serviceProvider; }
    }

    protected TextCompareControl CompareControl
    {
      get { return compareControl; }
    }

    /// <summary>The ordinal place of the pane (First is the first shown).</summary>
    protected abstract UnitIndex OrdinalUnitIndex { get; }

    protected CompareUnit Unit
    {
      get { return compareControl.UnitsMapping.GetUnitByOrdinaryIndex(OrdinalUnitIndex); }
    }

    public virtual bool Enabled
    {
      get { return Unit != null; }
    }

    public virtual bool Visible
    {
      get { return Unit != null; }
    }

    public virtual string Description
    {
      get { return "Open file"; }
    }

    /// <summary>The file is the first argument when one is given; else the user picks it.</summary>
    public virtual bool Execute(params object[] args)
    {
      CompareUnit unit = Unit;
      if (unit == null)
        return false;
      string fileName = args != null && args.Length > 0 ? args[0] as string : null;
      if (string.IsNullOrEmpty(fileName))
      {
        using (OpenFileDialog dialog = new OpenFileDialog())
        {
          dialog.Title = Description;
          dialog.CheckFileExists = true;
          if (dialog.ShowDialog(compareControl.FindForm()) != DialogResult.OK)
            return false;
          fileName = dialog.FileName;
        }
      }
      return compareControl.OpenFile(unit, fileName);
    }
  }
}
