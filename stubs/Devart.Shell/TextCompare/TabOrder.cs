// Stand-in for the shell framework's pane tab order (Devart.Shell.Tab), written from its callers (the
// namespace is imported by 005's open-file actions): the pane that Ctrl+Tab (Ctrl+Shift+Tab) moves
// to in a text comparison, around the shown panes.
using Devart.Shell.TextCompare;

namespace Devart.Shell.Tab
{
  public static class TabOrder
  {
    /// <summary>The next (or previous) shown pane, wrapping around; the first shown one for null.</summary>
    public static CompareUnit GetNext(TextCompareControl control, CompareUnit unit, bool forward)
    {
      UnitsMapping mapping = control.UnitsMapping;
      CompareUnit next = forward ? mapping.GetNextUnit(unit) : mapping.GetPreviousUnit(unit);
      if (next == null && unit != null)
        next = forward ? mapping.GetNextUnit(null) : mapping.GetPreviousUnit(null);
      return next;
    }
  }
}
