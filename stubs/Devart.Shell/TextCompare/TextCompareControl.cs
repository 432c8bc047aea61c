// Stand-in for the shell framework's text comparison control (Devart.Shell.TextCompare), written from
// its callers: a UserControl showing two to four panes (CompareUnit) laid out by a LayoutInfo, that
// compares each pane with its neighbour (the first and last against the centre) with the engine,
// draws the differences on the editors, keeps their scrolling together, navigates and merges the
// changes through its actions, and recompares after edits and option changes. 005's
// FileCompareControl derives from it and overrides the hooks (services, actions, panes, comparer,
// options, layout).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Devart.IoC;
using Devart.Shell.Compare;
using Devart.Shell.TextEditor.Interfaces;

namespace Devart.Shell.TextCompare
{
  public class TextCompareControl : UserControl, IServiceProvider, IStatusProvider
  {
    private readonly IocServiceProvider serviceProvider;
    private readonly ITextCompareEngine engine;
    private readonly Panel surface = new Panel();
    private readonly Timer recompareTimer = new Timer();
    private IActionService actionService;
    private TextCompareOptions options;
    private ComparerManager comparerManager;
    private LayoutManager layoutManager;
    private UnitsContainer unitsContainer;
    private UnitsMapping unitsMapping;
    private CompareUnit activeUnit;
    private IComparedBlockResult activeResult;
    private readonly HashSet<IComparedBlockResult> conflicts = new HashSet<IComparedBlockResult>();
    private string status = string.Empty;
    private bool inProgress;
    private bool initialized;
    private bool comparing;
    private bool scrolling;
    private bool isDisposed;
    private bool unchangedRegionsCollapsed;
    private bool showDifferences = true;
    private bool comparedAfterShow;
    private const int CollapseContext = 3;

    public event EventHandler LocalOptionsChanged;
    public event EventHandler ComparedUnitActivated;
    public event EventHandler StatusChanged;

    /// <summary>The state the host's commands show changed (a comparison finished, the current change or pane moved).</summary>
    public event EventHandler RequestUpdateUI;

    /// <summary>
    /// initialize false leaves Initialize to the subclass's constructor, after it has set what its
    /// overrides read.
    /// </summary>
    public TextCompareControl(IocServiceProvider serviceProvider, ITextCompareEngine engine, bool initialize)
    {
      if (serviceProvider == null)
        throw new ArgumentNullException("serviceProvider");
      this.serviceProvider = serviceProvider;
      this.engine = engine ?? new FastTextCompareEngine();
      surface.Dock = DockStyle.Fill;
      surface.BackColor = SystemColors.ControlDark;
      Controls.Add(surface);
      recompareTimer.Interval = 400;
      recompareTimer.Tick += delegate
      {
        recompareTimer.Stop();
        RecompareTexts();
      };
      if (initialize)
        Initialize();
    }

    /// <summary>Makes the options, services, actions and panes, and compares the panes.</summary>
    protected void Initialize()
    {
      if (initialized)
        return;
      initialized = true;
      unitsContainer = new UnitsContainer(this);
      unitsMapping = new UnitsMapping(this);
      options = CreateOptions() ?? new TextCompareOptions();
      options.OptionChanged += OnOptionsChanged;
      InitializeServices();
      RegisterActions();
      comparerManager = new ComparerManager(this);
      layoutManager = new LayoutManager(this, surface);
      layoutManager.LayoutChanged += LayoutChanged;
      bool shouldRecompare;
      SynchronizeEngineOptions(out shouldRecompare);
      layoutManager.Apply(InitializeLayoutInfo);
      RecompareTexts();
    }

    #region Services

    public IocServiceProvider ServiceProvider
    {
      get { return serviceProvider; }
    }

    /// <summary>The service of that type from the control's provider (or the host's), or null.</summary>
    public T GetService<T>() where T : class
    {
      return serviceProvider.GetService(typeof(T)) as T;
    }

    public new object GetService(Type serviceType)
    {
      return serviceProvider.GetService(serviceType);
    }

    private void OnRequestUpdateUI()
    {
      EventHandler handler = RequestUpdateUI;
      if (handler != null)
        handler(this, EventArgs.Empty);
    }

    /// <summary>The changed blocks are drawn on the editors (the host may hide them).</summary>
    public bool ShowDifferences
    {
      get { return showDifferences; }
      set
      {
        if (showDifferences == value)
          return;
        showDifferences = value;
        RedrawUnits();
      }
    }

    public IActionService ActionService
    {
      get { return actionService; }
    }

    public ITextCompareEngine Engine
    {
      get { return engine; }
    }

    public TextCompareOptions Options
    {
      get { return options; }
    }

    public ComparerManager ComparerManager
    {
      get { return comparerManager; }
    }

    public LayoutManager LayoutManager
    {
      get { return layoutManager; }
    }

    public UnitsContainer UnitsContainer
    {
      get { return unitsContainer; }
    }

    public UnitsMapping UnitsMapping
    {
      get { return unitsMapping; }
    }

    /// <summary>The control itself, the status and the actions (the host's action service when it has one).</summary>
    protected virtual void InitializeServices()
    {
      serviceProvider.Add(typeof(TextCompareControl), this);
      serviceProvider.Add(typeof(IStatusProvider), this);
      serviceProvider.Add(typeof(ITextCompareEngine), engine);
      // The control's actions are made in its own scope, over the host's actions when it has any.
      IActionService parent = serviceProvider.CanResolve(typeof(IActionService)) ? serviceProvider.Resolve<IActionService>() : null;
      actionService = new ActionService(serviceProvider, parent);
      serviceProvider.AddService(typeof(IActionService), actionService);
    }

    /// <summary>The actions of a text comparison: merging, navigation, swapping, view modes, options.</summary>
    protected virtual void RegisterActions()
    {
      actionService.RegisterAction<NavigateToNextAction>();
      actionService.RegisterAction<NavigateToPreviousAction>();
      actionService.RegisterAction<NavigateToNextConflictAction>();
      actionService.RegisterAction<NavigateToPreviousConflictAction>();
      actionService.RegisterAction<MergeReplaceToLeftAction>();
      actionService.RegisterAction<MergeReplaceToRightAction>();
      actionService.RegisterAction<MergeReplaceAllToLeftAction>();
      actionService.RegisterAction<MergeReplaceAllToRightAction>();
      actionService.RegisterAction<MergeInsertBeforeToLeftAction>();
      actionService.RegisterAction<MergeInsertBeforeToRightAction>();
      actionService.RegisterAction<MergeInsertAfterToLeftAction>();
      actionService.RegisterAction<MergeInsertAfterToRightAction>();
      actionService.RegisterAction<MergeRemoveCurrentBlockAction>();
      actionService.RegisterAction<SwapLeftRightAction>();
      actionService.RegisterAction<SwapLeftCenterAction>();
      actionService.RegisterAction<SwapRightCenterAction>();
      actionService.RegisterAction<LeftCenterRightViewModeAction>();
      actionService.RegisterAction<CenterRightViewModeAction>();
      actionService.RegisterAction<LeftCenterViewModeAction>();
      actionService.RegisterAction<LeftRightViewModeAction>();
      actionService.RegisterAction<LeftRightBottomViewModeAction>();
      actionService.RegisterAction<SynchronizeScrollbarsAction>();
      actionService.RegisterAction<SymbolComparisonBySymbolAction>();
      actionService.RegisterAction<SmartCollapseAction>();
      if (!actionService.HasAction<HorizontalLayoutAction>())
        actionService.RegisterAction<HorizontalLayoutAction>();
    }

    #endregion

    #region Overridables

    /// <summary>The first layout: the first two panes side by side.</summary>
    protected virtual LayoutInfo InitializeLayoutInfo
    {
      get { return new LayoutInfo(UnitIndex.First, UnitIndex.Second, UnitIndex.None, UnitIndex.None); }
    }

    protected virtual CompareUnit CreateUnitInstance(UnitIndex unitIndex, HostPanel hostPanel)
    {
      return new CompareUnit(serviceProvider, this, hostPanel);
    }

    protected virtual TextComparer CreateTextComparer()
    {
      return new TextComparer(this);
    }

    internal TextComparer CreateTextComparerInternal()
    {
      return CreateTextComparer();
    }

    protected virtual TextCompareOptions CreateOptions()
    {
      return new TextCompareOptions();
    }

    /// <summary>Gives the engine the options; shouldRecompare tells whether any of them changed.</summary>
    protected virtual void SynchronizeEngineOptions(out bool shouldRecompare)
    {
      shouldRecompare = false;
      if (engine.IgnoreCase != options.IgnoreCase)
      {
        engine.IgnoreCase = options.IgnoreCase;
        shouldRecompare = true;
      }
      if (engine.IgnoreSpaces != options.IgnoreSpaces)
      {
        engine.IgnoreSpaces = options.IgnoreSpaces;
        shouldRecompare = true;
      }
      if (engine.IgnoreComments != options.IgnoreComments)
      {
        engine.IgnoreComments = options.IgnoreComments;
        shouldRecompare = true;
      }
      if (engine.IgnoreLineBreaks != options.IgnoreNewLines)
      {
        engine.IgnoreLineBreaks = options.IgnoreNewLines;
        shouldRecompare = true;
      }
      if (engine.SymbolComparison != options.SymbolComparison)
      {
        engine.SymbolComparison = options.SymbolComparison;
        shouldRecompare = true;
      }
      ITextCompareEngineEx engineEx = engine as ITextCompareEngineEx;
      if (engineEx != null && engineEx.FindSimilarLines != options.FindSimilarLines)
      {
        engineEx.FindSimilarLines = options.FindSimilarLines;
        shouldRecompare = true;
      }
    }

    /// <summary>Called when a comparison of two panes has finished, before CompareCompleted.</summary>
    protected virtual void OnCompareCompleted(CompareUnit sourceUnit, CompareUnit targetUnit, CompareCompletedResult compareCompletedResult)
    {
    }

    internal void OnCompareCompletedInternal(CompareUnit sourceUnit, CompareUnit targetUnit, CompareCompletedResult result)
    {
      OnCompareCompleted(sourceUnit, targetUnit, result);
    }

    /// <summary>Called when the layout or the panes shown changed: the panes are compared anew.</summary>
    protected virtual void LayoutChanged(object sender, EventArgs e)
    {
      if (initialized && comparerManager != null)
        RecompareTexts();
    }

    /// <summary>The editors are Visual Studio's (a host's), not the shell's.</summary>
    public virtual bool IsVsEditors
    {
      get { return false; }
    }

    #endregion

    #region Panes

    /// <summary>Makes the pane of that index when it has not been made.</summary>
    internal CompareUnit EnsureUnit(UnitIndex index)
    {
      CompareUnit unit = unitsContainer[index];
      if (unit != null)
        return unit;
      HostPanel panel = layoutManager.GetHostPanel(index);
      unit = CreateUnitInstance(index, panel);
      unitsContainer.Add(index, unit);
      unit.CreateEditor();
      return unit;
    }

    public CompareUnit ActiveUnit
    {
      get { return activeUnit; }
    }

    /// <summary>Activates the active pane, or the first when none is active yet.</summary>
    public void Activate()
    {
      Activate(activeUnit != null ? unitsContainer.GetIndex(activeUnit) : UnitIndex.Left);
    }

    /// <summary>Repaints the comparison where it shows that editor's pane.</summary>
    public void Invalidate(ITextEditor editor)
    {
      foreach (CompareUnit unit in unitsContainer)
        if (unit.Editor == editor)
          Invalidate(true);
    }

    /// <summary>Activates the pane of that index (its editor takes the focus).</summary>
    public void Activate(UnitIndex unitIndex)
    {
      CompareUnit unit = unitsContainer[unitIndex];
      if (unit == null || unit.Editor == null)
        return;
      unit.Editor.Activate();
      OnUnitActivated(unit);
    }

    internal void OnUnitActivated(CompareUnit unit)
    {
      if (activeUnit == unit)
        return;
      activeUnit = unit;
      RedrawUnits();
      OnRequestUpdateUI();
      EventHandler handler = ComparedUnitActivated;
      if (handler != null)
        handler(this, EventArgs.Empty);
    }

    /// <summary>Puts the pane's caret on the line, scrolls it into the upper third and the other panes with it.</summary>
    public void GoTo(CompareUnit unit, int line, bool activate)
    {
      if (unit == null || unit.Editor == null)
        return;
      ITextEditorEx editor = unit.Editor;
      line = Math.Max(0, Math.Min(line, editor.LinesCount - 1));
      editor.CaretPosition = new Point(0, line);
      int minimum, maximum, position, visible;
      editor.GetScrollInfo(true, out minimum, out maximum, out position, out visible);
      editor.SetScrollPosition(true, Math.Max(0, line - visible / 3));
      SynchronizeScrolling(unit, true);
      if (activate)
      {
        editor.Activate();
        OnUnitActivated(unit);
      }
      RedrawUnits();
    }

    public bool IsModified
    {
      get
      {
        foreach (CompareUnit unit in unitsContainer)
          if (unit.Editor != null && unit.Editor.Modified)
            return true;
        return false;
      }
    }

    /// <summary>The changed block that navigation or the caret made current (drawn stronger), or null.</summary>
    public IComparedBlockResult ActiveResult
    {
      get { return activeResult; }
      set
      {
        if (activeResult == value)
          return;
        activeResult = value;
        RedrawUnits();
        OnRequestUpdateUI();
      }
    }

    /// <summary>The level of the inner comparison (of the options).</summary>
    public SymbolComparisonType SymbolComparison
    {
      get { return options.SymbolComparison; }
      set { options.SymbolComparison = value; }
    }

    /// <summary>In a three-way comparison: the block is changed against both outer panes at the same place.</summary>
    public bool IsConflicting(IComparedBlockResult result)
    {
      return result != null && conflicts.Contains(result);
    }

    public string Status
    {
      get { return status; }
      set
      {
        status = value ?? string.Empty;
        EventHandler handler = StatusChanged;
        if (handler != null)
          handler(this, EventArgs.Empty);
      }
    }

    public bool InProgress
    {
      get { return inProgress; }
    }

    /// <summary>The texts of a pane changed wholly (a new file): the comparisons are made anew.</summary>
    public void InitializeResults(CompareUnit unit)
    {
      if (unit != null)
      {
        unit.LeftResultsContainer.Clear();
        unit.RightResultsContainer.Clear();
      }
      RecompareTexts();
    }

    /// <summary>Reports a failure: to the host's IOperationFailedProvider, else to the shell.</summary>
    public void OnOperationFailed(Exception exception)
    {
      Tracer.WriteException(exception);
      IOperationFailedProvider provider = GetService<IOperationFailedProvider>();
      if (provider != null)
        provider.ShowError(exception);
      else
        ServiceManager.HandleException(this, exception);
    }

    public new bool IsDisposed
    {
      get { return isDisposed || base.IsDisposed; }
    }

    #endregion

    #region Comparing

    /// <summary>The pairs compared: the first shown pane and each other one against the second.</summary>
    private List<KeyValuePair<CompareUnit, CompareUnit>> GetPairs()
    {
      List<CompareUnit> visible = new List<CompareUnit>(unitsContainer.VisibleUnits);
      List<KeyValuePair<CompareUnit, CompareUnit>> pairs = new List<KeyValuePair<CompareUnit, CompareUnit>>();
      if (visible.Count < 2)
        return pairs;
      pairs.Add(new KeyValuePair<CompareUnit, CompareUnit>(visible[0], visible[1]));
      for (int i = 2; i < visible.Count; i++)
        pairs.Add(new KeyValuePair<CompareUnit, CompareUnit>(visible[i], visible[1]));
      return pairs;
    }

    /// <summary>Compares the shown panes now and redraws them.</summary>
    public void RecompareTexts()
    {
      if (!initialized || comparing || isDisposed)
        return;
      recompareTimer.Stop();
      comparing = true;
      inProgress = true;
      try
      {
        foreach (CompareUnit unit in unitsContainer)
        {
          unit.LeftResultsContainer.Clear();
          unit.RightResultsContainer.Clear();
        }
        comparerManager.Compare(GetPairs());
        FindConflicts();
        foreach (CompareUnit unit in unitsContainer.VisibleUnits)
          unit.UpdateMarkers();
        if (unchangedRegionsCollapsed)
          ApplyCollapsedRegions();
        if (activeUnit != null)
          OnUnitCaretMoved(activeUnit);
      }
      finally
      {
        comparing = false;
        inProgress = false;
      }
      RedrawUnits();
      OnRequestUpdateUI();
    }

    /// <summary>Puts a pair's blocks into the two panes' containers, by which side the neighbour stands.</summary>
    internal void ApplyResult(CompareUnit sourceUnit, CompareUnit targetUnit, CompareCompletedResult result)
    {
      IList<UnitIndex> visible = unitsMapping.VisibleIndexes;
      int sourcePlace = visible.IndexOf(unitsContainer.GetIndex(sourceUnit));
      int targetPlace = visible.IndexOf(unitsContainer.GetIndex(targetUnit));
      ResultsContainer sourceContainer = targetPlace < sourcePlace ? sourceUnit.LeftResultsContainer : sourceUnit.RightResultsContainer;
      ResultsContainer targetContainer = sourcePlace < targetPlace ? targetUnit.LeftResultsContainer : targetUnit.RightResultsContainer;
      sourceContainer.Set(targetUnit, true, result.SourceResults, result.TargetResults, result.SourceMoveLinks);
      targetContainer.Set(sourceUnit, false, result.TargetResults, result.SourceResults, result.TargetMoveLinks);
    }

    /// <summary>Changes of the centre pane against both neighbours that meet at the same lines.</summary>
    private void FindConflicts()
    {
      conflicts.Clear();
      List<CompareUnit> visible = new List<CompareUnit>(unitsContainer.VisibleUnits);
      if (visible.Count < 3)
        return;
      CompareUnit middle = visible[1];
      foreach (ComparedBlock left in middle.LeftResultsContainer.Changes)
      {
        foreach (ComparedBlock right in middle.RightResultsContainer.Changes)
        {
          BlockScope a = left.Scope, b = right.Scope;
          bool overlap = (a.StartLine < b.EndLine && b.StartLine < a.EndLine) ||
            (a.IsEmpty && a.StartLine >= b.StartLine && a.StartLine <= b.EndLine) ||
            (b.IsEmpty && b.StartLine >= a.StartLine && b.StartLine <= a.EndLine);
          if (overlap)
          {
            conflicts.Add(left.Result);
            conflicts.Add(right.Result);
          }
        }
      }
    }

    private void OnOptionsChanged(object sender, CompareOptionsChangeEventArgs e)
    {
      bool shouldRecompare;
      SynchronizeEngineOptions(out shouldRecompare);
      EventHandler handler = LocalOptionsChanged;
      if (handler != null)
        handler(this, EventArgs.Empty);
      if (shouldRecompare)
        RecompareTexts();
      else
        RedrawUnits();
    }

    internal void OnUnitTextChanged(CompareUnit unit)
    {
      if (comparing || !initialized)
        return;
      recompareTimer.Stop();
      recompareTimer.Start();
    }

    internal void OnUnitCaretMoved(CompareUnit unit)
    {
      if (unit != activeUnit || unit.Editor == null)
        return;
      ResultsContainer container;
      ComparedBlock block = unit.GetCurrentBlock(out container);
      if (block != null)
        ActiveResult = block.Result;
    }

    internal void OnUnitScrolled(CompareUnit unit, bool vertical)
    {
      SynchronizeScrolling(unit, vertical);
      unit.Redraw();
    }

    /// <summary>Scrolls the other shown panes to the lines that stand against the pane's first line.</summary>
    internal void SynchronizeScrolling(CompareUnit unit, bool vertical)
    {
      if (scrolling || options == null || !options.EnableScrollSynchronization || unit.Editor == null)
        return;
      scrolling = true;
      try
      {
        int minimum, maximum, position, visible;
        unit.Editor.GetScrollInfo(vertical, out minimum, out maximum, out position, out visible);
        int topLine = unit.Editor.ClientToPos(0, 0).Y;
        foreach (CompareUnit other in unitsContainer.VisibleUnits)
        {
          if (other == unit || other.Editor == null)
            continue;
          int target = position;
          if (vertical)
          {
            // The other pane's line is brought to its top: its row below the current top, in lines.
            int line = Math.Max(0, Math.Min(MapLine(unit, other, topLine), other.Editor.LinesCount - 1));
            int otherMinimum, otherMaximum, otherPosition, otherVisible;
            other.Editor.GetScrollInfo(true, out otherMinimum, out otherMaximum, out otherPosition, out otherVisible);
            double lineHeight = Math.Max(1, other.Editor.GetLineHeight());
            target = otherPosition + (int)Math.Floor(other.Editor.PosToClient(line, 0).Y / lineHeight);
          }
          other.Editor.SetScrollPosition(vertical, Math.Max(0, target));
          other.Redraw();
        }
      }
      finally
      {
        scrolling = false;
      }
    }

    /// <summary>The line of another pane standing against a line of this one (through the centre pane when they are not neighbours).</summary>
    public int MapLine(CompareUnit from, CompareUnit to, int line)
    {
      foreach (ResultsContainer container in from.ResultsContainers)
        if (container.Partner == to)
          return container.MapLine(line);
      foreach (ResultsContainer container in from.ResultsContainers)
      {
        CompareUnit middle = container.Partner;
        foreach (ResultsContainer next in middle.ResultsContainers)
          if (next.Partner == to)
            return next.MapLine(container.MapLine(line));
      }
      return line;
    }

    internal void RedrawUnits()
    {
      if (unitsContainer == null)
        return;
      foreach (CompareUnit unit in unitsContainer.VisibleUnits)
        unit.Redraw();
    }

    /// <summary>
    /// The unchanged lines of the shown panes are hidden (but for a few lines of context around each
    /// change) in the editors that can hide lines.
    /// </summary>
    public bool UnchangedRegionsCollapsed
    {
      get { return unchangedRegionsCollapsed; }
      set
      {
        if (unchangedRegionsCollapsed == value)
          return;
        unchangedRegionsCollapsed = value;
        if (value)
          ApplyCollapsedRegions();
        else
        {
          foreach (CompareUnit unit in unitsContainer)
          {
            ILineHidingEditor editor = FindLineHidingEditor(unit.Editor);
            if (editor != null)
              editor.SetHiddenLines(null);
          }
        }
        CompareUnit active = activeUnit ?? unitsMapping.GetNextUnit(null);
        if (active != null)
          SynchronizeScrolling(active, true);
      }
    }

    /// <summary>
    /// The editor itself when it can hide lines, else an editor control inside it that can (an
    /// editor wrapping the shell's editor, as 004's code editor does, shows the same lines).
    /// </summary>
    private static ILineHidingEditor FindLineHidingEditor(ITextEditor editor)
    {
      ILineHidingEditor found = editor as ILineHidingEditor;
      if (found != null)
        return found;
      Control control = editor as Control;
      if (control == null)
        return null;
      foreach (Control child in control.Controls)
      {
        found = FindLineHidingEditor(child as ITextEditor) ?? (child as ILineHidingEditor);
        if (found != null)
          return found;
      }
      return null;
    }

    private void ApplyCollapsedRegions()
    {
      foreach (CompareUnit unit in unitsContainer.VisibleUnits)
      {
        ILineHidingEditor editor = FindLineHidingEditor(unit.Editor);
        if (editor == null)
          continue;
        int count = unit.Editor.LinesCount;
        bool[] keep = new bool[count];
        foreach (ResultsContainer container in unit.ResultsContainers)
        {
          foreach (ComparedBlock block in container.Changes)
          {
            int start = Math.Max(0, block.Scope.StartLine - CollapseContext);
            int end = Math.Min(count, Math.Max(block.Scope.EndLine, block.Scope.StartLine + 1) + CollapseContext);
            for (int i = start; i < end; i++)
              keep[i] = true;
          }
        }
        List<BlockScope> hidden = new List<BlockScope>();
        int line = 0;
        while (line < count)
        {
          if (keep[line])
          {
            line++;
            continue;
          }
          int start = line;
          while (line < count && !keep[line])
            line++;
          hidden.Add(new BlockScope(start, line));
        }
        editor.SetHiddenLines(hidden);
      }
    }

    /// <summary>Loads a file into a pane's editor (as its text when the editor loads no files itself).</summary>
    public virtual bool OpenFile(CompareUnit unit, string fileName)
    {
      if (unit == null || unit.Editor == null || !System.IO.File.Exists(fileName))
        return false;
      bool loaded;
      try
      {
        loaded = unit.Editor.LoadFromFile(fileName);
      }
      catch (NotSupportedException)
      {
        loaded = false;
      }
      if (!loaded)
      {
        unit.Editor.Text = System.IO.File.ReadAllText(fileName);
        unit.Editor.Modified = false;
      }
      InitializeResults(unit);
      return true;
    }

    #endregion

    /// <summary>
    /// Once the control is shown the panes are compared again, so that listeners a subclass
    /// subscribes after Initialize (in its constructor) get a CompareCompleted too.
    /// </summary>
    protected override void OnHandleCreated(EventArgs e)
    {
      base.OnHandleCreated(e);
      if (!comparedAfterShow && initialized)
      {
        comparedAfterShow = true;
        BeginInvoke(new MethodInvoker(RecompareTexts));
      }
    }

    /// <summary>Ctrl+Tab and Ctrl+Shift+Tab move to the next and previous pane.</summary>
    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      if ((keyData & Keys.KeyCode) == Keys.Tab && (keyData & Keys.Control) != 0)
      {
        CompareUnit next = Devart.Shell.Tab.TabOrder.GetNext(this, activeUnit, (keyData & Keys.Shift) == 0);
        if (next != null)
          Activate(unitsContainer.GetIndex(next));
        return true;
      }
      return base.ProcessCmdKey(ref msg, keyData);
    }

    protected override void Dispose(bool disposing)
    {
      if (!isDisposed)
      {
        isDisposed = true;
        if (disposing)
        {
          recompareTimer.Dispose();
          if (options != null)
            options.OptionChanged -= OnOptionsChanged;
          if (unitsContainer != null)
          {
            foreach (CompareUnit unit in unitsContainer)
              unit.Dispose();
            unitsContainer.Clear();
          }
          if (layoutManager != null)
            layoutManager.Clear();
        }
      }
      base.Dispose(disposing);
    }
  }
}
