/*
 * Adapts an editor collapsible to ICollapsableRegion, fixing its line span when it is built and
 * collapsing or expanding it through the outlining manager.
 */
using System;
using Microsoft.VisualStudio.Text;
using Devart.Shell;
using Microsoft.VisualStudio.Text.Outlining;

sealed class OutliningRegion : ICollapsableRegion {
	readonly IOutliningManager outliningManager;
	readonly ICollapsible collapsible;
	readonly TextSpan span;

	public OutliningRegion(ITextSnapshot snapshot, IOutliningManager outliningManager, ICollapsible collapsible) {
		this.outliningManager = outliningManager;
		this.collapsible = collapsible;
		ITextSnapshotLine startLine = snapshot.GetLineFromPosition(collapsible.Extent.GetStartPoint(snapshot));
		ITextSnapshotLine endLine = snapshot.GetLineFromPosition(collapsible.Extent.GetEndPoint(snapshot));
		// The span covers whole lines, from column 0 of the start line to the end of the last
		// line's text.
		span = new TextSpan(0, startLine.LineNumber, endLine.Length, endLine.LineNumber);
	}

	public TextSpan Span {
		get { return span; }
	}

	public bool IsCollapsed {
		get {
			try {
				return collapsible.IsCollapsed;
			}
			catch (InvalidOperationException) {
				// A region whose state cannot be read is reported as expanded.
				return false;
			}
		}
		set {
			if (value != this.IsCollapsed) {
				try {
					// Only an ICollapsed instance can be expanded; otherwise nothing changes, and
					// manager errors are swallowed.
					if (value)
						outliningManager.TryCollapse(collapsible);
					else
						if (collapsible is ICollapsed)
							outliningManager.Expand((ICollapsed)collapsible);
				}
				catch (InvalidOperationException) {
				}
			}
		}
	}
}
