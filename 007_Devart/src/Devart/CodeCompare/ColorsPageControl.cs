/*
 * Provides an options page for picking the colors that mark new, missing, modified and moved
 * blocks, with two alpha spinners and a live preview. SetOptions must run first: it stores a clone
 * of the caller's CompareOptions, every handler edits that clone in place, and GetOptions copies
 * the edits back. Color buttons open a color dialog placed near the button, the spinners rewrite
 * the alpha of the stored colors, and each change ends in UpdateVisuals. UpdateVisuals invalidates
 * the page so the swatch buttons and the preview panel, added on Load, repaint from the same
 * options object.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Devart.Common;
using Devart.IoC;
using Devart.Shell.Compare;
using Devart.Shell.Utils;
using CompareOptions = Devart.Shell.Compare.CompareOptions;


namespace Devart.CodeCompare
{
  public class ColorsPageControl : UserControl
  {
    /// <summary>
    /// Static, so custom swatches chosen in one dialog reappear in every later dialog opened by any
    /// instance of this page.
    /// </summary>
    private static int[] customColors;
    private bool hideVsSpecificOptions;
    private ColorBlockPanel preview;
    /// <summary>
    /// Private clone owned by this page; stays null until SetOptions runs, which the paint handler
    /// guards against.
    /// </summary>
    private CompareOptions compareOptions;
    private IContainer components;
    private Button btnModifiedBlockColor;
    private Label lblModifiedBlockColor;
    private NumericUpDown tbModifiedTrans;
    private Label lblModifiedTransparency;
    private Label lblNewBlockColor;
    private Button btnNewBlockColor;
    private Label lblMissingBlockColor;
    private Button btnMissingBlockColor;
    private Button btnDefaultColors;
    private Panel panelPreview;
    private Label lblMovedTransparency;
    private NumericUpDown tbMovedTransp;

    /// <summary>
    /// Color dialog that moves itself to a stored screen point once its window has been created.
    /// </summary>
    private sealed class ColorPickerDialog : ColorDialog
    {
      private const int WM_INITDIALOG = 0x0110;
      private const uint SWP_NOSIZE = 0x0001;

      private Point position;

      public ColorPickerDialog()
      {
      }

      public Point GetPosition()
      {
        return this.position;
      }

      public void SetPosition(Point value)
      {
        this.position = value;
      }

      /// <summary>
      /// The move is made on WM_INITDIALOG, when the dialog window exists but before it is shown;
      /// SWP_NOSIZE keeps the size the dialog chose and applies only X and Y.
      /// </summary>
      protected override IntPtr HookProc(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam)
      {
        IntPtr Result = base.HookProc(hWnd, Msg, wParam, lParam);
        if (Msg == WM_INITDIALOG)
        {
          UnsafeNativeMethods.SetWindowPos(hWnd, new IntPtr( 0),
            this.GetPosition().X,
            this.GetPosition().Y, 0, 0, SWP_NOSIZE);
        }
        return Result;
      }
    }

    public ColorsPageControl()
    {
      InitializeComponent();
    }

    public bool HideVsSpecificOptions
    {
      get { return this.hideVsSpecificOptions; }
      set { this.hideVsSpecificOptions = value; }
    }

    public void SetOptions(CompareOptions compareOptions)
    {
      // Cloning keeps edits away from the caller's object until GetOptions assigns them back.
      this.compareOptions = (CompareOptions) compareOptions.Clone();
      UpdateVisuals();
    }

    public void GetOptions(CompareOptions compareOptions)
    {
      compareOptions.Assign(this.compareOptions);
    }

    public void UpdateVisuals()
    {
      // Passing true invalidates child controls too, so the swatch buttons and the preview
      // repaint.
      Invalidate(true);
      // Alpha is capped at the spinner Maximum of 130, so an alpha of 200 shows as 130. If that
      // differs from the current value, ValueChanged fires and the handler rewrites the modified,
      // missing and new alphas to 130.
      tbModifiedTrans.Value = Math.Min(compareOptions.ModifiedColor.A, tbModifiedTrans.Maximum);
      tbMovedTransp.Value = Math.Min(compareOptions.MovedColor.A, tbMovedTransp.Maximum);
    }

    private int GetTransparencyValue()
    {
      return (int) tbModifiedTrans.Value;
    }
    
    private int GetMovedBlockTransparencyValue()
    {
      return (int) tbMovedTransp.Value;
    }
    
    private Color SelectColor(Button sender, Color prevColor)
    {
      return SelectColor(sender, prevColor , true);
    }
    
    private Color SelectColor(Button sender, Color prevColor, bool useTransparency)
    {
      using (ColorPickerDialog dlg = new ColorPickerDialog())
      {
        // Places the dialog 250 pixels left of the button's left edge, level with its bottom edge.
        dlg.SetPosition(sender.PointToScreen(new Point(-250, sender.Height)));
        if(customColors != null)
          dlg.CustomColors = customColors;
        dlg.Color = prevColor;
        dlg.FullOpen = true;
        if (dlg.ShowDialog() == DialogResult.OK)
          prevColor = Color.FromArgb(useTransparency ? GetTransparencyValue() : 255, dlg.Color);
        // Custom colors are saved whether the dialog was accepted or cancelled.
        customColors = dlg.CustomColors;
      }
      return prevColor;
    }

    private void btnModifiedBlockColor_Click(object sender, EventArgs e)
    {
      compareOptions.ModifiedColor = SelectColor(btnModifiedBlockColor, compareOptions.ModifiedColor);
      UpdateVisuals();
    }

    private void btnMissingBlockColor_Click(object sender, EventArgs e)
    {
      compareOptions.MissingColor = SelectColor(btnMissingBlockColor, compareOptions.MissingColor);
      UpdateVisuals();
    }

    private void btnNewBlockColor_Click(object sender, EventArgs e)
    {
      compareOptions.NewColor = SelectColor(btnNewBlockColor, compareOptions.NewColor);
      UpdateVisuals();
    }

    /// <summary>
    /// A single spinner sets the alpha for three colors: modified, missing and new. The RGB parts
    /// are kept.
    /// </summary>
    private void tbModifiedTrans_ValueChanged(object sender, EventArgs e)
    {
      compareOptions.ModifiedColor = Color.FromArgb(GetTransparencyValue(), compareOptions.ModifiedColor);
      compareOptions.MissingColor = Color.FromArgb(GetTransparencyValue(), compareOptions.MissingColor);
      compareOptions.NewColor = Color.FromArgb(GetTransparencyValue(), compareOptions.NewColor);
      UpdateVisuals();
    }

    private void tbMovedTransp_ValueChanged(object sender, EventArgs e)
    {
      compareOptions.MovedColor = Color.FromArgb(GetMovedBlockTransparencyValue(), compareOptions.MovedColor);
      UpdateVisuals();
    }

    /// <summary>
    /// Restores all four colors; UpdateVisuals then syncs both spinners to the default alphas,
    /// which can re-apply spinner alpha through the ValueChanged handlers.
    /// </summary>
    private void btnDefaultColors_Click(object sender, EventArgs e)
    {
      compareOptions.ModifiedColor = DefaultColors.DefaultModifiedBlockColor;
      compareOptions.MissingColor = DefaultColors.DefaultMissingBlockColor;
      compareOptions.NewColor = DefaultColors.DefaultNewBlockColor;
      compareOptions.MovedColor = DefaultColors.DefaultMovedBlockColor;

      UpdateVisuals();
    }

    /// <summary>
    /// Draws the swatch at full opacity, so alpha never shows on a button. Any sender that is
    /// neither the new nor the missing button gets the modified color.
    /// </summary>
    private void colorButton_Paint(object sender, PaintEventArgs e)
    {
      if (compareOptions == null)
        return;
      Color color;
      Control button = (Control) sender;
      if (sender == btnNewBlockColor)
        color = Color.FromArgb(255, compareOptions.NewColor);
      else if (sender == btnMissingBlockColor)
        color = Color.FromArgb(255, compareOptions.MissingColor);
      else
        color = Color.FromArgb(255, compareOptions.ModifiedColor);
      // Leaves a 4-pixel margin on each side so the flat button border stays visible.
      e.Graphics.FillRectangle(new SolidBrush(color), new Rectangle(4, 4, button.Width - 8, button.Height - 8));
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
        components.Dispose();
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.btnModifiedBlockColor = new Button();
      this.lblModifiedBlockColor = new Label();
      this.tbModifiedTrans = new NumericUpDown();
      this.lblModifiedTransparency = new Label();
      this.lblNewBlockColor = new Label();
      this.btnNewBlockColor = new Button();
      this.lblMissingBlockColor = new Label();
      this.btnMissingBlockColor = new Button();
      this.btnDefaultColors = new Button();
      this.panelPreview = new Panel();
      this.lblMovedTransparency = new Label();
      this.tbMovedTransp = new NumericUpDown();
      ((ISupportInitialize) this.tbModifiedTrans).BeginInit();
      ((ISupportInitialize) this.tbMovedTransp).BeginInit();
      this.SuspendLayout();
      // 
      // btnModifiedBlockColor
      // 
      this.btnModifiedBlockColor.BackColor = Color.White;
      this.btnModifiedBlockColor.FlatStyle = FlatStyle.Flat;
      this.btnModifiedBlockColor.Location = new Point(115, 3);
      this.btnModifiedBlockColor.Name = Strings.LookupString(1321388119);
      this.btnModifiedBlockColor.Size = new Size(42, 20);
      this.btnModifiedBlockColor.TabIndex = 1;
      this.btnModifiedBlockColor.UseVisualStyleBackColor = false;
      this.btnModifiedBlockColor.Click += new EventHandler(this.btnModifiedBlockColor_Click);
      this.btnModifiedBlockColor.Paint += new PaintEventHandler(this.colorButton_Paint);
      // 
      // lblModifiedBlockColor
      // 
      this.lblModifiedBlockColor.AutoSize = true;
      this.lblModifiedBlockColor.FlatStyle = FlatStyle.System;
      this.lblModifiedBlockColor.Location = new Point(3, 5);
      this.lblModifiedBlockColor.Name = Strings.LookupString(1321388134);
      this.lblModifiedBlockColor.Size = new Size(83, 13);
      this.lblModifiedBlockColor.TabIndex = 0;
      this.lblModifiedBlockColor.Text = Strings.LookupString(1321388149);
      // 
      // tbModifiedTrans
      // 
      this.tbModifiedTrans.Increment = new decimal(new int[] { 10, 0, 0, 0 });
      this.tbModifiedTrans.Location = new Point(319, 32);
      this.tbModifiedTrans.Maximum = new decimal(new int[] { 130, 0, 0, 0 });
      this.tbModifiedTrans.Name = Strings.LookupString(1321388173);
      this.tbModifiedTrans.Size = new Size(44, 21);
      this.tbModifiedTrans.TabIndex = 14;
      this.tbModifiedTrans.Value = new decimal(new int[] { 128, 0, 0, 0 });
      this.tbModifiedTrans.ValueChanged += new EventHandler(this.tbModifiedTrans_ValueChanged);
      // 
      // lblModifiedTransparency
      // 
      this.lblModifiedTransparency.AutoSize = true;
      this.lblModifiedTransparency.FlatStyle = FlatStyle.System;
      this.lblModifiedTransparency.Location = new Point(187, 34);
      this.lblModifiedTransparency.Name = Strings.LookupString(1321388191);
      this.lblModifiedTransparency.Size = new Size(78, 13);
      this.lblModifiedTransparency.TabIndex = 13;
      this.lblModifiedTransparency.Text = Strings.LookupString(1321388193);
      // 
      // lblNewBlockColor
      // 
      this.lblNewBlockColor.AutoSize = true;
      this.lblNewBlockColor.FlatStyle = FlatStyle.System;
      this.lblNewBlockColor.Location = new Point(3, 34);
      this.lblNewBlockColor.Name = Strings.LookupString(1321388219);
      this.lblNewBlockColor.Size = new Size(84, 13);
      this.lblNewBlockColor.TabIndex = 2;
      this.lblNewBlockColor.Text = Strings.LookupString(1321388239);
      // 
      // btnNewBlockColor
      // 
      this.btnNewBlockColor.BackColor = Color.White;
      this.btnNewBlockColor.FlatStyle = FlatStyle.Flat;
      this.btnNewBlockColor.Location = new Point(115, 32);
      this.btnNewBlockColor.Name = Strings.LookupString(1321388263);
      this.btnNewBlockColor.Size = new Size(42, 20);
      this.btnNewBlockColor.TabIndex = 3;
      this.btnNewBlockColor.UseVisualStyleBackColor = false;
      this.btnNewBlockColor.Click += new EventHandler(this.btnNewBlockColor_Click);
      this.btnNewBlockColor.Paint += new PaintEventHandler(this.colorButton_Paint);
      // 
      // lblMissingBlockColor
      // 
      this.lblMissingBlockColor.AutoSize = true;
      this.lblMissingBlockColor.FlatStyle = FlatStyle.System;
      this.lblMissingBlockColor.Location = new Point(3, 63);
      this.lblMissingBlockColor.Name = Strings.LookupString(1321388267);
      this.lblMissingBlockColor.Size = new Size(77, 13);
      this.lblMissingBlockColor.TabIndex = 4;
      this.lblMissingBlockColor.Text = Strings.LookupString(1321388283);
      // 
      // btnMissingBlockColor
      // 
      this.btnMissingBlockColor.BackColor = Color.White;
      this.btnMissingBlockColor.FlatStyle = FlatStyle.Flat;
      this.btnMissingBlockColor.Location = new Point(115, 61);
      this.btnMissingBlockColor.Name = Strings.LookupString(1321388308);
      this.btnMissingBlockColor.Size = new Size(42, 20);
      this.btnMissingBlockColor.TabIndex = 5;
      this.btnMissingBlockColor.UseVisualStyleBackColor = false;
      this.btnMissingBlockColor.Click += new EventHandler(this.btnMissingBlockColor_Click);
      this.btnMissingBlockColor.Paint += new PaintEventHandler(this.colorButton_Paint);
      // 
      // btnDefaultColors
      // 
      this.btnDefaultColors.FlatStyle = FlatStyle.System;
      this.btnDefaultColors.Location = new Point(279, 59);
      this.btnDefaultColors.Name = Strings.LookupString(1321388324);
      this.btnDefaultColors.Size = new Size(85, 23);
      this.btnDefaultColors.TabIndex = 17;
      this.btnDefaultColors.Text = Strings.LookupString(1321388339);
      this.btnDefaultColors.UseVisualStyleBackColor = true;
      this.btnDefaultColors.Click += new EventHandler(this.btnDefaultColors_Click);
      // 
      // panelPreview
      // 
      this.panelPreview.Location = new Point(4, 99);
      this.panelPreview.Name = Strings.LookupString(1321388367);
      this.panelPreview.Size = new Size(398, 133);
      this.panelPreview.TabIndex = 18;
      // 
      // lblMovedTransparency
      // 
      this.lblMovedTransparency.AutoSize = true;
      this.lblMovedTransparency.FlatStyle = FlatStyle.System;
      this.lblMovedTransparency.Location = new Point(187, 5);
      this.lblMovedTransparency.Name = Strings.LookupString(1321388391);
      this.lblMovedTransparency.Size = new Size(129, 13);
      this.lblMovedTransparency.TabIndex = 11;
      this.lblMovedTransparency.Text = Strings.LookupString(1321388414);
      // 
      // tbMovedTransp
      // 
      this.tbMovedTransp.Increment = new decimal(new int[] { 10, 0, 0, 0 });
      this.tbMovedTransp.Location = new Point(319, 3);
      this.tbMovedTransp.Maximum = new decimal(new int[] { 130, 0, 0, 0 });
      this.tbMovedTransp.Name = Strings.LookupString(1321388447);
      this.tbMovedTransp.Size = new Size(44, 21);
      this.tbMovedTransp.TabIndex = 12;
      this.tbMovedTransp.Value = new decimal(new int[] { 128, 0, 0, 0 });
      this.tbMovedTransp.ValueChanged += new EventHandler(this.tbMovedTransp_ValueChanged);
      // 
      // ColorsPageControl
      // 
      this.AutoScaleDimensions = new SizeF(96F, 96F);
      this.AutoScaleMode = AutoScaleMode.Dpi;
      this.Controls.Add(this.lblModifiedBlockColor);
      this.Controls.Add(this.btnModifiedBlockColor);
      this.Controls.Add(this.lblNewBlockColor);
      this.Controls.Add(this.btnNewBlockColor);
      this.Controls.Add(this.lblMissingBlockColor);
      this.Controls.Add(this.btnMissingBlockColor);
      this.Controls.Add(this.lblMovedTransparency);
      this.Controls.Add(this.tbMovedTransp);
      this.Controls.Add(this.lblModifiedTransparency);
      this.Controls.Add(this.tbModifiedTrans);
      this.Controls.Add(this.btnDefaultColors);
      this.Controls.Add(this.panelPreview);
      this.Font = new Font(Strings.LookupString(1321389267), 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte) (204)));
      this.Name = Strings.LookupString(1321388470);
      this.Size = new Size(458, 290);
      this.Load += new EventHandler(this.Options_Load);
      ((ISupportInitialize) this.tbModifiedTrans).EndInit();
      ((ISupportInitialize) this.tbMovedTransp).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #region Preview panel

    /// <summary>
    /// Creates the preview only once, so a repeated Load does not add a second panel.
    /// </summary>
    private void Options_Load(object sender, EventArgs e)
    {
      if (this.preview == null)
      {
        this.preview = new ColorBlockPanel(this);
        this.preview.Dock = DockStyle.Fill;
        this.preview.BorderStyle = BorderStyle.FixedSingle;
        this.panelPreview.Controls.Add(this.preview);
      }
    }

    /// <summary>
    /// Preview surface that reads its colors from the owner's compareOptions on every paint.
    /// </summary>
    private sealed class ColorBlockPanel : Panel
    {
      private readonly ColorsPageControl owner;
      private Bitmap notePadImageLight;
      private Bitmap notePadImageDark;
      private Pen borderPen;

      public ColorBlockPanel(ColorsPageControl owner)
      {
        this.owner = owner;

        // Double buffering with all painting done in WM_PAINT avoids flicker while the page
        // repaints the panel after every change.
        this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
        this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
        this.SetStyle(ControlStyles.UserPaint, true);
        this.UpdateStyles();
      }
      
      /// <summary>
      /// Uses the document background from a resolved ColorProvider; without one it falls back to
      /// the system button face color.
      /// </summary>
      private Color GetBackgroundColor()
      {
        var provider = GlobalServices.ServiceProvider.TryResolve<ColorProvider>();
        if (provider == null)
          return SystemColors.ButtonFace;
        return provider.GetDocumentBackgroundColor();
      }

      /// <summary>
      /// Loaded from an embedded resource on first use and cached until Dispose.
      /// </summary>
      private Bitmap GetNotepadImageLight()
      {
        if (notePadImageLight == null)
        {
          notePadImageLight = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream(Strings.LookupString(1321388087)));
          notePadImageLight.MakeTransparent();
        }

        return notePadImageLight;
      }

      /// <summary>
      /// The dark image is derived from the light one, so the light image is loaded first if
      /// needed.
      /// </summary>
      private Bitmap GetNotepadImageDark()
      {
        if (notePadImageDark == null)
          notePadImageDark = Invert(GetNotepadImageLight());
        return notePadImageDark;
      }

      private Pen GetBorderPen()
      {
        if (borderPen == null)
          borderPen = new Pen(DefaultColors.LightThemeBlockBorderColor);
        return borderPen;
      }

      protected override void OnPaint(PaintEventArgs e)
      {
        base.OnPaint(e);
        if (e.Graphics != null)
        {
          e.Graphics.FillRectangle(new SolidBrush(GetBackgroundColor()),
            new Rectangle(new Point(0, 0), Size));
          DrawPreview(e.Graphics);
        }
      }

      /// <summary>
      /// Frees the lazily created pen and bitmaps, and nulls them so nothing disposed is reused.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
        base.Dispose(disposing);
        if (disposing)
        {
          if (this.borderPen != null)
          {
            this.borderPen.Dispose();
            this.borderPen = null;
          }

          if (this.notePadImageLight != null)
          {
            this.notePadImageLight.Dispose();
            this.notePadImageLight = null;
          }

          if (this.notePadImageDark != null)
          {
            this.notePadImageDark.Dispose();
            this.notePadImageDark = null;
          }
        }
      }

      /// <summary>
      /// Builds a new bitmap pixel by pixel, reflecting HSL luminosity: 1.0 becomes 0.25 and 0.25
      /// becomes 1.0, while hue and saturation are kept. Runs once per panel because the result is
      /// cached.
      /// </summary>
      private Bitmap Invert(Bitmap image)
      {
        var invertedImage = new Bitmap(image.Width, image.Height);
        for (int x = 0; x < image.Width; x++)
        {
          for (int y = 0; y < image.Height; y++)
          {
            var pixelColor = image.GetPixel(x, y);
            var hslColor = new HslColor(pixelColor);
            hslColor.Luminosity = 1.25f - hslColor.Luminosity;
            invertedImage.SetPixel(x, y, hslColor.ToColor());
          }
        }
        return invertedImage;
      }

      private void DrawPreview(Graphics graphics)
      {
        graphics.SmoothingMode = SmoothingMode.AntiAlias;
        // Picks the inverted image on a dark background so the sample text keeps its contrast.
        Bitmap image = ColorProvider.IsDarkColor(GetBackgroundColor())
          ? GetNotepadImageDark()
          : GetNotepadImageLight();
        // Centers the image: for example, a panel 398 wide and an image 350 wide give a left edge
        // of 199 - 175 = 24. All later overlay offsets are relative to this rectangle.
        Rectangle imageRect = new Rectangle(this.Width / 2 - image.Width / 2, this.Height / 2 - image.Height / 2,
          image.Width, image.Height);
        graphics.DrawImage(image, imageRect);

        // Overlays are drawn after the image so they sit on top of it. The two new blocks differ
        // only in their vertical offsets: block tops at 51 and 81, left-side connector lines at 66
        // and 81.
        DrawModificationMarker(graphics, imageRect);
        DrawMissingDiff(graphics, imageRect);
        DrawModifiedDiff(graphics, imageRect);
        DrawNewDiff(graphics, imageRect, 51, 66);
        DrawNewDiff(graphics, imageRect, 81, 81);
        DrawMovedDiff(graphics, imageRect);
      }

      private void DrawModificationMarker(Graphics graphics, Rectangle imageRect)
      {
        Color modifiedColor = this.owner.compareOptions.ModifiedColor;
        Brush modifiedBrush = new SolidBrush(modifiedColor);
        // Offsets 281 and 22 place a 35 by 14 marker on a fixed spot of the sample image.
        int modificationMarkerX = imageRect.Left + 281;
        int modificationMarkerY = imageRect.Top + 22;
        graphics.FillRectangle(modifiedBrush, modificationMarkerX, modificationMarkerY, 35,14);
        modifiedBrush.Dispose();
      }
      
      private void DrawMissingDiff(Graphics graphics, Rectangle imageRect)
      {
        Brush missingBrush = new SolidBrush(this.owner.compareOptions.MissingColor);
        // The left column spans 160 pixels from the image edge; the right column starts 182 pixels
        // in (160 + 22).
        Rectangle missingBlock = new Rectangle(imageRect.Left, imageRect.Top + 6, 160, 15);
        graphics.FillRectangle(missingBrush, missingBlock);
        // Draws a border along the top of the right column from x offset 177 to 342. Two elbow
        // lines then join the middle of the missing block, 7 pixels down, to that line.
        graphics.DrawLine(GetBorderPen(), new Point(imageRect.Left + 160 + 22 - 5, imageRect.Top + 6), new Point(imageRect.Left + 320 + 22, imageRect.Top + 6));
        graphics.DrawLine(GetBorderPen(), new Point(missingBlock.Right, missingBlock.Top + 7), new Point(missingBlock.Right + 5, missingBlock.Top + 7));
        graphics.DrawLine(GetBorderPen(), new Point(missingBlock.Right + 5, missingBlock.Top + 7), new Point(imageRect.Left + 160 + 22 - 5, imageRect.Top + 6));
        missingBrush.Dispose();
      }
      
      private void DrawModifiedDiff(Graphics graphics, Rectangle imageRect)
      {
        Brush modifiedBrush = new SolidBrush(this.owner.compareOptions.ModifiedColor);
        // The two sides are offset vertically (36 on the left, 21 on the right) and are only
        // outlined with the border pen. A line joins their vertical midpoints.
        Rectangle modifiedLeft = new Rectangle(imageRect.Left, imageRect.Top + 36, 165, 15);
        Rectangle modifiedRight = new Rectangle(imageRect.Left + 160 + 22 - 5, imageRect.Top + 21, 165, 15);
        graphics.DrawRectangle(GetBorderPen(), modifiedLeft);
        graphics.DrawRectangle(GetBorderPen(), modifiedRight);
        graphics.DrawLine(GetBorderPen(), new Point(modifiedLeft.Right, modifiedLeft.Top + 7), new Point(modifiedRight.Left, modifiedRight.Top + 7));
        modifiedBrush.Dispose();
      }

      private void DrawNewDiff(Graphics graphics, Rectangle imageRect, int yDiffPos, int yDiffPosBorder)
      {
        Brush newBrush = new SolidBrush(this.owner.compareOptions.NewColor);
        // A new block sits in the right column. The connector runs from the left column's edge at
        // yDiffPosBorder, through x offset 165, to 5 pixels before the block's middle.
        Rectangle newRect = new Rectangle(imageRect.Left + 160 + 22, imageRect.Top + yDiffPos, 160, 15);
        graphics.FillRectangle(newBrush, newRect);
        graphics.DrawLine(GetBorderPen(), new Point(imageRect.Left, imageRect.Top + yDiffPosBorder), new Point(imageRect.Left + 160 + 5, imageRect.Top + yDiffPosBorder));
        graphics.DrawLine(GetBorderPen(), new Point(imageRect.Left + 160 + 5, imageRect.Top + yDiffPosBorder), new Point(newRect.Left - 5, newRect.Top + 7));
        graphics.DrawLine(GetBorderPen(), new Point(newRect.Left - 5, newRect.Top + 7), new Point(newRect.Left - 1, newRect.Top + 7));
        newBrush.Dispose();
      }
      
      private void DrawMovedDiff(Graphics graphics, Rectangle imageRect)
      {
        // The moved block fills the left column at offset 81 and takes its alpha from the
        // moved-block spinner.
        Brush movedBrush = new SolidBrush(this.owner.compareOptions.MovedColor);
        Rectangle movedBlock = new Rectangle(imageRect.Left, imageRect.Top + 81, 160, 15);
        graphics.FillRectangle(movedBrush, movedBlock);
        movedBrush.Dispose();
      }
    }

    #endregion
  }
}
