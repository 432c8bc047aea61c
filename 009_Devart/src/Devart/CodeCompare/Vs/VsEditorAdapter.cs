/*
 * Wraps a Visual Studio code window as the comparison's text editor. The constructor pulls the
 * code window and text buffer out of the document frame and takes the primary view. It then
 * registers the adapter as a sink for the view's and buffer's connection-point events, and Dispose
 * unregisters them with the saved cookies. Reads and edits go straight to the buffer or view,
 * using Point values whose X is the column and Y the line. Redraws are funnelled through two
 * one-shot WinForms timers and an update counter, so bursts of events and batched edits end in a
 * single redraw.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Devart.Common;
using Devart.Shell;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using TextSpan = Devart.Shell.TextSpan;

namespace Devart.CodeCompare.Vs
{
  /// <summary>
  /// A comparison pane's editor that is a Visual Studio code window hosted in its own document
  /// frame: the text, caret, selection and scrolling of its view and buffer, seen as the comparison
  /// editor. The view's events become the editor's events; the subclass draws the differences.
  /// </summary>
  public abstract class VsEditorAdapter : ITextEditorEx, IVsTextViewEvents, IVsTextLinesEvents, IDisposable
  {
    /// <summary>
    /// Delay in milliseconds of the render timer. ResetRenderTimer restarts it on every call, so
    /// ten calls 10 ms apart give one Redraw(true) about 50 ms after the last one.
    /// </summary>
    private const int RenderDelay = 50;
    /// <summary>
    /// Delay before the marker timer fires. Its tick only calls InvalidateRenderers, so no redraw
    /// happens while an update is open.
    /// </summary>
    private const int CollapsMarkersDelay = 300;
    /// <summary>
    /// Win32 index of a window's extended style, and that style's bit for a vertical scroll bar on
    /// the left, used by IsVerticalLeftScrollBar.
    /// </summary>
    private const int GWL_EXSTYLE = -20;
    private const int WS_EX_LEFTSCROLLBAR = 0x4000;

    private readonly System.IServiceProvider serviceProvider;
    private readonly IVsWindowFrame docFrame;
    private readonly IVsCodeWindow docView;
    private readonly IVsTextLines docData;
    private readonly IVsTextView textView;
    /// <summary>
    /// Any name is accepted here; a missing name reads as null.
    /// </summary>
    private readonly Dictionary<string, object> properties = new Dictionary<string, object>();
    private readonly MarkerCollection markers = new MarkerCollection();
    private readonly Panel cornerPanel = new Panel();
    /// <summary>
    /// These are WinForms timers, so their ticks run on the UI thread. Each tick handler stops its
    /// timer first, which makes every start a single shot.
    /// </summary>
    private readonly Timer renderTimer = new Timer { Interval = RenderDelay };
    private readonly Timer collapsMarkersTimer = new Timer { Interval = CollapsMarkersDelay };
    /// <summary>
    /// Zero means no sink is registered: Advise returns 0 when the source offers no connection
    /// point, and Unadvise resets the cookie to 0.
    /// </summary>
    private uint viewEventsCookie;
    private uint linesEventsCookie;
    /// <summary>
    /// Nesting depth of BeginUpdate calls; while it is above zero, InvalidateRenderers does not
    /// redraw.
    /// </summary>
    private int updateCount;
    protected bool isInitialized;
    protected bool disposed;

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

    /// <summary>
    /// The frame's code window, its buffer and primary view; a frame that holds no code window is
    /// no editor this adapter can wrap.
    /// </summary>
    protected VsEditorAdapter(System.IServiceProvider serviceProvider, IVsWindowFrame docFrame)
    {
      this.serviceProvider = serviceProvider;
      this.docFrame = docFrame;
      object value;
      // ThrowOnFailure turns a failing HRESULT into an exception, so a frame that cannot give its
      // view or data stops construction here.
      ErrorHandler.ThrowOnFailure(docFrame.GetProperty((int)__VSFPROPID.VSFPROPID_DocView, out value));
      docView = value as IVsCodeWindow;
      ErrorHandler.ThrowOnFailure(docFrame.GetProperty((int)__VSFPROPID.VSFPROPID_DocData, out value));
      docData = value as IVsTextLines;
      if (docView == null || docData == null)
        throw new NotSupportedEditorException("The frame holds no code window");
      // The code window may hold more than one view; only the primary one is wrapped and listened
      // to.
      ErrorHandler.ThrowOnFailure(docView.GetPrimaryView(out textView));
      viewEventsCookie = Advise<IVsTextViewEvents>(textView);
      linesEventsCookie = Advise<IVsTextLinesEvents>(docData);
      renderTimer.Tick += delegate { renderTimer.Stop(); Redraw(true); };
      collapsMarkersTimer.Tick += delegate { collapsMarkersTimer.Stop(); InvalidateRenderers(); };
      // As a virtual call made inside the base constructor, the override runs before the subclass
      // constructor's body, so it sees only the subclass fields set by initializers.
      SetupWndProc();
    }

    #region Frame, view and buffer

    public System.IServiceProvider ServiceProvider
    {
      get { return serviceProvider; }
    }

    public IVsWindowFrame DocFrame
    {
      get { return docFrame; }
    }

    public IVsCodeWindow DocView
    {
      get { return docView; }
    }

    public IVsTextLines DocData
    {
      get { return docData; }
    }

    protected IVsTextView TextView
    {
      get { return textView; }
    }

    /// <summary>The panel in the corner between the scroll bars, where the comparison puts its buttons.</summary>
    public Panel CornerPanel
    {
      get { return cornerPanel; }
    }

    /// <summary>Whether the Visual Studio text editor wraps long lines (its Word wrap option).</summary>
    protected bool WordWrap
    {
      get { return GetViewSetting(VSEDITPROPID.VSEDITPROPID_ViewLangOpt_WordWrap); }
    }

    /// <summary>Whether the scroll bars make room for the comparison's buttons in the corner panel.</summary>
    protected bool MoveScrollBars
    {
      // True once any control has been added to the corner panel, whether that control is visible
      // or not.
      get { return cornerPanel.Controls.Count > 0; }
    }

    /// <summary>Whether the view's window has its vertical scroll bar on the left (WS_EX_LEFTSCROLLBAR).</summary>
    protected bool IsVerticalLeftScrollBar
    {
      // Reads the view window's extended style and tests the left-scroll-bar bit.
      get { return (UnsafeNativeMethods.GetWindowLong(textView.GetWindowHandle(), GWL_EXSTYLE) & WS_EX_LEFTSCROLLBAR) != 0; }
    }

    /// <summary>
    /// The lowest bottom edge among the visible corner controls. Example: visible controls ending
    /// at 20 and 44 give 44; with none visible the result is 0.
    /// </summary>
    protected int GetCornerControlsHeight()
    {
      int height = 0;
      foreach (Control control in cornerPanel.Controls)
        if (control.Visible)
          height = Math.Max(height, control.Bottom);
      return height;
    }

    /// <summary>Tells the editor its own frame changed with the comparison: its scroll bars and drawing are brought up to date.</summary>
    public void NotifyFrameShow(Guid action, int menuIndex)
    {
      // The action and menu index are not used. The scroll bars are refreshed at once, while the
      // redraw waits for the render timer.
      UpdateScrollBarsAppearance();
      ResetRenderTimer();
    }

    #endregion

    #region What the subclass draws with

    protected abstract Size ClientSize { get; }
    protected abstract ScrollBars VisibleScrollBars { get; }
    protected abstract bool IsVerticalScrollBarInChars { get; }
    protected abstract bool IsCaretChangedAfterModifications { get; }
    protected abstract Devart.Shell.Compare.IDiffPalette DiffPalette { get; }
    protected abstract void UpdateScrollBarsAppearance();
    protected abstract void SetupWndProc();
    public abstract Point ClientToPos(int x, int y);
    public abstract Point ScreenToClient(Point point);
    public abstract Point ClientToScreen(Point point);
    public abstract double GetLineHeight();
    public abstract void Redraw(bool immediately);

    /// <summary>Bottom left of the text's last line, in client coordinates.</summary>
    protected virtual Point CalculateLastLinePositionInternal()
    {
      Point point = PosToClient(Math.Max(LinesCount - 1, 0), 0);
      point.Y += (int)GetLineHeight();
      return point;
    }

    protected virtual int GetPointOfLineColumn(IVsTextView view, int line, int column, POINT[] ppt)
    {
      return view.GetPointOfLineColumn(line, column, ppt);
    }

    public void ResetRenderTimer()
    {
      // Stop then Start restarts the interval from zero, rather than keeping the time already
      // elapsed.
      renderTimer.Stop();
      renderTimer.Start();
    }

    public void ResetCollapsMarkersTimer()
    {
      collapsMarkersTimer.Stop();
      collapsMarkersTimer.Start();
    }

    public void InvalidateRenderers()
    {
      // Redraw(false) lets the subclass defer the painting. Inside BeginUpdate/EndUpdate the call
      // is skipped, and EndUpdate redraws instead.
      if (updateCount == 0)
        Redraw(false);
    }

    protected void OnCaretPositionChanged()
    {
      var handler = CaretPositionChanged;
      if (handler != null)
        handler(this, EventArgs.Empty);
    }

    /// <summary>Raises MouseAction; true when a handler took the action.</summary>
    protected bool OnMouseAction(TextMouseEventArgs e)
    {
      var handler = MouseAction;
      if (handler != null)
        handler(this, e);
      // Returns whatever Handled holds even when no handler is attached.
      return e.Handled;
    }

    /// <summary>The buffer's code page and the line break of its first line.</summary>
    public virtual void GetEncodingInfo(out Encoding encoding, out string eol)
    {
      // Encoding.Default is used when the buffer has no IVsUserData or holds no encoding entry.
      encoding = Encoding.Default;
      object codePage;
      var userData = docData as IVsUserData;
      Guid encodingGuid = VSConstants.VsTextBufferUserDataGuid.VsBufferEncodingVSTFF_guid;
      if (userData != null && ErrorHandler.Succeeded(userData.GetData(ref encodingGuid, out codePage)))
        encoding = Encoding.GetEncoding((int)((uint)codePage & (uint)__VSTFF.VSTFF_CPMASK));
      string text = GetLineCount() > 1 ? GetText(0, 0, 1, 0) : string.Empty;
      eol = text.EndsWith("\r\n") ? "\r\n" : text.EndsWith("\r") ? "\r" : "\n";
    }

    #endregion

    #region ITextEditor

    public Point CaretPosition
    {
      get
      {
        int line, column;
        textView.GetCaretPos(out line, out column);
        // The view gives the line first, but the Point carries the column as X and the line as Y;
        // the setter swaps them back.
        return new Point(column, line);
      }
      set { textView.SetCaretPos(value.Y, value.X); }
    }

    public string CurrentWord
    {
      get
      {
        Point caret = CaretPosition;
        string line = GetLine(caret.Y);
        // The caret column is clamped to the line length, then the scan runs both ways over
        // letters, digits and underscores. Example: in "foo_bar(x)" with the caret at column 5 the
        // result is "foo_bar". With no word character on either side it is empty.
        int start = Math.Min(caret.X, line.Length), end = start;
        while (start > 0 && (char.IsLetterOrDigit(line[start - 1]) || line[start - 1] == '_'))
          start--;
        while (end < line.Length && (char.IsLetterOrDigit(line[end]) || line[end] == '_'))
          end++;
        return line.Substring(start, end - start);
      }
    }

    public bool IsEmpty
    {
      get { return TextLength == 0; }
    }

    public int LinesCount
    {
      get { return GetLineCount(); }
    }

    public ITextMarkerCollection Markers
    {
      get { return markers; }
    }

    public bool Modified
    {
      get
      {
        int dirty;
        var persist = docData as IVsPersistDocData;
        // False when the buffer lacks IVsPersistDocData or the call fails. The setter needs
        // IVsPersistDocData2 and otherwise does nothing.
        return persist != null && ErrorHandler.Succeeded(persist.IsDocDataDirty(out dirty)) && dirty != 0;
      }
      set
      {
        var persist = docData as IVsPersistDocData2;
        if (persist != null)
          persist.SetDocDataDirty(value ? 1 : 0);
      }
    }

    public bool ReadOnly
    {
      get
      {
        uint flags;
        docData.GetStateFlags(out flags);
        return (flags & (uint)BUFFERSTATEFLAGS.BSF_USER_READONLY) != 0;
      }
      set
      {
        uint flags;
        docData.GetStateFlags(out flags);
        // Only the user read-only bit is set or cleared; the buffer's other state flags are
        // written back unchanged.
        docData.SetStateFlags(value ? flags | (uint)BUFFERSTATEFLAGS.BSF_USER_READONLY : flags & ~(uint)BUFFERSTATEFLAGS.BSF_USER_READONLY);
      }
    }

    public string SelectedText
    {
      get
      {
        string text;
        textView.GetSelectedText(out text);
        return text ?? string.Empty;
      }
    }

    /// <summary>Left/Top the start (column, line), Right/Bottom the end.</summary>
    public Rectangle Selection
    {
      get
      {
        int anchorLine, anchorColumn, endLine, endColumn;
        textView.GetSelection(out anchorLine, out anchorColumn, out endLine, out endColumn);
        if (anchorLine > endLine || (anchorLine == endLine && anchorColumn > endColumn))
          return Rectangle.FromLTRB(endColumn, endLine, anchorColumn, anchorLine);
        return Rectangle.FromLTRB(anchorColumn, anchorLine, endColumn, endLine);
      }
      // The setter makes Top/Left the anchor and Bottom/Right the active end.
      set { textView.SetSelection(value.Top, value.Left, value.Bottom, value.Right); }
    }

    public string Text
    {
      get
      {
        int lastLine, lastIndex;
        // GetLastLineIndex gives the position just past the last character, so the span covers the
        // whole buffer.
        docData.GetLastLineIndex(out lastLine, out lastIndex);
        return GetText(0, 0, lastLine, lastIndex);
      }
      set
      {
        int lastLine, lastIndex;
        docData.GetLastLineIndex(out lastLine, out lastIndex);
        // Replaces everything from (0,0) to the end in a single ReplaceLines call.
        ReplaceText(Point.Empty, new Point(lastIndex, lastLine), value);
      }
    }

    public int TextLength
    {
      get
      {
        int size;
        docData.GetSize(out size);
        return size;
      }
    }

    public object UndoManager
    {
      get
      {
        IOleUndoManager undoManager;
        docData.GetUndoManager(out undoManager);
        return undoManager;
      }
    }

    public bool AppendText(string text)
    {
      int lastLine, lastIndex;
      docData.GetLastLineIndex(out lastLine, out lastIndex);
      // An empty range at the end of the buffer turns the replacement into an append.
      return ReplaceText(new Point(lastIndex, lastLine), new Point(lastIndex, lastLine), text);
    }

    public void StartCompoundAction(string name)
    {
      // Groups the following edits into one undo unit named by name. Nothing happens when the view
      // lacks IVsCompoundAction, and each start needs a matching FinishCompoundAction.
      var compoundAction = textView as IVsCompoundAction;
      if (compoundAction != null)
        compoundAction.OpenCompoundAction(name);
    }

    public void FinishCompoundAction()
    {
      var compoundAction = textView as IVsCompoundAction;
      if (compoundAction != null)
        compoundAction.CloseCompoundAction();
    }

    public string GetLine(int lineIndex)
    {
      return GetText(lineIndex, 0, lineIndex, GetLineLength(lineIndex));
    }

    public int GetLineLength(int lineIndex)
    {
      int length;
      docData.GetLengthOfLine(lineIndex, out length);
      return length;
    }

    public void GetScrollInfo(bool vertical, out int minimum, out int maximum, out int position, out int visibleUnits)
    {
      // Bar 1 is vertical and 0 horizontal. The view returns the visible units before the first
      // visible unit, hence the reordered out arguments.
      textView.GetScrollInfo(vertical ? 1 : 0, out minimum, out maximum, out visibleUnits, out position);
    }

    public virtual void SetScrollPosition(bool vertical, int position)
    {
      textView.SetScrollPosition(vertical ? 1 : 0, position);
    }

    public string GetSpanText(TextSpan span)
    {
      return GetText(span.StartLine, span.StartColumn, span.EndLine, span.EndColumn);
    }

    public int LineColumnToOffset(int line, int column)
    {
      int position;
      docData.GetPositionOfLineIndex(line, column, out position);
      return position;
    }

    public Point OffsetToLineColumn(int offset)
    {
      int line, column;
      docData.GetLineIndexOfPosition(offset, out line, out column);
      return new Point(column, line);
    }

    public bool ReplaceText(Point startPos, Point endPos, string text)
    {
      text = text ?? string.Empty;
      // The text is copied into COM task memory for ReplaceLines and freed in finally, even when
      // the call fails or throws. A null text becomes an empty insertion, which deletes the range.
      IntPtr buffer = Marshal.StringToCoTaskMemUni(text);
      try
      {
        return ErrorHandler.Succeeded(docData.ReplaceLines(startPos.Y, startPos.X, endPos.Y, endPos.X, buffer, text.Length, null));
      }
      finally
      {
        Marshal.FreeCoTaskMem(buffer);
      }
    }

    public Point PosToClient(int line, int column)
    {
      POINT[] point = new POINT[1];
      // The HRESULT is ignored, so on failure the point stays at (0,0).
      GetPointOfLineColumn(textView, line, column, point);
      return new Point(point[0].x, point[0].y);
    }

    public void InitializeText(string text)
    {
      Text = text;
      // Clears the dirty flag that setting Text raised, so freshly loaded content does not count
      // as modified.
      Modified = false;
    }

    public bool LoadFromFile(string fileName)
    {
      var persist = docData as IVsPersistDocData;
      // False when the buffer lacks IVsPersistDocData or the load fails.
      return persist != null && ErrorHandler.Succeeded(persist.LoadDocData(fileName));
    }

    #endregion

    #region ITextEditorEx

    /// <summary>A frame's editor shows no document of the comparison's shell.</summary>
    public IDocument Document
    {
      get { return null; }
    }

    public void Activate()
    {
      // Shows the frame before focusing the view, so focus goes to a visible window.
      docFrame.Show();
      textView.SendExplicitFocus();
    }

    public void BeginUpdate()
    {
      updateCount++;
    }

    public void EndUpdate()
    {
      // Extra EndUpdate calls are ignored. Example: Begin, Begin, End leaves the count at 1 with
      // no redraw, and the next End reaches 0 and calls Redraw(true).
      if (updateCount > 0 && --updateCount == 0)
        Redraw(true);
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
      // Every property change triggers a redraw unless an update is open.
      InvalidateRenderers();
    }

    public bool IsPropertySupported(string propertyName)
    {
      // True for any name, since the property bag stores whatever it is given.
      return true;
    }

    #endregion

    #region IVsTextViewEvents, IVsTextLinesEvents

    void IVsTextViewEvents.OnSetFocus(IVsTextView view)
    {
      var handler = Activated;
      if (handler != null)
        handler(this, EventArgs.Empty);
    }

    void IVsTextViewEvents.OnKillFocus(IVsTextView view)
    {
      InvalidateRenderers();
    }

    void IVsTextViewEvents.OnSetBuffer(IVsTextView view, IVsTextLines buffer)
    {
      InvalidateRenderers();
    }

    void IVsTextViewEvents.OnChangeScrollInfo(IVsTextView view, int iBar, int iMinUnit, int iMaxUnits, int iVisibleUnits, int iFirstVisibleUnit)
    {
      var handler = ScrollChanged;
      // The boolean argument is true for the vertical bar (iBar 1); the other scroll figures are
      // not passed on.
      if (handler != null)
        handler(this, iBar == 1);
    }

    /// <summary>
    /// Public and virtual rather than explicit, so that subclasses can replace how caret-line
    /// changes are reported.
    /// </summary>
    public virtual void OnChangeCaretLine(IVsTextView view, int iNewLine, int iOldLine)
    {
      OnCaretPositionChanged();
    }

    void IVsTextLinesEvents.OnChangeLineText(TextLineChange[] pTextLineChange, int fLast)
    {
      var handler = TextChanged;
      if (handler == null || pTextLineChange == null)
        return;
      // One TextChanged per changed range, with each position given as (column, line): the start,
      // the old end and the new end.
      foreach (TextLineChange change in pTextLineChange)
        handler(this, new TextChangedEventArgs(new Point(change.iStartIndex, change.iStartLine),
          new Point(change.iOldEndIndex, change.iOldEndLine), new Point(change.iNewEndIndex, change.iNewEndLine)));
    }

    void IVsTextLinesEvents.OnChangeLineAttributes(int iFirstLine, int iLastLine)
    {
      InvalidateRenderers();
    }

    #endregion

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
      // disposed is set on every path, but timers, sinks and the panel are released only when
      // disposing is true.
      disposed = true;
      if (!disposing)
        return;
      renderTimer.Dispose();
      collapsMarkersTimer.Dispose();
      // Removes the adapter as a sink from both sources; each cookie is reset to 0, so a second
      // Dispose unregisters nothing.
      Unadvise<IVsTextViewEvents>(textView, ref viewEventsCookie);
      Unadvise<IVsTextLinesEvents>(docData, ref linesEventsCookie);
      cornerPanel.Dispose();
    }

    private int GetLineCount()
    {
      int count;
      docData.GetLineCount(out count);
      return count;
    }

    private string GetText(int startLine, int startColumn, int endLine, int endColumn)
    {
      string text;
      docData.GetLineText(startLine, startColumn, endLine, endColumn, out text);
      // A failing GetLineText leaves text null, which is returned as an empty string.
      return text ?? string.Empty;
    }

    private bool GetViewSetting(VSEDITPROPID property)
    {
      object value;
      var properties = textView as IVsTextEditorPropertyCategoryContainer;
      Guid category = Microsoft.VisualStudio.Editor.DefGuidList.guidEditPropCategoryViewMasterSettings;
      IVsTextEditorPropertyContainer container;
      if (properties == null || ErrorHandler.Failed(properties.GetPropertyCategory(ref category, out container)))
        return false;
      // False when the view lacks the property container, the category or property lookup fails,
      // or the value is not a bool.
      return ErrorHandler.Succeeded(container.GetProperty(property, out value)) && value is bool && (bool)value;
    }

    private uint Advise<T>(object source)
    {
      uint cookie = 0;
      var container = source as IConnectionPointContainer;
      IConnectionPoint point;
      Guid eventsGuid = typeof(T).GUID;
      if (container != null)
      {
        // The HRESULT is not checked; only a null connection point skips Advise, and the cookie
        // then stays 0.
        container.FindConnectionPoint(ref eventsGuid, out point);
        if (point != null)
          point.Advise(this, out cookie);
      }
      return cookie;
    }

    private static void Unadvise<T>(object source, ref uint cookie)
    {
      var container = source as IConnectionPointContainer;
      IConnectionPoint point;
      Guid eventsGuid = typeof(T).GUID;
      if (cookie != 0 && container != null)
      {
        container.FindConnectionPoint(ref eventsGuid, out point);
        if (point != null)
          point.Unadvise(cookie);
      }
      cookie = 0;
    }

    /// <summary>
    /// Plain list of span and colour pairs; the two-argument Add only wraps them into a
    /// KeyValuePair.
    /// </summary>
    private sealed class MarkerCollection : List<KeyValuePair<TextSpan, Color>>, ITextMarkerCollection
    {
      public void Add(TextSpan span, Color color)
      {
        Add(new KeyValuePair<TextSpan, Color>(span, color));
      }
    }
  }

  /// <summary>
  /// A frame whose editor the comparison cannot wrap.
  /// </summary>
  public class NotSupportedEditorException : NotSupportedException
  {
    public NotSupportedEditorException(string message)
      : base(message)
    {
    }
  }
}
