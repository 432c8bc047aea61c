// Stand-in for the shell framework's tree-list nodes (Devart.Shell.Compare.TreeViewEx), written from
// their callers (the folder comparison trees of 006 and the structure tree of 005): a node with
// cell values by field name, an image, a tag and child nodes, and the ordered node collections.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Devart.Shell.Compare.TreeViewEx
{
  public delegate void NodeEventHandler(Node node);

  public class Node
  {
    private readonly Dictionary<string, object> values = new Dictionary<string, object>();
    private NodeCollection nodes;
    private bool expanded;

    public Node()
    {
      ImageId = -1;
    }

    /// <summary>The text of the tree column (when no value is set for its field).</summary>
    public Node(string text) : this()
    {
      Text = text;
    }

    public string Text { get; set; }

    public object Tag { get; set; }

    /// <summary>Index into the tree's Images; -1 draws no image.</summary>
    public int ImageId { get; set; }

    /// <summary>The value shown in the column of that field name.</summary>
    public object this[string fieldname]
    {
      get
      {
        object value;
        return values.TryGetValue(fieldname, out value) ? value : null;
      }
      set
      {
        values[fieldname] = value;
        TreeListView tree = TreeView;
        if (tree != null)
          tree.InvalidateNodes();
      }
    }

    public NodeCollection Nodes
    {
      get
      {
        if (nodes == null)
          nodes = new NodeCollection(null, this);
        return nodes;
      }
    }

    /// <summary>The collection this node is in.</summary>
    public NodeCollection Owner { get; internal set; }

    public Node Parent
    {
      get { return Owner != null ? Owner.OwnerNode : null; }
    }

    public TreeListView TreeView
    {
      get { return Owner != null ? Owner.Tree : null; }
    }

    public Node PrevSibling
    {
      get
      {
        if (Owner == null)
          return null;
        int index = Owner.IndexOf(this);
        return index > 0 ? Owner[index - 1] : null;
      }
    }

    public Node NextSibling
    {
      get
      {
        if (Owner == null)
          return null;
        int index = Owner.IndexOf(this);
        return index >= 0 && index < Owner.Count - 1 ? Owner[index + 1] : null;
      }
    }

    public bool HasChildren
    {
      get { return nodes != null && nodes.Count > 0; }
    }

    /// <summary>0 for a node of the tree's root collection.</summary>
    public int Level
    {
      get
      {
        int level = 0;
        for (Node parent = Parent; parent != null; parent = parent.Parent)
          level++;
        return level;
      }
    }

    /// <summary>Sets the state without the tree's expand notifications.</summary>
    public bool Expanded
    {
      get { return expanded; }
      set
      {
        if (expanded == value)
          return;
        expanded = value;
        TreeListView tree = TreeView;
        if (tree != null)
          tree.OnStructureChanged();
      }
    }

    /// <summary>Expands as the user does: the tree tells NotifyBeforeExpand and NotifyAfterExpand.</summary>
    public void Expand()
    {
      SetExpanded(true);
    }

    public void Collapse()
    {
      SetExpanded(false);
    }

    public void Toggle()
    {
      SetExpanded(!expanded);
    }

    private void SetExpanded(bool expand)
    {
      TreeListView tree = TreeView;
      if (tree != null)
        tree.ChangeExpanded(this, expand);
      else
        Expanded = expand;
    }

    public void ExpandAll()
    {
      SetExpandedRecursive(true);
    }

    public void CollapseAll()
    {
      SetExpandedRecursive(false);
    }

    private void SetExpandedRecursive(bool expand)
    {
      Expanded = expand;
      if (nodes != null)
        foreach (Node child in nodes)
          child.SetExpandedRecursive(expand);
    }

    /// <summary>Expands the parents and scrolls the tree to the node.</summary>
    public void MakeVisible()
    {
      for (Node parent = Parent; parent != null; parent = parent.Parent)
        parent.Expanded = true;
      TreeListView tree = TreeView;
      if (tree != null)
        tree.EnsureVisible(this);
    }

    public void RemoveFromParent()
    {
      if (Owner != null)
        Owner.Remove(this);
    }

    public override string ToString()
    {
      return Text ?? base.ToString();
    }
  }

  /// <summary>
  /// The child nodes of a node, or the root nodes of a tree; in display order.
  /// </summary>
  public class NodeCollection : IEnumerable<Node>
  {
    private readonly List<Node> list = new List<Node>();
    private readonly TreeListView tree;

    internal NodeCollection(TreeListView tree, Node ownerNode)
    {
      this.tree = tree;
      OwnerNode = ownerNode;
    }

    /// <summary>The node whose children these are; null for the root collection.</summary>
    public Node OwnerNode { get; private set; }

    public TreeListView Tree
    {
      get { return tree ?? (OwnerNode != null ? OwnerNode.TreeView : null); }
    }

    public int Count
    {
      get { return list.Count; }
    }

    public Node this[int index]
    {
      get { return list[index]; }
    }

    public Node FirstNode
    {
      get { return list.Count > 0 ? list[0] : null; }
    }

    public Node LastNode
    {
      get { return list.Count > 0 ? list[list.Count - 1] : null; }
    }

    public int IndexOf(Node node)
    {
      return list.IndexOf(node);
    }

    public bool Contains(Node node)
    {
      return node != null && node.Owner == this;
    }

    public Node Add(Node node)
    {
      Insert(list.Count, node);
      return node;
    }

    public void AddRange(Node[] nodes)
    {
      BeginUpdate();
      foreach (Node node in nodes)
        Add(node);
      EndUpdate();
    }

    /// <summary>Inserts node right after the given one; a null one puts it first.</summary>
    public void InsertAfter(Node node, Node after)
    {
      int index = after != null ? list.IndexOf(after) + 1 : 0;
      if (after != null && index == 0)
        throw new ArgumentException("The node to insert after is not in this collection.", "after");
      Insert(index, node);
    }

    public void Insert(int index, Node node)
    {
      if (node == null)
        throw new ArgumentNullException("node");
      if (node.Owner != null)
        node.Owner.Remove(node);
      TreeListView owner = Tree;
      lock (owner != null ? owner.SyncRoot : list)
      {
        list.Insert(index, node);
        node.Owner = this;
      }
      if (owner != null)
        owner.OnStructureChanged();
    }

    public void Remove(Node node)
    {
      TreeListView owner = Tree;
      lock (owner != null ? owner.SyncRoot : list)
      {
        if (node == null || !list.Remove(node))
          return;
        node.Owner = null;
      }
      if (owner != null)
        owner.OnNodesRemoved(new Node[] { node });
    }

    public void Clear()
    {
      if (list.Count == 0)
        return;
      TreeListView owner = Tree;
      Node[] removed;
      lock (owner != null ? owner.SyncRoot : list)
      {
        removed = list.ToArray();
        list.Clear();
        foreach (Node node in removed)
          node.Owner = null;
      }
      if (owner != null)
        owner.OnNodesRemoved(removed);
    }

    public void BeginUpdate()
    {
      TreeListView owner = Tree;
      if (owner != null)
        owner.BeginUpdate();
    }

    public void EndUpdate()
    {
      TreeListView owner = Tree;
      if (owner != null)
        owner.EndUpdate();
    }

    /// <summary>The node's row among the tree's shown rows, or -1 when it is not shown.</summary>
    public static int GetVisibleNodeIndex(Node node)
    {
      TreeListView owner = node != null ? node.TreeView : null;
      return owner != null ? owner.GetVisibleIndex(node) : -1;
    }

    public IEnumerator<Node> GetEnumerator()
    {
      return list.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }

  /// <summary>
  /// The selected nodes of a tree. UpdateNodeRequired tells of one node added or removed,
  /// UpdateNodesRequired of a change to many.
  /// </summary>
  public class NodesSelection : IEnumerable<Node>
  {
    private readonly List<Node> list = new List<Node>();
    private readonly TreeListView tree;

    internal NodesSelection(TreeListView tree)
    {
      this.tree = tree;
    }

    public event NodeEventHandler UpdateNodeRequired;
    public event EventHandler UpdateNodesRequired;

    public int Count
    {
      get { return list.Count; }
    }

    public Node this[int index]
    {
      get { return list[index]; }
    }

    public bool Contains(Node node)
    {
      return list.Contains(node);
    }

    public void Add(Node node)
    {
      if (node == null || list.Contains(node))
        return;
      list.Add(node);
      OnNodeChanged(node);
    }

    public void Remove(Node node)
    {
      if (node == null || !list.Remove(node))
        return;
      OnNodeChanged(node);
    }

    public void Clear()
    {
      if (list.Count == 0)
        return;
      list.Clear();
      OnNodesChanged();
    }

    /// <summary>Replaces the selection with the given nodes, as one change.</summary>
    internal void Set(IEnumerable<Node> nodes)
    {
      list.Clear();
      foreach (Node node in nodes)
        if (!list.Contains(node))
          list.Add(node);
      OnNodesChanged();
    }

    /// <summary>Drops the nodes that left the tree, as one change.</summary>
    internal void RemoveWhere(Predicate<Node> match)
    {
      if (list.RemoveAll(match) > 0)
        OnNodesChanged();
    }

    private void OnNodeChanged(Node node)
    {
      tree.Repaint();
      if (UpdateNodeRequired != null)
        UpdateNodeRequired(node);
    }

    private void OnNodesChanged()
    {
      tree.Repaint();
      if (UpdateNodesRequired != null)
        UpdateNodesRequired(this, EventArgs.Empty);
    }

    public IEnumerator<Node> GetEnumerator()
    {
      return new List<Node>(list).GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }
}
