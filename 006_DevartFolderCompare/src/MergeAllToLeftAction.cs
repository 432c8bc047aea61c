/*
 * Merge action whose comparison rows wrap the control's current result with the CompareItem flag
 * set to false; its caption comes from a numeric string lookup.
 */
using System.Collections.Generic;

using Devart.Shell.Compare;
using Devart.IoC;

namespace Devart.FolderCompare
{
	public class MergeAllToLeftAction : MergeAllAction, ICaptionProvider
	{
		public MergeAllToLeftAction(IocServiceProvider serviceProvider, FolderCompareControl compareControl)
			: base(serviceProvider, compareControl)
		{
		}

		internal override List<CompareItem> GetComparisonRows()
		{
			// The list always holds exactly one item, built from whatever GetCurrentResult returns
			// at call time.
			return new List<CompareItem>(new CompareItem[] {
				new CompareItem(CompareControl.GetCurrentResult(), false)
			});
		}

		public string Caption
		{
			get { return StringResolver.LookupString(755390243); }
		}
	}
}
