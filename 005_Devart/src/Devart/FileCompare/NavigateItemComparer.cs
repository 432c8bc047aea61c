using System;
using System.Collections.Generic;

namespace Devart.FileCompare
{
  /// <summary>
  /// Orders Difference Explorer items by element kind (in the order of ElementType), then by text,
  /// then by their order in the file.
  /// </summary>
  public class NavigateItemComparer : IComparer<NavigateItem>
  {
    public int Compare(NavigateItem x, NavigateItem y)
    {
      if (ReferenceEquals(x, y))
        return 0;
      if (x == null)
        return -1;
      if (y == null)
        return 1;
      int result = GetKind(x).CompareTo(GetKind(y));
      if (result == 0)
        result = string.Compare(x.Text, y.Text, StringComparison.OrdinalIgnoreCase);
      if (result == 0)
        result = x.OrderNumber.CompareTo(y.OrderNumber);
      return result;
    }

    private static int GetKind(NavigateItem item)
    {
      CodeElement element = item.GetCodeElement();
      return element != null ? (int)element.Description.Type : int.MaxValue;
    }
  }
}
