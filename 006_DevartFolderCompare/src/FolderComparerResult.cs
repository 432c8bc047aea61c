/*
 * Represents one row of the comparison tree: a source node and a target node, either of which may
 * be missing, paired with their ComparisonState and the row's child rows. The row is also its own
 * child list through IList. Add, Insert, Remove, RemoveAt and Clear keep each child's Parent
 * pointing at this row. Equality is by value over both nodes and the state, so Contains, IndexOf
 * and ContainsInDepth find an equal row, not only the same instance.
 */
using System;
using System.Collections.Generic;

namespace Devart.FolderCompare
{
	public class FolderComparerResult : IList<FolderComparerResult>
	{
		private readonly List<FolderComparerResult> childNodes;
		private ComparisonState state;
		private CompareNode sourceNode;
		private CompareNode targetNode;
		private FolderComparerResult parent;

		public FolderComparerResult(CompareNode sourceNode, CompareNode targetNode, ComparisonState state)
		{
			// At least one side must be present.
			if (sourceNode == null && targetNode == null)
				throw new ArgumentNullException("Nodes are null");
			// When both sides are present they must agree, either both IFolderNode or both not, so
			// IsFolder gives the same answer whichever side it checks.
			if (sourceNode != null && targetNode != null && (
				    (sourceNode is IFolderNode && !(targetNode is IFolderNode)) ||
				    (!(sourceNode is IFolderNode) && targetNode is IFolderNode)))
				throw new ArgumentException("Nodes have different types");
			childNodes = new List<FolderComparerResult>();
			this.Parent = null;
			this.SourceNode = sourceNode;
			this.TargetNode = targetNode;
			this.State = state;
		}

		public bool HasChildren
		{
			get { return Count > 0; }
		}

		public bool IsFolder
		{
			// True when either side is a folder. The constructor makes two-sided rows agree, but
			// the SourceNode and TargetNode setters do not check again.
			get { return (sourceNode is IFolderNode || targetNode is IFolderNode); }
		}

		public ComparisonState State
		{
			get { return state; }
			set { state = value; }
		}

		public CompareNode SourceNode
		{
			get { return sourceNode; }
			set { sourceNode = value; }
		}

		public CompareNode TargetNode
		{
			get { return targetNode; }
			set { targetNode = value; }
		}

		public FolderComparerResult Parent
		{
			get { return parent; }
			set { this.parent = value; }
		}

		public bool IsWaitResult
		{
			get { return (sourceNode is WaitNode) || (targetNode is WaitNode); }
		}

		private List<FolderComparerResult> GetChildNodes()
		{
			return childNodes;
		}

		/// <summary>
		/// Searches depth-first: it checks the direct children by Equals, then recurses into each
		/// child. A row is not counted as containing itself.
		/// </summary>
		public bool ContainsInDepth(FolderComparerResult result)
		{
			if (this.Contains(result))
				return true;

			foreach (FolderComparerResult child in this)
			{
				if (child.ContainsInDepth(result))
					return true;
			}
			return false;
		}

		public CompareNode GetNode(bool isSource)
		{
			if (!isSource)
				return TargetNode;
			return SourceNode;
		}

		public void SetNode(bool isSource, CompareNode node)
		{
			if (isSource)
				SourceNode = node;
			else
				TargetNode = node;
		}

		/// <summary>
		/// The reference checks come first, so two nulls compare equal and a single null compares
		/// unequal without calling Equals on null.
		/// </summary>
		public static bool operator ==(FolderComparerResult first, FolderComparerResult second)
		{
			if (object.ReferenceEquals(first, second))
				return true;
			if (object.ReferenceEquals(first, null))
				return false;
			if (object.ReferenceEquals(null, second))
				return false;
			return first.Equals(second);
		}

		public static bool operator !=(FolderComparerResult first, FolderComparerResult second)
		{
			return !(first == second);
		}

		public override bool Equals(object obj)
		{
			FolderComparerResult result = obj as FolderComparerResult;
			if (result != null)
				return (sourceNode == result.sourceNode) && (targetNode == result.targetNode) && (state == result.state);
			return base.Equals(obj);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			// A one-sided row prints as "Delete" followed by whichever node is present. A row with
			// neither node falls back to the default ToString.
			if (sourceNode != null && targetNode != null)
				return string.Format("{0} -> {1}: {2}", sourceNode.Name, targetNode.Name, state);
			else if (sourceNode != null)
				return string.Format("Delete {0}: {1}", sourceNode.Name, state);
			else if (targetNode != null)
				return string.Format("Delete {0}: {1}", targetNode.Name, state);
			return base.ToString();
		}

		#region IList<FolderComparerResult> Members

		public int IndexOf(FolderComparerResult item)
		{
			return GetChildNodes().IndexOf(item);
		}

		public void Insert(int index, FolderComparerResult item)
		{
			item.Parent = this;
			GetChildNodes().Insert(index, item);
		}

		public void RemoveAt(int index)
		{
			// The index is read before anything changes, so an out-of-range index throws without
			// clearing any Parent.
			GetChildNodes()[index].Parent = null;
			GetChildNodes().RemoveAt(index);
		}

		public FolderComparerResult this[int index]
		{
			get { return GetChildNodes()[index]; }
			set { GetChildNodes()[index] = value; }
		}

		#endregion

		#region ICollection<FolderComparerResult> Members

		public int Count
		{
			get { return GetChildNodes().Count; }
		}

		public bool IsReadOnly
		{
			get { return true; }
		}

		public void Add(FolderComparerResult item)
		{
			item.Parent = this;
			GetChildNodes().Add(item);
		}

		public void Clear()
		{
			// Detaches every child before emptying the list, so no former child keeps a Parent
			// link.
			foreach (FolderComparerResult child in GetChildNodes())
				child.Parent = null;
			GetChildNodes().Clear();
		}

		public bool Contains(FolderComparerResult item)
		{
			return GetChildNodes().Contains(item);
		}

		public void CopyTo(FolderComparerResult[] array, int arrayIndex)
		{
			GetChildNodes().CopyTo(array, arrayIndex);
		}

		public bool Remove(FolderComparerResult item)
		{
			// Parent is cleared first. The return value tells whether the list held an equal item.
			item.Parent = null;
			return GetChildNodes().Remove(item);
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			// The non-generic enumerator walks a copy made by ToArray, while the generic one below
			// walks the live list.
			return GetChildNodes().ToArray().GetEnumerator();
		}

		#endregion

		#region IEnumerable<FolderComparerResult> Members

		public IEnumerator<FolderComparerResult> GetEnumerator()
		{
			return GetChildNodes().GetEnumerator();
		}

		#endregion
	}
}
