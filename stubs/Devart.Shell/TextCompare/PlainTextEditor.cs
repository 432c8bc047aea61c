// Stand-in for the shell framework's text editor control (the editor ServiceManager.TextEditors makes,
// and the one a comparison pane shows by default), written from its callers: a plain owner-drawn
// WinForms editor with line numbers, caret and selection, typing, clipboard, undo and redo, scroll
// bars, coloured spans (Markers), and a TextPainted event raised after the background is painted and
// before the text, where the comparison draws its blocks. There is no syntax colouring, outlining or
// language service: CanParse, CanOutlining and CanGotoDefinition answer false. The editor service
// that makes it (Devart.Shell.Services) and the line hiding it offers (Devart.Shell.TextEditor.Interfaces)
// are here too.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Devart.Shell.Interfaces;
using Devart.Shell.LanguageService;
using Devart.Shell.Studio;
using Devart.Shell.TextEditor.Interfaces;
using Devart.Shell.Utils;

namespace Devart.Shell.TextCompare
{
  /// <summary>Undo and redo of a text editor's edits; a compound action undoes as one step.</summary>
  public class TextUndoManager
  {
    internal sealed class Edit
    {
      public Point Start;
      public string OldText;
      public string NewText;
      public Point CaretBefore;
      public Point CaretAfter;
    }

    private readonly PlainTextEditor editor;
    private readonly List<List<Edit>> undoStack = new List<List<Edit>>();
    private readonly List<List<Edit>> redoStack = new List<List<Edit>>();
    private List<Edit> compound;
    private int compoundDepth;

    internal TextUndoManager(PlainTextEditor editor)
    {
      this.editor = editor;
    }

    public bool CanUndo
    {
      get { return undoStack.Count > 0; }
    }

    public bool CanRedo
    {
      get { return redoStack.Count > 0; }
    }

    internal bool Applying { get; private set; }

    internal void Record(Edit edit)
    {
      if (Applying)
        return;
      redoStack.Clear();
      if (compound != null)
        compound.Add(edit);
      else
        undoStack.Add(new List<Edit> { edit });
    }

    internal void BeginCompound()
    {
      if (compoundDepth++ == 0)
        compound = new List<Edit>();
    }

    internal void EndCompound()
    {
      if (compoundDepth == 0)
        return;
      if (--compoundDepth == 0)
      {
        if (compound.Count > 0)
          undoStack.Add(compound);
        compound = null;
      }
    }

    public void Clear()
    {
      undoStack.Clear();
      redoStack.Clear();
    }

    public bool Undo()
    {
      if (undoStack.Count == 0)
        return false;
      List<Edit> step = undoStack[undoStack.Count - 1];
      undoStack.RemoveAt(undoStack.Count - 1);
      Applying = true;
      try
      {
        for (int i = step.Count - 1; i >= 0; i--)
        {
          Edit edit = step[i];
          editor.ApplyEdit(edit.Start, editor.EndOf(edit.Start, edit.NewText), edit.OldText);
          editor.CaretPosition = edit.CaretBefore;
        }
      }
      finally
      {
        Applying = false;
      }
      redoStack.Add(step);
      return true;
    }

    public bool Redo()
    {
      if (redoStack.Count == 0)
        return false;
      List<Edit> step = redoStack[redoStack.Count - 1];
      redoStack.RemoveAt(redoStack.Count - 1);
      Applying = true;
      try
      {
        foreach (Edit edit in step)
        {
          editor.ApplyEdit(edit.Start, editor.EndOf(edit.Start, edit.OldText), edit.NewText);
          editor.CaretPosition = edit.CaretAfter;
        }
      }
      finally
      {
        Applying = false;
      }
      undoStack.Add(step);
      return true;
    }
  }

  /// <summary>Marker spans in the order added.</summary>
  internal sealed class TextMarkerCollection : ITextMarkerCollection
  {
    private readonly List<KeyValuePair<TextSpan, Color>> items = new List<KeyValuePair<TextSpan, Color>>();
    private readonly Control owner;

    public TextMarkerCollection(Control owner)
    {
      this.owner = owner;
    }

    public int Count
    {
      get { return items.Count; }
    }

    public void Add(TextSpan span, Color color)
    {
      items.Add(new KeyValuePair<TextSpan, Color>(span, color));
      owner.Invalidate();
    }

    public void Clear()
    {
      if (items.Count == 0)
        return;
      items.Clear();
      owner.Invalidate();
    }

    public IEnumerator<KeyValuePair<TextSpan, Color>> GetEnumerator()
    {
      return items.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return items.GetEnumerator();
    }
  }

  public class PlainTextEditor : Control, ISyntaxEditor, ILineHidingEditor, IClipboardUser, IStatusBarUser, ITextSearchProvider, IFilterCommands, ICustomizableTextEditor, IIntellisenseProvider, IDocumentViewControl
  {
    private const int TabSize = 4;
    private const int TextMargin = 4;

    private readonly List<string> lines = new List<string> { string.Empty };
    private readonly VScrollBar vScroll = new VScrollBar();
    private readonly HScrollBar hScroll = new HScrollBar();
    private readonly TextMarkerCollection markers;
    private readonly TextUndoManager undoManager;
    private readonly CommandTargetHelper commands = new CommandTargetHelper();
    private readonly Dictionary<string, object> properties = new Dictionary<string, object>();
    private readonly List<ICommandTarget> commandFilters = new List<ICommandTarget>();
    private Point caret;
    private Point anchor;
    private int topLine;
    private List<int> shownLines;
    private bool settingScrollBars;
    private int leftColumn;
    private float charWidth = 8;
    private int lineHeight = 16;
    private bool modified;
    private bool readOnly;
    private int updateCount;
    private bool mouseSelecting;
    private IDocument document;
    private string searchFilter = string.Empty;
    private ToolTip toolTip;

    public PlainTextEditor()
    {
      SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
      BackColor = SystemColors.Window;
      ForeColor = SystemColors.WindowText;
      Font = new Font(FontFamily.GenericMonospace, 10f);
      Cursor = Cursors.IBeam;
      markers = new TextMarkerCollection(this);
      undoManager = new TextUndoManager(this);
      vScroll.Dock = DockStyle.Right;
      hScroll.Dock = DockStyle.Bottom;
      vScroll.Cursor = Cursors.Default;
      hScroll.Cursor = Cursors.Default;
      vScroll.ValueChanged += delegate { if (!settingScrollBars && topLine != vScroll.Value) { topLine = vScroll.Value; Invalidate(); RaiseScrollChanged(true); } };
      hScroll.ValueChanged += delegate { if (!settingScrollBars && leftColumn != hScroll.Value) { leftColumn = hScroll.Value; Invalidate(); RaiseScrollChanged(false); } };
      Controls.Add(vScroll);
      Controls.Add(hScroll);
      SymbolsPrecisionBackgroundColor = Color.FromArgb(96, 0, 120, 215);
      MeasureFont();
    }

    #region Events

    public new event TextChangedEventHandler TextChanged;
    public event ScrollChangesEventHandler ScrollChanged;
    public event EventHandler CaretPositionChanged;
    public event EventHandler Activated;
    public event EventHandler KeyPressed;
    public event EventHandler<TextMouseEventArgs> MouseAction;
    public event EventHandler<StringEventArgs> Pasted;
    public event PaintEventHandler TextPainted;
    public event EventHandler Changed;

    private void RaiseScrollChanged(bool vertical)
    {
      ScrollChangesEventHandler handler = ScrollChanged;
      if (handler != null)
        handler(this, vertical);
    }

    #endregion

    #region Text model

    /// <summary>The editor's text joins its lines with CRLF, as the document saving it expects.</summary>
    private const string LineBreak = "\r\n";

    public override string Text
    {
      get { return string.Join(LineBreak, lines.ToArray()); }
      // Setting the text is the program's doing, so it is not refused while read-only and, as
      // with a text box, leaves the editor unmodified with nothing to undo.
      set
      {
        ApplyEdit(Point.Empty, EndPosition, value ?? string.Empty);
        undoManager.Clear();
        modified = false;
        SetCaret(Point.Empty, false);
      }
    }

    private Point EndPosition
    {
      get { return new Point(lines[lines.Count - 1].Length, lines.Count - 1); }
    }

    public int TextLength
    {
      get
      {
        int length = 0;
        foreach (string line in lines)
          length += line.Length;
        return length + (lines.Count - 1) * LineBreak.Length;
      }
    }

    public bool IsEmpty
    {
      get { return lines.Count == 1 && lines[0].Length == 0; }
    }

    public int LinesCount
    {
      get { return lines.Count; }
    }

    public string GetLine(int lineIndex)
    {
      return lineIndex >= 0 && lineIndex < lines.Count ? lines[lineIndex] : string.Empty;
    }

    public int GetLineLength(int lineIndex)
    {
      return GetLine(lineIndex).Length;
    }

    private Point Clamp(Point p)
    {
      int line = Math.Max(0, Math.Min(p.Y, lines.Count - 1));
      int column = Math.Max(0, Math.Min(p.X, lines[line].Length));
      return new Point(column, line);
    }

    private static int Compare(Point a, Point b)
    {
      return a.Y != b.Y ? a.Y.CompareTo(b.Y) : a.X.CompareTo(b.X);
    }

    private string GetRangeText(Point start, Point end)
    {
      start = Clamp(start);
      end = Clamp(end);
      if (Compare(start, end) > 0)
      {
        Point t = start;
        start = end;
        end = t;
      }
      if (start.Y == end.Y)
        return lines[start.Y].Substring(start.X, end.X - start.X);
      StringBuilder builder = new StringBuilder();
      builder.Append(lines[start.Y].Substring(start.X));
      for (int i = start.Y + 1; i < end.Y; i++)
        builder.Append(LineBreak).Append(lines[i]);
      builder.Append(LineBreak).Append(lines[end.Y].Substring(0, end.X));
      return builder.ToString();
    }

    public string GetSpanText(TextSpan span)
    {
      return GetRangeText(new Point(span.StartColumn, span.StartLine), new Point(span.EndColumn, span.EndLine));
    }

    /// <summary>Where text inserted at start ends.</summary>
    internal Point EndOf(Point start, string text)
    {
      string[] parts = StringSplitHelper.GetLines(text);
      if (parts.Length == 1)
        return new Point(start.X + parts[0].Length, start.Y);
      return new Point(parts[parts.Length - 1].Length, start.Y + parts.Length - 1);
    }

    /// <summary>Replaces the text from start to end, records it for undo and reports the change.</summary>
    internal Point ApplyEdit(Point start, Point end, string text)
    {
      start = Clamp(start);
      end = Clamp(end);
      if (Compare(start, end) > 0)
      {
        Point t = start;
        start = end;
        end = t;
      }
      string oldText = GetRangeText(start, end);
      string head = lines[start.Y].Substring(0, start.X);
      string tail = lines[end.Y].Substring(end.X);
      string[] parts = StringSplitHelper.GetLines(text);
      lines.RemoveRange(start.Y, end.Y - start.Y + 1);
      List<string> inserted = new List<string>(parts);
      inserted[0] = head + inserted[0];
      inserted[inserted.Count - 1] = inserted[inserted.Count - 1] + tail;
      lines.InsertRange(start.Y, inserted);
      Point newEnd = new Point(inserted[inserted.Count - 1].Length - tail.Length, start.Y + inserted.Count - 1);
      Point caretBefore = caret;
      shownLines = null;
      undoManager.Record(new TextUndoManager.Edit { Start = start, OldText = oldText, NewText = text, CaretBefore = caretBefore, CaretAfter = newEnd });
      modified = true;
      // The caret and the selection's other end stay inside the text (an edit elsewhere may shorten it).
      caret = Clamp(caret);
      anchor = Clamp(anchor);
      UpdateScrollBars();
      Invalidate();
      TextChangedEventHandler handler = TextChanged;
      if (handler != null)
        handler(this, new TextChangedEventArgs(start, end, newEnd));
      EventHandler changed = Changed;
      if (changed != null)
        changed(this, EventArgs.Empty);
      return newEnd;
    }

    public bool ReplaceText(Point startPos, Point endPos, string text)
    {
      if (readOnly)
        return false;
      Point end = ApplyEdit(startPos, endPos, text ?? string.Empty);
      SetCaret(end, false);
      return true;
    }

    public bool AppendText(string text)
    {
      return ReplaceText(EndPosition, EndPosition, text);
    }

    /// <summary>Takes the text as the editor's content: not modified, nothing to undo.</summary>
    public void InitializeText(string text)
    {
      lines.Clear();
      lines.AddRange(StringSplitHelper.GetLines(text ?? string.Empty));
      shownLines = null;
      undoManager.Clear();
      modified = false;
      caret = anchor = Point.Empty;
      topLine = leftColumn = 0;
      UpdateScrollBars();
      Invalidate();
      TextChangedEventHandler handler = TextChanged;
      if (handler != null)
        handler(this, new TextChangedEventArgs(Point.Empty, Point.Empty, EndPosition));
    }

    public bool LoadFromFile(string fileName)
    {
      if (!File.Exists(fileName))
        return false;
      string text;
      using (StreamReader reader = new StreamReader(fileName, Encoding.UTF8, true))
        text = reader.ReadToEnd();
      InitializeText(text);
      return true;
    }

    public int LineColumnToOffset(int line, int column)
    {
      Point p = Clamp(new Point(column, line));
      int offset = 0;
      for (int i = 0; i < p.Y; i++)
        offset += lines[i].Length + LineBreak.Length;
      return offset + p.X;
    }

    public Point OffsetToLineColumn(int offset)
    {
      int line = 0;
      while (line < lines.Count - 1 && offset > lines[line].Length)
      {
        offset -= lines[line].Length + LineBreak.Length;
        line++;
      }
      return Clamp(new Point(Math.Max(0, offset), line));
    }

    public bool Modified
    {
      get { return modified; }
      set { modified = value; }
    }

    public bool ReadOnly
    {
      get { return readOnly; }
      set { readOnly = value; }
    }

    public object UndoManager
    {
      get { return undoManager; }
    }

    public void StartCompoundAction(string name)
    {
      undoManager.BeginCompound();
    }

    public void FinishCompoundAction()
    {
      undoManager.EndCompound();
    }

    public ITextMarkerCollection Markers
    {
      get { return markers; }
    }

    #endregion

    #region Caret and selection

    public Point CaretPosition
    {
      get { return caret; }
      set { SetCaret(value, false); }
    }

    private void SetCaret(Point position, bool extend)
    {
      position = Clamp(position);
      bool moved = position != caret;
      caret = position;
      if (!extend)
        anchor = caret;
      EnsureCaretVisible();
      Invalidate();
      if (moved)
      {
        EventHandler handler = CaretPositionChanged;
        if (handler != null)
          handler(this, EventArgs.Empty);
      }
    }

    public Rectangle Selection
    {
      get
      {
        Point start = Compare(anchor, caret) <= 0 ? anchor : caret;
        Point end = Compare(anchor, caret) <= 0 ? caret : anchor;
        return Rectangle.FromLTRB(start.X, start.Y, end.X, end.Y);
      }
      set
      {
        anchor = Clamp(new Point(value.Left, value.Top));
        SetCaret(new Point(value.Right, value.Bottom), true);
      }
    }

    private bool HasSelection
    {
      get { return anchor != caret; }
    }

    public string SelectedText
    {
      get { return HasSelection ? GetRangeText(anchor, caret) : string.Empty; }
    }

    public string CurrentWord
    {
      get
      {
        string line = lines[caret.Y];
        int start = caret.X, end = caret.X;
        while (start > 0 && IsWordChar(line[start - 1]))
          start--;
        while (end < line.Length && IsWordChar(line[end]))
          end++;
        return line.Substring(start, end - start);
      }
    }

    private static bool IsWordChar(char c)
    {
      return char.IsLetterOrDigit(c) || c == '_';
    }

    private void DeleteSelection()
    {
      if (HasSelection)
        ReplaceText(anchor, caret, string.Empty);
    }

    private void InsertAtCaret(string text)
    {
      if (readOnly)
        return;
      if (HasSelection)
        ReplaceText(anchor, caret, text);
      else
        ReplaceText(caret, caret, text);
    }

    #endregion

    #region Layout and scrolling

    private void MeasureFont()
    {
      using (Graphics g = CreateGraphics())
      {
        SizeF size = g.MeasureString(new string('M', 40), Font, PointF.Empty, StringFormat.GenericTypographic);
        charWidth = Math.Max(1f, size.Width / 40f);
        lineHeight = Math.Max(1, (int)Math.Ceiling(Font.GetHeight(g)) + 1);
      }
      UpdateScrollBars();
    }

    protected override void OnFontChanged(EventArgs e)
    {
      base.OnFontChanged(e);
      if (markers != null)
        MeasureFont();
    }

    private int GutterWidth
    {
      get { return (int)Math.Ceiling(Math.Max(3, lines.Count.ToString().Length + 1) * charWidth) + TextMargin; }
    }

    private Rectangle TextArea
    {
      get
      {
        Rectangle client = ClientRectangle;
        return new Rectangle(0, 0, Math.Max(0, client.Width - (vScroll.Visible ? vScroll.Width : 0)), Math.Max(0, client.Height - (hScroll.Visible ? hScroll.Height : 0)));
      }
    }

    private int VisibleLines
    {
      get { return Math.Max(1, TextArea.Height / lineHeight); }
    }

    private int VisibleColumns
    {
      get { return Math.Max(1, (int)((TextArea.Width - GutterWidth - TextMargin) / charWidth)); }
    }

    private int MaxVisualWidth()
    {
      int max = 0;
      foreach (string line in lines)
        max = Math.Max(max, VisualColumn(line, line.Length));
      return max;
    }

    private void UpdateScrollBars()
    {
      if (updateCount > 0)
        return;
      settingScrollBars = true;
      try
      {
        SetScrollBars();
      }
      finally
      {
        settingScrollBars = false;
      }
    }

    /// <summary>The scroll bars follow the text's size and the scroll positions (which they do not change).</summary>
    private void SetScrollBars()
    {
      int visible = VisibleLines;
      vScroll.Minimum = 0;
      vScroll.LargeChange = visible;
      vScroll.SmallChange = 1;
      vScroll.Maximum = Math.Max(0, DisplayCount - 1 + visible - 1);
      topLine = Math.Max(0, Math.Min(topLine, Math.Max(0, DisplayCount - 1)));
      if (vScroll.Value != topLine)
        vScroll.Value = Math.Min(topLine, vScroll.Maximum);
      int columns = VisibleColumns;
      int width = MaxVisualWidth();
      hScroll.Minimum = 0;
      hScroll.LargeChange = columns;
      hScroll.SmallChange = 1;
      // The widest line's end can be brought to the right edge.
      hScroll.Maximum = Math.Max(0, width);
      hScroll.Enabled = width > columns;
      leftColumn = Math.Max(0, Math.Min(leftColumn, Math.Max(0, width - columns + 1)));
      if (hScroll.Value != leftColumn)
        hScroll.Value = Math.Min(leftColumn, hScroll.Maximum);
    }

    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);
      if (markers != null)
        UpdateScrollBars();
    }

    private void EnsureCaretVisible()
    {
      int visible = VisibleLines;
      int caretRow = DisplayIndex(caret.Y);
      if (caretRow < topLine)
        SetScrollPosition(true, caretRow);
      else if (caretRow >= topLine + visible)
        SetScrollPosition(true, caretRow - visible + 1);
      int column = VisualColumn(lines[caret.Y], caret.X);
      int columns = VisibleColumns;
      if (column < leftColumn)
        SetScrollPosition(false, column);
      else if (column >= leftColumn + columns)
        SetScrollPosition(false, column - columns + 1);
    }

    public void GetScrollInfo(bool vertical, out int minimum, out int maximum, out int position, out int visibleUnits)
    {
      minimum = 0;
      if (vertical)
      {
        visibleUnits = VisibleLines;
        maximum = DisplayCount - 1 + visibleUnits;
        position = topLine;
      }
      else
      {
        visibleUnits = VisibleColumns;
        maximum = MaxVisualWidth() + visibleUnits;
        position = leftColumn;
      }
    }

    public void SetScrollPosition(bool vertical, int position)
    {
      if (vertical)
      {
        position = Math.Max(0, Math.Min(position, Math.Max(0, DisplayCount - 1)));
        if (position == topLine)
          return;
        topLine = position;
        SetBarValue(vScroll, position);
      }
      else
      {
        position = Math.Max(0, position);
        if (position == leftColumn)
          return;
        leftColumn = position;
        SetBarValue(hScroll, position);
      }
      Invalidate();
      RaiseScrollChanged(vertical);
    }

    private void SetBarValue(ScrollBar bar, int position)
    {
      settingScrollBars = true;
      try
      {
        if (bar.Maximum < position)
          bar.Maximum = position;
        bar.Value = position;
      }
      finally
      {
        settingScrollBars = false;
      }
    }

    private static int VisualColumn(string line, int column)
    {
      int visual = 0;
      for (int i = 0; i < column && i < line.Length; i++)
        visual = line[i] == '\t' ? (visual / TabSize + 1) * TabSize : visual + 1;
      return visual;
    }

    private static int ColumnFromVisual(string line, int visualTarget)
    {
      int visual = 0;
      for (int i = 0; i < line.Length; i++)
      {
        int next = line[i] == '\t' ? (visual / TabSize + 1) * TabSize : visual + 1;
        if (visualTarget < (visual + next + 1) / 2)
          return i;
        visual = next;
      }
      return line.Length;
    }

    private static string ExpandTabs(string line)
    {
      if (line.IndexOf('\t') < 0)
        return line;
      StringBuilder builder = new StringBuilder();
      foreach (char c in line)
      {
        if (c == '\t')
          builder.Append(' ', TabSize - builder.Length % TabSize);
        else
          builder.Append(c);
      }
      return builder.ToString();
    }

    public Point PosToClient(int line, int column)
    {
      string text = GetLine(line);
      int x = GutterWidth + TextMargin + (int)((VisualColumn(text, column) - leftColumn) * charWidth);
      int y = (DisplayIndex(line) - topLine) * lineHeight;
      return new Point(x, y);
    }

    public Point ClientToPos(int x, int y)
    {
      int row = topLine + (int)Math.Floor((double)y / lineHeight);
      int line = DocumentLine(Math.Max(0, Math.Min(row, DisplayCount - 1)));
      int visual = (int)Math.Round((x - GutterWidth - TextMargin) / charWidth) + leftColumn;
      return new Point(ColumnFromVisual(lines[line], Math.Max(0, visual)), line);
    }

    public double GetLineHeight()
    {
      return lineHeight;
    }

    public Point ClientToScreen(Point point)
    {
      return PointToScreen(point);
    }

    public Point ScreenToClient(Point point)
    {
      return PointToClient(point);
    }

    public void Redraw(bool immediately)
    {
      Invalidate(true);
      if (immediately)
        Update();
    }

    public void BeginUpdate()
    {
      updateCount++;
    }

    public void EndUpdate()
    {
      if (updateCount > 0 && --updateCount == 0)
      {
        UpdateScrollBars();
        Invalidate();
      }
    }

    #endregion

    #region Hidden lines

    /// <summary>The number of lines shown (all, unless some are hidden).</summary>
    private int DisplayCount
    {
      get { return shownLines != null ? shownLines.Count : lines.Count; }
    }

    private int DocumentLine(int row)
    {
      if (shownLines == null)
        return row;
      return shownLines.Count == 0 ? 0 : shownLines[Math.Max(0, Math.Min(row, shownLines.Count - 1))];
    }

    private int RowLine(int row)
    {
      return DocumentLine(Math.Max(0, Math.Min(row, DisplayCount - 1)));
    }

    /// <summary>The row of a line; a hidden line gives the row of the next shown one.</summary>
    private int DisplayIndex(int line)
    {
      if (shownLines == null)
        return line;
      int index = shownLines.BinarySearch(line);
      return index >= 0 ? index : Math.Min(~index, Math.Max(0, shownLines.Count - 1));
    }

    private bool IsLineShown(int line)
    {
      return shownLines == null || shownLines.BinarySearch(line) >= 0;
    }

    /// <summary>
    /// Hides the lines of the ranges (end excluded) until the text changes or this is called
    /// again; null or no ranges show all lines.
    /// </summary>
    public void SetHiddenLines(IList<BlockScope> ranges)
    {
      int firstLine = DocumentLine(topLine);
      if (ranges == null || ranges.Count == 0)
        shownLines = null;
      else
      {
        bool[] hidden = new bool[lines.Count];
        foreach (BlockScope range in ranges)
          for (int i = Math.Max(0, range.StartLine); i < Math.Min(lines.Count, range.EndLine); i++)
            hidden[i] = true;
        shownLines = new List<int>();
        for (int i = 0; i < lines.Count; i++)
          if (!hidden[i])
            shownLines.Add(i);
        if (shownLines.Count == 0)
          shownLines.Add(0);
      }
      if (!IsLineShown(caret.Y))
        caret = anchor = new Point(0, DocumentLine(DisplayIndex(caret.Y)));
      topLine = DisplayIndex(firstLine);
      UpdateScrollBars();
      Invalidate();
      RaiseScrollChanged(true);
    }

    public bool HasHiddenLines
    {
      get { return shownLines != null; }
    }

    #endregion

    #region Painting

    protected override void OnPaint(PaintEventArgs e)
    {
      if (updateCount > 0)
        return;
      Graphics g = e.Graphics;
      Rectangle area = TextArea;
      g.SetClip(area);
      using (Brush back = new SolidBrush(BackColor))
        g.FillRectangle(back, area);

      try
      {
        PaintEventHandler painted = TextPainted;
        if (painted != null)
          painted(this, new PaintEventArgs(g, area));
      }
      catch (Exception ex)
      {
        Devart.Shell.Compare.Tracer.WriteException(ex);
      }

      int gutter = GutterWidth;
      int lastRow = Math.Min(DisplayCount - 1, topLine + VisibleLines);
      int last = DocumentLine(lastRow);
      foreach (KeyValuePair<TextSpan, Color> marker in markers)
        PaintSpan(g, marker.Key.StartLine, marker.Key.StartColumn, marker.Key.EndLine, marker.Key.EndColumn, marker.Value, last);

      if (HasSelection)
      {
        Rectangle selection = Selection;
        PaintSpan(g, selection.Top, selection.Left, selection.Bottom, selection.Right, Focused ? SystemColors.Highlight : SystemColors.ControlDark, last, 110);
      }

      using (Brush text = new SolidBrush(ForeColor))
      using (Brush number = new SolidBrush(SystemColors.GrayText))
      {
        for (int row = topLine; row <= lastRow; row++)
        {
          int line = DocumentLine(row);
          int y = (row - topLine) * lineHeight;
          if (row + 1 < DisplayCount && DocumentLine(row + 1) != line + 1 || row == lastRow && line < lines.Count - 1 && DisplayCount - 1 == row)
          {
            // Hidden lines follow: a dashed line under this one.
            using (Pen fold = new Pen(SystemColors.GrayText) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dash })
              g.DrawLine(fold, gutter, y + lineHeight - 1, area.Right, y + lineHeight - 1);
          }
          g.SetClip(Rectangle.FromLTRB(gutter, area.Top, area.Right, area.Bottom));
          string visible = ExpandTabs(lines[line]);
          if (visible.Length > leftColumn)
            g.DrawString(visible.Substring(leftColumn), Font, text, gutter + TextMargin, y, StringFormat.GenericTypographic);
          g.SetClip(area);
          g.DrawString((line + 1).ToString(), Font, number, new RectangleF(0, y, gutter - TextMargin, lineHeight), new StringFormat(StringFormat.GenericTypographic) { Alignment = StringAlignment.Far });
        }
      }
      using (Pen separator = new Pen(SystemColors.ControlLight))
        g.DrawLine(separator, gutter - 1, area.Top, gutter - 1, area.Bottom);

      if (Focused && IsLineShown(caret.Y) && DisplayIndex(caret.Y) >= topLine && caret.Y <= last)
      {
        Point p = PosToClient(caret.Y, caret.X);
        if (p.X >= gutter)
        {
          using (Pen pen = new Pen(ForeColor, 2))
            g.DrawLine(pen, p.X, p.Y + 1, p.X, p.Y + lineHeight - 1);
        }
      }
      g.ResetClip();
      if (vScroll.Visible && hScroll.Visible)
        g.FillRectangle(SystemBrushes.Control, vScroll.Left, hScroll.Top, vScroll.Width, hScroll.Height);
    }

    private void PaintSpan(Graphics g, int startLine, int startColumn, int endLine, int endColumn, Color color, int last, int alpha = -1)
    {
      if (alpha >= 0)
        color = Color.FromArgb(alpha, color);
      using (Brush brush = new SolidBrush(color))
      {
        for (int line = Math.Max(startLine, DocumentLine(topLine)); line <= Math.Min(endLine, last); line++)
        {
          if (!IsLineShown(line))
            continue;
          int from = line == startLine ? startColumn : 0;
          int to = line == endLine ? endColumn : GetLineLength(line) + 1;
          Point a = PosToClient(line, from);
          Point b = PosToClient(line, Math.Min(to, GetLineLength(line)));
          int right = to > GetLineLength(line) ? b.X + (int)charWidth : b.X;
          if (right > a.X)
            g.FillRectangle(brush, Math.Max(a.X, GutterWidth), a.Y, right - Math.Max(a.X, GutterWidth), lineHeight);
        }
      }
    }

    #endregion

    #region Input

    protected override bool IsInputKey(Keys keyData)
    {
      switch (keyData & Keys.KeyCode)
      {
        case Keys.Left:
        case Keys.Right:
        case Keys.Up:
        case Keys.Down:
        case Keys.Tab:
        case Keys.Home:
        case Keys.End:
        case Keys.PageUp:
        case Keys.PageDown:
        case Keys.Enter:
          return true;
      }
      return base.IsInputKey(keyData);
    }

    protected override bool IsInputChar(char charCode)
    {
      return true;
    }

    protected override void OnGotFocus(EventArgs e)
    {
      base.OnGotFocus(e);
      Invalidate();
      EventHandler handler = Activated;
      if (handler != null)
        handler(this, EventArgs.Empty);
    }

    protected override void OnLostFocus(EventArgs e)
    {
      base.OnLostFocus(e);
      Invalidate();
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
      base.OnKeyDown(e);
      if (e.Handled)
        return;
      bool shift = e.Shift;
      bool ctrl = e.Control;
      Point p = caret;
      switch (e.KeyCode)
      {
        case Keys.Left:
          if (HasSelection && !shift)
            p = new Point(Selection.Left, Selection.Top);
          else if (p.X > 0)
            p.X--;
          else if (p.Y > 0)
            p = new Point(GetLineLength(p.Y - 1), p.Y - 1);
          SetCaret(p, shift);
          break;
        case Keys.Right:
          if (HasSelection && !shift)
            p = new Point(Selection.Right, Selection.Bottom);
          else if (p.X < GetLineLength(p.Y))
            p.X++;
          else if (p.Y < lines.Count - 1)
            p = new Point(0, p.Y + 1);
          SetCaret(p, shift);
          break;
        case Keys.Up:
          SetCaret(new Point(p.X, RowLine(DisplayIndex(p.Y) - 1)), shift);
          break;
        case Keys.Down:
          SetCaret(new Point(p.X, RowLine(DisplayIndex(p.Y) + 1)), shift);
          break;
        case Keys.PageUp:
          SetCaret(new Point(p.X, RowLine(DisplayIndex(p.Y) - VisibleLines)), shift);
          break;
        case Keys.PageDown:
          SetCaret(new Point(p.X, RowLine(DisplayIndex(p.Y) + VisibleLines)), shift);
          break;
        case Keys.Home:
          SetCaret(ctrl ? Point.Empty : new Point(0, p.Y), shift);
          break;
        case Keys.End:
          SetCaret(ctrl ? EndPosition : new Point(GetLineLength(p.Y), p.Y), shift);
          break;
        case Keys.Back:
          if (HasSelection)
            DeleteSelection();
          else if (!readOnly && Compare(caret, Point.Empty) > 0)
          {
            Point before = p.X > 0 ? new Point(p.X - 1, p.Y) : new Point(GetLineLength(p.Y - 1), p.Y - 1);
            ReplaceText(before, caret, string.Empty);
          }
          break;
        case Keys.Delete:
          if (HasSelection)
            DeleteSelection();
          else if (!readOnly && Compare(caret, EndPosition) < 0)
          {
            Point after = p.X < GetLineLength(p.Y) ? new Point(p.X + 1, p.Y) : new Point(0, p.Y + 1);
            ReplaceText(caret, after, string.Empty);
          }
          break;
        case Keys.Enter:
          InsertAtCaret(Environment.NewLine);
          break;
        case Keys.Tab:
          InsertAtCaret("\t");
          break;
        case Keys.A:
          if (ctrl)
          {
            anchor = Point.Empty;
            SetCaret(EndPosition, true);
          }
          break;
        case Keys.C:
          if (ctrl)
            Copy();
          break;
        case Keys.X:
          if (ctrl)
            Cut();
          break;
        case Keys.V:
          if (ctrl)
            Paste();
          break;
        case Keys.Z:
          if (ctrl)
            undoManager.Undo();
          break;
        case Keys.Y:
          if (ctrl)
            undoManager.Redo();
          break;
        default:
          return;
      }
      e.Handled = true;
    }

    protected override void OnKeyPress(KeyPressEventArgs e)
    {
      base.OnKeyPress(e);
      if (e.Handled || char.IsControl(e.KeyChar))
        return;
      InsertAtCaret(e.KeyChar.ToString());
      e.Handled = true;
      EventHandler handler = KeyPressed;
      if (handler != null)
        handler(this, EventArgs.Empty);
    }

    private bool RaiseMouseAction(TextMouseAction action, MouseEventArgs e)
    {
      EventHandler<TextMouseEventArgs> handler = MouseAction;
      if (handler == null)
        return false;
      TextMouseEventArgs args = new TextMouseEventArgs(action, e.Button, false, e.X, e.Y);
      handler(this, args);
      return args.Handled;
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);
      Focus();
      if (RaiseMouseAction(TextMouseAction.MouseDown, e))
        return;
      if (e.Button == MouseButtons.Left && TextArea.Contains(e.Location))
      {
        SetCaret(ClientToPos(e.X, e.Y), (ModifierKeys & Keys.Shift) != 0);
        mouseSelecting = true;
      }
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove(e);
      RaiseMouseAction(TextMouseAction.MouseMove, e);
      if (mouseSelecting)
        SetCaret(ClientToPos(e.X, e.Y), true);
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
      base.OnMouseUp(e);
      mouseSelecting = false;
      CommandBarService bars = ServiceManager.CommandBars as CommandBarService;
      if (!RaiseMouseAction(TextMouseAction.MouseUp, e) && e.Button == MouseButtons.Right && bars != null)
        bars.ShowContextMenu(ContextMenuManager.Identifiers.EditorContextMenu, this, e.Location);
    }

    protected override void OnMouseDoubleClick(MouseEventArgs e)
    {
      base.OnMouseDoubleClick(e);
      if (RaiseMouseAction(TextMouseAction.DoubleClick, e))
        return;
      string line = lines[caret.Y];
      int start = caret.X, end = caret.X;
      while (start > 0 && IsWordChar(line[start - 1]))
        start--;
      while (end < line.Length && IsWordChar(line[end]))
        end++;
      anchor = new Point(start, caret.Y);
      SetCaret(new Point(end, caret.Y), true);
    }

    protected override void OnMouseWheel(MouseEventArgs e)
    {
      base.OnMouseWheel(e);
      SetScrollPosition(true, topLine - Math.Sign(e.Delta) * 3);
    }

    #endregion

    #region IClipboardUser

    public bool CanCopy
    {
      get { return HasSelection; }
    }

    public bool CanCut
    {
      get { return HasSelection && !readOnly; }
    }

    public bool CanPaste
    {
      get { return !readOnly && Clipboard.ContainsText(); }
    }

    public void Copy()
    {
      if (HasSelection)
        Clipboard.SetText(SelectedText);
    }

    public void Cut()
    {
      if (CanCut)
      {
        Copy();
        DeleteSelection();
      }
    }

    public void Paste()
    {
      if (readOnly || !Clipboard.ContainsText())
        return;
      StringEventArgs args = new StringEventArgs(Clipboard.GetText());
      EventHandler<StringEventArgs> handler = Pasted;
      if (handler != null)
        handler(this, args);
      InsertAtCaret(args.Value);
    }

    #endregion

    #region ISyntaxEditor

    public IDocument Document
    {
      get { return document; }
      set { document = value; }
    }

    public void Activate()
    {
      Focus();
    }

    /// <summary>A plain editor: no language service parses the text.</summary>
    public bool CanParse
    {
      get { return false; }
    }

    /// <summary>A plain editor has no outlining regions.</summary>
    public bool CanOutlining
    {
      get { return false; }
    }

    public bool CanGotoDefinition()
    {
      return false;
    }

    /// <summary>Without a language service there is no definition to go to; the caret stays.</summary>
    public void GotoDefinition()
    {
      Devart.Shell.Compare.Tracer.WriteLine("GotoDefinition: the plain editor has no language service.");
    }

    /// <summary>Without outlining regions nothing collapses (CanOutlining is false).</summary>
    public void ToggleOutlining(bool currentBlockOnly)
    {
      Devart.Shell.Compare.Tracer.WriteLine("ToggleOutlining: the plain editor has no outlining regions.");
    }

    public int SyntaxHighlightMaxSize { get; set; }
    public int AdvancedTextEditorFeaturesMaxSize { get; set; }
    public LanguageTypes LanguageType { get; set; }
    public Color SymbolsPrecisionBackgroundColor { get; set; }
    public ISource Source { get; set; }

    public Control DragDropTarget
    {
      get { return this; }
    }

    private string LineCommentPrefix
    {
      get
      {
        LanguageTypes type = LanguageType;
        if (type == LanguageTypes.Basic || type == LanguageTypes.BasicScript || type == LanguageTypes.Vbscript)
          return "'";
        if (type == LanguageTypes.Python || type == LanguageTypes.Ruby)
          return "#";
        if (type == LanguageTypes.Sql || type == LanguageTypes.Tsql || type == LanguageTypes.Lua)
          return "--";
        return "//";
      }
    }

    /// <summary>Puts the language's line comment before each selected line (or the caret's line).</summary>
    public void CommentCode()
    {
      if (readOnly)
        return;
      Rectangle selection = Selection;
      string prefix = LineCommentPrefix;
      StartCompoundAction("Comment");
      try
      {
        for (int line = selection.Top; line <= selection.Bottom; line++)
          ApplyEdit(new Point(0, line), new Point(0, line), prefix);
      }
      finally
      {
        FinishCompoundAction();
      }
    }

    /// <summary>Removes the language's line comment from the start of each selected line that has one.</summary>
    public void UncommentCode()
    {
      if (readOnly)
        return;
      Rectangle selection = Selection;
      string prefix = LineCommentPrefix;
      StartCompoundAction("Uncomment");
      try
      {
        for (int line = selection.Top; line <= selection.Bottom; line++)
        {
          string text = lines[line];
          int indent = text.Length - text.TrimStart().Length;
          if (text.Substring(indent).StartsWith(prefix, StringComparison.Ordinal))
            ApplyEdit(new Point(indent, line), new Point(indent + prefix.Length, line), string.Empty);
        }
      }
      finally
      {
        FinishCompoundAction();
      }
    }

    public void InsertCodeSnippet(object codeSnippet)
    {
      if (codeSnippet != null)
        InsertAtCaret(codeSnippet.ToString());
    }

    #endregion

    #region IIntellisenseProvider (words of the text)

    /// <summary>Completes the word before the caret with the first longer word of the text that starts with it.</summary>
    public void CompleteWord()
    {
      string line = lines[caret.Y];
      int start = caret.X;
      while (start > 0 && IsWordChar(line[start - 1]))
        start--;
      string prefix = line.Substring(start, caret.X - start);
      if (prefix.Length == 0)
        return;
      foreach (string word in Words())
      {
        if (word.Length > prefix.Length && word.StartsWith(prefix, StringComparison.Ordinal))
        {
          InsertAtCaret(word.Substring(prefix.Length));
          return;
        }
      }
    }

    private IEnumerable<string> Words()
    {
      HashSet<string> seen = new HashSet<string>();
      foreach (string line in lines)
      {
        int i = 0;
        while (i < line.Length)
        {
          if (!IsWordChar(line[i]))
          {
            i++;
            continue;
          }
          int start = i;
          while (i < line.Length && IsWordChar(line[i]))
            i++;
          string word = line.Substring(start, i - start);
          if (seen.Add(word))
            yield return word;
        }
      }
    }

    /// <summary>Shows the words of the text that start like the word at the caret.</summary>
    public void MemberList()
    {
      string current = CurrentWord;
      List<string> found = new List<string>();
      foreach (string word in Words())
        if (word.StartsWith(current, StringComparison.Ordinal) && found.Count < 20)
          found.Add(word);
      ShowTip(string.Join(Environment.NewLine, found.ToArray()));
    }

    /// <summary>Shows the caret's line, as there are no parameter lists to show.</summary>
    public void ParameterInfo()
    {
      ShowTip(lines[caret.Y].Trim());
    }

    /// <summary>Shows the word at the caret and how often it occurs.</summary>
    public void QuickInfo()
    {
      string word = CurrentWord;
      int count = 0;
      foreach (string line in lines)
        for (int i = line.IndexOf(word, StringComparison.Ordinal); word.Length > 0 && i >= 0; i = line.IndexOf(word, i + word.Length, StringComparison.Ordinal))
          count++;
      ShowTip(string.Format("{0} ({1})", word, count));
    }

    private void ShowTip(string text)
    {
      if (toolTip == null)
        toolTip = new ToolTip();
      Point p = PosToClient(caret.Y, caret.X);
      toolTip.Show(text, this, p.X, p.Y + lineHeight, 3000);
    }

    #endregion

    #region IPropertyProvider

    public object GetProperty(string propertyName)
    {
      object value;
      return properties.TryGetValue(propertyName, out value) ? value : null;
    }

    public void SetProperty(string propertyName, object value)
    {
      properties[propertyName] = value;
      Invalidate();
    }

    public bool IsPropertySupported(string propertyName)
    {
      return true;
    }

    #endregion

    #region ICommandTarget, IFilterCommands

    public string ShortcutContext
    {
      get { return string.Empty; }
    }

    public void RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler invoke, CommandHandler update)
    {
      commands.RegisterCommandHandlers(commandName, commandGroup, invoke, update);
    }

    /// <summary>The filters first (the last added first), then the editor's own handlers.</summary>
    public CommandStatus InvokeCommand(ICommand command, object arguments)
    {
      for (int i = commandFilters.Count - 1; i >= 0; i--)
      {
        CommandStatus status = commandFilters[i].InvokeCommand(command, arguments);
        if (status != CommandStatus.NotSupported && status != CommandStatus.Unknown)
          return status;
      }
      return commands.InvokeCommand(command, arguments);
    }

    public CommandStatus UpdateCommand(ICommand command, object arguments)
    {
      for (int i = commandFilters.Count - 1; i >= 0; i--)
      {
        CommandStatus status = commandFilters[i].UpdateCommand(command, arguments);
        if (status != CommandStatus.NotSupported && status != CommandStatus.Unknown)
          return status;
      }
      return commands.UpdateCommand(command, arguments);
    }

    public void AddCommandsFilter(ICommandTarget target)
    {
      if (target != null && !commandFilters.Contains(target))
        commandFilters.Add(target);
    }

    public void RemoveCommandsFilter(ICommandTarget target)
    {
      commandFilters.Remove(target);
    }

    #endregion

    #region IStatusBarUser

    public bool UseStatusBar { get; set; }

    /// <summary>Puts the caret's line and column on the shell's status bar.</summary>
    public void SetInfo()
    {
      IStatusBarService statusBar = ServiceManager.StatusBar;
      if (statusBar != null && UseStatusBar)
        statusBar.SetText(string.Format("Ln {0}  Col {1}", caret.Y + 1, caret.X + 1));
    }

    #endregion

    #region ITextSearchProvider

    /// <summary>The number of lines that hold the search filter (all lines without one).</summary>
    public int ItemCount
    {
      get
      {
        if (string.IsNullOrEmpty(searchFilter))
          return lines.Count;
        int count = 0;
        foreach (string line in lines)
          if (line.IndexOf(searchFilter, StringComparison.OrdinalIgnoreCase) >= 0)
            count++;
        return count;
      }
    }

    public ITextSearchProvider NextTarget
    {
      get { return null; }
    }

    public ITextSearchProvider SearchTarget
    {
      get { return this; }
    }

    public void SetSearchFilter(string filter)
    {
      searchFilter = filter ?? string.Empty;
    }

    #endregion

    #region ICustomizableTextEditor

    public SymbolColorizerDelegate Colorizer { get; set; }

    #endregion

    #region IDocumentViewControl

    /// <summary>The editor keeps no view state to store with the layout.</summary>
    public bool HasDataToSerialize
    {
      get { return false; }
    }

    /// <summary>Skips the element the writer made (there is no view state).</summary>
    public void LoadFromXml(XmlReader reader)
    {
      if (reader != null && !reader.IsEmptyElement)
        reader.Skip();
    }

    /// <summary>Writes the caret's place, the only view state there is.</summary>
    public void SaveToXml(XmlWriter writer)
    {
      writer.WriteAttributeString("Line", caret.Y.ToString());
      writer.WriteAttributeString("Column", caret.X.ToString());
    }

    #endregion

    protected override void Dispose(bool disposing)
    {
      if (disposing && toolTip != null)
        toolTip.Dispose();
      base.Dispose(disposing);
    }
  }
}

namespace Devart.Shell.Services
{
  using Devart.Shell.TextCompare;

  /// <summary>The shell's editor service: the plain editor for every editor type.</summary>
  public class TextEditorService : ITextEditorService
  {
    public ITextEditorEx CreateEditor(TextEditorType type)
    {
      return new PlainTextEditor();
    }
  }
}

namespace Devart.Shell.TextEditor.Interfaces
{
  using System.Collections.Generic;
  using Devart.Shell.TextCompare;

  /// <summary>An editor that can hide ranges of lines (the unchanged regions of a comparison).</summary>
  public interface ILineHidingEditor
  {
    void SetHiddenLines(IList<BlockScope> ranges);
    bool HasHiddenLines { get; }
  }
}
