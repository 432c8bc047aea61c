/*
 * A tool-strip split button with a checked state. SetChecked sets the state directly, and after
 * SetCheckable(true) each click on the button part flips it. While the button is checked, OnPaint
 * first draws a selection highlight over the button area, asking the current renderer through
 * reflection whether it uses rounded edges, and then lets the base class paint on top.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Devart.Shell.Compare;
using System.Reflection;

/// <summary>
/// Class to easy create toggle ToolStripSplitButton.
/// </summary>
internal sealed class ToggleSplitButton : ToolStripSplitButton
{
  /// <summary>
  /// pressed is the checked state; enablePressing decides whether clicks toggle it.
  /// </summary>
  private bool pressed;
  private bool enablePressing;

  /// <summary>
  /// Initializes a new instance of the <see cref="ToggleSplitButton"/> class.
  /// </summary>   
  public ToggleSplitButton()
  {
  }

  /// <summary>
  /// Determines whether control checked or not.
  /// </summary>
  /// <returns></returns>
  public bool IsChecked()
  {
    return pressed;
  }

  /// <summary>
  /// Change checked of this control.
  /// </summary>
  /// <param name="newValue"></param>
  public void SetChecked(bool newValue)
  {
    pressed = newValue;
    // Invalidate forces a repaint so the highlight appears or disappears at once.
    Invalidate();
  }

  /// <summary>
  /// Determines whether control could be switched by click.
  /// </summary>   
  public bool IsCheckable()
  {
    return enablePressing;
  }

  /// <summary>
  /// Sets whether control could be switched by click.
  /// </summary>   
  public void SetCheckable(bool value)
  {
    enablePressing = value;
  }

  /// <exclude/>
  protected override void OnButtonClick(EventArgs e)
  {
    base.OnButtonClick(e);
    // The state flips after the base click handling, so Click handlers still see the old value,
    // and no repaint is requested here.
    if (enablePressing)
      pressed = !pressed;
  }

  /// <exclude/>
  protected override void OnPaint(PaintEventArgs e)
  {
    if (pressed) {
      bool isRounded = false;

      // ActualRenderer is a non-public property reached by reflection; its value is cast to
      // ToolStripRenderer.
      PropertyInfo propertyInfo = this.GetType().
        GetProperty("ActualRenderer", BindingFlags.Instance | BindingFlags.NonPublic);
      ToolStripRenderer toolStripRenderer = (ToolStripRenderer)propertyInfo.GetValue(this, null);

      // RoundedEdges is looked for on the renderer's runtime type, and when that type lacks it,
      // the square style is drawn.
      propertyInfo = toolStripRenderer.GetType().
        GetProperty("RoundedEdges", BindingFlags.Instance | BindingFlags.NonPublic);
      if (propertyInfo != null)
        isRounded = (bool)propertyInfo.GetValue(toolStripRenderer, null);

      // ButtonBounds limits the highlight to the main button part of the split button.
      OnPaintSelection(new ToolStripItemImageRenderEventArgs(e.Graphics, this, ButtonBounds), isRounded);
    }

    base.OnPaint(e);
  }
  private void OnPaintSelection(ToolStripItemImageRenderEventArgs e, bool rounded)
  {
    // A fresh professional renderer is created only for its colour table, not the item's actual
    // renderer.
    ToolStripProfessionalRenderer renderer = new ToolStripProfessionalRenderer();

    Rectangle bounds = e.ImageRectangle;
    Graphics g = e.Graphics;

    if (!rounded) {
      // In the square style, pressed wins over hover because it is assigned second; otherwise the
      // fill is transparent.
      Color fillColor = (e.Item.Selected) ?
        renderer.ColorTable.CheckSelectedBackground : Color.Transparent;

      fillColor = (e.Item.Pressed) ?
        renderer.ColorTable.CheckPressedBackground : fillColor;

      Brush brush = new SolidBrush(fillColor);
      try {
        g.FillRectangle(brush, bounds);
      } finally {
        brush.Dispose();
      }

      Pen pen2 = new Pen(renderer.ColorTable.ButtonSelectedBorder);
      try {
        // The border height is reduced by one pixel so the bottom edge stays inside the image
        // rectangle.
        g.DrawRectangle(pen2, bounds.X,
                                  bounds.Y, bounds.Width, bounds.Height - 1);
      } finally {
        pen2.Dispose();

      }
      return;
    }

    // In the rounded style, the fill is drawn only while pressed and when the rectangle has a
    // size, while the outline is always drawn with the shared system highlight pen.
    if (e.Item.Pressed) {
      if (bounds.Width != 0 && bounds.Height != 0) {
        Brush brush2 = new SolidBrush(renderer.ColorTable.ButtonPressedHighlight);
        try {
          g.FillRectangle(brush2, bounds);
        } finally {
          brush2.Dispose();
        }
      }
    }
    g.DrawRectangle(SystemPens.Highlight, bounds.X, bounds.Y, bounds.Width, bounds.Height);
  }
}
