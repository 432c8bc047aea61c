// Stand-in for the shell framework's text editor contracts (Devart.Shell, Devart.Shell.LanguageService),
// written from their callers: the editor a comparison pane shows (ITextEditor, ITextEditorEx), the
// syntax editor the shell creates for the code editor document (ISyntaxEditor, by
// ServiceManager.TextEditors.CreateEditor) with the capabilities 004 forwards, an in-memory editor
// for panes with no document (StubTextEditorBase), and the event and position types they share.
// Positions are Points with X the column and Y the line, both zero-based.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Devart.Shell.LanguageService;

namespace Devart.Shell
{
  /// <summary>A range of text from (StartColumn, StartLine) to (EndColumn, EndLine), end excluded.</summary>
  public struct TextSpan
  {
    public TextSpan(int startColumn, int startLine, int endColumn, int endLine)
    {
      StartColumn = startColumn;
      StartLine = startLine;
      EndColumn = endColumn;
      EndLine = endLine;
    }

    public int StartColumn;
    public int StartLine;
    public int EndColumn;
    public int EndLine;

    /// <summary>The start and end as Points (X the column, Y the line), as the Visual Studio parts read them.</summary>
    public Point Start { get { return new Point(StartColumn, StartLine); } }
    public Point End { get { return new Point(EndColumn, EndLine); } }
  }

  public class TextChangedEventArgs : EventArgs
  {
    public TextChangedEventArgs(Point start, Point oldEnd, Point newEnd)
    {
      Start = start;
      OldEnd = oldEnd;
      NewEnd = newEnd;
    }

    /// <summary>Where the change starts, where the replaced text ended, and where the new text ends.</summary>
    public Point Start { get; private set; }
    public Point OldEnd { get; private set; }
    public Point NewEnd { get; private set; }
  }

  public delegate void TextChangedEventHandler(ITextEditor sender, TextChangedEventArgs e);

  public delegate void ScrollChangesEventHandler(ITextEditor sender, bool vertical);

  public enum TextMouseAction
  {
    MouseDown,
    MouseUp,
    MouseMove,
    DoubleClick
  }

  public class TextMouseEventArgs : EventArgs
  {
    public TextMouseEventArgs(TextMouseAction action, MouseButtons button, bool handled, int x, int y)
    {
      Action = action;
      Button = button;
      Handled = handled;
      X = x;
      Y = y;
    }

    public TextMouseAction Action { get; private set; }
    public MouseButtons Button { get; private set; }
    public bool Handled { get; set; }
    public int X { get; private set; }
    public int Y { get; private set; }
  }

  public class StringEventArgs : EventArgs
  {
    public StringEventArgs(string value)
    {
      Value = value;
    }

    public string Value { get; set; }
  }

  /// <summary>Named properties of an editor, for settings that are not members.</summary>
  public interface IPropertyProvider
  {
    object GetProperty(string propertyName);
    void SetProperty(string propertyName, object value);
    bool IsPropertySupported(string propertyName);
  }

  /// <summary>The names of editor properties that the comparison sets.</summary>
  public static class EditorProperties
  {
    /// <summary>bool: the editor shows a pane of a file comparison.</summary>
    public const string FileComparisonMode = "FileComparisonMode";
    public const string EOLVisible = "EOLVisible";
    public const string Outlining = "Outlining";
  }

  /// <summary>Colours laid over the text (background of the spans).</summary>
  public interface ITextMarkerCollection : IEnumerable<KeyValuePair<TextSpan, Color>>
  {
    int Count { get; }
    void Add(TextSpan span, Color color);
    void Clear();
  }

  public interface ITextEditor : IPropertyProvider
  {
    Point CaretPosition { get; set; }
    string CurrentWord { get; }
    bool IsEmpty { get; }
    int LinesCount { get; }
    ITextMarkerCollection Markers { get; }
    bool Modified { get; set; }
    bool ReadOnly { get; set; }
    string SelectedText { get; }

    /// <summary>Left/Top the start (column, line), Right/Bottom the end.</summary>
    Rectangle Selection { get; set; }

    string Text { get; set; }
    int TextLength { get; }
    object UndoManager { get; }

    bool AppendText(string text);
    void StartCompoundAction(string name);
    void FinishCompoundAction();
    string GetLine(int lineIndex);
    int GetLineLength(int lineIndex);

    /// <summary>In lines (vertical) or columns; maximum is the last unit, visibleUnits the page.</summary>
    void GetScrollInfo(bool vertical, out int minimum, out int maximum, out int position, out int visibleUnits);
    void SetScrollPosition(bool vertical, int position);
    string GetSpanText(TextSpan span);
    int LineColumnToOffset(int line, int column);
    Point OffsetToLineColumn(int offset);
    bool ReplaceText(Point startPos, Point endPos, string text);
    Point PosToClient(int line, int column);
    Point ClientToPos(int x, int y);
    void InitializeText(string text);
    bool LoadFromFile(string fileName);

    event KeyEventHandler KeyDown;
    event KeyEventHandler KeyUp;
    event TextChangedEventHandler TextChanged;
    event ScrollChangesEventHandler ScrollChanged;
    event EventHandler CaretPositionChanged;
  }

  public interface ITextEditorEx : ITextEditor
  {
    /// <summary>The shell document the editor shows, or null.</summary>
    IDocument Document { get; }

    event EventHandler Activated;
    event EventHandler KeyPressed;
    event EventHandler<TextMouseEventArgs> MouseAction;
    event EventHandler<StringEventArgs> Pasted;

    /// <summary>Raised while the text area is painted, after the background and before the text.</summary>
    event PaintEventHandler TextPainted;

    void Activate();
    double GetLineHeight();
    Point ClientToScreen(Point point);
    Point ScreenToClient(Point point);
    void Redraw(bool immediately);
    void BeginUpdate();
    void EndUpdate();
  }

  public interface ISyntaxEditor : ITextEditorEx, ICommandTarget, IDisposable
  {
    new IDocument Document { get; set; }
    bool CanOutlining { get; }
    bool CanParse { get; }
    int SyntaxHighlightMaxSize { get; set; }
    int AdvancedTextEditorFeaturesMaxSize { get; set; }
    LanguageTypes LanguageType { get; set; }
    Color SymbolsPrecisionBackgroundColor { get; set; }
    ISource Source { get; set; }
    Control DragDropTarget { get; }
    bool CanGotoDefinition();
    void GotoDefinition();
    void ToggleOutlining(bool currentBlockOnly);
    void CommentCode();
    void UncommentCode();
    void InsertCodeSnippet(object codeSnippet);
  }

  /// <summary>An editor that holds text but shows no window of its own (a pane whose file could not be opened).</summary>
  public interface IStubTextEditor
  {
  }

  public interface IClipboardUser
  {
    bool CanCopy { get; }
    bool CanCut { get; }
    bool CanPaste { get; }
    void Copy();
    void Cut();
    void Paste();
  }

  public interface ICollapsableRegion
  {
    TextSpan Span { get; }
    bool IsCollapsed { get; set; }
  }

  public interface ICollapsableEditor
  {
    IList<ICollapsableRegion> GetCollapsableRegions();
    bool IsRegionScanCompleted { get; }
    event EventHandler AfterCollapseChanged;
    event EventHandler BeforeCollapseChanged;
    event EventHandler RegionScanCompleted;
  }

  public interface ITextSearchProvider
  {
    int ItemCount { get; }
    ITextSearchProvider NextTarget { get; }
    ITextSearchProvider SearchTarget { get; }
    void SetSearchFilter(string filter);
  }

  public interface IFilterCommands
  {
    void AddCommandsFilter(ICommandTarget target);
    void RemoveCommandsFilter(ICommandTarget target);
  }

  /// <summary>Gives the colour of the character at (line, column), or Color.Empty for the default.</summary>
  public delegate Color SymbolColorizerDelegate(int line, int column);

  public interface ICustomizableTextEditor
  {
    SymbolColorizerDelegate Colorizer { get; set; }
  }

  public interface IEncodingProvider
  {
    void GetEncodingInfo(out Encoding encoding, out string eol);
  }

  /// <summary>The code editor of the code editor document.</summary>
  public interface ICodeEditor
  {
    DialogResult ShowWinFormsDialog(Form dialog);
  }

  public enum TextEditorType
  {
    Synex
  }

  public interface ITextEditorService
  {
    /// <summary>A new editor control of the type (an ISyntaxEditor).</summary>
    ITextEditorEx CreateEditor(TextEditorType type);
  }
}

namespace Devart.Shell.LanguageService
{
  /// <summary>The language service's view of a text (the text it parses).</summary>
  public interface ISource
  {
    string GetText();
  }

  public interface IIntellisenseProvider
  {
    void CompleteWord();
    void MemberList();
    void ParameterInfo();
    void QuickInfo();
  }

  /// <summary>Names of editor properties the language service reads.</summary>
  public static class Options
  {
    public const string OutliningSelectedRegion = "OutliningSelectedRegion";
  }
}
