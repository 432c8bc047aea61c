// Stand-in for the shell framework's diff drawing (Devart.Shell.TextCompare), written from its
// callers: a comparison pane (IComparableHost) raises Render with a renderer for the editor's
// surface (GdiPlusEditorRenderer over a Graphics, 009's WpfDiffRenderer over a WPF canvas), and the
// comparison draws its blocks, moved blocks, merge buttons and the selection line through it in
// client pixels. The palettes (GdiPlusDiffPalette for the editors, MapDiffPalette for the overview
// bar, 009's WpfDiffPalette) keep the block colours that 007's ColorsObserver pushes, and make the
// pens and brushes of their drawing system.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using Devart.Shell.Compare;

namespace Devart.Shell.TextCompare
{
  /// <summary>The direction of a merge button: which side takes the block, replacing or inserting.</summary>
  public enum SyncMode
  {
    ReplaceToLeft,
    ReplaceToRight,
    InsertBeforeToLeft,
    InsertBeforeToRight,
    InsertAfterToLeft,
    InsertAfterToRight
  }

  public enum MergeButtonState
  {
    Normal,
    Hot
  }

  /// <summary>Draws on an editor's text area; y values are client pixels, a block's end excluded.</summary>
  public interface IDiffEditorRenderer
  {
    void DrawBlock(int start, int end, ComparisonState diffKind, bool isConflicting, bool isFocusedPane, bool isVisible, bool isFocusedBack);
    void DrawMovedBlock(int start, int end);
    void DrawButton(SyncMode syncKind, MergeButtonState state, bool isConflicting, int x, int y);
    void DrawSelectionLine(int x, int y1, int y2);
  }

  public class RenderEventArgs : EventArgs
  {
    public RenderEventArgs(IDiffEditorRenderer renderer)
    {
      Renderer = renderer;
    }

    public IDiffEditorRenderer Renderer { get; private set; }
  }

  public delegate void RenderEventHandler(object sender, RenderEventArgs e);

  /// <summary>An editor that raises Render itself (with its own renderer) instead of TextPainted.</summary>
  public interface IDiffRendererSupport
  {
    event RenderEventHandler Render;
  }

  /// <summary>An editor that marks the changed parts of lines itself.</summary>
  public interface IDiffTagsSupport
  {
    void SetDiffTags(ICollection<TextSpan> spans);
  }

  /// <summary>
  /// The control that holds the editor of a comparison pane. SetParent builds the editor on first
  /// call and puts the host into the parent; Render comes with each paint of the editor.
  /// </summary>
  public interface IComparableHost
  {
    event RenderEventHandler Render;
    void SetParent(IServiceProvider serviceProvider, Control parentControl);
    ITextEditorEx GetEditor();
  }

  /// <summary>The merge button images: 24 of 14x11 pixels side by side, drawn on first use.</summary>
  public static class EditorRendererUtils
  {
    public const int ButtonWidth = 14;
    public const int ButtonHeight = 11;
    private static byte[] strip;

    /// <summary>Image index: sync kind times 4, plus 2 when conflicting, plus 1 when hot.</summary>
    public static int GetMergeBitmapIndex(SyncMode syncKind, MergeButtonState state, bool isConflicting)
    {
      return (int)syncKind * 4 + (isConflicting ? 2 : 0) + (state == MergeButtonState.Hot ? 1 : 0);
    }

    public static Stream GetMergeBitmapsStream()
    {
      if (strip == null)
      {
        using (Bitmap bitmap = new Bitmap(ButtonWidth * 24, ButtonHeight))
        {
          using (Graphics g = Graphics.FromImage(bitmap))
          {
            g.Clear(Color.Transparent);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            for (int i = 0; i < 24; i++)
              DrawButtonImage(g, i * ButtonWidth, (SyncMode)(i / 4), (i & 2) != 0, (i & 1) != 0);
          }
          using (MemoryStream stream = new MemoryStream())
          {
            bitmap.Save(stream, ImageFormat.Png);
            strip = stream.ToArray();
          }
        }
      }
      return new MemoryStream(strip, false);
    }

    private static void DrawButtonImage(Graphics g, int x, SyncMode mode, bool conflicting, bool hot)
    {
      Color color = conflicting ? Color.Firebrick : Color.SteelBlue;
      if (hot)
        color = ControlPaint.Dark(color);
      bool toLeft = mode == SyncMode.ReplaceToLeft || mode == SyncMode.InsertBeforeToLeft || mode == SyncMode.InsertAfterToLeft;
      int mid = ButtonHeight / 2;
      Point[] arrow = toLeft
        ? new[] { new Point(x + 1, mid), new Point(x + 7, mid - 5), new Point(x + 7, mid + 5) }
        : new[] { new Point(x + 12, mid), new Point(x + 6, mid - 5), new Point(x + 6, mid + 5) };
      using (Brush brush = new SolidBrush(color))
      {
        g.FillPolygon(brush, arrow);
        int barX = toLeft ? x + 7 : x + 2;
        int barY = mode == SyncMode.InsertBeforeToLeft || mode == SyncMode.InsertBeforeToRight ? 1 :
          mode == SyncMode.InsertAfterToLeft || mode == SyncMode.InsertAfterToRight ? mid + 1 : mid - 2;
        int barHeight = mode == SyncMode.ReplaceToLeft || mode == SyncMode.ReplaceToRight ? 4 : 3;
        g.FillRectangle(brush, barX, barY, 5, barHeight);
      }
    }
  }

  /// <summary>
  /// The block colours and the pens and brushes made from them (remade when a colour changes).
  /// SetColor calls between BeginUpdate and EndUpdate raise Changed once, at the outer EndUpdate.
  /// </summary>
  public abstract class DiffPalette<TPen, TBrush> : IDiffPalette, IDiffPaletteEx where TPen : class where TBrush : class
  {
    private readonly Dictionary<DiffPaletteColors, Color> colors = new Dictionary<DiffPaletteColors, Color>();
    private readonly Dictionary<string, TBrush> brushes = new Dictionary<string, TBrush>();
    private readonly Dictionary<string, TPen> pens = new Dictionary<string, TPen>();
    private Color borderColor = DefaultColors.LightThemeBlockBorderColor;
    private int updateCount;
    private bool changed;

    public event EventHandler Changed;

    protected DiffPalette()
    {
      colors[DiffPaletteColors.Normal] = Color.Transparent;
      colors[DiffPaletteColors.Modified] = DefaultColors.DefaultModifiedBlockColor;
      colors[DiffPaletteColors.Missing] = DefaultColors.DefaultMissingBlockColor;
      colors[DiffPaletteColors.Inserted] = DefaultColors.DefaultNewBlockColor;
      colors[DiffPaletteColors.Moved] = DefaultColors.DefaultMovedBlockColor;
      colors[DiffPaletteColors.UncorrespondingBack] = SystemColors.Control;
      colors[DiffPaletteColors.UncorrespondingFore] = SystemColors.GrayText;
    }

    protected abstract TBrush CreateBrush(Color color);

    protected abstract TPen CreatePen(Color color, int width);

    public void BeginUpdate()
    {
      updateCount++;
    }

    public void EndUpdate()
    {
      updateCount--;
      if (updateCount == 0 && changed)
        OnChanged();
    }

    public Color GetColor(DiffPaletteColors color)
    {
      Color value;
      return colors.TryGetValue(color, out value) ? value : Color.Transparent;
    }

    public void SetColor(DiffPaletteColors color, Color value)
    {
      Color old;
      if (colors.TryGetValue(color, out old) && old == value)
        return;
      colors[color] = value;
      changed = true;
      if (updateCount == 0)
        OnChanged();
    }

    /// <summary>Takes the border colour of the blocks from the colour provider.</summary>
    public void UpdateColors(ColorProvider colorProvider)
    {
      if (colorProvider == null)
        return;
      Color border = colorProvider.GetColor(ColorIndex.Border);
      if (border != borderColor)
      {
        borderColor = border;
        changed = true;
        if (updateCount == 0)
          OnChanged();
      }
    }

    private void OnChanged()
    {
      changed = false;
      lock (brushes)
      {
        brushes.Clear();
        pens.Clear();
      }
      EventHandler handler = Changed;
      if (handler != null)
        handler(this, EventArgs.Empty);
    }

    /// <summary>The palette colour of a block state; transparent for identical text.</summary>
    public Color GetStateColor(ComparisonState state)
    {
      switch (state)
      {
        case ComparisonState.Modified:
          return GetColor(DiffPaletteColors.Modified);
        case ComparisonState.Added:
          return GetColor(DiffPaletteColors.Inserted);
        case ComparisonState.Deleted:
          return GetColor(DiffPaletteColors.Missing);
        case ComparisonState.Moved:
          return GetColor(DiffPaletteColors.Moved);
        default:
          return Color.Transparent;
      }
    }

    /// <summary>
    /// The colour of a block: twice as opaque for the active block (isFocusedBack), half as opaque
    /// in a pane that is not focused, and faded when the block is not visible (merged away).
    /// </summary>
    public Color GetBlockColor(ComparisonState state, bool isFocusedPane, bool isVisible, bool isFocusedBack)
    {
      Color color = GetStateColor(state);
      if (color.A == 0)
        return color;
      if (isFocusedBack)
        color = DefaultColors.TransformToActiveBlockColor(color);
      if (!isVisible)
        color = DefaultColors.TransformToMergedBlockColor(color);
      return color;
    }

    public TBrush GetBlockBrush(ComparisonState state, bool isFocusedPane, bool isVisible, bool isFocusedBack)
    {
      return GetBrush(GetBlockColor(state, isFocusedPane, isVisible, isFocusedBack));
    }

    public TBrush MovedBlockBrush
    {
      get { return GetBrush(GetColor(DiffPaletteColors.Moved)); }
    }

    public TPen BorderPen
    {
      get { return GetPen(borderColor, 1); }
    }

    public TPen ConflictBorderPen
    {
      get { return GetPen(Color.Red, 1); }
    }

    public TPen SelectionLinePen
    {
      get { return GetPen(SystemColors.Highlight, 2); }
    }

    public Color BorderColor
    {
      get { return borderColor; }
    }

    public TBrush GetBrush(Color color)
    {
      string key = color.ToArgb().ToString();
      lock (brushes)
      {
        TBrush brush;
        if (!brushes.TryGetValue(key, out brush))
        {
          brush = CreateBrush(color);
          brushes[key] = brush;
        }
        return brush;
      }
    }

    public TPen GetPen(Color color, int width)
    {
      string key = color.ToArgb() + "/" + width;
      lock (brushes)
      {
        TPen pen;
        if (!pens.TryGetValue(key, out pen))
        {
          pen = CreatePen(color, width);
          pens[key] = pen;
        }
        return pen;
      }
    }
  }

  /// <summary>The palette of the editors (GDI+).</summary>
  public sealed class GdiPlusDiffPalette : DiffPalette<Pen, Brush>
  {
    public static readonly GdiPlusDiffPalette Instance = new GdiPlusDiffPalette();

    protected override Brush CreateBrush(Color color)
    {
      return new SolidBrush(color);
    }

    protected override Pen CreatePen(Color color, int width)
    {
      return new Pen(color, width);
    }
  }

  /// <summary>The palette of the overview bar beside the editors (GDI+, solid colours).</summary>
  public sealed class MapDiffPalette : DiffPalette<Pen, Brush>
  {
    public static readonly MapDiffPalette Instance = new MapDiffPalette();

    protected override Brush CreateBrush(Color color)
    {
      return new SolidBrush(color.A == 0 ? color : Color.FromArgb(255, color));
    }

    protected override Pen CreatePen(Color color, int width)
    {
      return new Pen(color, width);
    }
  }

  /// <summary>Draws on an editor's Graphics during its paint, blocks across the editor's whole width.</summary>
  public class GdiPlusEditorRenderer : IDiffEditorRenderer
  {
    private static Image[] mergeImages;
    private readonly ITextEditor editor;
    private readonly Graphics graphics;
    private readonly GdiPlusDiffPalette palette;

    public GdiPlusEditorRenderer(ITextEditor editor, Graphics graphics)
      : this(editor, graphics, GdiPlusDiffPalette.Instance)
    {
    }

    public GdiPlusEditorRenderer(ITextEditor editor, Graphics graphics, GdiPlusDiffPalette palette)
    {
      this.editor = editor;
      this.graphics = graphics;
      this.palette = palette;
    }

    public ITextEditor Editor
    {
      get { return editor; }
    }

    public Graphics Graphics
    {
      get { return graphics; }
    }

    private int Width
    {
      get
      {
        Control control = editor as Control;
        if (control != null)
          return control.ClientSize.Width;
        return (int)Math.Ceiling(graphics.VisibleClipBounds.Right);
      }
    }

    public void DrawBlock(int start, int end, ComparisonState diffKind, bool isConflicting, bool isFocusedPane, bool isVisible, bool isFocusedBack)
    {
      if (end < start)
        return;
      Pen border = isConflicting ? palette.ConflictBorderPen : palette.BorderPen;
      if (start == end)
      {
        // An empty block is the place where the other side's lines are missing: a line across.
        Color color = palette.GetBlockColor(diffKind, isFocusedPane, true, true);
        using (Pen pen = new Pen(color.A == 0 ? border.Color : Color.FromArgb(255, color), isFocusedBack ? 3 : 2))
          graphics.DrawLine(pen, 0, start, Width, start);
        return;
      }
      graphics.FillRectangle(palette.GetBlockBrush(diffKind, isFocusedPane, isVisible, isFocusedBack), 0, start, Width, end - start);
      if (isConflicting || isFocusedBack)
      {
        graphics.DrawLine(border, 0, start, Width, start);
        graphics.DrawLine(border, 0, end - 1, Width, end - 1);
      }
    }

    public void DrawMovedBlock(int start, int end)
    {
      if (end <= start)
        return;
      // A band at the left edge, so a moved block that is also changed keeps its own colour.
      graphics.FillRectangle(palette.MovedBlockBrush, 0, start, 4, end - start);
    }

    public void DrawButton(SyncMode syncKind, MergeButtonState state, bool isConflicting, int x, int y)
    {
      if (mergeImages == null)
      {
        using (Stream stream = EditorRendererUtils.GetMergeBitmapsStream())
        using (Bitmap strip = new Bitmap(stream))
        {
          Image[] images = new Image[24];
          for (int i = 0; i < images.Length; i++)
            images[i] = strip.Clone(new Rectangle(i * EditorRendererUtils.ButtonWidth, 0, EditorRendererUtils.ButtonWidth, EditorRendererUtils.ButtonHeight), strip.PixelFormat);
          mergeImages = images;
        }
      }
      graphics.DrawImage(mergeImages[EditorRendererUtils.GetMergeBitmapIndex(syncKind, state, isConflicting)], x, y);
    }

    public void DrawSelectionLine(int x, int y1, int y2)
    {
      graphics.DrawLine(palette.SelectionLinePen, x, y1, x, y2);
    }
  }
}
