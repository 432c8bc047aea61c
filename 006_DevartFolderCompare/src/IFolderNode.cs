/*
 * Lets folder nodes expose their children as a list of CompareNode items.
 */
using System.Collections.Generic;

namespace Devart.FolderCompare
{
  public interface IFolderNode
	{
		IList<CompareNode> Children { get; }
	}
}
