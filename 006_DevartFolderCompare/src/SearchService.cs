/*
 * Walks the tree of FolderComparerResult nodes in depth-first order, forward or backward, to find
 * the next node that a caller-supplied predicate accepts, then selects it in the compare control.
 * SearchState is shared between calls: on the first search the start node itself is tested, and
 * later searches start one step away, with PreviousResult holding the last hit. Find returns a
 * SearchResult that holds a path, and GoTo and CheckAvaliable map that path back to a node in the
 * current tree.
 */
using System;
using Devart.Shell.Compare;

namespace Devart.FolderCompare
{
	/// <summary>
	/// Search service.
	/// </summary>
	public class SearchService
	{
		#region Delegates
		/// <summary>
		/// Delegate for search;
		/// </summary>
		/// <param name="compareResult"></param>
		/// <returns></returns>
		public delegate bool MatchFunc(FolderComparerResult compareResult);
		#endregion
		#region Fields
		private readonly FolderCompareControl _compareControl;
		/// <summary>
		/// Created lazily by State and kept for the service's lifetime, so IsFirstSearch turns
		/// false after the first hit and stays false unless something sets it back.
		/// </summary>
		private SearchState _searchState;
		#endregion
		#region Constructors

		/// <summary>
		/// Creates new instance of <see cref="SearchService"/>.
		/// </summary>
		/// <param name="compareControl">Instance of <see cref="FolderCompareControl"/>.</param>
		public SearchService(FolderCompareControl compareControl)
		{
			_compareControl = compareControl;
		}
		#endregion

		#region Properties

		/// <summary>
		/// Gets instance of <see cref="SearchState"/>.
		/// </summary>
		public SearchState State
		{
			get
			{
				if (_searchState == null)
					_searchState = new SearchState();
				return _searchState;
			}
		}
		#endregion

		/// <summary>
		/// Find next result.
		/// </summary>
		/// <param name="isFindAllOperation"></param>
		/// <param name="backwardSearch">True for backward search; False for forward.</param>
		/// <param name="matchFunc">Match function.</param>
		/// <returns>Search result.</returns>
		public SearchResult Find(bool isFindAllOperation, bool backwardSearch, MatchFunc matchFunc)
		{
			// An empty root returns null before matchFunc is checked, so a null predicate is
			// rejected only when there is something to search.
			if (_compareControl.GetCurrentResult().Count == 0)
				return null;

			if (matchFunc == null)
				throw new ArgumentNullException("matchFunc");

			if (State.IsFirstSearch)
				State.PreviousResult = null;

			FolderComparerResult currentNode = null;
			// Find-all continues from the last hit kept in State, single steps start from the
			// focused row, and both fall back to the root.
			if (isFindAllOperation)
				currentNode = State.PreviousResult;
			else
				currentNode = _compareControl.GetFocusedResult();
			
			if (currentNode == null)
				currentNode = _compareControl.GetCurrentResult();

			FolderComparerResult resultNode = null;
			// On the first single-step search the start node itself is a candidate, so a focused
			// difference is found in place rather than skipped.
			if (State.IsFirstSearch && !isFindAllOperation)
			{
				resultNode = currentNode;
			}
			else
			{
				resultNode = backwardSearch ? GetPreviousNode(currentNode, isFindAllOperation) : GetNextNode(currentNode, isFindAllOperation);
			}
			while (resultNode != null)
			{
				if (IsMatchSearch(resultNode, matchFunc))
				{
					State.PreviousResult = resultNode;
					State.IsFirstSearch = false;
					return new SearchResult(resultNode);
				}
				resultNode = backwardSearch ? GetPreviousNode(resultNode, isFindAllOperation) : GetNextNode(resultNode, isFindAllOperation);

				// For single steps the walk wraps around through the root and stops when it comes
				// back to the start node, so a tree with no match yields null instead of looping;
				// find-all stops when the walk returns null at the end.
				if (!isFindAllOperation && Object.ReferenceEquals(currentNode, resultNode))
					break;
			}
			return null;
		}

		/// <summary>
		/// Select and expand search node.
		/// </summary>
		/// <param name="result"></param>
		public void GoTo(SearchResult result)
		{
			if (result == null)
				throw new ArgumentNullException("result");

			// The node is looked up by path from the root; if that path no longer exists, nothing
			// is selected.
			FolderComparerResult navigatedResult = FindResultByLocation(_compareControl.GetCurrentResult(), result.Location);
			if (navigatedResult == null)
				return;
			_compareControl.GetActions().SelectResult(navigatedResult);
		}

		/// <summary>
		/// Check that result are presence in compare result tree.
		/// </summary>
		/// <param name="result"></param>
		/// <returns></returns>
		public bool CheckAvaliable(SearchResult result)
		{
			if (result == null)
				throw new ArgumentNullException("result");
			FolderComparerResult navigatedResult = FindResultByLocation(_compareControl.GetCurrentResult(), result.Location);
			if (navigatedResult == null)
				return false;
			return _compareControl.GetCurrentResult().ContainsInDepth(navigatedResult);
		}

		private bool IsMatchSearch(FolderComparerResult node, MatchFunc matchFunc)
		{
			return matchFunc(node);
		}

		/// <summary>
		/// Pre-order search: a node matches if either its source or its target path equals the
		/// path, compared part by part ignoring case, so a row present on only one side is still
		/// found.
		/// </summary>
		private FolderComparerResult FindResultByLocation(FolderComparerResult current, NodePath path)
		{
			if (current.SourceNode != null && NodePath.FromNode(current.SourceNode) == path)
				return current;
			if (current.TargetNode != null && NodePath.FromNode(current.TargetNode) == path)
				return current;
			foreach (FolderComparerResult node in current)
			{
				FolderComparerResult findNode = FindResultByLocation(node, path);
				if (findNode != null)
					return findNode;
			}
			return null;
		}

		/// <summary>
		/// Pre-order successor: the first child if there is one, otherwise the next sibling of the
		/// nearest ancestor that has one. In root{A{a1},B}, after a1 the loop climbs to A and
		/// returns B; after B it climbs to the root, which returns itself for single steps (to wrap
		/// around) or null for find-all.
		/// </summary>
		private FolderComparerResult GetNextNode(FolderComparerResult current, bool isFindAllOperation)
		{
			if (current.HasChildren)
				return current[0];
			while (current.Parent != null && current.Parent.IndexOf(current) >= current.Parent.Count - 1)
			{
				current = current.Parent;
			}
			if (current.Parent == null)
			{
				if (current.HasChildren && !isFindAllOperation)
					return current;
				return null;
			}
			return current.Parent[current.Parent.IndexOf(current) + 1];
		}

		private FolderComparerResult GetPreviousNode(FolderComparerResult current, bool isFindAllOperation)
		{
			// Pre-order predecessor: a first child steps back to its parent, and any other node
			// goes to the deepest last descendant of its previous sibling. The loop body always
			// returns on its first pass.
			while (current.Parent != null)
			{
				int index = current.Parent.IndexOf(current);
				if (index == 0)
					return current.Parent;
				current = current.Parent[index - 1];
				while (current.HasChildren)
					current = current[current.Count - 1];
				return current;
			}
			// Only the root reaches this point: single steps wrap to the deepest last node of the
			// whole tree, and find-all ends with null. In root{A{a1},B}, stepping back from the
			// root gives B, and from B gives a1.
			FolderComparerResult lastNode;
			if (current.HasChildren && !isFindAllOperation)
				lastNode = current[current.Count - 1];
			else
				lastNode = null;
			while (lastNode != null && lastNode.HasChildren)
				lastNode = lastNode[lastNode.Count - 1];
			return lastNode;
		}
	}
}
