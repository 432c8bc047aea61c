// Stand-in for the shell framework's ColorProvider and ColorIndex (Devart.Shell.Compare), written
// from their callers: the hosts' providers (001 StudioColorProvider, 009 VsColorProvider) fill the
// colours in SetColors, the views read them by index, as pens, and follow Changed.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Devart.Shell.Compare
{
  public enum ColorIndex
  {
    Background,
    BackColor,
    Foreground,
    Text,
    EditorText,
    WindowText,
    ControlText,
    GrayText,
    HighlightText,
    ComboBoxText,
    Caption,
    Selection,
    SearchHighlightBackground,
    SearchHighlightFore,
    DocumentBackground,
    DocumentFore,
    DefaultUsual,
    EmptyArea,
    Normal,
    UnLinked,
    LinkFrom,
    LineNumberMarginBackground,
    LineNumberMarginForeground,
    GuideSideLeftBackground,
    StatusBarBackground,
    CurrentPositionMarkerBackground,
    ChangeMarkerBackground,
    ChangeMarkerFocusedBorder,
    ChangeMarkerUnfocusedBorder,
    ChangeMarkerCrossedBackground,
    Border,
    BorderColor,
    GridLine,
    UnresolvedGridLine,
    HeaderLine,
    HeaderBackground,
    HeaderText,
    CellBackground,
    CellText,
    Separator,
    Splitter,
    HorizontalLine,
    DropIndicationColor
  }

  /// <summary>
  /// The colours are built on first use and again by UpdateColors. A host's SetColors sets the
  /// indexes it knows (each once) and may read those it has already set; any other index has a
  /// system colour.
  /// </summary>
  public abstract class ColorProvider
  {
    private Dictionary<ColorIndex, Color> colors;
    private readonly Dictionary<ColorIndex, Pen> pens = new Dictionary<ColorIndex, Pen>();

    public event EventHandler Changed;

    protected abstract void SetColors(Dictionary<ColorIndex, Color> colors);

    public virtual Color GetDocumentBackgroundColor()
    {
      return SystemColors.Window;
    }

    public Color GetColor(ColorIndex index)
    {
      if (colors == null)
        BuildColors();
      Color color;
      if (colors.TryGetValue(index, out color))
        return color;
      return GetDefaultColor(index);
    }

    /// <summary>
    /// One pen per index, kept until the colours change; the views hold on to the pens they get.
    /// </summary>
    public Pen GetPen(ColorIndex index)
    {
      Pen pen;
      if (!pens.TryGetValue(index, out pen))
      {
        pen = new Pen(GetColor(index));
        pens[index] = pen;
      }
      return pen;
    }

    /// <summary>
    /// Rebuilds the colours and tells the views.
    /// </summary>
    public void UpdateColors()
    {
      BuildColors();
      EventHandler handler = Changed;
      if (handler != null)
        handler(this, EventArgs.Empty);
    }

    private void BuildColors()
    {
      colors = new Dictionary<ColorIndex, Color>();
      pens.Clear();
      SetColors(colors);
    }

    private Color GetDefaultColor(ColorIndex index)
    {
      switch (index)
      {
        case ColorIndex.Background:
        case ColorIndex.DefaultUsual:
        case ColorIndex.EmptyArea:
        case ColorIndex.CellBackground:
        case ColorIndex.Normal:
          return SystemColors.Window;
        case ColorIndex.DocumentBackground:
        case ColorIndex.LineNumberMarginBackground:
        case ColorIndex.GuideSideLeftBackground:
        case ColorIndex.SearchHighlightBackground:
          return GetDocumentBackgroundColor();
        case ColorIndex.Foreground:
        case ColorIndex.Text:
        case ColorIndex.EditorText:
        case ColorIndex.WindowText:
        case ColorIndex.CellText:
        case ColorIndex.DocumentFore:
          return SystemColors.WindowText;
        case ColorIndex.ControlText:
        case ColorIndex.HeaderText:
          return SystemColors.ControlText;
        case ColorIndex.GrayText:
        case ColorIndex.LinkFrom:
        case ColorIndex.LineNumberMarginForeground:
          return SystemColors.GrayText;
        case ColorIndex.HighlightText:
          return SystemColors.HighlightText;
        // Folder rows take it as the background of a selected row, under HighlightText.
        case ColorIndex.ComboBoxText:
        case ColorIndex.Selection:
        case ColorIndex.SearchHighlightFore:
        case ColorIndex.CurrentPositionMarkerBackground:
        case ColorIndex.DropIndicationColor:
          return SystemColors.Highlight;
        case ColorIndex.Caption:
          return SystemColors.HotTrack;
        case ColorIndex.UnLinked:
        case ColorIndex.BackColor:
        case ColorIndex.StatusBarBackground:
        case ColorIndex.ChangeMarkerBackground:
        case ColorIndex.HeaderBackground:
          return SystemColors.Control;
        case ColorIndex.GridLine:
          return DefaultColors.LightThemeGridLineColor;
        case ColorIndex.ChangeMarkerCrossedBackground:
          return SystemColors.Highlight;
        default:
          return SystemColors.ControlDark;
      }
    }

    /// <summary>
    /// The colour the foreground gives when laid over the background with its alpha.
    /// </summary>
    public static Color AlphaBlend(Color background, Color foreground)
    {
      int alpha = foreground.A;
      return Color.FromArgb(
        (foreground.R * alpha + background.R * (255 - alpha)) / 255,
        (foreground.G * alpha + background.G * (255 - alpha)) / 255,
        (foreground.B * alpha + background.B * (255 - alpha)) / 255);
    }

    /// <summary>
    /// A colour is dark when its lightness is below one half.
    /// </summary>
    public static bool IsDarkColor(Color color)
    {
      return color.GetBrightness() < 0.5f;
    }
  }
}
