/*
 * A WPF canvas that clips its drawing to its bounds and draws edges aliased. Each render pass
 * wraps the drawing context in a diff renderer and raises the registered handlers with it.
 * Handlers are added and removed with a compare-and-swap loop on the delegate field.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Devart.Shell.TextCompare;

internal sealed class RenderCanvas : Canvas
{
	RenderEventHandler renderHandler;

	public RenderCanvas()
	{
		ClipToBounds = true;
		RenderOptions.SetEdgeMode(this, EdgeMode.Aliased);
	}

	protected override void OnRender(DrawingContext dc)
	{
		base.OnRender(dc);
		if (renderHandler != null)
		{
			// A new renderer is built for each render pass, because it wraps that pass's drawing
			// context.
			renderHandler(this, new RenderEventArgs(new WpfDiffRenderer(this, dc)));
		}
	}

	public void AddRenderHandler(RenderEventHandler eventHandler)
	{
		RenderEventHandler prev = renderHandler;
		RenderEventHandler result;
		// The combined delegate is stored only if the field still holds the value that was read.
		// Otherwise the loop retries with the newer value, so a concurrent add or remove is not
		// lost.
		do
		{
			result = prev;
			RenderEventHandler desired = (RenderEventHandler)Delegate.Combine(result, eventHandler);
			prev = System.Threading.Interlocked.CompareExchange(ref renderHandler, desired, result);
		}
		while (prev != result);
	}

	public void RemoveRenderHandler(RenderEventHandler eventHandler)
	{
		RenderEventHandler prev = renderHandler;
		RenderEventHandler result;
		do
		{
			result = prev;
			RenderEventHandler desired = (RenderEventHandler)Delegate.Remove(result, eventHandler);
			prev = System.Threading.Interlocked.CompareExchange(ref renderHandler, desired, result);
		}
		while (prev != result);
	}
}
