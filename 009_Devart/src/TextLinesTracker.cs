/*
 * Base for trackers of a text buffer that report collapsible regions, hold a cache-valid flag for
 * derived classes and raise a RegionsChanged event. Subclasses supply the region list and
 * IsEnabled. The flag is set only by MarkCacheValid and cleared only by InvalidateCache.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.TextManager.Interop;
using Devart.Shell;
using Microsoft.VisualStudio;

abstract class TextLinesTracker
{
	private readonly IVsTextLines Buffer;
	private bool m_isCacheValid;
	private EventHandler RegionsChanged;

	public TextLinesTracker(IVsTextLines buffer)
	{
		this.Buffer = buffer;
	}

	#region Events

	/// <summary>
	/// Adds the handler without a lock: the combined delegate is swapped in with CompareExchange,
	/// and the loop retries if another thread changed the field in between.
	/// </summary>
	public void AddChanged(EventHandler handler) {
		EventHandler theEvent = this.RegionsChanged;
		EventHandler oldHandler;
		do {
			oldHandler = theEvent;
			EventHandler newHandler = (EventHandler)Delegate.Combine(oldHandler, handler);
			theEvent = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.RegionsChanged, newHandler, oldHandler);
		} while((theEvent != oldHandler));
	}

	/// <summary>
	/// Same retry loop as AddChanged but with Delegate.Remove; removing a handler that was never
	/// added leaves the list unchanged.
	/// </summary>
	public void RemoveChanged(EventHandler handler) {
		EventHandler theEvent = this.RegionsChanged;
		EventHandler oldHandler;
		do {
			oldHandler = theEvent;
			EventHandler newHandler = (EventHandler)Delegate.Remove(oldHandler, handler);
			theEvent = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.RegionsChanged, newHandler, oldHandler);
		} while((theEvent != oldHandler));
	}

	#endregion

	public abstract IList<ICollapsableRegion> GetCollapsableRegions();

	public void InvalidateCache()
	{
		this.m_isCacheValid = false;
	}

	internal IVsTextLines GetTextLines()
	{
		return this.Buffer;
	}

	protected bool IsCacheValid()
	{
		return this.m_isCacheValid;
	}

	protected void MarkCacheValid()
	{
		this.m_isCacheValid = true;
	}

	/// <summary>
	/// Does not reset the cache flag; callers clear it with InvalidateCache.
	/// </summary>
	protected void RaiseChanged()
	{
		if(this.RegionsChanged != null)
		{
			RegionsChanged(this, EventArgs.Empty);
		}
	}

	public abstract bool IsEnabled { get; }
}
