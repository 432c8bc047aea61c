using System;
using System.Collections.Generic;

namespace Devart.FolderCompare
{
	/// <summary>
	/// Represents an interface which used for binding<br/>
	/// folder tree data to different tree viewers.
	/// </summary>
	/// <typeparam name="T">Type of folder node.</typeparam>
	public interface ITreeAdapter<T> where T : class
	{
		/// <summary>
		/// Gets a folder node's parent.
		/// </summary>
		/// <param name="node">Folder node.</param>
		/// <returns>Folder node's parent EntityItemNode.</returns>
		T GetParent( T node ) ;

		/// <summary>
		/// Gets a folder child nodes.
		/// </summary>
		/// <param name="node">Folder node.</param>
		/// <returns>Child folder nodes collection.</returns>
		IList<T> GetChildren( T node ) ;

		/// <summary>
		/// Gets a value indicating whether the node could contains some<br/>
		/// subnodes (e. g. can it been expanded).
		/// </summary>
		/// <param name="node">Folder node.</param>
		bool IsContainer( T node ) ;
	}
}
