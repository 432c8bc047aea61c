/*
 * Base for the merge-all actions: it answers false from KeepExtraItems, and subclasses inherit
 * that answer unless they override it.
 */
using Devart.IoC;

namespace Devart.FolderCompare
{
	public abstract class MergeAllAction : MergeAction
	{
		public MergeAllAction(IocServiceProvider serviceProvider, FolderCompareControl compareControl)
			: base(serviceProvider, compareControl)
		{
		}

		internal override bool KeepExtraItems()
		{
			return false;
		}
	}
}
