/*
 * Draws diff-editor decorations onto a WPF DrawingContext for a Canvas: shaded blocks for changed
 * and moved lines, merge-button icons and a selection line. Callers pass device-pixel coordinates.
 * The constructor pushes a device-to-logical scale, and widths are multiplied back by the
 * logical-to-device factor so that blocks span the owner's full width. Button icons are cut once
 * from a bitmap strip into a static array that all instances share.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using Devart.Shell.TextCompare;
using Devart.Shell.Compare;
using Devart.Shell;

#nullable enable

internal sealed class WpfDiffRenderer : IDiffEditorRenderer
{
	/// <summary>
	/// Filled lazily by EnsureMergeBitmaps, and stays null until the first button is drawn.
	/// </summary>
	private static BitmapImage?[]? mergeBitmaps;

	private readonly Canvas owner;
	private readonly DrawingContext context;

	public WpfDiffRenderer(Canvas owner, DrawingContext context)
	{
		this.owner = owner;
		this.context = context;

		context.PushTransform(new ScaleTransform(Microsoft.VisualStudio.PlatformUI.DpiHelper.DeviceToLogicalUnitsScalingFactorX, Microsoft.VisualStudio.PlatformUI.DpiHelper.DeviceToLogicalUnitsScalingFactorY));
	}

	static void EnsureMergeBitmaps()
	{
		if (WpfDiffRenderer.mergeBitmaps == null)
		{
			try
			{
				System.IO.Stream s = EditorRendererUtils.GetMergeBitmapsStream();

				// The strip holds 24 icons of 14x11 pixels side by side, so icon i starts at x =
				// i*14. For example, icon 3 covers x 42 to 55.
				WpfDiffRenderer.mergeBitmaps = new BitmapImage[24];

				for (int i = 0; i < mergeBitmaps.Length; i++)
				{
					var bitmap = new BitmapImage();
					bitmap.BeginInit();
					bitmap.StreamSource = s;
					bitmap.SourceRect = new System.Windows.Int32Rect(i * 14, 0, 14, 11);
					// OnLoad decodes the image during EndInit, and the stream is rewound before
					// that because every icon reads the same stream from its start. This is what
					// allows the stream to be disposed after the loop.
					bitmap.CacheOption = BitmapCacheOption.OnLoad;
					if (s.CanSeek)
						s.Position = 0;
					bitmap.EndInit();
					mergeBitmaps[i] = bitmap;
				}

				s.Dispose();
			}
			catch (Exception ex)
			{
				Tracer.WriteException(ex);
			}
		}
	}

	#region IDiffEditorRenderer Members

	public void DrawBlock(int start, int end, ComparisonState diffKind, bool isConflicting, bool isFocusedPane, bool isVisible, bool isFocusedBack)
	{
		if (end < start)
			return;

		// Both edges move down one pixel. An empty range (4,4 becomes 5,5) draws only a border
		// line at y 5, while 4..9 fills a rectangle starting at y 5 with height 5.
		start++;
		end++;

		var palette = WpfDiffPalette.Instance;

		var borderPen = isConflicting ? palette.ConflictBorderPen : palette.BorderPen;

		// Inserted blocks get border lines on both edges. Other non-empty kinds are filled without
		// a border.
		if (diffKind == ComparisonState.Inserted || start == end)
		{
			context.DrawLine(borderPen, new System.Windows.Point(0, start), new System.Windows.Point(owner.ActualWidth * Microsoft.VisualStudio.PlatformUI.DpiHelper.LogicalToDeviceUnitsScalingFactorX, start));
		}

		if (start != end)
		{
			context.DrawRectangle(
				palette.GetBlockBrush(diffKind, isFocusedPane, isVisible, isFocusedBack),
				null,
				new System.Windows.Rect(0, start, owner.ActualWidth * Microsoft.VisualStudio.PlatformUI.DpiHelper.LogicalToDeviceUnitsScalingFactorX, end - start));

			if (diffKind == ComparisonState.Inserted)
			{
				context.DrawLine(borderPen, new System.Windows.Point(0, end), new System.Windows.Point(owner.ActualWidth * Microsoft.VisualStudio.PlatformUI.DpiHelper.LogicalToDeviceUnitsScalingFactorX, end));
			}
		}
	}

	#region Moves
	public void DrawMovedBlock(int start, int end)
	{
		if (end < start)
			return;

		start++;
		end++;

		if (start != end)
		{
			context.DrawRectangle(
				WpfDiffPalette.Instance.MovedBlockBrush,
				null,
				new System.Windows.Rect(0, start, owner.ActualWidth * Microsoft.VisualStudio.PlatformUI.DpiHelper.LogicalToDeviceUnitsScalingFactorX, end - start));
		}
	}
	#endregion

	public void DrawButton(SyncMode syncKind, MergeButtonState state, bool isConflicting, int x, int y)
	{
		EnsureMergeBitmaps();

		var bitmap = mergeBitmaps![EditorRendererUtils.GetMergeBitmapIndex(syncKind, state, isConflicting)];

		context.DrawImage(bitmap, new System.Windows.Rect(x, y, bitmap!.Width, bitmap.Height));
	}

	#region Syncronization Line
	public void DrawSelectionLine(int x, int y1, int y2)
	{
		var pen = WpfDiffPalette.Instance.SelectionLinePen;
		context.DrawLine(pen, new System.Windows.Point(x, y1), new System.Windows.Point(x, y2));
	}
	#endregion

	#endregion
}
