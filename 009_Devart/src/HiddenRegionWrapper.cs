/*
 * Adapts a Visual Studio hidden region to the comparison's collapsible-region interface, asking
 * the region afresh on every property access.
 */
using Devart.Shell;
using Microsoft.VisualStudio.TextManager.Interop;

/// <summary>
/// A collapsible region of the Visual Studio editor as the comparison sees it.
/// </summary>
internal sealed class HiddenRegionWrapper : ICollapsableRegion
{
	private readonly IVsHiddenRegion region;

	public HiddenRegionWrapper(IVsHiddenRegion region)
	{
		this.region = region;
	}

	public Devart.Shell.TextSpan Span
	{
		get
		{
			// GetSpan fills a caller-supplied array; one element holds this region's span.
			Microsoft.VisualStudio.TextManager.Interop.TextSpan[] span = new Microsoft.VisualStudio.TextManager.Interop.TextSpan[1];
			region.GetSpan(span);
			return new Devart.Shell.TextSpan(span[0].iStartIndex, span[0].iStartLine, span[0].iEndIndex, span[0].iEndLine);
		}
	}

	public bool IsCollapsed
	{
		get
		{
			uint state;
			region.GetState(out state);
			// Collapsed whenever the expanded bit is clear, whatever other bits are set.
			return (state & (uint)HIDDEN_REGION_STATE.hrsExpanded) == 0;
		}
		// True writes the default state, which lacks that bit, so the getter then reports
		// collapsed.
		set { region.SetState(value ? (uint)HIDDEN_REGION_STATE.hrsDefault : (uint)HIDDEN_REGION_STATE.hrsExpanded, (uint)CHANGE_HIDDEN_REGION_FLAGS.chrDefault); }
	}
}
