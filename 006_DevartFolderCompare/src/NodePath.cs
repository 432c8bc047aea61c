using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Devart.Shell.Compare;

namespace Devart.FolderCompare
{
	/// <summary>
	/// Structure for store file tree path.
	/// </summary>
	public struct NodePath : IEquatable<NodePath>
	{
		/// <summary>
		/// A reference-type list shared by all copies of this struct. The full path and hash cached
		/// in it are therefore computed once for every copy.
		/// </summary>
		private readonly PathList _list;

		private NodePath(List<string> pathParts)
		{
			_list = new PathList(pathParts);
		}

		/// <summary>
		/// Gets the parts of the path.
		/// </summary>
		public IList<string> Parts
		{
			get { return _list; }
		}

		/// <summary>
		/// Gets a value indicating whether the current instance is an empty path.
		/// </summary>
		public bool IsEmpty
		{
			get { return Parts.Count == 0; }
		}

		/// <summary>
		/// Gets a name of path element.
		/// </summary>
		public string Name
		{
			get
			{
				if (!IsEmpty)
				{
					return Parts[Parts.Count - 1];
				}
				return String.Empty;
			}
		}

		/// <summary>
		/// Gets a path in the string.
		/// </summary>
		public string FullPath
		{
			get
			{
				// Parts are joined with a backslash, with none leading or trailing. ["a", "b",
				// "c"] gives "a\b\c", and an empty path gives "".
				if (_list.GetFullPath() == null)
				{
					StringBuilder path = new StringBuilder();
					for (int i = 0; i < Parts.Count; i++)
					{
						path.Append(Parts[i]);
						if (i != Parts.Count - 1)
							path.Append('\\');
					}
					_list.SetFullPath(path.ToString());
				}
				return _list.GetFullPath();
			}
		}

		/// <summary>
		/// Retrieves a subpath from this instance. The path that is returned
		/// starts at a specifed character position and has a specified length.
		/// </summary>
		/// <param name="index">First element of the subpath.</param>
		/// <param name="length">Length of the subpath.</param>
		/// <returns></returns>
		public NodePath Subpath(int index, int length)
		{
			// Requires index >= 0 and index + length <= Parts.Count. With 3 parts, Subpath(1, 2)
			// returns parts 1 and 2, while Subpath(2, 2) throws. A length of zero or less returns
			// an empty path.
			if (index < 0 || length + index - 1 >= Parts.Count)
			{
				throw new ArgumentOutOfRangeException("index");
			}

			List<string> subPath = new List<string>();
			for (int i = index; i < length + index; i++)
			{
				subPath.Add(Parts[i]);
			}
			return new NodePath(subPath);
		}

		/// <summary>
		/// Specifies whether this instance of <paramref name="other"/> has equivalent path parts.
		/// </summary>
		/// <param name="other">Another instance of NodePath for compare.</param>
		/// <returns>True if this instance of <paramref name="other"/> has equivalent path.</returns>
		public bool Equals(NodePath other)
		{
			if (Parts.Count == other.Parts.Count)
			{
				for (int i = 0; i < Parts.Count; i++)
				{
					// Parts compare case-insensitively under the invariant culture, so "Dir\a.txt"
					// equals "dir\A.TXT".
					if (!string.Equals(Parts[i], other.Parts[i], StringComparison.InvariantCultureIgnoreCase))
						return false;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Specifies whether instance of <paramref name="first"/> has an equivalent path
		/// to <paramref name="second"/>.
		/// </summary>
		/// <param name="first">First instance of <see cref="NodePath"/>.</param>
		/// <param name="second">Second instance of <see cref="NodePath"/>.</param>
		/// <returns></returns>
		public static bool operator ==(NodePath first, NodePath second)
		{
			return first.Equals(second);
		}

		/// <summary>
		/// Specifies whether instance of <paramref name="first"/> has an 
		/// non-equivalent path to <paramref name="second"/>.
		/// </summary>
		/// <param name="first">First instance of <see cref="NodePath"/>.</param>
		/// <param name="second">Second instance of <see cref="NodePath"/>.</param>
		/// <returns></returns>
		public static bool operator !=(NodePath first, NodePath second)
		{
			return !(first == second);
		}

		/// <summary>
		/// Specifies whether this instance of <paramref name="obj"/> has equivalent path.
		/// </summary>
		/// <param name="obj">Another instance of NodePath for compare.</param>
		/// <returns>True if this instance of <paramref name="obj"/> has equivalent path.</returns>
		public override bool Equals(object obj)
		{
			return (obj is NodePath) && Equals((NodePath)obj);
		}

		/// <summary>
		/// Returns the hash code for this instance.
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			if (!_list.GetCachedHash().HasValue)
			{
				// Lower-cased before hashing, so paths that differ only in case, and therefore
				// compare equal, get the same hash.
				_list.SetCachedHash(FullPath.ToLowerInvariant().GetHashCode());
			}
			return _list.GetCachedHash().Value;
		}

		/// <summary>
		/// Returns string representation for node path.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return FullPath;
		}


		/// <summary>
		/// Get combined path.
		/// </summary>
		/// <param name="basePath">First node path.</param>
		/// <param name="additionalPart">Second node path.</param>
		/// <returns>Combined node path.</returns>
		public static NodePath Combine(NodePath basePath, string additionalPart)
		{
			// A new list is built, so basePath is left unchanged.
			List<string> newPathParts = new List<string>(basePath.Parts.Count + 1);
			newPathParts.AddRange(basePath.Parts);
			newPathParts.Add(additionalPart);
			return new NodePath(newPathParts);
		}

		/// <summary>
		/// Creates a new instance of <see cref="NodePath"/> using part of the specified parent node.
		/// </summary>
		/// <param name="node">Base node.</param>
		/// <returns>NodePath of the specified node.</returns>
		public static NodePath FromNode(CompareNode node)
		{
			return FromNode(node, null);
		}

		/// <summary>
		/// Creates a new instance of <see cref="NodePath"/> using part of the specified parent and child nodes.
		/// </summary>
		/// <param name="node">Child node.</param>
		/// <param name="baseNode">Parent node.</param>
		/// <returns></returns>
		public static NodePath FromNode(CompareNode node, CompareNode baseNode)
		{
			if (node == null)
				throw new ArgumentNullException("node");

			List<string> parts = new List<string>();
			CompareNode currentNode = node;
			// Walks up until it reaches the root (the node with no parent) or baseNode, and
			// includes neither. For root > src > a.txt this gives ["src", "a.txt"]; the root
			// itself gives an empty path.
			while (currentNode.ParentNode != null && !ReferenceEquals(currentNode, baseNode))
			{
				parts.Add(currentNode.Name);
				currentNode = currentNode.ParentNode;
			}
			parts.TrimExcess();
			// Names are collected leaf first, so the list is reversed into root-to-leaf order.
			parts.Reverse();
			return new NodePath(parts);
		}

		/// <summary>
		/// Get parent path of specified path.
		/// </summary>
		/// <param name="path">Path.</param>
		/// <returns>Tarent path.</returns>
		public static NodePath GetParentPath(NodePath path)
		{
			List<string> newParts = new List<string>(path.Parts);
			// The parent of an empty path is an empty path rather than an error.
			if (newParts.Count > 0)
				newParts.RemoveAt(newParts.Count - 1);
			return new NodePath(newParts);
		}

		#region Nested
		private sealed class PathList : ReadOnlyCollection<string>
		{
			private string _fullPath;
			private int? _hashCode;

			/// <summary>
			/// Wraps the given list without copying it. Every caller passes a freshly built list,
			/// so the parts cannot change afterwards.
			/// </summary>
			public PathList(IList<string> list)
				: base(list)
			{
			}

			public string GetFullPath()
			{
				return _fullPath;
			}

			public void SetFullPath(string fullPath)
			{
				_fullPath = fullPath;
			}

			public int? GetCachedHash()
			{
				return _hashCode;
			}

			public void SetCachedHash(int? hashCode)
			{
				_hashCode = hashCode;
			}
		}
		#endregion
	}
}
