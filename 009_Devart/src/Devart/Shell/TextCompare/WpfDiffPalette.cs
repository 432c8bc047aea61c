/*
 * Supplies the shared diff palette with WPF drawing objects by converting System.Drawing colors
 * into WPF colors.
 */
using System.Drawing;

namespace Devart.Shell.TextCompare
{
    /// <summary>
    /// Diff palette that produces WPF pens and brushes.
    /// </summary>
    public sealed class WpfDiffPalette : DiffPalette<System.Windows.Media.Pen, System.Windows.Media.Brush>
    {
        public WpfDiffPalette() 
        {
        }

        /// <summary>
        /// A single shared palette instance that callers can reuse.
        /// </summary>
        public static readonly WpfDiffPalette Instance = new WpfDiffPalette();

        protected override System.Windows.Media.Brush CreateBrush(System.Drawing.Color color)
        {
            // Copies alpha and RGB channels one to one, so transparency survives the conversion.
            return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B));
        }

        protected override System.Windows.Media.Pen CreatePen(System.Drawing.Color color, int width)
        {
            // Each pen gets its own new brush of the same color; the integer width becomes the
            // pen's thickness.
            return new System.Windows.Media.Pen(CreateBrush(color), width);
        }
    }
}
