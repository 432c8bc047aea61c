/*
 * A flat Windows Forms label whose text is centred along the top; it is anchored on all four sides
 * so it stretches with its parent, and it shows the localized difference caption.
 */
using System.Windows;
using System.Windows.Media;
using Devart.CodeCompare.Vs;

internal sealed class FlatCenteredLabel : System.Windows.Forms.Label
{
	public FlatCenteredLabel()
	{
		this.TextAlign = System.Drawing.ContentAlignment.TopCenter;
		this.Anchor = System.Windows.Forms.AnchorStyles.Top
					| System.Windows.Forms.AnchorStyles.Bottom
					| System.Windows.Forms.AnchorStyles.Left
					| System.Windows.Forms.AnchorStyles.Right;
		this.AutoSize = false;
		this.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
		this.Text = Loc.CaptionDifference;
	}
}
