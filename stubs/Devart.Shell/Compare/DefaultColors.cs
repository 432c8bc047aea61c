// Stand-in for the shell framework's DefaultColors (Devart.Shell.Compare), written from its callers:
// the default colours of the difference blocks (translucent, laid over the text), the light theme
// lines, and the tints of an active and of a merged block.
using System;
using System.Drawing;

namespace Devart.Shell.Compare
{
  public static class DefaultColors
  {
    public static readonly Color DefaultModifiedBlockColor = Color.FromArgb(64, 0, 120, 215);
    public static readonly Color DefaultNewBlockColor = Color.FromArgb(64, 0, 170, 70);
    public static readonly Color DefaultMissingBlockColor = Color.FromArgb(64, 220, 40, 40);
    public static readonly Color DefaultMovedBlockColor = Color.FromArgb(64, 230, 140, 0);
    public static readonly Color LightThemeBlockBorderColor = Color.FromArgb(160, 160, 160);
    public static readonly Color LightThemeGridLineColor = Color.FromArgb(226, 226, 226);

    /// <summary>
    /// An active block shows twice as opaque.
    /// </summary>
    public static Color TransformToActiveBlockColor(Color color)
    {
      return Color.FromArgb(Math.Min(255, color.A * 2), color);
    }

    /// <summary>
    /// A merged block shows half as opaque.
    /// </summary>
    public static Color TransformToMergedBlockColor(Color color)
    {
      return Color.FromArgb(color.A / 2, color);
    }
  }
}
