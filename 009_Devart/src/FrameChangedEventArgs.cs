using System;
using Microsoft.VisualStudio.Shell.Interop;

/// <summary>
/// The frames of a change of the active document frame that SelectionMonitor raises.
/// </summary>
internal sealed class FrameChangedEventArgs : EventArgs {
	public FrameChangedEventArgs(IVsWindowFrame oldFrame, IVsWindowFrame newFrame) {
		OldFrame = oldFrame;
		NewFrame = newFrame;
	}

	public IVsWindowFrame OldFrame { get; private set; }

	public IVsWindowFrame NewFrame { get; private set; }
}
