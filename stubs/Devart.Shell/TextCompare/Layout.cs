// Stand-in for the shell framework's pane layout of a text comparison (Devart.Shell.TextCompare),
// written from its callers: LayoutInfo says which pane (UnitIndex) stands in the left, centre and
// right places and below them; the LayoutManager lays the panes' HostPanels out side by side (or
// one above the other), with the base pane (Common) below when IsUseForthUnit is on; the
// UnitsContainer holds the panes made so far and UnitsMapping tells their visible order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Devart.Shell.Compare;

namespace Devart.Shell.TextCompare
{
  /// <summary>The pane in each place: left, centre, right and bottom; None leaves a place out.</summary>
  public class LayoutInfo : IEquatable<LayoutInfo>
  {
    public LayoutInfo(UnitIndex left, UnitIndex middle, UnitIndex right, UnitIndex bottom)
    {
      Left = left;
      Middle = middle;
      Right = right;
      Bottom = bottom;
    }

    public UnitIndex Left { get; private set; }
    public UnitIndex Middle { get; private set; }
    public UnitIndex Right { get; private set; }
    public UnitIndex Bottom { get; private set; }

    /// <summary>The panes of the top row, left to right.</summary>
    public IEnumerable<UnitIndex> TopRow
    {
      get
      {
        if (Left != UnitIndex.None)
          yield return Left;
        if (Middle != UnitIndex.None)
          yield return Middle;
        if (Right != UnitIndex.None)
          yield return Right;
      }
    }

    public bool Equals(LayoutInfo other)
    {
      return other != null && Left == other.Left && Middle == other.Middle && Right == other.Right && Bottom == other.Bottom;
    }

    public override bool Equals(object obj)
    {
      return Equals(obj as LayoutInfo);
    }

    public override int GetHashCode()
    {
      return ((int)Left << 12) ^ ((int)Middle << 8) ^ ((int)Right << 4) ^ (int)Bottom;
    }
  }

  /// <summary>The panes made so far, by index (enumerated in index order).</summary>
  public class BaseUnitsContainer<T> : IEnumerable<T> where T : CompareUnit
  {
    private readonly SortedDictionary<UnitIndex, T> units = new SortedDictionary<UnitIndex, T>();

    /// <summary>The pane of that index, or null when it has not been made.</summary>
    public T this[UnitIndex index]
    {
      get
      {
        T unit;
        return units.TryGetValue(index, out unit) ? unit : null;
      }
    }

    /// <summary>The pane showing that editor, or null.</summary>
    public T this[ITextEditor editor]
    {
      get
      {
        foreach (T unit in units.Values)
          if (unit.Editor == editor)
            return unit;
        return null;
      }
    }

    public int Count
    {
      get { return units.Count; }
    }

    public UnitIndex GetIndex(CompareUnit unit)
    {
      foreach (KeyValuePair<UnitIndex, T> pair in units)
        if (pair.Value == unit)
          return pair.Key;
      return UnitIndex.None;
    }

    internal void Add(UnitIndex index, T unit)
    {
      units[index] = unit;
    }

    internal void Clear()
    {
      units.Clear();
    }

    public IEnumerator<T> GetEnumerator()
    {
      return new List<T>(units.Values).GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }

  public class UnitsContainer : BaseUnitsContainer<CompareUnit>
  {
    private readonly TextCompareControl owner;

    public UnitsContainer(TextCompareControl owner)
    {
      this.owner = owner;
    }

    /// <summary>The shown panes in their order.</summary>
    public IEnumerable<CompareUnit> VisibleUnits
    {
      get
      {
        foreach (UnitIndex index in owner.UnitsMapping.VisibleIndexes)
        {
          CompareUnit unit = this[index];
          if (unit != null)
            yield return unit;
        }
      }
    }

    public int VisibleCount
    {
      get
      {
        int count = 0;
        foreach (CompareUnit unit in VisibleUnits)
          count++;
        return count;
      }
    }
  }

  /// <summary>
  /// The visible order of the panes. An ordinal index (First, Second, Third) is a place in that
  /// order; a unit index names a pane.
  /// </summary>
  public class UnitsMapping
  {
    private readonly TextCompareControl owner;

    public UnitsMapping(TextCompareControl owner)
    {
      this.owner = owner;
    }

    /// <summary>The shown panes' indexes: the top row left to right, then the bottom pane.</summary>
    public IList<UnitIndex> VisibleIndexes
    {
      get
      {
        List<UnitIndex> result = new List<UnitIndex>();
        LayoutManager layout = owner.LayoutManager;
        if (layout == null || layout.Current == null)
          return result;
        result.AddRange(layout.Current.TopRow);
        UnitIndex bottom = layout.BottomUnit;
        if (bottom != UnitIndex.None && !result.Contains(bottom))
          result.Add(bottom);
        return result;
      }
    }

    public UnitIndex FirstVisibleUnitIndex
    {
      get
      {
        IList<UnitIndex> visible = VisibleIndexes;
        return visible.Count > 0 ? visible[0] : UnitIndex.None;
      }
    }

    /// <summary>The pane at an ordinal place (First is the first shown), or None.</summary>
    public UnitIndex GetUnitIndexByOrdinaryIndex(UnitIndex ordinaryIndex)
    {
      IList<UnitIndex> visible = VisibleIndexes;
      int place = (int)ordinaryIndex - 1;
      return place >= 0 && place < visible.Count ? visible[place] : UnitIndex.None;
    }

    public CompareUnit GetUnitByOrdinaryIndex(UnitIndex ordinaryIndex)
    {
      return owner.UnitsContainer[GetUnitIndexByOrdinaryIndex(ordinaryIndex)];
    }

    /// <summary>The ordinal place of a shown pane (First..), or None.</summary>
    public UnitIndex GetOrdinaryIndex(CompareUnit unit)
    {
      IList<UnitIndex> visible = VisibleIndexes;
      int place = visible.IndexOf(owner.UnitsContainer.GetIndex(unit));
      return place >= 0 ? (UnitIndex)(place + 1) : UnitIndex.None;
    }

    /// <summary>The next shown pane; for null the first; null after the last.</summary>
    public CompareUnit GetNextUnit(CompareUnit unit)
    {
      IList<UnitIndex> visible = VisibleIndexes;
      if (unit == null)
        return visible.Count > 0 ? owner.UnitsContainer[visible[0]] : null;
      int place = visible.IndexOf(owner.UnitsContainer.GetIndex(unit));
      return place >= 0 && place + 1 < visible.Count ? owner.UnitsContainer[visible[place + 1]] : null;
    }

    /// <summary>The previous shown pane; for null the last; null before the first.</summary>
    public CompareUnit GetPreviousUnit(CompareUnit unit)
    {
      IList<UnitIndex> visible = VisibleIndexes;
      if (unit == null)
        return visible.Count > 0 ? owner.UnitsContainer[visible[visible.Count - 1]] : null;
      int place = visible.IndexOf(owner.UnitsContainer.GetIndex(unit));
      return place > 0 ? owner.UnitsContainer[visible[place - 1]] : null;
    }
  }

  public class LayoutManager
  {
    private const int SplitterWidth = 4;
    private readonly TextCompareControl owner;
    private readonly Panel surface;
    private readonly Dictionary<UnitIndex, HostPanel> panels = new Dictionary<UnitIndex, HostPanel>();
    private LayoutInfo current;
    private bool isUseForthUnit;
    private bool horizontal;

    public event EventHandler LayoutChanged;

    public LayoutManager(TextCompareControl owner, Panel surface)
    {
      this.owner = owner;
      this.surface = surface;
      surface.Resize += delegate { Arrange(); };
    }

    public LayoutInfo Current
    {
      get { return current; }
    }

    /// <summary>The base pane (Common) is shown below the others.</summary>
    public bool IsUseForthUnit
    {
      get { return isUseForthUnit; }
      set
      {
        if (isUseForthUnit == value)
          return;
        isUseForthUnit = value;
        Apply(current);
      }
    }

    /// <summary>The panes stand one above the other instead of side by side.</summary>
    public bool Horizontal
    {
      get { return horizontal; }
      set
      {
        if (horizontal == value)
          return;
        horizontal = value;
        Arrange();
        OnLayoutChanged();
      }
    }

    /// <summary>The pane shown below: the layout's bottom pane, or the base pane while IsUseForthUnit is on.</summary>
    public UnitIndex BottomUnit
    {
      get
      {
        if (current != null && current.Bottom != UnitIndex.None)
          return current.Bottom;
        return isUseForthUnit ? UnitIndex.Common : UnitIndex.None;
      }
    }

    public HostPanel GetHostPanel(UnitIndex index)
    {
      HostPanel panel;
      if (!panels.TryGetValue(index, out panel))
      {
        panel = new HostPanel();
        panel.Visible = false;
        surface.Controls.Add(panel);
        panels[index] = panel;
      }
      return panel;
    }

    /// <summary>Shows the layout's panes (making the ones not made yet) and hides the others.</summary>
    public void Apply(LayoutInfo layout)
    {
      if (layout == null)
        return;
      current = layout;
      foreach (UnitIndex index in owner.UnitsMapping.VisibleIndexes)
        owner.EnsureUnit(index);
      Arrange();
      OnLayoutChanged();
    }

    private void OnLayoutChanged()
    {
      EventHandler handler = LayoutChanged;
      if (handler != null)
        handler(this, EventArgs.Empty);
    }

    /// <summary>Places the shown panels: the top row split evenly, the bottom pane a third of the height.</summary>
    public void Arrange()
    {
      if (current == null)
        return;
      IList<UnitIndex> visible = owner.UnitsMapping.VisibleIndexes;
      List<UnitIndex> top = new List<UnitIndex>(current.TopRow);
      UnitIndex bottom = BottomUnit;
      Rectangle area = surface.ClientRectangle;
      int bottomHeight = bottom != UnitIndex.None ? area.Height / 3 : 0;
      Rectangle topArea = new Rectangle(area.Left, area.Top, area.Width, area.Height - bottomHeight - (bottomHeight > 0 ? SplitterWidth : 0));
      surface.SuspendLayout();
      try
      {
        foreach (KeyValuePair<UnitIndex, HostPanel> pair in panels)
          pair.Value.Visible = visible.Contains(pair.Key);
        for (int i = 0; i < top.Count; i++)
        {
          HostPanel panel = GetHostPanel(top[i]);
          Rectangle bounds;
          if (horizontal)
          {
            int height = (topArea.Height - SplitterWidth * (top.Count - 1)) / top.Count;
            bounds = new Rectangle(topArea.Left, topArea.Top + i * (height + SplitterWidth), topArea.Width, height);
          }
          else
          {
            int width = (topArea.Width - SplitterWidth * (top.Count - 1)) / top.Count;
            bounds = new Rectangle(topArea.Left + i * (width + SplitterWidth), topArea.Top, width, topArea.Height);
          }
          panel.Bounds = bounds;
          panel.Visible = true;
        }
        if (bottom != UnitIndex.None)
        {
          HostPanel panel = GetHostPanel(bottom);
          panel.Bounds = new Rectangle(area.Left, area.Bottom - bottomHeight, area.Width, bottomHeight);
          panel.Visible = true;
        }
      }
      finally
      {
        surface.ResumeLayout(true);
      }
    }

    internal void Clear()
    {
      foreach (HostPanel panel in panels.Values)
        panel.Dispose();
      panels.Clear();
    }
  }
}
