/*
 * Keeps one tracker per text buffer and links it to every editor adapter open on that buffer. The
 * static maps are filled by Attach and emptied by Detach. Text edits and scrolling in the first
 * attached editor clear the region provider's cache and reset the collapse-marker and render
 * timers of all attached editors. Region-change events from the provider start a one-second timer.
 * Each new event restarts that timer, so the renderers of all editors are redrawn once, one second
 * after the last change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Devart.CodeCompare.Vs;
using Devart.Shell;
using Devart.Shell.Compare;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.ComponentModelHost;
using Microsoft.VisualStudio.Editor;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Outlining;
using Microsoft.VisualStudio.TextManager.Interop;
using IWpfTextView = Microsoft.VisualStudio.Text.Editor.IWpfTextView;

/// <summary>
/// Attaches to one or multiple views of a source code editor.
/// Handles document changes and view layout changes, which affect view contents,
/// and refreshes the collapse markers and renderers of the attached editors.
/// </summary>
internal sealed class OutliningTracker
{
	/// <summary>
	/// Maps each text buffer to its tracker, so views of the same buffer share one tracker. Only
	/// trackers whose provider was enabled at creation are stored here.
	/// </summary>
	private static readonly Dictionary<IVsTextLines, OutliningTracker> lines = new Dictionary<IVsTextLines, OutliningTracker>();
	/// <summary>
	/// Maps each attached editor adapter to the tracker it is registered with. Detach looks
	/// trackers up here.
	/// </summary>
	private static readonly Dictionary<VsEditorAdapter, OutliningTracker> editors = new Dictionary<VsEditorAdapter, OutliningTracker>();

	/// <summary>
	/// Returns the buffer's existing tracker, or builds one along with a region provider. It
	/// returns null, and registers nothing, when no provider can be built. An adapter that is
	/// already registered is not added again. Exceptions are traced and then rethrown.
	/// </summary>
	public static OutliningTracker Attach(VsEditorAdapter docData)
	{
		try
		{
			OutliningTracker controller;
			IVsTextLines textLines = docData.DocData;
			if (!lines.TryGetValue(textLines, out controller))
			{
				TextLinesTracker rr = ComplicateTextLines(docData);
				if (rr == null)
					return null;
				// The map is checked again after the provider is built. If an entry now exists,
				// that tracker is used and the new provider is dropped.
				if (!lines.TryGetValue(textLines, out controller))
				{
					controller = new OutliningTracker(textLines, rr);
					// The handler is static, so one subscription serves every tracker and the
					// handler finds the right one through the map.
					controller.bufferInfo.AddChanged(new EventHandler(OnCollapsableRegionChanged));
					// A tracker with a disabled provider still serves this adapter but is not
					// stored by buffer. A later Attach for the same buffer therefore builds a new
					// tracker.
					if (rr.IsEnabled)
						lines.Add(textLines, controller);
				}
			}
			// The tracker's editor list is changed only when the adapter is new. This keeps it
			// consistent with the editors map.
			if (!editors.ContainsKey(docData))
			{
				editors.Add(docData, controller);
				controller.DocDataOpened(docData);
			}
			return controller;
		}
		catch (Exception ex)
		{
			Tracer.WriteException(ex);
			throw;
		}
	}

	public static void Detach(VsEditorAdapter docData)
	{
		try
		{
			OutliningTracker controller;
			if (editors.TryGetValue(docData, out controller))
			{
				editors.Remove(docData);
				controller.DocDataClosed(docData);
				// When the last editor leaves, the static handler is unsubscribed and the buffer
				// entry is removed. A new EventHandler over the same static method compares equal
				// to the one added, so removal matches.
				if (!controller.HasEditors)
				{
					controller.bufferInfo.RemoveChanged(new EventHandler(OnCollapsableRegionChanged));
					lines.Remove(controller.textLines);
				}
			}
		}
		catch (Exception ex)
		{
			Tracer.WriteException(ex);
			throw;
		}
	}

	private readonly IVsTextLines textLines;
	private readonly TextLinesTracker bufferInfo;
	/// <summary>
	/// Null when no refresh is pending. Every tick disposes the timer and sets this field back to
	/// null.
	/// </summary>
	private Timer timer;
	/// <summary>
	/// Top visible line seen at the last layout check. Work is done only when this line changes.
	/// </summary>
	private int iTopLine;
	/// <summary>
	/// The first entry is the only editor whose text and scroll events are subscribed.
	/// </summary>
	private readonly List<VsEditorAdapter> editorList = new List<VsEditorAdapter>();

	private OutliningTracker(IVsTextLines textLines, TextLinesTracker bufferInfo)
	{
		this.textLines = textLines;
		this.bufferInfo = bufferInfo;
	}

	private void timer_Tick(Object sender, EventArgs e)
	{
		this.StopTimer();
		this.ForceSynchronize();
	}

	/// <summary>
	/// Before the regions are read, the first editor's layout is checked, so the cache is cleared
	/// if that view scrolled. On failure, the error is traced and an empty list is returned.
	/// </summary>
	public IList<ICollapsableRegion> GetCollapsableRegions()
	{
		try
		{
			if (editorList.Count > 0)
				this.DocViewLayoutChangeStart(editorList[0]);
			return bufferInfo.GetCollapsableRegions();
		}
		catch (Exception ex)
		{
			Tracer.WriteException(ex);
		}
		return new List<ICollapsableRegion>();
	}

	public bool IsTimerStopped()
	{
		return this.timer == null;
	}

	private bool HasEditors
	{
		get { return editorList.Count > 0; }
	}

	/// <summary>
	/// Prefers the WPF outlining manager of the primary view. If there is none, it falls back to a
	/// hidden-text session from the text manager. Returns null when neither is available.
	/// </summary>
	private static TextLinesTracker ComplicateTextLines(VsEditorAdapter editorAdapter)
	{
		TextLinesTracker structDT = null;

		var serviceProvider = editorAdapter.ServiceProvider;
		var componentModel = serviceProvider.GetService(typeof (SComponentModel)) as IComponentModel;
		IVsEditorAdaptersFactoryService editorAdapterFactory = componentModel.GetService<IVsEditorAdaptersFactoryService>();

		IVsTextView docView;
		editorAdapter.DocView.GetPrimaryView(out docView);
		IWpfTextView textView = editorAdapterFactory.GetWpfTextView(docView);
		if (textView != null)
		{
			IOutliningManagerService outliningManagerService = componentModel.GetService<IOutliningManagerService>();
			IOutliningManager outliningManager = outliningManagerService.GetOutliningManager(textView);
			if (null != outliningManager)
			{
				structDT = new OutlineRegionProvider(editorAdapter.DocData, textView.TextBuffer, outliningManager);
				return structDT;
			}
		}

		IVsHiddenTextManager textManager = serviceProvider.GetService(typeof(SVsTextManager)) as IVsHiddenTextManager;
		// The text manager is the service provider's shared wrapper; it is not released here.
		if (textManager != null)
		{
			IVsTextLines docLines = editorAdapter.DocData;
			IVsHiddenTextSession hiddenTextSession = null;
			int result = textManager.GetHiddenTextSession(docLines, out hiddenTextSession);
			if (result == VSConstants.S_OK && hiddenTextSession != null)
			{
				structDT = new HiddenRegionCollapsableProvider(docLines, hiddenTextSession);
			}
		}
		return structDT;
	}

	private static void OnCollapsableRegionChanged(object sender, EventArgs e)
	{
		TextLinesTracker arg = sender as TextLinesTracker;
		if (arg != null)
		{
			OutliningTracker controller;
			lines.TryGetValue(arg.GetTextLines(), out controller);
			if (controller != null)
				controller.StartTimer();
		}
	}

	private void StartTimer()
	{
		// The timer is created lazily. If it already exists it is stopped and started again, which
		// pushes the one-second deadline back.
		if (timer == null)
		{
			timer = new Timer();
			timer.Interval = 1000;
			timer.Tick += timer_Tick;
		}
		else
		{
			timer.Stop();
		}
		try
		{
			timer.Start();
		}
		catch (Win32Exception)
		{
		}
	}

	private void StopTimer()
	{
		if (timer != null)
		{
			timer.Dispose();
			timer = null;
		}
	}

	private void DocDataOpened(VsEditorAdapter docData)
	{
		try
		{
			editorList.Add(docData);
			// Events are subscribed and the timer is started only for the first editor, so there
			// is one subscription for each tracker.
			if (editorList.Count == 1)
			{
				docData.TextChanged += textEditor_TextChanged;
				docData.ScrollChanged += textEditor_ScrollChanged;
				this.StartTimer();
			}
		}
		catch (Exception ex)
		{
			Tracer.WriteException(ex);
			throw;
		}
	}

	private void DocDataClosed(VsEditorAdapter docData)
	{
		try
		{
			int index = editorList.IndexOf(docData);
			editorList.RemoveAt(index);
			// If the subscribed editor closes, its subscriptions move to the new first editor. If
			// no editors remain, any pending refresh is cancelled.
			if (index == 0)
			{
				docData.TextChanged -= textEditor_TextChanged;
				docData.ScrollChanged -= textEditor_ScrollChanged;
				if (editorList.Count > 0)
				{
					editorList[0].TextChanged += textEditor_TextChanged;
					editorList[0].ScrollChanged += textEditor_ScrollChanged;
				}
				else
				{
					this.StopTimer();
				}
			}
		}
		catch (Exception ex)
		{
			Tracer.WriteException(ex);
			throw;
		}
	}

	/// <summary>
	/// Every text change clears the region cache, even when the top line has not moved.
	/// </summary>
	private void textEditor_TextChanged(ITextEditor sender, TextChangedEventArgs args)
	{
		if (bufferInfo != null)
		{
			bufferInfo.InvalidateCache();
		}
		DocViewLayoutChangeStart(sender);
	}

	private void textEditor_ScrollChanged(ITextEditor sender, bool horizontal)
	{
		DocViewLayoutChangeStart(sender);
	}

	private void DocViewLayoutChangeStart(ITextEditor sender)
	{
		try
		{
			int currTopLine;
			int xOffset;
			int currHeight;
			int currOffsetInLogicalPixels;
			// Only the top visible line is used from the vertical scroll information.
			sender.GetScrollInfo(true, out xOffset, out currHeight, out currTopLine, out currOffsetInLogicalPixels);
			if (iTopLine != currTopLine)
			{
				if (bufferInfo != null)
				{
					bufferInfo.InvalidateCache();
				}
				ResetSignTimers();
				ResetTransformations();
				iTopLine = currTopLine;
				// A pending refresh is pushed back. No new refresh is started if the timer has
				// already fired or was never running.
				if (!IsTimerStopped())
				{
					StartTimer();
				}
			}
		}
		catch (Exception ex)
		{
			Tracer.WriteException(ex);
			throw;
		}
	}

	private void ResetSignTimers()
	{
		try
		{
			foreach (VsEditorAdapter editorAdapter in editorList)
			{
				editorAdapter.ResetCollapsMarkersTimer();
			}
		}
		catch (Exception ex)
		{
			Tracer.WriteException(ex);
			throw;
		}
	}

	private void ResetTransformations()
	{
		try
		{
			foreach (VsEditorAdapter editorAdapter in editorList)
			{
				editorAdapter.ResetRenderTimer();
			}
		}
		catch (Exception ex)
		{
			Tracer.WriteException(ex);
			throw;
		}
	}

	private void ForceSynchronize()
	{
		try
		{
			foreach (VsEditorAdapter editorAdapter in editorList)
			{
				editorAdapter.InvalidateRenderers();
			}
		}
		catch (Exception ex)
		{
			Tracer.WriteException(ex);
			throw;
		}
	}
}
