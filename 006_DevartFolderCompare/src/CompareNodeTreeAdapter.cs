/*
 * Exposes CompareNode trees through ITreeAdapter. The parent is ParentNode, children come from
 * IFolderNode.Children, and only folder nodes count as containers.
 */
#region Using Directives

using System.Collections.Generic;

#endregion

namespace Devart.FolderCompare
{
  public class CompareNodeTreeAdapter : ITreeAdapter<CompareNode>
  {
    /// <summary>
    /// The adapter keeps no state, so this shared instance can be reused.
    /// </summary>
    public static CompareNodeTreeAdapter Instance = new CompareNodeTreeAdapter();

    public CompareNodeTreeAdapter()
    {
    }

    #region ITreeAdapter<CompareNode> Members

    CompareNode ITreeAdapter<CompareNode>.GetParent(CompareNode data)
    {
      return data.ParentNode;
    }

    /// <summary>
    /// File nodes return null, not an empty list.
    /// </summary>
    IList<CompareNode> ITreeAdapter<CompareNode>.GetChildren(CompareNode data)
    {
      IFolderNode folderNode = data as IFolderNode;
      if (folderNode != null)
      {
        return folderNode.Children;
      }
      else
      {
        return null;
      }
    }

    public bool IsContainer(CompareNode node)
    {
      return node is IFolderNode;
    }

    #endregion
  }
}
