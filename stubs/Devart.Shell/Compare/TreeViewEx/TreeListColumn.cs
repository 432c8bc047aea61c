// Stand-in for the shell framework's tree-list columns, options and cell painting
// (Devart.Shell.Compare.TreeViewEx), written from their callers (006 folder trees, 005 structure
// tree): columns by field name with widths, formats and visibility; the view options; the painter
// a tree asks for the colours of each row and cell; the saved view state of a tree.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace Devart.Shell.Compare.TreeViewEx
{
  public class CellFormat
  {
    public CellFormat()
    {
      TextAlignment = ContentAlignment.MiddleLeft;
    }

    public ContentAlignment TextAlignment { get; set; }

    /// <summary>Color.Empty leaves the tree's own colour.</summary>
    public Color BackColor { get; set; }

    public Color ForeColor { get; set; }
  }

  public class TreeListColumn
  {
    private int width = 100;
    private int visibleIndex;
    private Font font;
    private bool autoSize;

    public TreeListColumn(string fieldname, string caption) : this(fieldname, caption, false)
    {
    }

    /// <param name="isTreeColumn">The column that draws the tree: indent, expand buttons and images.</param>
    public TreeListColumn(string fieldname, string caption, bool isTreeColumn)
    {
      Fieldname = fieldname;
      Caption = caption;
      IsTreeColumn = isTreeColumn;
      CellFormat = new CellFormat();
      HeaderFormat = new CellFormat();
      visibleIndex = int.MaxValue;
    }

    public string Fieldname { get; private set; }

    public string Caption { get; set; }

    public bool IsTreeColumn { get; private set; }

    public CellFormat CellFormat { get; private set; }

    public CellFormat HeaderFormat { get; private set; }

    internal TreeListView Owner { get; set; }

    public int Width
    {
      get { return width; }
      set
      {
        width = Math.Max(0, value);
        Changed();
      }
    }

    /// <summary>An auto-size column takes the width the other columns leave, at least AutoSizeMinSize.</summary>
    public bool AutoSize
    {
      get { return autoSize; }
      set
      {
        autoSize = value;
        Changed();
      }
    }

    public int AutoSizeMinSize { get; set; }

    /// <summary>Order among the shown columns; -1 hides the column.</summary>
    public int VisibleIndex
    {
      get { return visibleIndex; }
      set
      {
        visibleIndex = value;
        Changed();
      }
    }

    public bool Visible
    {
      get { return visibleIndex >= 0; }
    }

    public Font Font
    {
      get { return font ?? (Owner != null ? Owner.Font : System.Windows.Forms.Control.DefaultFont); }
      set
      {
        font = value;
        Changed();
      }
    }

    /// <summary>Where the column lies in the tree, header height; set by the tree's layout.</summary>
    public Rectangle CalculatedRect { get; internal set; }

    private void Changed()
    {
      if (Owner != null)
        Owner.OnColumnsChanged();
    }
  }

  public class TreeListColumnCollection : IEnumerable<TreeListColumn>
  {
    private readonly List<TreeListColumn> list = new List<TreeListColumn>();
    private readonly TreeListView owner;

    internal TreeListColumnCollection(TreeListView owner)
    {
      this.owner = owner;
    }

    public int Count
    {
      get { return list.Count; }
    }

    public TreeListColumn this[int index]
    {
      get { return list[index]; }
    }

    public TreeListColumn this[string fieldname]
    {
      get { return list.Find(c => c.Fieldname == fieldname); }
    }

    /// <summary>The tree column, else the first one.</summary>
    public TreeListColumn BaseColumn
    {
      get { return list.Find(c => c.IsTreeColumn) ?? (list.Count > 0 ? list[0] : null); }
    }

    public void Add(TreeListColumn column)
    {
      if (column.VisibleIndex == int.MaxValue)
        column.VisibleIndex = list.Count;
      list.Add(column);
      column.Owner = owner;
      owner.OnColumnsChanged();
    }

    public void AddRange(TreeListColumn[] columns)
    {
      foreach (TreeListColumn column in columns)
        Add(column);
    }

    /// <summary>The shown columns in their visible order.</summary>
    public List<TreeListColumn> GetVisibleColumns()
    {
      List<TreeListColumn> visible = list.FindAll(c => c.Visible);
      visible.Sort((a, b) => a.VisibleIndex != b.VisibleIndex ? a.VisibleIndex.CompareTo(b.VisibleIndex) : list.IndexOf(a).CompareTo(list.IndexOf(b)));
      return visible;
    }

    public IEnumerator<TreeListColumn> GetEnumerator()
    {
      return list.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }

  public class ColumnsOptions
  {
    private readonly TreeListView owner;
    private bool drawColumnHeaders = true;
    private int leftMargin = 2;

    internal ColumnsOptions(TreeListView owner)
    {
      this.owner = owner;
      IsAllowResize = true;
      IsDrawHotColumn = true;
    }

    public bool DrawColumnHeaders
    {
      get { return drawColumnHeaders; }
      set
      {
        drawColumnHeaders = value;
        owner.OnColumnsChanged();
      }
    }

    /// <summary>Column borders in the header can be dragged.</summary>
    public bool IsAllowResize { get; set; }

    /// <summary>The header under the mouse is drawn lit.</summary>
    public bool IsDrawHotColumn { get; set; }

    /// <summary>Space inside the tree column before the indent.</summary>
    public int LeftMargin
    {
      get { return leftMargin; }
      set
      {
        leftMargin = value;
        owner.Invalidate();
      }
    }
  }

  public class RowOptions
  {
    private readonly TreeListView owner;
    private bool showHeader = true;
    private int itemHeight = 18;

    internal RowOptions(TreeListView owner)
    {
      this.owner = owner;
    }

    /// <summary>A narrow strip at the left of each row that marks the focused one.</summary>
    public bool ShowHeader
    {
      get { return showHeader; }
      set
      {
        showHeader = value;
        owner.OnColumnsChanged();
      }
    }

    public int HeaderWidth
    {
      get { return showHeader ? 12 : 0; }
    }

    public int ItemHeight
    {
      get { return itemHeight; }
      set
      {
        itemHeight = Math.Max(1, value);
        owner.OnStructureChanged();
      }
    }
  }

  public class ViewOptions
  {
    private readonly TreeListView owner;
    private bool showGridLines = true;

    internal ViewOptions(TreeListView owner)
    {
      this.owner = owner;
    }

    public bool ShowGridLines
    {
      get { return showGridLines; }
      set
      {
        showGridLines = value;
        owner.Invalidate();
      }
    }
  }

  /// <summary>Pens shared by all trees.</summary>
  public static class TreeListPainter
  {
    private static Pen gridLinePen = SystemPens.ControlLight;
    private static Pen headerLinePen = SystemPens.ControlDark;

    public static Pen GridLinePen
    {
      get { return gridLinePen; }
      set { gridLinePen = value ?? SystemPens.ControlLight; }
    }

    public static Pen HeaderLinePen
    {
      get { return headerLinePen; }
      set { headerLinePen = value ?? SystemPens.ControlDark; }
    }
  }

  public struct TextFormatting
  {
    public Color ForeColor;
    public Color BackColor;
  }

  /// <summary>
  /// Gives the tree the colours of a row and of its cells. For each row the tree first asks with
  /// no column and isHighlighted true (the row's background), then for each shown column with
  /// isHighlighted false; Color.Transparent leaves what lies below.
  /// </summary>
  public class CellPainter
  {
    protected TreeListView m_owner;

    public CellPainter(TreeListView owner)
    {
      m_owner = owner;
    }

    public virtual void UpdateColors(Node node, TreeListColumn column, bool isHighlighted, ref TextFormatting format)
    {
      bool selected = m_owner.IsSelectedNode(node);
      if (isHighlighted)
      {
        format.BackColor = selected ? (m_owner.Focused ? SystemColors.Highlight : SystemColors.ControlLight) : Color.Transparent;
        return;
      }
      format.BackColor = Color.Transparent;
      if (selected && m_owner.Focused)
        format.ForeColor = SystemColors.HighlightText;
    }

    /// <summary>Whether the focus frame of the focused row is drawn in this column.</summary>
    protected virtual bool IsFocusVisible(TreeListColumn column)
    {
      return column == m_owner.Columns.BaseColumn;
    }

    internal bool IsFocusVisibleInColumn(TreeListColumn column)
    {
      return IsFocusVisible(column);
    }

    /// <summary>Whether a node with children shows its expand button.</summary>
    public virtual bool IsExpandButtonVisible(Node node)
    {
      return true;
    }
  }

  /// <summary>Where a context menu was asked for.</summary>
  public enum ContextMenuLocationType
  {
    /// <summary>Right click on a row.</summary>
    Node,
    /// <summary>The keyboard, for the focused row.</summary>
    FocusedNode,
    /// <summary>Right click on the column headers.</summary>
    ColumnHeader,
    /// <summary>Right click below the rows.</summary>
    Empty
  }

  /// <summary>
  /// The view state of a tree (scroll position, selected, expanded and focused rows by their
  /// paths), saved before its nodes are rebuilt and restored after.
  /// </summary>
  public struct CurrentContext
  {
    [Flags]
    public enum SaveOptionsEnum
    {
      None = 0,
      FocusedNodePath = 1,
      ScrollPosition = 2,
      SelectedNodesPath = 4,
      ExpandedNodesPath = 8,
      IsExpandedBaseNode = 16
    }

    public static readonly CurrentContext Empty = new CurrentContext();

    public SaveOptionsEnum Options;

    /// <summary>Whether the node whose children were saved was expanded.</summary>
    public bool IsExpandedBaseNode;

    internal int ScrollPosition;
    internal string FocusedPath;
    internal List<string> SelectedPaths;
    internal List<string> ExpandedPaths;
  }
}
