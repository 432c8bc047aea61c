/*
 * Subscribes to the shell's selection events and raises two events of its own: frame-changed when
 * the active document frame changes, and selection-changed when the selection moves while Solution
 * Explorer is the active window. The last reported frame is cached, and GetCurrentFrame falls back
 * to the active document's frame until the first report arrives. Handlers are added and removed
 * with lock-free compare-and-swap loops. Dispose unadvises the shell subscription.
 */
using System;
using System.Threading;
using EnvDTE80;
using EnvDTE;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Devart.CodeCompare.Vs;
using Devart.Shell;
using Devart.Shell.Compare;
using Devart.IoC;

internal sealed class SelectionMonitor : IVsSelectionEvents, IDisposable {
	private readonly IVsMonitorSelection monitorSelection;
	/// <summary>
	/// Set by AdviseSelectionEvents. Dispose unadvises only while it is nonzero and then clears it,
	/// so later calls do nothing.
	/// </summary>
	private uint selectionEventsCookie;
	private IVsWindowFrame currentFrame;
	private EventHandler<FrameChangedEventArgs> frameChanged;
	private EventHandler selectionChanged;

	public SelectionMonitor(IocServiceProvider packageProvider) {
		// A missing service or a failed advise is passed to the failure handler instead of
		// escaping the constructor.
		try {
			monitorSelection = packageProvider.GetService(typeof(SVsShellMonitorSelection)) as IVsMonitorSelection;
			ErrorHandler.ThrowOnFailure(monitorSelection.AdviseSelectionEvents(this, out selectionEventsCookie));
		}
		catch (Exception exc) {
			VsOperationFailedProvider.HandleException(exc);
		}
	}

	public void AddFrameChangedHandler(EventHandler<FrameChangedEventArgs> e) {
		var d = frameChanged;
		EventHandler<FrameChangedEventArgs> c;
		// Retries until no other thread has replaced the delegate between the read and the swap,
		// so concurrent adds are not lost.
		do {
			c = d;
			var n = (EventHandler<FrameChangedEventArgs>)Delegate.Combine(c, e);
			d = Interlocked.CompareExchange(ref frameChanged, n, c);
		} while (d != c);
	}

	public void RemoveFrameChangedHandler(EventHandler<FrameChangedEventArgs> e) {
		var d = frameChanged;
		EventHandler<FrameChangedEventArgs> c;
		do {
			c = d;
			// Removing a handler that was never added leaves the list unchanged.
			var n = (EventHandler<FrameChangedEventArgs>)Delegate.Remove(c, e);
			d = Interlocked.CompareExchange(ref frameChanged, n, c);
		} while (d != c);
	}

	public void AddSelectionChangedHandler(EventHandler e) {
		var d = selectionChanged;
		EventHandler c;
		do {
			c = d;
			var n = (EventHandler)Delegate.Combine(c, e);
			d = Interlocked.CompareExchange(ref selectionChanged, n, c);
		} while (d != c);
	}

	public void RemoveSelectionChangedHandler(EventHandler e) {
		var d = selectionChanged;
		EventHandler c;
		do {
			c = d;
			var n = (EventHandler)Delegate.Remove(c, e);
			d = Interlocked.CompareExchange(ref selectionChanged, n, c);
		} while (d != c);
	}

	public IVsWindowFrame GetCurrentFrame() {
		if (currentFrame != null)
			return currentFrame;
		else
			return VsDocumentUtils.FrameOfActiveDocument;
	}

	public IVsMonitorSelection GetMonitorSelection() {
		return monitorSelection;
	}

	void OnFrameChanged(IVsWindowFrame oldFrame, IVsWindowFrame newFrame) {
		try {
			// Stored before the event is raised, so handlers that call GetCurrentFrame see the new
			// frame.
			currentFrame = newFrame;
			if (frameChanged != null)
				frameChanged(this, new FrameChangedEventArgs(oldFrame, newFrame));
		} catch (Exception exc) {
			VsOperationFailedProvider.HandleException("ActiveDocumentTracker.OnFrameChanged", exc);
		}
	}

	int IVsSelectionEvents.OnCmdUIContextChanged(uint dwCmdUICookie, int fActive) {
		return VSConstants.S_OK;
	}

	int IVsSelectionEvents.OnElementValueChanged(uint elementid, object oldValue, object newValue) {
		try {
			// Once the main window is destroyed, frame changes are ignored.
			if (!AppCloseListener.IsMainWindowDestroyed)
				if (elementid == (uint)VSConstants.VSSELELEMID.SEID_DocumentFrame)
					OnFrameChanged(oldValue as IVsWindowFrame, newValue as IVsWindowFrame);
		} catch (Exception exc) {
			VsOperationFailedProvider.HandleException("ActiveDocumentTracker.OnElementValueChanged", exc);
		}
		return VSConstants.S_OK;
	}

	int IVsSelectionEvents.OnSelectionChanged(IVsHierarchy oldHierarchy, uint oldItemid, IVsMultiItemSelect oldMis, ISelectionContainer oldSc, IVsHierarchy newHierarchy, uint newItemid, IVsMultiItemSelect newMis, ISelectionContainer newSc) {
		try {
			DTE2 dte = VsUtils.DTE as DTE2;
			if (dte != null) {
				Window window = null;
				// Reading ActiveWindow can throw; a failure is treated as no active window.
				try { window = dte.ActiveWindow; }
				catch {
				}
				if (window != null && window.Type == vsWindowType.vsWindowTypeSolutionExplorer && selectionChanged != null)
					selectionChanged(this, EventArgs.Empty);
			}
		} catch (Exception exc) {
			VsOperationFailedProvider.HandleException("ActiveDocumentTracker.OnSelectionChanged", exc);
		}
		return VSConstants.S_OK;
	}

	public void Dispose() {
		try {
			// Clearing the cookie keeps a second Dispose from unadvising again.
			if (selectionEventsCookie != 0U) {
				ErrorHandler.ThrowOnFailure(monitorSelection.UnadviseSelectionEvents(selectionEventsCookie));
				selectionEventsCookie = 0U;
			}
		} catch (Exception exc) {
			Tracer.WriteException(exc);
		}
	}
}
