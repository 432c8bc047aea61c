/*
 * Counterpart of MergeAllToLeftAction that differs only in passing true as the CompareItem flag
 * and in the caption's string ID.
 */
using System.Collections.Generic;

using Devart.Shell.Compare;
using Devart.IoC;

namespace Devart.FolderCompare
{
	public class MergeAllToRightAction : MergeAllAction, ICaptionProvider
	{
		public MergeAllToRightAction(IocServiceProvider serviceProvider, FolderCompareControl compareControl)
			: base(serviceProvider, compareControl)
		{
		}

		internal override List<CompareItem> GetComparisonRows()
		{
			// Each call builds a fresh one-item list, so the control's result is read anew every
			// time rather than cached.
			return new List<CompareItem>(new CompareItem[] {
				new CompareItem(CompareControl.GetCurrentResult(), true)
			});
		}

		public string Caption
		{
			get { return StringResolver.LookupString(755390221); }
		}
	}
}
