// Stand-in for the shell framework's owner-drawn tree-list control (Devart.Shell.Compare.TreeViewEx),
// written from its callers (006 FCTreeListView and FolderCompareControl, 005 SNTreeListView,
// StructureCellPainter, StructureNavigationControl): rows of nodes under column headers, drawn with
// the colours a CellPainter gives; expand buttons, images, focus and multiple selection by mouse
// and keyboard, scrolling, hit testing, a context-menu hook and saving the view state.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace Devart.Shell.Compare.TreeViewEx
{
  public class TreeListView : Control
  {
    public delegate void AfterSelectHandler(Node node);
    public delegate void NotifyExpandHandler(Node node, bool expand);
    public delegate void VScrollChangedHandler(int min, int value);

    private const int IndentWidth = 16;
    private const int ExpanderOffset = 5;
    private const int ExpanderWidth = 15;
    private const int ResizeGrip = 3;

    private readonly NodeCollection nodes;
    private readonly NodesSelection selection;
    private readonly TreeListColumnCollection columns;
    private readonly VScrollBar vScrollBar;
    private readonly HScrollBar hScrollBar;
    private readonly object syncRoot = new object();
    private List<Node> rows = new List<Node>();
    private Dictionary<Node, int> rowIndex = new Dictionary<Node, int>();
    private CellPainter cellPainter;
    private Node focusedNode;
    private Node anchorNode;
    private bool rowsDirty = true;
    private int updateCount;
    private int topRow;
    private bool showVScrollbar = true;
    private TreeListColumn hotColumn;
    private TreeListColumn resizedColumn;
    private int resizeStartX;
    private int resizeStartWidth;

    /// <summary>
    /// As on .NET, a control leaves its parent when it is disposed, so the parent does not dispose
    /// it a second time (Mono disposes every child it still holds).
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && Parent != null)
        Parent.Controls.Remove(this);
      base.Dispose(disposing);
    }

    public TreeListView()
    {
      SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer |
        ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
      BackColor = SystemColors.Window;
      ForeColor = SystemColors.WindowText;
      nodes = new NodeCollection(this, null);
      selection = new NodesSelection(this);
      columns = new TreeListColumnCollection(this);
      ColumnsOptions = new ColumnsOptions(this);
      RowOptions = new RowOptions(this);
      ViewOptions = new ViewOptions(this);
      cellPainter = new CellPainter(this);
      MultiSelect = true;

      vScrollBar = new VScrollBar();
      vScrollBar.Dock = DockStyle.Right;
      vScrollBar.Visible = false;
      vScrollBar.ValueChanged += delegate { SetVScrollValue(vScrollBar.Value); };
      hScrollBar = new HScrollBar();
      hScrollBar.Dock = DockStyle.Bottom;
      hScrollBar.Visible = false;
      hScrollBar.ValueChanged += delegate { Invalidate(); };
      Controls.Add(vScrollBar);
      Controls.Add(hScrollBar);
    }

    #region Events
    public event AfterSelectHandler AfterSelect;
    public event NotifyExpandHandler NotifyBeforeExpand;
    public event NotifyExpandHandler NotifyAfterExpand;
    public event VScrollChangedHandler VScrollChanged;
    public event TabEventHandler TabPressed;
    public event EventHandler ColumnsSizesChanged;
    #endregion

    #region Properties
    public NodeCollection Nodes
    {
      get { return nodes; }
    }

    public NodesSelection NodesSelection
    {
      get { return selection; }
    }

    public TreeListColumnCollection Columns
    {
      get { return columns; }
    }

    public ColumnsOptions ColumnsOptions { get; private set; }

    public RowOptions RowOptions { get; private set; }

    public ViewOptions ViewOptions { get; private set; }

    public ImageList Images { get; set; }

    public bool MultiSelect { get; set; }

    public CellPainter CellPainter
    {
      get { return cellPainter; }
      set
      {
        cellPainter = value ?? new CellPainter(this);
        Invalidate();
      }
    }

    /// <summary>Setting it does not select the node; it raises AfterSelect when it changes.</summary>
    public Node FocusedNode
    {
      get { return focusedNode; }
      set
      {
        if (focusedNode == value)
          return;
        focusedNode = value;
        anchorNode = value;
        Repaint();
        if (AfterSelect != null)
          AfterSelect(value);
      }
    }

    /// <summary>Whether the vertical scroll bar is shown; the rows scroll either way.</summary>
    public bool IsShowVScrollbar
    {
      get { return showVScrollbar; }
      set
      {
        showVScrollbar = value;
        UpdateScrollBars();
      }
    }

    public HScrollBar HScroll
    {
      get { return hScrollBar; }
    }

    /// <summary>The index of the first shown row.</summary>
    public int VScrollValue
    {
      get { return topRow; }
    }

    private int HeaderHeight
    {
      get { return ColumnsOptions.DrawColumnHeaders ? RowOptions.ItemHeight + 2 : 0; }
    }

    private Rectangle RowsArea
    {
      get
      {
        Rectangle area = ClientRectangle;
        if (vScrollBar.Visible)
          area.Width -= vScrollBar.Width;
        if (hScrollBar.Visible)
          area.Height -= hScrollBar.Height;
        area.Y += HeaderHeight;
        area.Height -= HeaderHeight;
        return area;
      }
    }

    /// <summary>How many whole rows fit.</summary>
    public int VisibleRowCount
    {
      get { return Math.Max(1, RowsArea.Height / RowOptions.ItemHeight); }
    }
    #endregion

    #region Updates
    public void BeginUpdate()
    {
      updateCount++;
    }

    public void EndUpdate()
    {
      if (updateCount > 0)
        updateCount--;
      if (updateCount == 0)
        RefreshLayout();
    }

    internal void OnStructureChanged()
    {
      rowsDirty = true;
      if (updateCount == 0)
        RefreshLayout();
    }

    internal void InvalidateNodes()
    {
      if (updateCount == 0)
        Repaint();
    }

    /// <summary>
    /// Invalidates from any thread: a change made on another thread than the window's is
    /// repainted on the window's thread, as Windows does for a window invalidated from elsewhere.
    /// </summary>
    internal void Repaint()
    {
      if (IsHandleCreated && InvokeRequired)
        BeginInvoke(new MethodInvoker(Repaint));
      else
        Invalidate();
    }

    private void RefreshLayout()
    {
      if (IsHandleCreated && InvokeRequired)
      {
        BeginInvoke(new MethodInvoker(RefreshLayout));
        return;
      }
      UpdateScrollBars();
      Invalidate();
    }

    internal void OnNodesRemoved(Node[] removed)
    {
      HashSet<Node> gone = new HashSet<Node>();
      foreach (Node node in removed)
        CollectSubtree(node, gone);
      selection.RemoveWhere(gone.Contains);
      if (focusedNode != null && gone.Contains(focusedNode))
        FocusedNode = null;
      if (anchorNode != null && gone.Contains(anchorNode))
        anchorNode = null;
      OnStructureChanged();
    }

    private static void CollectSubtree(Node node, HashSet<Node> set)
    {
      set.Add(node);
      foreach (Node child in node.Nodes)
        CollectSubtree(child, set);
    }

    internal void OnColumnsChanged()
    {
      LayoutColumns();
      Invalidate();
    }

    internal void ChangeExpanded(Node node, bool expand)
    {
      if (node.Expanded == expand)
        return;
      if (NotifyBeforeExpand != null)
        NotifyBeforeExpand(node, expand);
      node.Expanded = expand;
      if (!expand && focusedNode != null && IsDescendant(focusedNode, node))
        FocusedNode = node;
      if (NotifyAfterExpand != null)
        NotifyAfterExpand(node, expand);
    }

    private static bool IsDescendant(Node node, Node ancestor)
    {
      for (Node parent = node.Parent; parent != null; parent = parent.Parent)
        if (parent == ancestor)
          return true;
      return false;
    }

    /// <summary>
    /// Held while the nodes of this tree change and while its rows are listed, so that a tree
    /// filled from a worker thread (before its handle exists) is never listed half changed.
    /// </summary>
    internal object SyncRoot
    {
      get { return syncRoot; }
    }

    /// <summary>The shown rows; a new list after each change, never changed itself.</summary>
    private List<Node> Rows
    {
      get
      {
        lock (syncRoot)
        {
          if (rowsDirty)
          {
            List<Node> newRows = new List<Node>();
            Dictionary<Node, int> newIndex = new Dictionary<Node, int>();
            AddRows(nodes, newRows, newIndex);
            rows = newRows;
            rowIndex = newIndex;
            rowsDirty = false;
          }
          return rows;
        }
      }
    }

    private static void AddRows(NodeCollection collection, List<Node> list, Dictionary<Node, int> index)
    {
      foreach (Node node in collection)
      {
        index[node] = list.Count;
        list.Add(node);
        if (node.Expanded)
          AddRows(node.Nodes, list, index);
      }
    }

    internal int GetVisibleIndex(Node node)
    {
      int index;
      lock (syncRoot)
      {
        List<Node> shown = Rows;
        return rowIndex.TryGetValue(node, out index) ? index : -1;
      }
    }
    #endregion

    #region Scrolling
    private int MaxTopRow
    {
      get { return Math.Max(0, Rows.Count - VisibleRowCount); }
    }

    public void SetVScrollValue(int value)
    {
      value = Math.Max(0, Math.Min(value, MaxTopRow));
      if (value == topRow)
        return;
      topRow = value;
      if (vScrollBar.Visible && vScrollBar.Value != value && value <= vScrollBar.Maximum && !InvokeRequired)
        vScrollBar.Value = value;
      Repaint();
      if (VScrollChanged != null)
        VScrollChanged(0, value);
    }

    private void UpdateScrollBars()
    {
      if (!IsHandleCreated && Parent == null)
        return;
      int count = Rows.Count;
      bool needV = showVScrollbar && count > Math.Max(1, (ClientSize.Height - HeaderHeight) / RowOptions.ItemHeight);
      vScrollBar.Visible = needV;
      int columnsWidth = LayoutColumns();
      int viewWidth = ClientSize.Width - (needV ? vScrollBar.Width : 0);
      bool needH = columnsWidth > viewWidth && viewWidth > 0;
      hScrollBar.Visible = needH;
      if (needH)
      {
        hScrollBar.Maximum = columnsWidth;
        hScrollBar.LargeChange = Math.Max(1, viewWidth);
        if (hScrollBar.Value > columnsWidth - viewWidth)
          hScrollBar.Value = Math.Max(0, columnsWidth - viewWidth);
      }
      else if (hScrollBar.Value != 0)
        hScrollBar.Value = 0;
      if (needV)
      {
        vScrollBar.Minimum = 0;
        vScrollBar.Maximum = Math.Max(0, count - 1);
        vScrollBar.LargeChange = VisibleRowCount;
        vScrollBar.SmallChange = 1;
      }
      if (topRow > MaxTopRow)
        SetVScrollValue(MaxTopRow);
      else if (needV && vScrollBar.Value != topRow)
        vScrollBar.Value = Math.Min(topRow, vScrollBar.Maximum);
    }

    /// <summary>Scrolls the fewest rows that bring the node into view.</summary>
    public void EnsureVisible(Node node)
    {
      int index = GetVisibleIndex(node);
      if (index < 0)
        return;
      if (index < topRow)
        SetVScrollValue(index);
      else if (index >= topRow + VisibleRowCount)
        SetVScrollValue(index - VisibleRowCount + 1);
    }

    protected override void OnResize(EventArgs e)
    {
      base.OnResize(e);
      UpdateScrollBars();
    }

    protected override void OnMouseWheel(MouseEventArgs e)
    {
      base.OnMouseWheel(e);
      SetVScrollValue(topRow - e.Delta / 120 * SystemInformation.MouseWheelScrollLines);
    }
    #endregion

    #region Layout and hit testing
    /// <summary>Sets the columns' CalculatedRect; returns the width they take.</summary>
    private int LayoutColumns()
    {
      List<TreeListColumn> visible = columns.GetVisibleColumns();
      int available = ClientSize.Width - (vScrollBar.Visible ? vScrollBar.Width : 0) - RowOptions.HeaderWidth;
      int fixedWidth = 0;
      int autoCount = 0;
      foreach (TreeListColumn column in visible)
      {
        if (column.AutoSize)
          autoCount++;
        else
          fixedWidth += column.Width;
      }
      int x = RowOptions.HeaderWidth;
      bool changed = false;
      foreach (TreeListColumn column in visible)
      {
        int width = column.Width;
        if (column.AutoSize)
          width = Math.Max(column.AutoSizeMinSize, (available - fixedWidth) / autoCount);
        Rectangle rect = new Rectangle(x, 0, width, HeaderHeight);
        if (rect != column.CalculatedRect)
        {
          column.CalculatedRect = rect;
          changed = true;
        }
        x += width;
      }
      foreach (TreeListColumn column in columns)
        if (!column.Visible && column.CalculatedRect != Rectangle.Empty)
          column.CalculatedRect = Rectangle.Empty;
      if (changed && ColumnsSizesChanged != null)
        ColumnsSizesChanged(this, EventArgs.Empty);
      return x;
    }

    /// <summary>The rectangle of the row shown at that place from the top (0 = first shown row).</summary>
    public Rectangle CalcRowRecangle(int visibleRow)
    {
      Rectangle area = RowsArea;
      return new Rectangle(0, area.Y + visibleRow * RowOptions.ItemHeight, area.Width, RowOptions.ItemHeight);
    }

    public Node CalcHitNode(Point point)
    {
      Rectangle area = RowsArea;
      if (!area.Contains(point))
        return null;
      int index = topRow + (point.Y - area.Y) / RowOptions.ItemHeight;
      List<Node> shown = Rows;
      return index < shown.Count ? shown[index] : null;
    }

    public int GetIndentSize(Node node)
    {
      return node.Level * IndentWidth;
    }

    public Image GetNodeBitmap(Node node)
    {
      if (Images == null || node.ImageId < 0 || node.ImageId >= Images.Images.Count)
        return null;
      return Images.Images[node.ImageId];
    }

    /// <summary>The expand button area of the node's row (client coordinates).</summary>
    private Rectangle GetExpanderRect(Node node, Rectangle rowRect)
    {
      TreeListColumn column = columns.BaseColumn;
      if (column == null)
        return Rectangle.Empty;
      int x = column.CalculatedRect.X - hScrollBar.Value + ColumnsOptions.LeftMargin + GetIndentSize(node);
      return new Rectangle(x, rowRect.Y, ExpanderOffset + ExpanderWidth, rowRect.Height);
    }

    public bool IsInExpandPlus(Node node, Point point)
    {
      int index = GetVisibleIndex(node);
      if (index < 0 || !node.HasChildren || !cellPainter.IsExpandButtonVisible(node))
        return false;
      return GetExpanderRect(node, CalcRowRecangle(index - topRow)).Contains(point);
    }

    public bool IsFocusedNode(Node node)
    {
      return node != null && node == focusedNode;
    }

    public bool IsSelectedNode(Node node)
    {
      return node != null && selection.Contains(node);
    }

    /// <summary>Whether the focus frame is drawn on the node (in the painter's focus column).</summary>
    public virtual bool IsFocusVisible(Node node)
    {
      return Focused && IsFocusedNode(node);
    }

    private TreeListColumn HitHeaderBorder(Point point)
    {
      if (point.Y >= HeaderHeight)
        return null;
      foreach (TreeListColumn column in columns.GetVisibleColumns())
      {
        int right = column.CalculatedRect.Right - hScrollBar.Value;
        if (!column.AutoSize && Math.Abs(point.X - right) <= ResizeGrip)
          return column;
      }
      return null;
    }

    private TreeListColumn HitHeader(Point point)
    {
      if (point.Y >= HeaderHeight)
        return null;
      foreach (TreeListColumn column in columns.GetVisibleColumns())
      {
        Rectangle rect = column.CalculatedRect;
        rect.X -= hScrollBar.Value;
        if (rect.Contains(point))
          return column;
      }
      return null;
    }
    #endregion

    #region Selection
    public void SelectAllNodes()
    {
      if (!MultiSelect)
        return;
      selection.Set(Rows);
    }

    /// <summary>Selects the shown rows that match, and only those.</summary>
    public void SelectNodes(Predicate<Node> match)
    {
      List<Node> matched = Rows.FindAll(match);
      if (!MultiSelect && matched.Count > 1)
        matched.RemoveRange(1, matched.Count - 1);
      selection.Set(matched);
    }

    private void SelectByUser(Node node, Keys modifiers)
    {
      if (node == null)
        return;
      if (MultiSelect && (modifiers & Keys.Shift) != 0 && anchorNode != null && GetVisibleIndex(anchorNode) >= 0)
      {
        Node anchor = anchorNode;
        int from = GetVisibleIndex(anchor);
        int to = GetVisibleIndex(node);
        List<Node> range = Rows.GetRange(Math.Min(from, to), Math.Abs(to - from) + 1);
        if ((modifiers & Keys.Control) != 0)
          range.InsertRange(0, selection);
        selection.Set(range);
        FocusedNode = node;
        anchorNode = anchor;
      }
      else if (MultiSelect && (modifiers & Keys.Control) != 0)
      {
        if (selection.Contains(node))
          selection.Remove(node);
        else
          selection.Add(node);
        FocusedNode = node;
      }
      else
      {
        if (selection.Count != 1 || !selection.Contains(node))
          selection.Set(new Node[] { node });
        FocusedNode = node;
      }
      EnsureVisible(node);
    }

    private void MoveFocus(int index, Keys modifiers)
    {
      List<Node> shown = Rows;
      if (shown.Count == 0)
        return;
      index = Math.Max(0, Math.Min(index, shown.Count - 1));
      Node node = shown[index];
      if ((modifiers & Keys.Control) != 0 && (modifiers & Keys.Shift) == 0)
      {
        FocusedNode = node;
        EnsureVisible(node);
      }
      else
        SelectByUser(node, modifiers);
    }
    #endregion

    #region Mouse and keyboard
    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);
      if (!Focused)
        Focus();
      if (e.Button == MouseButtons.Left && ColumnsOptions.IsAllowResize)
      {
        resizedColumn = HitHeaderBorder(e.Location);
        if (resizedColumn != null)
        {
          resizeStartX = e.X;
          resizeStartWidth = resizedColumn.Width;
          return;
        }
      }
      Node node = CalcHitNode(e.Location);
      if (node == null)
        return;
      if (e.Button == MouseButtons.Left)
      {
        if (IsInExpandPlus(node, e.Location))
          node.Toggle();
        else
          SelectByUser(node, ModifierKeys);
      }
      else if (e.Button == MouseButtons.Right && !selection.Contains(node))
        SelectByUser(node, Keys.None);
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove(e);
      if (resizedColumn != null)
      {
        resizedColumn.Width = Math.Max(8, resizeStartWidth + e.X - resizeStartX);
        UpdateScrollBars();
        return;
      }
      Cursor = ColumnsOptions.IsAllowResize && HitHeaderBorder(e.Location) != null ? Cursors.VSplit : Cursors.Default;
      TreeListColumn hot = ColumnsOptions.IsDrawHotColumn ? HitHeader(e.Location) : null;
      if (hot != hotColumn)
      {
        hotColumn = hot;
        Invalidate(new Rectangle(0, 0, ClientSize.Width, HeaderHeight));
      }
    }

    protected override void OnMouseLeave(EventArgs e)
    {
      base.OnMouseLeave(e);
      if (hotColumn != null)
      {
        hotColumn = null;
        Invalidate();
      }
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
      base.OnMouseUp(e);
      resizedColumn = null;
      if (e.Button != MouseButtons.Right)
        return;
      Node node = CalcHitNode(e.Location);
      if (node != null)
        OnShowContextMenu(ContextMenuLocationType.Node, node, e.Location);
      else if (e.Y < HeaderHeight)
        OnShowContextMenu(ContextMenuLocationType.ColumnHeader, HitHeader(e.Location), e.Location);
      else
        OnShowContextMenu(ContextMenuLocationType.Empty, null, e.Location);
    }

    protected override void OnMouseDoubleClick(MouseEventArgs e)
    {
      base.OnMouseDoubleClick(e);
      Node node = CalcHitNode(e.Location);
      if (e.Button == MouseButtons.Left && node != null && node.HasChildren && !IsInExpandPlus(node, e.Location))
        node.Toggle();
    }

    protected override bool IsInputKey(Keys keyData)
    {
      switch (keyData & Keys.KeyCode)
      {
        case Keys.Up:
        case Keys.Down:
        case Keys.Left:
        case Keys.Right:
        case Keys.PageUp:
        case Keys.PageDown:
        case Keys.Home:
        case Keys.End:
        case Keys.Tab:
          return true;
      }
      return base.IsInputKey(keyData);
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
      base.OnKeyDown(e);
      if (e.Handled)
        return;
      int index = focusedNode != null ? GetVisibleIndex(focusedNode) : -1;
      Keys modifiers = e.Modifiers;
      switch (e.KeyCode)
      {
        case Keys.Up:
          MoveFocus(index - 1, modifiers);
          break;
        case Keys.Down:
          MoveFocus(index + 1, modifiers);
          break;
        case Keys.PageUp:
          MoveFocus(index - VisibleRowCount + 1, modifiers);
          break;
        case Keys.PageDown:
          MoveFocus(index + VisibleRowCount - 1, modifiers);
          break;
        case Keys.Home:
          MoveFocus(0, modifiers);
          break;
        case Keys.End:
          MoveFocus(Rows.Count - 1, modifiers);
          break;
        case Keys.Left:
          if (focusedNode == null)
            break;
          if (focusedNode.Expanded && focusedNode.HasChildren)
            focusedNode.Collapse();
          else if (focusedNode.Parent != null)
            SelectByUser(focusedNode.Parent, Keys.None);
          break;
        case Keys.Right:
          if (focusedNode == null || !focusedNode.HasChildren)
            break;
          if (!focusedNode.Expanded)
            focusedNode.Expand();
          else
            SelectByUser(focusedNode.Nodes[0], Keys.None);
          break;
        case Keys.Space:
          if (focusedNode != null && (modifiers & Keys.Control) != 0)
            SelectByUser(focusedNode, Keys.Control);
          break;
        case Keys.Tab:
          if (TabPressed != null)
            TabPressed(this, new TabEventArgs((modifiers & Keys.Shift) == 0));
          break;
        case Keys.Apps:
        case Keys.F10:
          if (e.KeyCode == Keys.F10 && (modifiers & Keys.Shift) == 0)
            return;
          ShowContextMenuForFocused();
          break;
        default:
          return;
      }
      e.Handled = true;
    }

    private void ShowContextMenuForFocused()
    {
      int index = focusedNode != null ? GetVisibleIndex(focusedNode) : -1;
      if (index < 0)
      {
        OnShowContextMenu(ContextMenuLocationType.Empty, null, new Point(0, HeaderHeight));
        return;
      }
      EnsureVisible(focusedNode);
      Rectangle rect = CalcRowRecangle(index - topRow);
      OnShowContextMenu(ContextMenuLocationType.FocusedNode, focusedNode, new Point(rect.X + IndentWidth + GetIndentSize(focusedNode), rect.Bottom));
    }

    /// <summary>
    /// Asked for a context menu at location (client coordinates); this tree shows its
    /// ContextMenuStrip, if any. Trees with their own menu override it.
    /// </summary>
    protected virtual void OnShowContextMenu(ContextMenuLocationType type, object contextMenuObject, Point location)
    {
      if (ContextMenuStrip != null)
        ContextMenuStrip.Show(this, location);
    }

    protected override void OnGotFocus(EventArgs e)
    {
      base.OnGotFocus(e);
      Invalidate();
    }

    protected override void OnLostFocus(EventArgs e)
    {
      base.OnLostFocus(e);
      Invalidate();
    }
    #endregion

    #region View state
    /// <summary>The node's path from the root, by the text of the tree column.</summary>
    protected virtual string GetAbsoluteNodePath(Node node)
    {
      StringBuilder path = new StringBuilder();
      for (Node n = node; n != null; n = n.Parent)
        path.Insert(0, "\\" + GetCellText(n, columns.BaseColumn));
      return path.ToString();
    }

    public void SaveCurrentContextState(ref CurrentContext context)
    {
      SaveCurrentContextState(nodes, ref context);
    }

    /// <summary>Saves the state of the rows under the collection (all of them for Nodes).</summary>
    public void SaveCurrentContextState(NodeCollection collection, ref CurrentContext context)
    {
      context.ScrollPosition = topRow;
      context.FocusedPath = focusedNode != null ? GetAbsoluteNodePath(focusedNode) : null;
      context.SelectedPaths = new List<string>();
      context.ExpandedPaths = new List<string>();
      if (collection == null)
        return;
      context.IsExpandedBaseNode = collection.OwnerNode != null && collection.OwnerNode.Expanded;
      SaveState(collection, ref context);
    }

    private void SaveState(NodeCollection collection, ref CurrentContext context)
    {
      foreach (Node node in collection)
      {
        if (selection.Contains(node))
          context.SelectedPaths.Add(GetAbsoluteNodePath(node));
        if (node.Expanded)
          context.ExpandedPaths.Add(GetAbsoluteNodePath(node));
        SaveState(node.Nodes, ref context);
      }
    }

    /// <summary>Applies a saved state to the nodes now in the tree with the same paths.</summary>
    public void RestoreContextState(CurrentContext context)
    {
      CurrentContext.SaveOptionsEnum options = context.Options;
      HashSet<string> expanded = new HashSet<string>(context.ExpandedPaths ?? new List<string>());
      HashSet<string> selected = new HashSet<string>(context.SelectedPaths ?? new List<string>());
      List<Node> toSelect = new List<Node>();
      Node focus = null;
      BeginUpdate();
      RestoreState(nodes, options, expanded, selected, context.FocusedPath, toSelect, ref focus);
      if ((options & CurrentContext.SaveOptionsEnum.SelectedNodesPath) != 0 && toSelect.Count > 0)
      {
        toSelect.AddRange(selection);
        selection.Set(toSelect);
      }
      if (focus != null)
        FocusedNode = focus;
      EndUpdate();
      if ((options & CurrentContext.SaveOptionsEnum.ScrollPosition) != 0)
        SetVScrollValue(context.ScrollPosition);
    }

    private void RestoreState(NodeCollection collection, CurrentContext.SaveOptionsEnum options, HashSet<string> expanded,
      HashSet<string> selected, string focusedPath, List<Node> toSelect, ref Node focus)
    {
      foreach (Node node in collection)
      {
        string path = GetAbsoluteNodePath(node);
        if ((options & CurrentContext.SaveOptionsEnum.ExpandedNodesPath) != 0 && expanded.Contains(path))
          node.Expanded = true;
        if (selected.Contains(path))
          toSelect.Add(node);
        if ((options & (CurrentContext.SaveOptionsEnum.FocusedNodePath | CurrentContext.SaveOptionsEnum.SelectedNodesPath)) != 0 && path == focusedPath)
          focus = node;
        RestoreState(node.Nodes, options, expanded, selected, focusedPath, toSelect, ref focus);
      }
    }
    #endregion

    #region Painting
    private static string GetCellText(Node node, TreeListColumn column)
    {
      if (column == null)
        return node.Text ?? string.Empty;
      object value = node[column.Fieldname];
      if (value == null && column.IsTreeColumn)
        return node.Text ?? string.Empty;
      return value != null ? value.ToString() : string.Empty;
    }

    private static TextFormatFlags GetTextFlags(ContentAlignment alignment)
    {
      TextFormatFlags flags = TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.VerticalCenter;
      switch (alignment)
      {
        case ContentAlignment.TopRight:
        case ContentAlignment.MiddleRight:
        case ContentAlignment.BottomRight:
          return flags | TextFormatFlags.Right;
        case ContentAlignment.TopCenter:
        case ContentAlignment.MiddleCenter:
        case ContentAlignment.BottomCenter:
          return flags | TextFormatFlags.HorizontalCenter;
      }
      return flags | TextFormatFlags.Left;
    }

    private static void Fill(Graphics g, Color color, Rectangle rect)
    {
      if (color.IsEmpty || color.A == 0)
        return;
      using (SolidBrush brush = new SolidBrush(color))
        g.FillRectangle(brush, rect);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      Graphics g = e.Graphics;
      g.Clear(BackColor);
      List<TreeListColumn> visible = columns.GetVisibleColumns();
      int offset = hScrollBar.Value;
      Rectangle area = RowsArea;
      Region clip = g.Clip;
      g.SetClip(area);
      List<Node> shown = Rows;
      for (int i = 0; i < VisibleRowCount + 1 && topRow + i < shown.Count; i++)
        PaintRow(g, shown[topRow + i], CalcRowRecangle(i), visible, offset);
      g.Clip = clip;
      if (ColumnsOptions.DrawColumnHeaders)
        PaintHeaders(g, visible, offset);
      base.OnPaint(e);
    }

    private void PaintHeaders(Graphics g, List<TreeListColumn> visible, int offset)
    {
      int height = HeaderHeight;
      int width = ClientSize.Width - (vScrollBar.Visible ? vScrollBar.Width : 0);
      Fill(g, SystemColors.Control, new Rectangle(0, 0, width, height));
      foreach (TreeListColumn column in visible)
      {
        Rectangle rect = column.CalculatedRect;
        rect.X -= offset;
        Color back = column.HeaderFormat.BackColor.IsEmpty ? SystemColors.Control : column.HeaderFormat.BackColor;
        if (column == hotColumn)
          back = ControlPaint.Light(back);
        Fill(g, back, rect);
        Color fore = column.HeaderFormat.ForeColor.IsEmpty ? SystemColors.ControlText : column.HeaderFormat.ForeColor;
        Rectangle textRect = Rectangle.Inflate(rect, -4, 0);
        TextRenderer.DrawText(g, column.Caption ?? string.Empty, Font, textRect, fore, GetTextFlags(column.CellFormat.TextAlignment));
        g.DrawLine(TreeListPainter.HeaderLinePen, rect.Right - 1, rect.Y + 2, rect.Right - 1, rect.Bottom - 3);
      }
      g.DrawLine(TreeListPainter.HeaderLinePen, 0, height - 1, width, height - 1);
    }

    private void PaintRow(Graphics g, Node node, Rectangle rowRect, List<TreeListColumn> visible, int offset)
    {
      foreach (TreeListColumn column in visible)
      {
        Rectangle cell = new Rectangle(column.CalculatedRect.X - offset, rowRect.Y, column.CalculatedRect.Width, rowRect.Height);
        Fill(g, column.CellFormat.BackColor, cell);
      }

      TextFormatting rowFormat = new TextFormatting();
      rowFormat.ForeColor = ForeColor;
      rowFormat.BackColor = Color.Transparent;
      cellPainter.UpdateColors(node, null, true, ref rowFormat);
      Fill(g, rowFormat.BackColor, rowRect);

      if (RowOptions.ShowHeader)
      {
        Rectangle header = new Rectangle(0, rowRect.Y, RowOptions.HeaderWidth, rowRect.Height);
        Fill(g, SystemColors.Control, header);
        if (IsFocusedNode(node))
          using (SolidBrush brush = new SolidBrush(SystemColors.ControlText))
            g.FillPolygon(brush, new Point[] { new Point(3, rowRect.Y + rowRect.Height / 2 - 4), new Point(3, rowRect.Y + rowRect.Height / 2 + 4), new Point(8, rowRect.Y + rowRect.Height / 2) });
      }

      foreach (TreeListColumn column in visible)
      {
        Rectangle cell = new Rectangle(column.CalculatedRect.X - offset, rowRect.Y, column.CalculatedRect.Width, rowRect.Height);
        Rectangle textRect = cell;
        if (column == columns.BaseColumn)
        {
          int x = cell.X + ColumnsOptions.LeftMargin + GetIndentSize(node);
          if (node.HasChildren && cellPainter.IsExpandButtonVisible(node))
            PaintExpander(g, node, new Rectangle(x + ExpanderOffset, rowRect.Y, ExpanderWidth, rowRect.Height));
          x += ExpanderOffset + ExpanderWidth;
          Image image = GetNodeBitmap(node);
          if (image != null)
          {
            g.DrawImage(image, x, rowRect.Y + (rowRect.Height - image.Height) / 2, image.Width, image.Height);
            x += image.Width;
          }
          textRect = new Rectangle(x, cell.Y, Math.Max(0, cell.Right - x), cell.Height);
        }

        TextFormatting format = new TextFormatting();
        format.ForeColor = column.CellFormat.ForeColor.IsEmpty ? rowFormat.ForeColor : column.CellFormat.ForeColor;
        format.BackColor = Color.Transparent;
        cellPainter.UpdateColors(node, column, false, ref format);
        Fill(g, format.BackColor, textRect);
        TextRenderer.DrawText(g, GetCellText(node, column), column.Font, Rectangle.Inflate(textRect, -2, 0), format.ForeColor,
          GetTextFlags(column.CellFormat.TextAlignment));

        if (IsFocusedNode(node) && cellPainter.IsFocusVisibleInColumn(column) && IsFocusVisible(node))
          ControlPaint.DrawFocusRectangle(g, new Rectangle(textRect.X, textRect.Y, textRect.Width - 1, textRect.Height - 1), format.ForeColor, Color.Transparent);

        if (ViewOptions.ShowGridLines)
          g.DrawLine(TreeListPainter.GridLinePen, cell.Right - 1, cell.Y, cell.Right - 1, cell.Bottom - 1);
      }
      if (ViewOptions.ShowGridLines)
        g.DrawLine(TreeListPainter.GridLinePen, rowRect.X, rowRect.Bottom - 1, rowRect.Right, rowRect.Bottom - 1);
      // Selected rows are outlined whatever colours the painter gave them.
      if (IsSelectedNode(node))
        using (Pen pen = new Pen(Focused ? SystemColors.Highlight : SystemColors.GrayText))
          g.DrawRectangle(pen, rowRect.X, rowRect.Y, rowRect.Width - 1, rowRect.Height - 1);
    }

    private void PaintExpander(Graphics g, Node node, Rectangle area)
    {
      Rectangle box = new Rectangle(area.X + (area.Width - 9) / 2, area.Y + (area.Height - 9) / 2, 8, 8);
      using (SolidBrush back = new SolidBrush(BackColor))
        g.FillRectangle(back, box);
      g.DrawRectangle(SystemPens.GrayText, box);
      using (Pen pen = new Pen(ForeColor))
      {
        g.DrawLine(pen, box.X + 2, box.Y + 4, box.Right - 2, box.Y + 4);
        if (!node.Expanded)
          g.DrawLine(pen, box.X + 4, box.Y + 2, box.X + 4, box.Bottom - 2);
      }
    }
    #endregion
  }
}
