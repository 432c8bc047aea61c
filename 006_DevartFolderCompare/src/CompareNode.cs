/*
 * Base of the folder and file nodes in a comparison tree. Each node keeps a name, a parent link
 * and a modified date. Create builds the concrete node, links it into a folder parent and lets an
 * info provider fill in the date and length. Equality goes by kind and name only.
 */
#region Using Directives

using System;
using Devart.Common;
using Devart.Shell.Compare;

#endregion

namespace Devart.FolderCompare
{
  public abstract class CompareNode
  {
    private string name;
    private CompareNode parentNode;
    /// <summary>
    /// DateTime.MinValue means the date is not yet loaded; FileSystemNodeInfoProvider reads the
    /// date only while it holds that value.
    /// </summary>
    private DateTime modifiedDate;

    public CompareNode(string name)
    {
      this.name = name;
      this.modifiedDate = DateTime.MinValue;
    }
    
    public CompareNode ParentNode
    {
      get { return parentNode; }
    }

    internal void SetParentNode(CompareNode parentNode)
    {
      this.parentNode = parentNode;
    }

    public string Name
    {
      get { return name; }
    }

    internal void Rename(string name)
    {
      this.name = name;
    }

    public DateTime ModifiedDate
    {
      get { return modifiedDate; }
      set { modifiedDate = value; }
    }

    public static bool operator ==(CompareNode first, CompareNode second)
    {
      if (Object.ReferenceEquals(first, second))
      {
        return true;
      }
      if (Object.ReferenceEquals(first, null))
      {
        return false;
      }
      if (Object.ReferenceEquals(null, second))
      {
        return false;
      }
      return first.Equals(second);
    }

    public static bool operator !=(CompareNode first, CompareNode second)
    {
      return !(first == second);
    }

    /// <summary>
    /// Parents are not compared, so same-named nodes of the same kind in different folders are
    /// equal. A non-CompareNode argument falls back to reference equality.
    /// </summary>
    public override bool Equals(object obj)
    {
      CompareNode node = obj as CompareNode;
      if (node != null)
      {
        return (node is IFolderNode) == (this is IFolderNode) && PathHelper.PathsAreEqual(node.Name, this.Name);
      }
      return base.Equals(obj);
    }

    public override int GetHashCode()
    {
      // Hashes the lower-cased name, as PathHelper compares it and NodePath hashes it, and the node
      // kind, matching Equals.
      return this.Name.ToLowerInvariant().GetHashCode() ^ ((this is IFolderNode) ? 1 : 0);
    }

    public override string ToString()
    {
      return this.Name;
    }

    /// <summary>
    /// A container that is not a folder node is ignored, which leaves the node parentless. With a
    /// null infoProvider, no date or length lookup runs.
    /// </summary>
    public static CompareNode Create(bool isFolder, string name, CompareNode containerNode, INodeInfoProvider infoProvider)
    {
      CompareNode res = null;
      if (isFolder)
      {
        res = new FolderNode(name);
      }
      else
      {
        res = new FileNode(name);
      }
      if (containerNode is IFolderNode)
      {
        res.SetParentNode(containerNode);
        (containerNode as IFolderNode).Children.Add(res);
      }
      if (infoProvider != null)
      {
        infoProvider.CheckNodeModifiedDate(res);
        if (res is IFileNode)
        {
          infoProvider.CheckFileNodeLength(res as IFileNode);
        }
      }
      return res;
    }
  }
}
