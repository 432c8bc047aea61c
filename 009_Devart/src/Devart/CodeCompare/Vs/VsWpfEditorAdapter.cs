/*
 * Places the compare view's diff drawing and scroll-bar handling on top of a Visual Studio WPF
 * text editor. The constructor gets the IWpfTextView behind the legacy text view and climbs to the
 * Grid that holds it. Among that Grid's children it finds the vertical scroll-bar host, the
 * horizontal scroll bar and a scroll-bar container, hides extra scroll bars, and lays a
 * transparent RenderCanvas in a DockPanel over the text area. Render subscribers draw on that
 * canvas, and editor mouse events become TextMouseEventArgs for the base class; coordinate helpers
 * convert with the DPI factors and the zoom level. Caret and size changes restart a 100 ms timer
 * that invalidates the compare control, and Dispose detaches what the constructor attached.
 */
using System;
using System.Text;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.ComponentModelHost;
using Microsoft.VisualStudio.Editor;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Formatting;
using Microsoft.VisualStudio.TextManager.Interop;
using Devart.Common;
using Devart.Shell;
using Devart.Shell.TextCompare;
using Microsoft.VisualStudio.PlatformUI;
using SWF = System.Windows.Forms;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;

namespace Devart.CodeCompare.Vs
{
  /// <summary>
  /// Adapter for editors that expose a WPF view; IDiffRendererSupport is served by the Render event
  /// and IDiffTagsSupport by SetDiffTags.
  /// </summary>
  public class VsWpfEditorAdapter : VsEditorAdapter, IDiffRendererSupport, IDiffTagsSupport
  {
    /// <summary>
    /// Resolved once in the constructor and reused by GetEncodingInfo to reach the text document
    /// factory.
    /// </summary>
    private readonly IComponentModel componentModel;

    /// <summary>
    /// Hosts the base class's WinForms CornerPanel inside scrollBarGrid; UpdateScrollBarsAppearance
    /// adds or removes it there.
    /// </summary>
    private HwndHost hwndHostCorner;
    private IWpfTextView wpfTextView;
    /// <summary>
    /// Overlay canvas for Render subscribers; its actual size gives ClientSize, and it is the
    /// origin for every screen/client conversion.
    /// </summary>
    private RenderCanvas margin;
    /// <summary>
    /// Column of the editor grid that held mainScrollBar, used to put the bar back when it leaves
    /// the left side.
    /// </summary>
    private int mainScrollBarColumn;
    /// <summary>
    /// Index of the auto-height row appended to scrollBarGrid, where the corner host is placed.
    /// </summary>
    private int mainScrollBarRow;
    /// <summary>
    /// Of the plain grids not taken as scroll bars, the one in the lowest column; it receives the
    /// main scroll bar in left-scroll-bar mode.
    /// </summary>
    private Grid scrollBarsContainer;
    private FrameworkElement element;
    private Grid textViewContainer;
    /// <summary>
    /// Panel of textViewContainer that contains the WpfMultiViewHost grid.
    /// </summary>
    private Panel mainScrollBar;
    /// <summary>
    /// Nearest Grid above the WpfMultiViewHost grid; it gets an extra row and a width cap.
    /// </summary>
    private Grid scrollBarGrid;
    private Panel horizontalScrollBar;
    /// <summary>
    /// CatLabel child of scrollBarGrid, or else its first child; kept collapsed.
    /// </summary>
    private UIElement alternativeScrollBar;
    private DockPanel wpfCanvasContainer;
    /// <summary>
    /// Zero-width spacer docked left of the canvas; widened to the main scroll bar's width while
    /// that bar sits on the left, so drawing stays aligned with the text.
    /// </summary>
    private Canvas leftMarginSpace;
    /// <summary>
    /// Created lazily the first time GetPointOfLineColumn is asked for a line outside the visible
    /// lines.
    /// </summary>
    private IScrollMap scrollMap;
    /// <summary>
    /// Debounce timer; null while no check is pending.
    /// </summary>
    private SWF.Timer checkScrollBarsTimer;
    /// <summary>
    /// Last selection rectangle seen, compared with the next one to decide on invalidation.
    /// </summary>
    private Rectangle caret;
    /// <summary>
    /// Re-entry guard for alternativeScrollBar_IsVisibleChanged.
    /// </summary>
    private bool visibleChangeInProcess;
    /// <summary>
    /// Backing delegate of the Render event, changed only through the compare-exchange loops below.
    /// </summary>
    private RenderEventHandler render;

    public VsWpfEditorAdapter(System.IServiceProvider serviceProvider, IVsWindowFrame docFrame) : base(serviceProvider, docFrame)
    {
      // Each step appends a label to sb before it runs; on any failure the collected labels become
      // the message of the InvalidOperationException, showing how far setup got.
      var sb = new StringBuilder();
      try
      {
        sb.AppendLine("Create IWpfTextView");
        componentModel = serviceProvider.GetService(typeof(SComponentModel)) as IComponentModel;
        sb.AppendLine("Get ComponentModel");
        var factory = componentModel.GetService<IVsEditorAdaptersFactoryService>();
        sb.AppendLine("Get wpfTextView");
        // Maps the legacy IVsTextView held by the base class to its WPF view.
        wpfTextView = factory.GetWpfTextView(TextView);
        if (wpfTextView == null)
          throw new NotSupportedEditorException("GetWpfTextView returned null");
        sb.AppendLine("Get element");
        element = wpfTextView.VisualElement;
        if (element == null)
          throw new NotSupportedEditorException("VisualElement is null");

        // The visual element is expected at most three levels below a Grid; the loop stops at the
        // first Grid ancestor or at the root, and anything else fails setup.
        DependencyObject parent = element;
        for (var i = 0; i < 3; i++)
        {
          var p = VisualTreeHelper.GetParent(parent);
          textViewContainer = p as Grid;
          if (textViewContainer != null || p == null)
            break;
          parent = p;
        }
        if (textViewContainer == null)
          throw new NotSupportedEditorException("There is not a Grid parent for the VisualElement");

        sb.AppendLine("Find children");
        // Keeps the plain grid with the smallest column: grids in columns 2 and then 1 leave the
        // one in column 1 as scrollBarsContainer.
        var minX = int.MaxValue;
        foreach (var child in textViewContainer.Children)
        {
          var panel = child as Panel;
          if (panel != null)
          {
            // Each child is classified once, in order: the panel containing the WpfMultiViewHost
            // grid, then the one containing a WPF ScrollBar, otherwise a scrollBarsContainer
            // candidate.
            if (mainScrollBar == null)
            {
              var grid = FindGrid("Microsoft.VisualStudio.Text.Editor.Implementation.WpfMultiViewHost", panel);
              if (grid != null)
              {
                mainScrollBar = panel;
                mainScrollBarColumn = Grid.GetColumn(mainScrollBar);
                scrollBarGrid = GetGrid(grid);
                // Leaves mainScrollBar set without the row setup, so later code checks
                // scrollBarGrid for null separately.
                if (scrollBarGrid == null)
                  continue;
                // A CatLabel child is preferred; otherwise the first child is taken, or none when
                // the grid is empty.
                for (var i = 0; i < scrollBarGrid.Children.Count; i++)
                  if (scrollBarGrid.Children[i].GetType().FullName == "Microsoft.VisualStudio.Text.Editor.Shared.WpfMultiViewHost.CatLabel")
                  {
                    alternativeScrollBar = scrollBarGrid.Children[i];
                    break;
                  }
                if (alternativeScrollBar == null)
                  alternativeScrollBar = scrollBarGrid.Children.Count > 0 ? scrollBarGrid.Children[0] : null;

                var rowDefinition = new RowDefinition {Height = new GridLength(0, GridUnitType.Auto)};
                // The new row's index is the old row count, so two existing rows give
                // mainScrollBarRow 2.
                mainScrollBarRow = scrollBarGrid.RowDefinitions.Count;
                scrollBarGrid.RowDefinitions.Add(rowDefinition);
                // if we don't limit the width of the grid then a main scrollbar occupies the whole width
                scrollBarGrid.MaxWidth = 24;
                continue;
              }
            }

            if (horizontalScrollBar == null)
            {
              var grid = FindGrid("System.Windows.Controls.ScrollBar", panel);
              if (grid != null)
              {
                horizontalScrollBar = panel;
                continue; 
              }
            }

            var grid1 = panel as Grid;
            if (grid1 != null)
            {
              var x = Grid.GetColumn(grid1);
              if (x < minX)
              {
                minX = x;
                scrollBarsContainer = grid1;
              }
            }
          }
        }

        // Row of the editor's visual element, reused to place the drawing container beside the
        // text.
        var row = Grid.GetRow(element);

        sb.AppendLine("Find and hide alternative scroll bars");
        // Collapses editor ScrollBar children other than the main scroll bar and the container,
        // matched by type full name and column.
        for (var i = 0; i < textViewContainer.Children.Count; i++)
        {
          var ctrl = textViewContainer.Children[i];
          if (ctrl.GetType().FullName == "Microsoft.VisualStudio.Text.Editor.ScrollBar" && ctrl != mainScrollBar && ctrl != scrollBarsContainer && Grid.GetColumn(ctrl) == row)
            ctrl.Visibility = Visibility.Collapsed;
        }

        sb.AppendLine("Create cornerGrid");
        // Positioned now but attached to scrollBarGrid only by UpdateScrollBarsAppearance.
        this.hwndHostCorner = new ControlHost(this.CornerPanel);
        Grid.SetColumn(hwndHostCorner, 0);
        Grid.SetRow(hwndHostCorner, mainScrollBarRow);

        sb.AppendLine("Map main scroll bar and alternative scroll bar");
        // Subscribing before collapsing means any later attempt to show this element is undone by
        // alternativeScrollBar_IsVisibleChanged.
        if (alternativeScrollBar != null)
        {
          alternativeScrollBar.IsVisibleChanged += alternativeScrollBar_IsVisibleChanged;
          alternativeScrollBar.Visibility = Visibility.Collapsed;
        }
        if (mainScrollBar != null)
          mainScrollBar.SizeChanged += mainScrollBar_SizeChanged;

        sb.AppendLine("Create container for drawing");
        wpfCanvasContainer = new DockPanel();
        Grid.SetColumn(wpfCanvasContainer, 0);
        Grid.SetRow(wpfCanvasContainer, row);
        // Spans the columns before the main scroll bar so the overlay does not cover it; when that
        // column is 0 or no bar was found, it spans every column.
        Grid.SetColumnSpan(wpfCanvasContainer, mainScrollBarColumn > 0 ? mainScrollBarColumn : textViewContainer.ColumnDefinitions.Count);
        textViewContainer.Children.Add(wpfCanvasContainer);

        sb.AppendLine("Create drawing canvas");
        margin = new RenderCanvas();
        margin.Background = System.Windows.Media.Brushes.Transparent;
        // Clicks pass through to the editor; element_PreviewMouseDown switches hit testing on only
        // while a press is handled by the compare logic.
        margin.IsHitTestVisible = false;
        margin.SizeChanged += canvas_SizeChanged;
        margin.Cursor = System.Windows.Input.Cursors.Arrow;
        margin.AddRenderHandler(canvas_Render);

        sb.AppendLine("Create additional left margin space");
        // Docked first so it sits left of the canvas, which fills the remaining width.
        leftMarginSpace = new Canvas();
        leftMarginSpace.Width = 0;
        DockPanel.SetDock(leftMarginSpace, Dock.Left);
        wpfCanvasContainer.Children.Add(leftMarginSpace);
        wpfCanvasContainer.Children.Add(margin);

        sb.AppendLine("Map mouse events");
        margin.MouseMove += element_MouseMove;
        element.MouseMove += element_MouseMove;
        element.PreviewMouseDown += element_PreviewMouseDown;
        // Press and release share one handler, which tells them apart by ButtonState.
        element.PreviewMouseUp += element_PreviewMouseDown;
        if (scrollBarsContainer != null)
        {
          sb.AppendLine("Horizontal scrollbar handling");
          // Every UIElement child whose type name does not contain "Border" is collapsed.
          foreach (var ctrl in scrollBarsContainer.Children)
          {
            var uiElem = ctrl as UIElement;
            if (uiElem != null && uiElem.GetType().FullName.IndexOf("Border") < 0)
              uiElem.Visibility = Visibility.Collapsed;
          }
          scrollBarsContainer.MouseMove += element_MouseMove;
          scrollBarsContainer.PreviewMouseDown += element_PreviewMouseDown;
          scrollBarsContainer.PreviewMouseUp += element_PreviewMouseDown;
        }

        // Runs with the fields found above, before isInitialized is set.
        UpdateScrollBarsAppearance();

        sb.AppendLine("Map view events");
        wpfTextView.ZoomLevelChanged += wpfTextView_ZoomLevelChanged;
        wpfTextView.Selection.SelectionChanged += Selection_SelectionChanged;

        // Set last, so it is true only when every step succeeded.
        isInitialized = true;
      }
      catch (Exception ex)
      {
        throw new InvalidOperationException(sb.ToString(), ex);
      }
    }

    /// <summary>
    /// Depth-first search through nested panels for a Grid whose runtime type full name matches;
    /// the given panel is tested first, and null is returned when nothing matches.
    /// </summary>
    private Grid FindGrid(string fullName, Panel panel)
    {
      var grid = panel as Grid;
      if (grid != null && grid.GetType().FullName == fullName)
        return grid;
      foreach (var child in panel.Children)
      {
        var childPanel = child as Panel;
        if (childPanel != null)
        {
          var result = FindGrid(fullName, childPanel);
          if (result != null)
            return result;
        }
      }
      return null;
    }

    /// <summary>
    /// Walks up Parent links while they are panels and returns the first Grid above the starting
    /// panel, never the panel itself, or null once the chain leaves panels.
    /// </summary>
    private Grid GetGrid(Panel panel)
    {
      while (panel.Parent is Panel)
      {
        var grid = panel.Parent as Grid;
        if (grid != null)
          return grid;
        panel = (Panel) panel.Parent;
      }
      return null;
    }

    /// <summary>
    /// Keeps the base line ending and replaces only the encoding, and only when the buffer has an
    /// ITextDocument.
    /// </summary>
    public override void GetEncodingInfo(out Encoding encoding, out string eol)
    {
      base.GetEncodingInfo(out encoding, out eol);
      var factory = componentModel.GetService<ITextDocumentFactoryService>();
      ITextDocument document;
      if (factory.TryGetTextDocument(wpfTextView.TextBuffer, out document))
        encoding = document.Encoding;
    }

    public IWpfTextView WpfTextView
    {
      get { return wpfTextView; }
    }

    /// <summary>
    /// Canvas size in device pixels: a 400x300 logical canvas at factor 1.5 gives 600x450. Before
    /// the canvas exists a 100x100 size is returned.
    /// </summary>
    protected override System.Drawing.Size ClientSize
    {
      get
      {
        if (margin == null)
          return new Size(100, 100);
        return new Size(
          (int)(margin.ActualWidth * DpiHelper.LogicalToDeviceUnitsScalingFactorX),
          (int)(margin.ActualHeight * DpiHelper.LogicalToDeviceUnitsScalingFactorY));
      }
    }

    /// <summary>
    /// Built from the panels found in the constructor; a panel that was not found counts as hidden.
    /// </summary>
    protected override SWF.ScrollBars VisibleScrollBars
    {
      get
      {
        var scrollBars = SWF.ScrollBars.None;
        if (mainScrollBar != null && mainScrollBar.Visibility == Visibility.Visible)
          scrollBars |= SWF.ScrollBars.Vertical;
        if (horizontalScrollBar != null && horizontalScrollBar.Visibility == Visibility.Visible)
          scrollBars |= SWF.ScrollBars.Horizontal;
        return scrollBars;
      }
    }

    /// <summary>
    /// With word wrap, vertical scroll positions are counted in characters.
    /// </summary>
    protected override bool IsVerticalScrollBarInChars
    {
      get { return WordWrap; }
    }

    protected override bool IsCaretChangedAfterModifications
    {
      get { return false; }
    }

    protected override Devart.Shell.Compare.IDiffPalette DiffPalette
    {
      get { return WpfDiffPalette.Instance; }
    }

    /// <summary>
    /// Takes device pixels relative to the canvas and scales them to logical units before
    /// PointToScreen; returns Point.Empty while the canvas has no presentation source.
    /// </summary>
    public override Point ClientToScreen(Point point)
    {
      if (margin == null || PresentationSource.FromDependencyObject(margin) == null)
        return Point.Empty;

      System.Windows.Point p = new System.Windows.Point(point.X * DpiHelper.DeviceToLogicalUnitsScalingFactorX, point.Y * DpiHelper.DeviceToLogicalUnitsScalingFactorY);
      p = margin.PointToScreen(p);
      return new Point((int) p.X, (int) p.Y);
    }

    /// <summary>
    /// Only y matters: it is unzoomed and shifted by ViewportTop, so y 150 at zoom 150 with
    /// ViewportTop 40 gives 140. The line containing that y is used, falling back to the last
    /// visible line; X is always -1 and Y is the buffer line number.
    /// </summary>
    public override Point ClientToPos(int x, int y)
    {
      y = (int) (y*100/wpfTextView.ZoomLevel + wpfTextView.ViewportTop);
      ITextViewLine line = null;
      if (y == 0)
        line = wpfTextView.TextViewLines.FirstVisibleLine;
      else
      {
        line = wpfTextView.TextViewLines.GetTextViewLineContainingYCoordinate(y);
        if (line == null)
          line = wpfTextView.TextViewLines.LastVisibleLine;
      }

      return new Point(-1, wpfTextView.TextBuffer.CurrentSnapshot.GetLineNumberFromPosition(line.Start.Position));
    }

    /// <summary>
    /// Reverse of ClientToScreen: screen point to canvas logical units, then scaled to device
    /// pixels.
    /// </summary>
    public override Point ScreenToClient(Point point)
    {
      if (PresentationSource.FromDependencyObject(margin) == null)
        return Point.Empty;

      System.Windows.Point p = new System.Windows.Point(point.X, point.Y);
      p = margin.PointFromScreen(p);
      return new Point((int)(p.X * DpiHelper.LogicalToDeviceUnitsScalingFactorX), (int)(p.Y * DpiHelper.LogicalToDeviceUnitsScalingFactorY));
    }

    /// <summary>
    /// Does nothing while the view is laying out; an InvalidOperationException from the base leaves
    /// the position unchanged.
    /// </summary>
    public override void SetScrollPosition(bool vertical, int position)
    {
      if (!wpfTextView.InLayout)
      {
        try
        {
          base.SetScrollPosition(vertical, position);
        }
        catch (InvalidOperationException)
        {
        }
      }
    }

    /// <summary>
    /// Gives y for a buffer line relative to the top of the text view. For a visible line the base
    /// result is moved up by the view's offset in its container plus one; without word wrap, a line
    /// outside the visible range is placed from scroll-map coordinates instead.
    /// </summary>
    protected override int GetPointOfLineColumn(IVsTextView textView, int line, int column, POINT[] ppt)
    {
      if (textViewContainer == null)
        return 0; // Ensure that textViewContainer is initialized

      // Vsew the degenerate case where the provided line is outside of the zoom area
      var outsideShowZoomArea = false;

      // Get the top margin of the textView 
      var yShow = (int)wpfTextView.VisualElement.TransformToAncestor(textViewContainer).Transform(new System.Windows.Point(0, 0)).Y;
      if (!WordWrap)
      {
        var viewLine = wpfTextView.TextSnapshot.GetLineNumberFromPosition(wpfTextView.TextViewLines.FirstVisibleLine.Start);
        if (line < viewLine)
          outsideShowZoomArea = true;
        else
        {
          viewLine = wpfTextView.TextSnapshot.GetLineNumberFromPosition(wpfTextView.TextViewLines.LastVisibleLine.End);
          if (line > viewLine)
            outsideShowZoomArea = true;
        }
      }

      // If we're outside of the view, we have to move the vertical value to a known area,
      // call the base view version, then adjust based on the actual absolute location in Vs
      // by using the scrollMap
      if (outsideShowZoomArea)
      {
        if (scrollMap == null)
        {
          var componentModel = ServiceProvider.GetService(typeof(SComponentModel)) as IComponentModel;
          var scrollMapFactoryService = componentModel.GetService<IScrollMapFactoryService>();
          scrollMap = scrollMapFactoryService.Create(wpfTextView, false);
        }

        if (scrollMap != null)
        {
          VirtualSnapshotPoint point;
          if (ppt == null || ppt.Length == 0 || !TryGetSnapshotPoint(wpfTextView.TextSnapshot, line, column, out point))
            return VSConstants.E_INVALIDARG;

          // Only minExt is used below, to make the scroll-map coordinate relative to the scroll
          // range.
          int min, max, minExt, maxExt;
          GetScrollInfo(true, out min, out max, out minExt, out maxExt);

          var coordinatePoint = scrollMap.GetCoordinateAtBufferPosition(point.Position);
          var lineHeight = GetLineHeight();

          // We want to know what the topmost location is; we use that to determine how far down the location
          // we were asked for is. y and x will give us the fixed up actual position in the editor.
          if (!wpfTextView.InLayout)
          {
            try
            {
              base.GetPointOfLineColumn(textView, 0, 0, ppt);
            }
            catch (InvalidOperationException)
            {
            }
          }

          // Offset of the first visible line's top from the viewport top, scaled by zoom; negative
          // when that line is partly scrolled off.
          var startPt = (wpfTextView.TextViewLines.FirstVisibleLine.Top - wpfTextView.ViewportTop)*wpfTextView.ZoomLevel/100.0;

          ppt[0].x = 0;
          // Coordinate 250.4, minExt 200, line height 16, startPt -4, yShow 20: floor(50.4)=50,
          // 50*16-4=796, 796-20-1=775.
          ppt[0].y = (int) (Math.Floor(coordinatePoint - minExt)*lineHeight + startPt) - yShow - 1;
          return VSConstants.S_OK;
        }
      }

      var result = base.GetPointOfLineColumn(textView, line, column, ppt);
      // ppt is adjusted only when the base call returns S_OK.
      if (result == 0)
        ppt[0].y -= yShow + 1;
      return result;
    }

    /// <summary>
    /// With word wrap, returns the height from the first visible line's top to the bottom of the
    /// last formatted line, scaled by zoom: 300 logical units at zoom 150 give 450.
    /// </summary>
    protected override Point CalculateLastLinePositionInternal()
    {
      if (WordWrap)
      {
        var viewLine = wpfTextView.TextViewLines.WpfTextViewLines[wpfTextView.TextViewLines.WpfTextViewLines.Count - 1];
        var height = viewLine.Bottom - wpfTextView.TextViewLines.FirstVisibleLine.Top;
        // when zoomed height of line is multiplied by zoom factor
        height *= wpfTextView.ZoomLevel / 100.0;
        return new Point(0, (int) height);
      }
      else
        return base.CalculateLastLinePositionInternal();
    }

    /// <summary>
    /// Can be called repeatedly: each branch acts only when the current parent differs from the one
    /// wanted by MoveScrollBars and IsVerticalLeftScrollBar.
    /// </summary>
    protected override void UpdateScrollBarsAppearance()
    {
      if (textViewContainer == null)
        return;

      // alternativeScrollBar is a scroll bar that appears when the strict scroll bar has a zero width.
      // In this case the strict scroll bar occupies 0-th column, so the alternative one must
      // be moved to the corner grid (it is below the strict scroll bar).

      if (scrollBarGrid != null && hwndHostCorner != null)
      {
        if (MoveScrollBars)
        {
          if (!scrollBarGrid.Children.Contains(hwndHostCorner))
            scrollBarGrid.Children.Add(hwndHostCorner);
          // Width of a standard vertical scroll bar, taken from system metrics.
          hwndHostCorner.Width = (float) UnsafeNativeMethods.GetSystemMetrics(UnsafeNativeMethods.SM_CXVSCROLL);
          hwndHostCorner.Height = GetCornerControlsHeight();
        }
        else
        {
          if (scrollBarGrid.Children.Contains(hwndHostCorner))
            scrollBarGrid.Children.Remove(hwndHostCorner);
        }
      }

      // In Visual Studio 2011, the vertical scroll bar can be moved from its place 
      // - the last column of mainScrollBarContainer - 
      // to the first column of mainScrollBarContainer (this mode is called IsVerticalLeftScrollBar).
      // To do this, we have to move it to another panel (gridWithScrollBar) and
      // reposition the other controls acordingly (this can occur either before they are drawn initially
      // or when they are already drawn).
      if (mainScrollBar == null || scrollBarsContainer == null)
        return;
      if (IsVerticalLeftScrollBar && MoveScrollBars)
      {
        if (textViewContainer.Children.Contains(mainScrollBar))
        {
          textViewContainer.Children.Remove(mainScrollBar);
          Grid.SetColumn(mainScrollBar, 0);
          // Shifting each item right by one frees column 0 for the bar; a column is added when an
          // item already sits in the last one.
          foreach (UIElement item in scrollBarsContainer.Children)
          {
            var col = Grid.GetColumn(item);
            if (col + 1 == scrollBarsContainer.ColumnDefinitions.Count)
              scrollBarsContainer.ColumnDefinitions.Add(new ColumnDefinition());
            Grid.SetColumn(item, col + 1);
          }
          // Spacer matches the bar so the overlay still starts where the text starts.
          leftMarginSpace.Width = mainScrollBar.ActualWidth;
          scrollBarsContainer.Children.Add(mainScrollBar);
        }
      }
      else
      {
        if (!textViewContainer.Children.Contains(mainScrollBar))
        {
          scrollBarsContainer.Children.Remove(mainScrollBar);
          leftMarginSpace.Width = 0;
          Grid.SetColumn(mainScrollBar, 0);
          // Undoes the one-column shift made when the bar was moved left.
          foreach (UIElement item in scrollBarsContainer.Children)
          {
            var col = Grid.GetColumn(item);
            Grid.SetColumn(item, col - 1);
          }
          Grid.SetColumn(mainScrollBar, mainScrollBarColumn);
          textViewContainer.Children.Add(mainScrollBar);
        }
      }
    }

    /// <summary>
    /// Device-pixel line height: LineHeight 16 at zoom 125 and DPI factor 1.5 gives 30.
    /// </summary>
    public override double GetLineHeight()
    {
      return wpfTextView.LineHeight*wpfTextView.ZoomLevel/100.0*DpiHelper.LogicalToDeviceUnitsScalingFactorY;
    }

    /// <summary>
    /// Caret line changes only restart the debounced invalidation.
    /// </summary>
    public override void OnChangeCaretLine(IVsTextView pView, int iNewLine, int iOldLine)
    {
      DelayCheckScrollBars();
    }

    protected override void SetupWndProc()
    {
    }

    /// <summary>
    /// Detaches every handler the constructor attached, disposes the timer and corner host and
    /// clears the view; base.Dispose runs even if a step throws.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposed)
        return;

      try
      {
        if (alternativeScrollBar != null)
          alternativeScrollBar.IsVisibleChanged -= alternativeScrollBar_IsVisibleChanged;

        if (mainScrollBar != null)
          mainScrollBar.SizeChanged -= mainScrollBar_SizeChanged;

        wpfTextView.ZoomLevelChanged -= wpfTextView_ZoomLevelChanged;
        wpfTextView.Selection.SelectionChanged -= Selection_SelectionChanged;

        if (margin != null)
        {
          margin.MouseMove -= element_MouseMove;
          margin.SizeChanged -= canvas_SizeChanged;
          margin.RemoveRenderHandler(canvas_Render);
        }
        if (element != null)
        {
          element.MouseMove -= element_MouseMove;
          element.PreviewMouseDown -= element_PreviewMouseDown;
          element.PreviewMouseUp -= element_PreviewMouseDown;
        }

        if (scrollBarsContainer != null)
        {
          scrollBarsContainer.MouseMove -= element_MouseMove;
          scrollBarsContainer.PreviewMouseDown -= element_PreviewMouseDown;
          scrollBarsContainer.PreviewMouseUp -= element_PreviewMouseDown;
        }

        RemoveCheckScrollBarsTimer();

        if (scrollBarGrid != null)
        {
          if (scrollBarGrid.Children.Contains(hwndHostCorner))
            scrollBarGrid.Children.Remove(hwndHostCorner);
          scrollBarGrid = null;
        }
        if (hwndHostCorner != null)
        {
          hwndHostCorner.Dispose();
          hwndHostCorner = null;
        }
        wpfTextView = null;
      }
      finally
      {
        base.Dispose(disposing);
      }
    }

    /// <summary>
    /// Exceptions from subscribers do not leave the render pass; they are reported afterwards.
    /// </summary>
    private void canvas_Render(object sender, RenderEventArgs e)
    {
      try
      {
        if (render != null)
          render(this, e);
      }
      catch (Exception ex)
      {
        // VsOperationFailedProvider.HandleException can show a message box.
        // Showing it while drawing during the closing of the form fails,
        // so the error handling method is executed asynchronously using WPF Dispatcher.
        var exception = ex;
        margin.Dispatcher.BeginInvoke(new Action(() => { VsOperationFailedProvider.HandleException("Render", exception); }));
      }
    }

    /// <summary>
    /// Canvas resizes restart the same 100 ms debounce as caret changes.
    /// </summary>
    private void canvas_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
    {
      DelayCheckScrollBars();
    }

    /// <summary>
    /// Follows the bar's width only while the spacer is in use, which its nonzero width marks.
    /// </summary>
    private void mainScrollBar_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
    {
      if (leftMarginSpace.Width > 0)
        leftMarginSpace.Width = mainScrollBar.ActualWidth;
    }

    /// <summary>
    /// Collapsing the element from inside this handler can raise the event again; the flag makes
    /// that nested call return, and events for hiding are ignored.
    /// </summary>
    private void alternativeScrollBar_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      // If for some reason alternativeScrollBar appears then we remove it

      if (visibleChangeInProcess || !(bool)e.NewValue)
        return;

      visibleChangeInProcess = true;
      try
      {
        ((UIElement)sender).Visibility = Visibility.Collapsed;
      }
      finally
      {
        visibleChangeInProcess = false;
      }
    }

    /// <summary>
    /// Applies the new zoom level to every WPF editor in the compare control so the panes stay at
    /// one zoom, then redraws this one.
    /// </summary>
    private void wpfTextView_ZoomLevelChanged(object sender, ZoomLevelChangedEventArgs e)
    {
      var fileCompareControl = ServiceProvider.GetService(typeof(Devart.FileCompare.FileCompareControl)) as Devart.FileCompare.FileCompareControl;
      foreach (CompareUnit unit in fileCompareControl.UnitsContainer)
      {
        if (unit.Editor is VsWpfEditorAdapter)
          ((unit.Editor as VsWpfEditorAdapter).WpfTextView).ZoomLevel = e.NewZoomLevel;
      }
      Redraw(true);
    }

    /// <summary>
    /// Reports the caret change, then invalidates the compare control when the selection rectangle
    /// is non-empty or differs in size from the stored one; the new one is stored for the next
    /// call.
    /// </summary>
    private void Selection_SelectionChanged(object sender, EventArgs e)
    {
      OnCaretPositionChanged();
      var newCaret = Selection;
      if (!newCaret.Size.IsEmpty || newCaret.Size != caret.Size)
      {
        var textCompareControl = ServiceProvider.GetService(typeof(TextCompareControl)) as Devart.FileCompare.FileCompareControl;
        textCompareControl.Invalidate(this);
      }
      caret = newCaret;
    }

    /// <param name="e">Event data</param>
    void element_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      // Cleared so the editor still receives the event unless the compare logic claims the press
      // below.
      e.Handled = false;
      // Only left and right buttons are handled; a double click is always reported as a left
      // double click, and positions come from the screen cursor, not from e.
      if (e.ChangedButton != System.Windows.Input.MouseButton.Left && e.ChangedButton != System.Windows.Input.MouseButton.Right)
        return;
      if (e.ClickCount == 2)
        OnMouseAction(new TextMouseEventArgs(TextMouseAction.DoubleClick, SWF.MouseButtons.Left, false, SWF.Control.MousePosition.X, SWF.Control.MousePosition.Y));
      else if (e.ButtonState == System.Windows.Input.MouseButtonState.Pressed)
      {
        if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
          e.Handled = OnMouseAction(new TextMouseEventArgs(TextMouseAction.MouseDown, SWF.MouseButtons.Left, false, SWF.Control.MousePosition.X, SWF.Control.MousePosition.Y));
        else
          e.Handled = OnMouseAction(new TextMouseEventArgs(TextMouseAction.MouseDown, SWF.MouseButtons.Right, false, SWF.Control.MousePosition.X, SWF.Control.MousePosition.Y));
        // When we click on linked file scroll bars, they sometimes miss corresponding mouse up event.
        // As a result, the originally active control does not get the input focus. In this case
        // we temporarily make it invisible, which solves the problem (possibly it sends another
        // LBTTONUP event somewhere).
        margin.IsHitTestVisible = e.Handled;
      }
      else if (e.ButtonState == System.Windows.Input.MouseButtonState.Released)
      {
        if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
          OnMouseAction(new TextMouseEventArgs(TextMouseAction.MouseUp, SWF.MouseButtons.Left, false, SWF.Control.MousePosition.X, SWF.Control.MousePosition.Y));
        else
          OnMouseAction(new TextMouseEventArgs(TextMouseAction.MouseUp, SWF.MouseButtons.Right, false, SWF.Control.MousePosition.X, SWF.Control.MousePosition.Y));
      }
    }

    /// <summary>
    /// Forwards each move with the buttons currently held, and switches canvas hit testing off
    /// again, ending the state set on a handled press.
    /// </summary>
    private void element_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
    {
      OnMouseAction(new TextMouseEventArgs(TextMouseAction.MouseMove, SWF.Control.MouseButtons, false, SWF.Control.MousePosition.X, SWF.Control.MousePosition.Y));
      margin.IsHitTestVisible = false;
    }

    /// <summary>
    /// One-shot: the timer is removed before invalidating, so a new check needs another
    /// DelayCheckScrollBars call.
    /// </summary>
    private void OnCheckScrollBarsTimerTick(object sender, EventArgs e)
    {
      RemoveCheckScrollBarsTimer();

      var fileCompareControl = ServiceProvider.GetService(typeof(TextCompareControl)) as Devart.FileCompare.FileCompareControl;
      fileCompareControl.Invalidate(this);
    }

    /// <summary>
    /// Each call restarts the 100 ms countdown, so a burst of caret or size changes yields one
    /// invalidation 100 ms after the last of them.
    /// </summary>
    private void DelayCheckScrollBars()
    {
      if (checkScrollBarsTimer == null)
      {
        checkScrollBarsTimer = new SWF.Timer();
        checkScrollBarsTimer.Interval = 100;
        checkScrollBarsTimer.Tick += OnCheckScrollBarsTimerTick;
      }
      else
        checkScrollBarsTimer.Stop();

      checkScrollBarsTimer.Start();
    }

    private void RemoveCheckScrollBarsTimer()
    {
      if (checkScrollBarsTimer != null)
      {
        checkScrollBarsTimer.Stop();
        checkScrollBarsTimer.Tick -= OnCheckScrollBarsTimerTick;
        checkScrollBarsTimer.Dispose();
        checkScrollBarsTimer = null;
      }
    }

    /// <summary>
    /// Rejects a negative line or column and any line at or beyond LineCount; a column past the
    /// line end is kept as virtual space.
    /// </summary>
    private bool TryGetSnapshotPoint(ITextSnapshot snapshot, int line, int column, out VirtualSnapshotPoint point)
    {
      if (line < 0 || line >= snapshot.LineCount || column < 0)
      {
        point = new VirtualSnapshotPoint();
        return false;
      }

      point = new VirtualSnapshotPoint(snapshot.GetLineFromLineNumber(line), column);
      return true;
    }

    /// <summary>
    /// Ignores immediately; invalidating the canvas makes WPF re-render it, which raises
    /// canvas_Render.
    /// </summary>
    public override void Redraw(bool immediately)
    {
      if(margin != null)
        margin.InvalidateVisual();
    }

    /// <summary>
    /// Add and remove build a new delegate from the value read and store it only if render still
    /// holds that value; otherwise they retry, so concurrent changes are not lost.
    /// </summary>
    public event RenderEventHandler Render
    {
      add
      {
        RenderEventHandler prevHandler;
        RenderEventHandler currHandler = render;
        do
        {
          prevHandler = currHandler;
          RenderEventHandler newHandler = (RenderEventHandler) Delegate.Combine(prevHandler, value);
          currHandler = System.Threading.Interlocked.CompareExchange(ref render, newHandler, prevHandler);
        } while (currHandler != prevHandler);
      }
      remove
      {
        RenderEventHandler prevHandler;
        RenderEventHandler currHandler = render;
        do
        {
          prevHandler = currHandler;
          RenderEventHandler newHandler = (RenderEventHandler) Delegate.Remove(prevHandler, value);
          currHandler = System.Threading.Interlocked.CompareExchange(ref render, newHandler, prevHandler);
        } while (currHandler != prevHandler);
      }
    }

    /// <summary>
    /// Hands the spans to the diff tagger of the WPF view; does nothing once Dispose cleared the
    /// view or when no tagger exists.
    /// </summary>
    public void SetDiffTags(System.Collections.Generic.ICollection<Devart.Shell.TextSpan> spans)
    {
      if (wpfTextView != null)
      {
        IDiffTagger tagger = DiffTagManager.GetDiffTagger(wpfTextView);
        if (tagger != null)
          tagger.SetTags(spans);
      }
    }

    #region Nested type: ControlHost

    /// <summary>
    /// HwndHost that reparents an existing WinForms control's window into the WPF tree; reading
    /// Handle creates that window if needed.
    /// </summary>
    private sealed class ControlHost : HwndHost
    {
      private readonly System.Windows.Forms.Control control;

      public ControlHost(System.Windows.Forms.Control control)
      {
        this.control = control;
      }
      #region HwndHost

      protected override HandleRef BuildWindowCore(HandleRef hwndParent)
      {
        UnsafeNativeMethods.SetParent(control.Handle, hwndParent.Handle);
        return new HandleRef(this, control.Handle);
      }

      /// <summary>
      /// The hosted control's window is not destroyed here.
      /// </summary>
      protected override void DestroyWindowCore(HandleRef hwnd)
      {
      }

      #endregion HwndHost
    }

    #endregion
  }
}
