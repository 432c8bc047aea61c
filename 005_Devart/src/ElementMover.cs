/*
 * Finds children that changed relative order between two compared files and reports them as moved
 * blocks. For each parent, only children with a counterpart in the map are considered. The
 * heaviest chain of children whose counterparts keep source order stays in place, and every other
 * child, together with its counterpart, gets IsMoved. CompareBlocks then walks the tree, turns
 * each moved element's structure results into paired source and target line ranges, sorts both
 * lists and combines them. CompareBlocks only reads IsMoved, so blocks appear only after Process
 * has marked the tree.
 */
#region using

using System;
using System.Collections.Generic;
using Devart.FileCompare;
using Devart.Shell;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;

#endregion

sealed class ElementMover
{
  private readonly CodeElement root;
  private readonly CodeElementMap map;

  private ElementMover(CodeElement root, CodeElementMap map)
  {
    this.root = root;
    this.map = map;
  }

  public static void Process(CodeElement root, CodeElementMap map)
  {
    ElementMover mover=new ElementMover(root, map);
    mover.MarkMovedElements(root);
  }

  public static void CompareBlocks(CodeElement root, CodeElementMap map, out IComparedBlocks sourceBlocks, out IComparedBlocks targetBlocks)
  {
    ElementMover mover=new ElementMover(root, map);
    sourceBlocks=new ComparedBlocks();
    targetBlocks=new ComparedBlocks();
    mover.CollectMovedBlocks(root, sourceBlocks, targetBlocks);
    sourceBlocks.Sort();
    targetBlocks.Sort();
    ComparedBlocks.CombineResults(ref sourceBlocks, ref targetBlocks);
  }

  #region Private Members

  /// <summary>
  /// A weighted longest order-preserving chain is kept and the remainder is marked moved. Children
  /// are processed before their parent, bottom-up.
  /// </summary>
  private void MarkMovedElements(CodeElement parent)
  {
    List<CodeElement> elements, mappedElements;
    GetMappedChildren(parent, out elements, out mappedElements);
    // An unmapped parent or one with no mapped children stops here, so its descendants are not
    // visited either.
    if (elements.Count==0) return;
    foreach (CodeElement element in elements) MarkMovedElements(element);
    MoveCandidate[] candidates=new MoveCandidate[elements.Count];
    MoveCandidate result=null;
    for (int i=0; i<elements.Count; i++)
    {
      ThreadCanceler.CheckCancel();
      CodeElement current=elements[i];
      CodeElement mapped=map.GetMappedElement(current, true);
      MoveCandidate max=null;
      for (int j=0; j<i; j++)
      {
        MoveCandidate maxElem=candidates[j];
        if (maxElem.GetMappedElement().Scope.StartLine <= mapped.Scope.StartLine)
        {
          if (max==null || maxElem.GetWeight()>max.GetWeight())
            max=maxElem;
        }
      }
      candidates[i]=new MoveCandidate(current, mapped, max);
      if (result==null || candidates[i].GetWeight()>result.GetWeight()) result=candidates[i];
    }

    // Walking back from the heaviest candidate removes the kept chain; whatever remains in
    // elements has moved.
    for (MoveCandidate elem=result; elem!=null; elem=elem.GetPrevious())
      elements.Remove(elem.GetElement());

    foreach (CodeElement element in elements)
    {
      element.IsMoved = true;
      map.GetMappedElement(element, true).IsMoved=true;
    }
  }

  /// <summary>
  /// Children are collected before their parent. A moved element's range starts at its first
  /// result's start line and grows only over results beginning exactly where the range currently
  /// ends. For example, source results 5-8, 8-12 and 20-25 give 5-12.
  /// </summary>
  private void CollectMovedBlocks(CodeElement parent, IComparedBlocks sourceBlocks, IComparedBlocks targetBlocks)
  {
    foreach (var element in parent.Children)
    {
      CollectMovedBlocks(element, sourceBlocks, targetBlocks);
      if (element.IsMoved)
      {
        List<StructureResult> results=element.GetStructureResults();
        if (results.Count>0)
        {
          int sourceStart=results[0].SourceScope.StartLine;
          int sourceEnd=sourceStart;
          int targetStart=results[0].TargetScope.StartLine;
          int targetEnd=targetStart;
          for (int i=0; i<results.Count; i++)
          {
            if (results[i].SourceScope.StartLine==sourceEnd)
              sourceEnd=results[i].SourceScope.EndLine;
            if (results[i].TargetScope.StartLine==targetEnd)
              targetEnd=results[i].TargetScope.EndLine;
          }
          // One result object is shared by the source and target blocks, which ties the two into a
          // pair.
          IComparedBlockResult cur=new ComparedBlockResult(ComparisonState.Moved);
          sourceBlocks.Add(new ComparedBlock(new BlockScope(sourceStart, sourceEnd), cur));
          targetBlocks.Add(new ComparedBlock(new BlockScope(targetStart, targetEnd), cur));
        }
      }
    }
  }

  /// <summary>
  /// Both lists stay empty when the parent itself has no counterpart; otherwise they hold the
  /// mapped children in child order, index-aligned with their counterparts.
  /// </summary>
  private void GetMappedChildren(CodeElement parent, out List<CodeElement> elements, out List<CodeElement> mappedElements)
  {
    elements=new List<CodeElement>();
    mappedElements=new List<CodeElement>();
    if (map.GetMappedElement(parent, true)==null) return;
    foreach (var element in parent.Children)
    {
      var linked=map.GetMappedElement(element, true);
      if (linked!=null)
      {
        elements.Add(element);
        mappedElements.Add(linked);
      }
    }
  }

  private int CompareScopes(CodeElement first, CodeElement second)
  {
    return first.Scope.CompareTo(second.Scope);
  }

  #endregion

  #region MoveCandidate

  sealed class MoveCandidate
  {
    private readonly int weight;
    private readonly MoveCandidate previous;
    private readonly CodeElement element;
    private readonly CodeElement mappedElement;

    public MoveCandidate(CodeElement element, CodeElement mappedElement, MoveCandidate previous)
    {
      this.element=element;
      this.mappedElement=mappedElement;
      this.previous=previous;
      if (element.Description.Type!=ElementType.Delegate && element.Description.Type!=ElementType.Field &&
          element.Description.Type!=ElementType.Import)
        weight=20;
      weight+=(element.Scope.EndLine-element.Scope.StartLine)+(mappedElement.Scope.EndLine-mappedElement.Scope.StartLine);
      if (previous!=null) weight+=previous.weight;
    }

    public CodeElement GetElement()
    {
      return element;
    }

    public CodeElement GetMappedElement()
    {
      return mappedElement;
    }

    public int GetWeight()
    {
      return weight;
    }

    public MoveCandidate GetPrevious()
    {
      return previous;
    }
  }

  #endregion
}
