// Stand-in for the shell framework's comparison pane (Devart.Shell.TextCompare), written from its
// callers: a CompareUnit owns the editor of one pane, made by its comparable host in the pane's
// HostPanel, keeps the compared blocks against its left and right neighbours, and draws them on its
// editor when the host reports a paint (Render). 005's FileCompareUnit derives from it.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Devart.IoC;
using Devart.Shell.Compare;

namespace Devart.Shell.TextCompare
{
  /// <summary>
  /// The blocks of one pane against one neighbour: its own side (Blocks), the neighbour's side
  /// (PartnerBlocks, paired by shared result) and the moved blocks.
  /// </summary>
  public class ResultsContainer
  {
    private readonly Dictionary<IComparedBlockResult, ComparedBlock> partnerByResult = new Dictionary<IComparedBlockResult, ComparedBlock>();

    public ResultsContainer()
    {
      Clear();
    }

    public CompareUnit Partner { get; private set; }

    /// <summary>True when the pane is the source of the comparison (its blocks are the source side).</summary>
    public bool IsSource { get; private set; }

    public IComparedBlocks Blocks { get; private set; }
    public IComparedBlocks PartnerBlocks { get; private set; }
    public IComparedBlocks MoveLinks { get; private set; }

    public bool IsEmpty
    {
      get { return Partner == null; }
    }

    public void Clear()
    {
      Partner = null;
      Blocks = new ComparedBlocks();
      PartnerBlocks = new ComparedBlocks();
      MoveLinks = new ComparedBlocks();
      partnerByResult.Clear();
    }

    internal void Set(CompareUnit partner, bool isSource, IComparedBlocks blocks, IComparedBlocks partnerBlocks, IComparedBlocks moveLinks)
    {
      Partner = partner;
      IsSource = isSource;
      Blocks = blocks ?? new ComparedBlocks();
      PartnerBlocks = partnerBlocks ?? new ComparedBlocks();
      MoveLinks = moveLinks ?? new ComparedBlocks();
      partnerByResult.Clear();
      foreach (ComparedBlock block in PartnerBlocks)
        partnerByResult[block.Result] = block;
    }

    /// <summary>The neighbour's block paired with a block of this pane, or null.</summary>
    public ComparedBlock GetPartnerBlock(ComparedBlock block)
    {
      ComparedBlock result;
      return block != null && partnerByResult.TryGetValue(block.Result, out result) ? result : null;
    }

    /// <summary>The changed blocks of this pane in line order.</summary>
    public IEnumerable<ComparedBlock> Changes
    {
      get
      {
        foreach (ComparedBlock block in Blocks)
          if (block.State != ComparisonState.Identical && block.State != ComparisonState.None)
            yield return block;
      }
    }

    /// <summary>The changed block at the line (an empty block counts at its place), or null.</summary>
    public ComparedBlock GetChangeAt(int line)
    {
      foreach (ComparedBlock block in Changes)
        if (block.Scope.Contains(line) || (block.Scope.IsEmpty && block.Scope.StartLine == line))
          return block;
      return null;
    }

    /// <summary>
    /// The neighbour's line that stands against a line of this pane: the same place in an
    /// identical block, the block's start (or as far in as the block reaches) in a changed one.
    /// </summary>
    public int MapLine(int line)
    {
      ComparedBlock last = null;
      foreach (ComparedBlock block in Blocks)
      {
        if (line < block.Scope.EndLine || (block.Scope.IsEmpty && line == block.Scope.StartLine))
        {
          ComparedBlock partner = GetPartnerBlock(block);
          if (partner == null)
            return line;
          int offset = Math.Max(0, line - block.Scope.StartLine);
          if (block.State == ComparisonState.Identical)
            return partner.Scope.StartLine + offset;
          return partner.Scope.StartLine + Math.Min(offset, Math.Max(0, partner.Scope.Length - 1));
        }
        last = block;
      }
      if (last == null)
        return line;
      ComparedBlock lastPartner = GetPartnerBlock(last);
      return lastPartner == null ? line : lastPartner.Scope.EndLine + (line - last.Scope.EndLine);
    }
  }

  public class CompareUnit : IDisposable
  {
    private readonly IocServiceProvider serviceProvider;
    private readonly TextCompareControl compareControl;
    private readonly ResultsContainer leftResults = new ResultsContainer();
    private readonly ResultsContainer rightResults = new ResultsContainer();
    private HostPanel hostPanel;
    private IComparableHost host;
    private ITextEditorEx editor;
    private bool disposed;
    private readonly List<KeyValuePair<Rectangle, SyncMode>> buttons = new List<KeyValuePair<Rectangle, SyncMode>>();

    public event EventHandler EditorChanged;
    public event EventHandler EditorRemoving;

    /// <summary>
    /// The editor is made by CreateEditor, which the control calls once the unit is built (a
    /// subclass's host may need what its own constructor sets).
    /// </summary>
    public CompareUnit(IocServiceProvider serviceProvider, TextCompareControl compareControl, HostPanel hostPanel)
    {
      this.serviceProvider = serviceProvider;
      this.compareControl = compareControl;
      this.hostPanel = hostPanel;
    }

    public IocServiceProvider ServiceProvider
    {
      get { return serviceProvider; }
    }

    public TextCompareControl CompareControl
    {
      get { return compareControl; }
    }

    /// <summary>The panel the pane's host stands in; setting it moves the host.</summary>
    public virtual HostPanel HostPanel
    {
      get { return hostPanel; }
      set
      {
        hostPanel = value;
        if (host != null && hostPanel != null)
          host.SetParent(serviceProvider, hostPanel.BodyPanel);
      }
    }

    public ITextEditorEx Editor
    {
      get { return editor; }
    }

    public IComparableHost Host
    {
      get { return host; }
    }

    /// <summary>The blocks against the neighbour on the left.</summary>
    public ResultsContainer LeftResultsContainer
    {
      get { return leftResults; }
    }

    /// <summary>The blocks against the neighbour on the right.</summary>
    public ResultsContainer RightResultsContainer
    {
      get { return rightResults; }
    }

    public IEnumerable<ResultsContainer> ResultsContainers
    {
      get
      {
        if (!leftResults.IsEmpty)
          yield return leftResults;
        if (!rightResults.IsEmpty)
          yield return rightResults;
      }
    }

    /// <summary>The host that makes this pane's editor; the default holds a plain text editor.</summary>
    protected virtual IComparableHost CreateComparableHost()
    {
      return new PlainComparableHost();
    }

    /// <summary>
    /// Makes a new host and editor in the pane, replacing the old ones. A null host (a subclass
    /// refusing one) leaves the pane with an empty in-memory editor.
    /// </summary>
    public void CreateEditor()
    {
      RemoveEditorCore();
      // The new host may move the focus and so activate the pane: it keeps an empty editor till then.
      editor = new EmptyStubTextEditor();
      IComparableHost newHost = CreateComparableHost();
      ITextEditorEx newEditor = null;
      if (newHost != null)
      {
        host = newHost;
        host.SetParent(serviceProvider, hostPanel != null ? hostPanel.BodyPanel : null);
        host.Render += OnHostRender;
        newEditor = host.GetEditor();
      }
      editor = newEditor ?? new EmptyStubTextEditor();
      SubscribeEditor();
      SetupEditor();
      OnEditorChanged();
    }

    /// <summary>Drops the editor (its document closed); the pane keeps an empty in-memory one.</summary>
    public void RemoveEditor()
    {
      RemoveEditorCore();
      editor = new EmptyStubTextEditor();
      OnEditorChanged();
    }

    private void RemoveEditorCore()
    {
      if (editor != null)
      {
        OnEditorRemoving();
        UnsubscribeEditor();
      }
      if (host != null)
      {
        host.Render -= OnHostRender;
        IComparableHost oldHost = host;
        host = null;
        IDisposable disposable = oldHost as IDisposable;
        Control control = oldHost as Control;
        if (control != null && control.Parent != null)
          control.Parent.Controls.Remove(control);
        if (disposable != null)
          disposable.Dispose();
      }
      editor = null;
    }

    /// <summary>Sets the editor up for a comparison pane.</summary>
    protected virtual void SetupEditor()
    {
      editor.SetProperty(EditorProperties.EOLVisible, false);
    }

    protected virtual void OnEditorChanged()
    {
      EventHandler handler = EditorChanged;
      if (handler != null)
        handler(this, EventArgs.Empty);
    }

    protected virtual void OnEditorRemoving()
    {
      EventHandler handler = EditorRemoving;
      if (handler != null)
        handler(this, EventArgs.Empty);
    }

    /// <summary>Gives the pane's editor the focus and makes the pane the active one.</summary>
    public void Activate()
    {
      if (editor != null)
        editor.Activate();
      OnActivated();
    }

    /// <summary>The pane became the active one.</summary>
    protected virtual void OnActivated()
    {
      compareControl.OnUnitActivated(this);
    }

    private void SubscribeEditor()
    {
      editor.TextChanged += OnEditorTextChanged;
      editor.ScrollChanged += OnEditorScrollChanged;
      editor.CaretPositionChanged += OnEditorCaretPositionChanged;
      editor.Activated += OnEditorActivated;
      editor.MouseAction += OnEditorMouseAction;
    }

    private void UnsubscribeEditor()
    {
      editor.TextChanged -= OnEditorTextChanged;
      editor.ScrollChanged -= OnEditorScrollChanged;
      editor.CaretPositionChanged -= OnEditorCaretPositionChanged;
      editor.Activated -= OnEditorActivated;
      editor.MouseAction -= OnEditorMouseAction;
    }

    private void OnEditorTextChanged(ITextEditor sender, TextChangedEventArgs e)
    {
      compareControl.OnUnitTextChanged(this);
    }

    private void OnEditorScrollChanged(ITextEditor sender, bool vertical)
    {
      compareControl.OnUnitScrolled(this, vertical);
    }

    private void OnEditorCaretPositionChanged(object sender, EventArgs e)
    {
      compareControl.OnUnitCaretMoved(this);
    }

    private void OnEditorActivated(object sender, EventArgs e)
    {
      OnActivated();
    }

    /// <summary>The changed block of this pane at its caret, with the results container it is in.</summary>
    public ComparedBlock GetCurrentBlock(out ResultsContainer container)
    {
      container = null;
      if (editor == null)
        return null;
      int line = editor.CaretPosition.Y;
      foreach (ResultsContainer results in ResultsContainers)
      {
        ComparedBlock block = results.GetChangeAt(line);
        if (block != null)
        {
          container = results;
          return block;
        }
      }
      return null;
    }

    /// <summary>Draws the pane's changed and moved blocks.</summary>
    private void OnHostRender(object sender, RenderEventArgs e)
    {
      if (editor == null || e.Renderer == null || !compareControl.ShowDifferences)
        return;
      bool focused = compareControl.ActiveUnit == this;
      int count = editor.LinesCount;
      double lineHeight = editor.GetLineHeight();
      buttons.Clear();
      foreach (ResultsContainer results in ResultsContainers)
      {
        foreach (ComparedBlock block in results.MoveLinks)
          e.Renderer.DrawMovedBlock(LineToY(block.Scope.StartLine, count, lineHeight), LineToY(block.Scope.EndLine, count, lineHeight));
        foreach (ComparedBlock block in results.Changes)
        {
          int start = LineToY(block.Scope.StartLine, count, lineHeight);
          int end = LineToY(block.Scope.EndLine, count, lineHeight);
          bool active = compareControl.ActiveResult == block.Result;
          e.Renderer.DrawBlock(start, end, block.State, compareControl.IsConflicting(block.Result), focused, true, active);
          if (active && focused && !results.Partner.Editor.ReadOnly)
          {
            // The current change of the active pane gets a button that copies it to the neighbour.
            SyncMode mode = results == leftResults ? SyncMode.ReplaceToLeft : SyncMode.ReplaceToRight;
            Rectangle bounds = new Rectangle(2, start + 2 + buttons.Count * (EditorRendererUtils.ButtonHeight + 2), EditorRendererUtils.ButtonWidth, EditorRendererUtils.ButtonHeight);
            buttons.Add(new KeyValuePair<Rectangle, SyncMode>(bounds, mode));
            e.Renderer.DrawButton(mode, MergeButtonState.Normal, compareControl.IsConflicting(block.Result), bounds.X, bounds.Y);
          }
        }
      }
    }

    /// <summary>A click on a merge button copies the current change to the neighbour it points to.</summary>
    private void OnEditorMouseAction(object sender, TextMouseEventArgs e)
    {
      if (e.Action != TextMouseAction.MouseDown || e.Button != MouseButtons.Left || e.Handled)
        return;
      foreach (KeyValuePair<Rectangle, SyncMode> button in buttons)
      {
        if (!button.Key.Contains(e.X, e.Y))
          continue;
        e.Handled = true;
        TextCompareAction action = button.Value == SyncMode.ReplaceToLeft
          ? (TextCompareAction)new MergeReplaceToLeftAction(compareControl)
          : new MergeReplaceToRightAction(compareControl);
        if (action.Enabled)
          action.Execute();
        return;
      }
    }

    private int LineToY(int line, int count, double lineHeight)
    {
      if (line < count)
        return editor.PosToClient(line, 0).Y;
      return editor.PosToClient(count - 1, 0).Y + (int)Math.Round(lineHeight * (line - count + 1));
    }

    /// <summary>Marks the changed words of the pane's modified blocks on its editor.</summary>
    internal void UpdateMarkers()
    {
      if (editor == null || editor is IStubTextEditor)
        return;
      ITextMarkerCollection markers = editor.Markers;
      if (markers == null)
        return;
      markers.Clear();
      Color color = DefaultColors.TransformToActiveBlockColor(GdiPlusDiffPalette.Instance.GetColor(DiffPaletteColors.Modified));
      ISyntaxEditor syntaxEditor = editor as ISyntaxEditor;
      if (syntaxEditor != null && syntaxEditor.SymbolsPrecisionBackgroundColor.A != 0)
        color = Color.FromArgb(Math.Max(96, (int)syntaxEditor.SymbolsPrecisionBackgroundColor.A), syntaxEditor.SymbolsPrecisionBackgroundColor);
      foreach (ResultsContainer results in ResultsContainers)
      {
        foreach (ComparedBlock block in results.Changes)
        {
          if (block.State != ComparisonState.Modified)
            continue;
          List<LineSpan> spans = results.IsSource ? block.Result.SourceSpans : block.Result.TargetSpans;
          foreach (LineSpan span in spans)
            markers.Add(new TextSpan(span.StartColumn, span.Line, span.EndColumn, span.Line), color);
        }
      }
    }

    internal void Redraw()
    {
      if (editor != null)
        editor.Redraw(false);
    }

    public virtual void Dispose()
    {
      if (disposed)
        return;
      disposed = true;
      RemoveEditorCore();
    }
  }

  /// <summary>An editor for a pane with nothing to show: it holds text in memory and draws nothing.</summary>
  public abstract class StubTextEditorBase : ITextEditorEx, IStubTextEditor, IDisposable
  {
    private readonly List<string> lines = new List<string> { string.Empty };
    private readonly Dictionary<string, object> properties = new Dictionary<string, object>();
    private readonly StubMarkers markers = new StubMarkers();
    private Point caret;
    private bool modified;
    private bool readOnly = true;

    public event KeyEventHandler KeyDown;
    public event KeyEventHandler KeyUp;
    public event TextChangedEventHandler TextChanged;
    public event ScrollChangesEventHandler ScrollChanged;
    public event EventHandler CaretPositionChanged;
    public event EventHandler Activated;
    public event EventHandler KeyPressed;
    public event EventHandler<TextMouseEventArgs> MouseAction;
    public event EventHandler<StringEventArgs> Pasted;
    public event PaintEventHandler TextPainted;

    private sealed class StubMarkers : List<KeyValuePair<TextSpan, Color>>, ITextMarkerCollection
    {
      public void Add(TextSpan span, Color color)
      {
        Add(new KeyValuePair<TextSpan, Color>(span, color));
      }
    }

    public virtual IDocument Document
    {
      get { return null; }
    }

    public virtual Point CaretPosition
    {
      get { return caret; }
      set
      {
        int line = Math.Max(0, Math.Min(value.Y, lines.Count - 1));
        caret = new Point(Math.Max(0, Math.Min(value.X, lines[line].Length)), line);
        EventHandler handler = CaretPositionChanged;
        if (handler != null)
          handler(this, EventArgs.Empty);
      }
    }

    public string CurrentWord
    {
      get { return string.Empty; }
    }

    public bool IsEmpty
    {
      get { return lines.Count == 1 && lines[0].Length == 0; }
    }

    public int LinesCount
    {
      get { return lines.Count; }
    }

    public ITextMarkerCollection Markers
    {
      get { return markers; }
    }

    public virtual bool Modified
    {
      get { return modified; }
      set { modified = value; }
    }

    public virtual bool ReadOnly
    {
      get { return readOnly; }
      set { readOnly = value; }
    }

    public string SelectedText
    {
      get { return string.Empty; }
    }

    public Rectangle Selection
    {
      get { return new Rectangle(caret, Size.Empty); }
      set { CaretPosition = value.Location; }
    }

    public virtual string Text
    {
      get { return string.Join(Environment.NewLine, lines.ToArray()); }
      set { InitializeText(value); }
    }

    public int TextLength
    {
      get { return Text.Length; }
    }

    public object UndoManager
    {
      get { return null; }
    }

    public bool AppendText(string text)
    {
      InitializeText(Text + text);
      return true;
    }

    /// <summary>A stub keeps no undo, so there are no steps to group.</summary>
    public void StartCompoundAction(string name)
    {
    }

    /// <summary>A stub keeps no undo, so there are no steps to group.</summary>
    public void FinishCompoundAction()
    {
    }

    public string GetLine(int lineIndex)
    {
      return lineIndex >= 0 && lineIndex < lines.Count ? lines[lineIndex] : string.Empty;
    }

    public int GetLineLength(int lineIndex)
    {
      return GetLine(lineIndex).Length;
    }

    public void GetScrollInfo(bool vertical, out int minimum, out int maximum, out int position, out int visibleUnits)
    {
      minimum = 0;
      maximum = vertical ? lines.Count : 0;
      position = 0;
      visibleUnits = 1;
    }

    /// <summary>A stub shows nothing, so it has nothing to scroll.</summary>
    public void SetScrollPosition(bool vertical, int position)
    {
    }

    public string GetSpanText(TextSpan span)
    {
      int start = LineColumnToOffset(span.StartLine, span.StartColumn);
      int end = LineColumnToOffset(span.EndLine, span.EndColumn);
      return end > start ? Text.Substring(start, end - start) : string.Empty;
    }

    public int LineColumnToOffset(int line, int column)
    {
      int offset = 0;
      for (int i = 0; i < line && i < lines.Count; i++)
        offset += lines[i].Length + Environment.NewLine.Length;
      return offset + Math.Min(column, GetLineLength(line));
    }

    public Point OffsetToLineColumn(int offset)
    {
      int line = 0;
      while (line < lines.Count - 1 && offset > lines[line].Length)
      {
        offset -= lines[line].Length + Environment.NewLine.Length;
        line++;
      }
      return new Point(Math.Max(0, Math.Min(offset, lines[line].Length)), line);
    }

    /// <summary>The text is kept; a stub shows nothing, so an edit is not allowed while read-only.</summary>
    public bool ReplaceText(Point startPos, Point endPos, string text)
    {
      if (ReadOnly)
        return false;
      string all = Text;
      int start = LineColumnToOffset(startPos.Y, startPos.X);
      int end = LineColumnToOffset(endPos.Y, endPos.X);
      InitializeText(all.Substring(0, start) + text + all.Substring(end));
      modified = true;
      return true;
    }

    public Point PosToClient(int line, int column)
    {
      return new Point(column, line);
    }

    public Point ClientToPos(int x, int y)
    {
      return new Point(x, y);
    }

    public void InitializeText(string text)
    {
      lines.Clear();
      lines.AddRange(StringSplitHelper.GetLines(text ?? string.Empty));
      TextChangedEventHandler handler = TextChanged;
      if (handler != null)
        handler(this, new TextChangedEventArgs(Point.Empty, Point.Empty, Point.Empty));
    }

    public bool LoadFromFile(string fileName)
    {
      if (!System.IO.File.Exists(fileName))
        return false;
      InitializeText(System.IO.File.ReadAllText(fileName));
      return true;
    }

    public object GetProperty(string propertyName)
    {
      object value;
      return properties.TryGetValue(propertyName, out value) ? value : null;
    }

    public void SetProperty(string propertyName, object value)
    {
      properties[propertyName] = value;
    }

    public bool IsPropertySupported(string propertyName)
    {
      return true;
    }

    public virtual void Activate()
    {
      EventHandler handler = Activated;
      if (handler != null)
        handler(this, EventArgs.Empty);
    }

    public double GetLineHeight()
    {
      return 1;
    }

    public virtual Point ClientToScreen(Point point)
    {
      return point;
    }

    public Point ScreenToClient(Point point)
    {
      return point;
    }

    /// <summary>A stub draws nothing, so there is nothing to redraw.</summary>
    public void Redraw(bool immediately)
    {
    }

    /// <summary>A stub draws nothing, so there are no updates to hold back.</summary>
    public void BeginUpdate()
    {
    }

    /// <summary>A stub draws nothing, so there are no updates to hold back.</summary>
    public void EndUpdate()
    {
    }

    /// <summary>A stub holds no resources; a subclass that does releases them here.</summary>
    public virtual void Dispose()
    {
    }
  }

  /// <summary>The editor of a pane whose host gave none.</summary>
  internal sealed class EmptyStubTextEditor : StubTextEditorBase
  {
  }

  /// <summary>The default host of a pane: a plain text editor that fills it.</summary>
  public class PlainComparableHost : UserControl, IComparableHost
  {
    private PlainTextEditor editor;

    public event RenderEventHandler Render;

    public void SetParent(IServiceProvider serviceProvider, Control parentControl)
    {
      if (editor == null)
      {
        editor = new PlainTextEditor();
        editor.Dock = DockStyle.Fill;
        editor.TextPainted += OnTextPainted;
        Controls.Add(editor);
        Dock = DockStyle.Fill;
      }
      if (Parent == parentControl)
        return;
      if (Parent != null)
        Parent.Controls.Remove(this);
      if (parentControl != null)
      {
        parentControl.Controls.Add(this);
        BringToFront();
      }
    }

    public ITextEditorEx GetEditor()
    {
      return editor;
    }

    public PlainTextEditor TextEditor
    {
      get { return editor; }
    }

    private void OnTextPainted(object sender, PaintEventArgs e)
    {
      RenderEventHandler handler = Render;
      if (handler != null)
        handler(this, new RenderEventArgs(new GdiPlusEditorRenderer(editor, e.Graphics)));
    }
  }
}
