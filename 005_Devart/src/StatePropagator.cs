/*
 * Sets each element's comparison state from its structure results and pushes it down the tree. A
 * single uniform state is kept, mixed states become Modified, and an element with no results
 * inherits its parent's state. The results are cleared once used.
 */
#region using

using Devart.FileCompare;
using Devart.Shell;

#endregion

static class StatePropagator
{
  public static void PropagateState(CodeElement element, ComparisonState parentState)
  {
    ComparisonState result=0;
    foreach (Devart.Shell.TextCompare.StructureResult sr in element.GetStructureResults())
    {
      if (sr.State!=result && result!=0)
      {
          result=ComparisonState.Modified;
          break;
      }
      result=sr.State;
    }

    if (result==0)
    {
      result=parentState;
    }

    element.SetComparisonState(result);
    element.GetStructureResults().Clear();
    foreach (var child in element.Children)
    {
      PropagateState(child, result);
    }
  }
}
