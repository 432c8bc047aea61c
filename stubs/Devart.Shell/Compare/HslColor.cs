// Stand-in for the shell framework's HslColor (Devart.Shell.Compare), written from its caller (the
// colours page's dark preview): a colour as hue, saturation and luminosity, and back.
using System;
using System.Drawing;

namespace Devart.Shell.Compare
{
  public struct HslColor
  {
    private readonly int alpha;
    private readonly float hue;
    private readonly float saturation;
    private float luminosity;

    public HslColor(Color color)
    {
      alpha = color.A;
      hue = color.GetHue();
      saturation = color.GetSaturation();
      luminosity = color.GetBrightness();
    }

    /// <summary>
    /// 0 is black, 1 white; values outside are taken as the nearest end.
    /// </summary>
    public float Luminosity
    {
      get { return luminosity; }
      set { luminosity = value; }
    }

    public Color ToColor()
    {
      float l = Math.Max(0f, Math.Min(1f, luminosity));
      float q = l < 0.5f ? l * (1f + saturation) : l + saturation - l * saturation;
      float p = 2f * l - q;
      float h = hue / 360f;
      return Color.FromArgb(alpha, ToByte(HueToRgb(p, q, h + 1f / 3f)), ToByte(HueToRgb(p, q, h)), ToByte(HueToRgb(p, q, h - 1f / 3f)));
    }

    private static float HueToRgb(float p, float q, float t)
    {
      if (t < 0f)
        t += 1f;
      if (t > 1f)
        t -= 1f;
      if (t < 1f / 6f)
        return p + (q - p) * 6f * t;
      if (t < 0.5f)
        return q;
      if (t < 2f / 3f)
        return p + (q - p) * (2f / 3f - t) * 6f;
      return p;
    }

    private static int ToByte(float value)
    {
      return (int)Math.Round(Math.Max(0f, Math.Min(1f, value)) * 255f);
    }
  }
}
