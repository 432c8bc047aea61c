using System;
using System.Collections.Generic;

namespace Devart.FolderCompare
{
	using System.Linq;

	/// <summary>
	/// Common operation with trees.
	/// </summary>
	public static class TreeUtils
  {
		/// <summary>
		/// Searches for root for the specified node.
		/// </summary>
		/// <typeparam name="T">Type of object.</typeparam>
		/// <param name="node">Node.</param>
		/// <param name="treeAdapter">TreeAdapter.</param>
		/// <returns>The firstly found root; or null if root doesn't exist.</returns>
		public static T GetRoot<T>( T node, ITreeAdapter<T> treeAdapter ) where T : class
		{
			// Stays null when the node itself has no parent, so a root node passed in yields null
			// rather than itself.
			T root = null ;

			T currentParent = treeAdapter.GetParent( node ) ;
			while( currentParent != null )
			{
				root = currentParent ;
				currentParent = treeAdapter.GetParent( currentParent ) ;
			}

			return root ;
		}


		/// <summary>
		/// Searches for the closest common ancestor of the specified nodes.
		/// </summary>
		/// <typeparam name="T">Type of object.</typeparam>
		/// <param name="childNodes">Child nodes.</param>
		/// <param name="treeAdapter">TreeAdapter.</param>
		/// <returns>The closest parent node.</returns>
		public static T FindCommonAncestor<T>( ICollection<T> childNodes, ITreeAdapter<T> treeAdapter ) where T : class
		{
			T result = null ;

			// A null or empty collection skips the search and returns null.
			if( childNodes != null && childNodes.Count > 0 )
			{
				// Counts, per ancestor, how many of the given nodes have it above them; nodes are
				// keyed by reference.
				Dictionary<NodeKey<T>, NodeCounter<T>> ancestorCounters = new Dictionary<NodeKey<T>, NodeCounter<T>>() ;
				foreach( T node in childNodes )
				{
					T parent = treeAdapter.GetParent( node ) ;
					while( parent != null )
					{
						// Holds the last visited top-most ancestor; returned as a fallback when no
						// single deepest common ancestor is found.
						result = parent ;

						NodeKey<T>? key = new NodeKey<T>( parent ) ;
						NodeCounter<T> attachedInfo ;
						if( ancestorCounters.TryGetValue( key.Value, out attachedInfo ) == false )
						{
							attachedInfo = new NodeCounter<T>( parent ) ;
							ancestorCounters.Add( key.Value, attachedInfo ) ;
						}

						attachedInfo.MatchCount++ ;

						parent = treeAdapter.GetParent( parent ) ;
					}
				}

				if( ancestorCounters.Count > 0 )
				{
					HashSet<NodeKey<T>> matchingAncestors = new HashSet<NodeKey<T>>() ;
					foreach( NodeCounter<T> value in ancestorCounters.Values )
					{
						// An ancestor shared by every node reaches the full count, e.g. three
						// nodes under one folder give that folder a count of 3. Duplicates in the
						// input can prevent any ancestor from reaching the count.
						if( value.MatchCount == childNodes.Count )
						{
							matchingAncestors.Add( new NodeKey<T>( value.Node2 ) ) ;
						}
					}

					// Every ancestor of a common ancestor is also common; removing them leaves
					// only the deepest ones.
					HashSet<NodeKey<T>> allAncestors = new HashSet<NodeKey<T>>() ;
					foreach( NodeKey<T> key in matchingAncestors )
					{
						T parent = treeAdapter.GetParent( key.Node ) ;
						while( parent != null )
						{
							allAncestors.Add( new NodeKey<T>( parent ) ) ;

							parent = treeAdapter.GetParent( parent ) ;
						}
					}

					foreach( NodeKey<T> ancestor in allAncestors )
					{
						matchingAncestors.Remove( ancestor ) ;
					}

					// In a proper tree exactly one deepest common ancestor remains; otherwise the
					// fallback root is returned.
					if( matchingAncestors.Count == 1 )
					{
						foreach( NodeKey<T> key in matchingAncestors )
						{
							return key.Node ;
						}
					}
				}
			}


			return result ;
		}

		public static NodeKey<T> GetNodeKey<T>( T node )  where T : class
		{
			return new NodeKey<T>( node ) ;
		}


		public static HashSet<NodeKey<T>> GetSet<T>( ICollection<T> nodes )  where T : class
		{
			HashSet<NodeKey<T>> result = new HashSet<NodeKey<T>>() ;
			foreach (T node in nodes)
			{
				result.Add(new NodeKey<T>(node)) ;
			}
			return result ;
		}

		public static HashSet<NodeKey<T>> GetSubSet<T>(ICollection<T> nodes, Predicate<T> predicate) where T : class
		{
			HashSet<NodeKey<T>> result = new HashSet<NodeKey<T>>();
			foreach (T node in nodes )
			{
				if( predicate( node ) )
				{
					result.Add( new NodeKey<T>( node ) );
				}
			}
			return result;
		}

		/// <summary>
		/// Searches for parent node which is placed in the <paramref name="parentNodes"/> set, for node<br/>
		/// Node search from the closest to the root node.
		/// </summary>
		/// <typeparam name="T">Type of object.</typeparam>
		/// <param name="childNode">Child node.</param>
		/// <param name="parentNodes">Set which contains the parent nodes (can contains from 0 to N items).</param>
		/// <param name="treeAdapter">TreeAdapter.</param>
		/// <returns>Firstly found parent node which is placed in the <paramref name="parentNodes"/> set.</returns>
		public static T FindNearestParent<T>( T childNode, HashSet<NodeKey<T>> parentNodes, ITreeAdapter<T> treeAdapter ) where T : class
		{
			// An empty set returns null without walking the tree.
			if (parentNodes.Count > 0)
			{
				// The search starts at the parent, so the child itself is never returned even if
				// it is in the set.
				T currentParent = treeAdapter.GetParent(childNode);
				while (currentParent != null)
				{
					if (parentNodes.Contains(new NodeKey<T>(currentParent)))
					{
						return currentParent;
					}

					currentParent = treeAdapter.GetParent(currentParent);
				}
			}

			return null;
		}

		/// <summary>
		/// Searches for parent node which is placed in the <paramref name="parentNodes"/> set, for node<br/>
		/// Node search from the further parent node.
		/// </summary>
		/// <typeparam name="T">Type of object.</typeparam>
		/// <param name="childNode">Child node.</param>
		/// <param name="parentNodes">Set which contains the parent nodes (can contains from 0 to N items).</param>
		/// <param name="treeAdapter">TreeAdapter.</param>
		/// <returns>The most distant parent node which is placed in the <paramref name="parentNodes"/> set.</returns>
		public static T FindFarthestParent<T>( T childNode, HashSet<NodeKey<T>> parentNodes, ITreeAdapter<T> treeAdapter ) where T : class
		{
			T result = null ;

			if( parentNodes.Count > 0 )
			{
				// Keeps overwriting the match, so the last hit on the way to the root, the
				// farthest ancestor, wins.
				T currentParent = treeAdapter.GetParent( childNode );
				while( currentParent != null )
				{
					if( parentNodes.Contains( new NodeKey<T>( currentParent ) ) )
					{
						result = currentParent;
					}

					currentParent = treeAdapter.GetParent( currentParent );
				}
			}

			return result;
		}

		/// <summary>
		/// Searches for nodes which are contained (include the nodes itself if it contains).
		/// </summary>
		/// <typeparam name="T">Type of objects.</typeparam>
		/// <param name="nodes">Nodes collection</param>
		/// <param name="treeAdapter">Tree adapter.</param>
		/// <returns>Collection with containers.</returns>
		public static List<T> GetAllContainers<T>( ICollection<T> nodes, ITreeAdapter<T> treeAdapter ) where T : class
		{
			HashSet<NodeKey<T>> containers = new HashSet<NodeKey<T>>();

			foreach( T node in nodes )
			{
				AddContainer(containers, node, treeAdapter);
			}

		  // Order of the result follows set enumeration and is not guaranteed to match input
		  // order.
		  return containers.Select(c => c.Node).ToList();
		}

		private static void AddContainer<T>( HashSet<NodeKey<T>> collection, T node, ITreeAdapter<T> treeAdapter ) where T : class
		{
			// Children of a non-container node are never visited.
			if( treeAdapter.IsContainer( node ) )
			{
				// A node already added is skipped by the set, so overlapping inputs produce no
				// duplicates.
				collection.Add( new NodeKey<T>( node ) );

				foreach( T child in treeAdapter.GetChildren( node ) )
				{
					AddContainer( collection, child, treeAdapter );
				}
			}
		}

		private sealed class NodeCounter<T> where T : class
		{
			public readonly T Node2;

			public int MatchCount;

			public NodeCounter(T node)
			{
				this.Node2 = node;
			}
		}

		/// <summary>
		/// Wrapper over the entity node that allow to compare entity node <br/>
		/// by reference in hashtable (can be used as hashtable key), but it's transparent. 
		/// </summary>
		/// <typeparam name="T">EntityItemNode</typeparam>
		public struct NodeKey<T> : IEquatable<NodeKey<T>> where T : class
		{
			/// <summary>
			/// Entity node itself.
			/// </summary>
			public readonly T Node ;

			/// <summary>
			/// Instantiates the <see cref="NodeKey&lt;T&gt;"/> instance.
			/// </summary>
			public NodeKey( T node )
			{
				Node = node ;
			}

			/// <summary>
			/// Gets a value indicating if the object is equal to another. 
			/// </summary>
			/// <remarks>
			/// Uses <see cref="Object.ReferenceEquals"/> method for comparison.
			/// </remarks>
			public bool Equals( NodeKey<T> other )
			{
				// Identity comparison keeps nodes with overridden equality distinct.
				return ReferenceEquals( this.Node , other.Node ) ;
			}

			/// <summary>
			/// Gets a hash code for the entity node.
			/// </summary>
			public override int GetHashCode()
			{
				// Node hash may use overridden hashing; it stays consistent with reference
				// equality only while equal references hash alike, which always holds.
				return Node != null ? Node.GetHashCode() : 0 ;
			}
		}
	}
}
