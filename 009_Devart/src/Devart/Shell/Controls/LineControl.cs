/*
 * Draws a thin 3D-bordered separator line by fixing the Label's thickness at 2 pixels.
 */
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Devart.Shell.Controls
{
	public class LineControl : Label
	{
		public LineControl()
		{
			this.BorderStyle = BorderStyle.Fixed3D;
			this.FlatStyle = FlatStyle.System;
			this.TabStop = false;
		}
		
		bool vertical;
		public bool Vertical {
			get { return vertical; }
			set { vertical = value; }
		}
		
		/// <summary>
		/// Keeps only the long dimension: a vertical line gets width 2, a horizontal one height 2,
		/// whatever size was asked for.
		/// </summary>
		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
		{
			if (vertical) {
				base.SetBoundsCore(x, y, 2, height, specified);
			} else {
				base.SetBoundsCore(x, y, width, 2, specified);
			}
		}
	}
}
