/*
 * A node of a parsed code structure tree. Each element keeps its parent, ordered children, a
 * description used for matching, the lines it covers and its comparison outcome. The children
 * collection keeps every child's Index equal to its position, and Index is -1 for an element never
 * added, or since removed or replaced. The parent is fixed at construction and is not changed when
 * the element is added to a collection.
 */
namespace Devart.FileCompare
{
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using Devart.Shell;
  using Devart.Shell.Compare;
  using Devart.Shell.TextCompare;

  /// <summary>
  /// Элемент кода.
  /// </summary>
  public class CodeElement
  {
    private readonly CodeElement _parent;
    private readonly IList<CodeElement> _children;
    private ElementDescriptionBase _description;
    private BlockScope _scope;
    private ComparisonState _comparisonState;
    private bool _moved;
    private List<StructureResult> _structureParseResults;
    private int _index;

    public CodeElement(CodeElement parent, ElementDescriptionBase description, BlockScope scope)
    {
      _parent = parent;
      _children = new ElementCollection();
      _description = description;
      _scope = scope;
      _structureParseResults = new List<StructureResult>();
      _index = -1;
    }

    public CodeElement Parent
    {
      get
      {
        return _parent;
      }
    }

    public IList<CodeElement> Children
    {
      get
      {
        return _children;
      }
    }

    public ElementDescriptionBase Description
    {
      get
      {
        return _description;
      }
    }

    public BlockScope Scope
    {
      get
      {
        return _scope;
      }

      set
      {
        _scope = value;
      }
    }

    public ComparisonState ComparisonState
    {
      get
      {
        return _comparisonState;
      }
    }

    internal void SetComparisonState(ComparisonState value)
    {
      _comparisonState = value;
    }

    public bool IsMoved
    {
      get
      {
        return _moved;
      }

      set
      {
        _moved = value;
      }
    }

    public int Index
    {
      get
      {
        return _index;
      }
    }

    /// <summary>
    /// Returns the live list, so callers add results to the element directly.
    /// </summary>
    internal List<StructureResult> GetStructureResults()
    {
      return _structureParseResults;
    }

    public int GetRelevance(CodeElement other)
    {
      // Relevance is decided entirely by the two descriptions.
      return Description.GetRelevance(other.Description);
    }

    private sealed class ElementCollection : Collection<CodeElement>
    {
      public ElementCollection()
      {
      }

      protected override void InsertItem(int index, CodeElement item)
      {
        // After inserting at 1 into [a, b], the new item gets index 1 and b moves from 1 to 2;
        // null entries are skipped.
        base.InsertItem(index, item);
        if (item != null)
        {
          item._index = index;
        }

        for (int i = index + 1; i < Count; i++)
        {
          CodeElement next = Items[i];
          if (next != null)
          {
            next._index++;
          }
        }
      }

      protected override void RemoveItem(int index)
      {
        CodeElement current = Items[index];
        base.RemoveItem(index);
        // The removed item becomes -1 and each later item shifts down by one.
        if (current != null)
        {
          current._index = -1;
        }

        for (int i = index; i < Count; i++)
        {
          current = Items[i];
          if (current != null)
          {
            current._index--;
          }
        }
      }

      protected override void SetItem(int index, CodeElement item)
      {
        CodeElement oldChild = Items[index];
        base.SetItem(index, item);
        // Replacement leaves the other positions unchanged, so only the old and new items are
        // updated.
        if (oldChild != null)
        {
          oldChild._index = -1;
        }

        if (item != null)
        {
          item._index = index;
        }
      }
    }
  }
}
