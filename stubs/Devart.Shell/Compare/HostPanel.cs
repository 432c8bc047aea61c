// Stand-in for the shell framework's side-by-side layout of a comparison (Devart.Shell.Compare),
// written from its callers (006 FolderCompareControl, 005 FileCompareUnit/FileCompareControl): a
// side's host panel (a bar on top, the view below), the container of two sides with a movable
// splitter between them, and the line drawing the views use for their borders.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.Shell.Compare
{
  /// <summary>
  /// One side of a comparison: TopPanel holds the side's bars and is as high as they are together;
  /// BodyPanel, below, holds the view.
  /// </summary>
  public class HostPanel : Panel
  {
    public HostPanel()
    {
      BodyPanel = new Panel();
      BodyPanel.Dock = DockStyle.Fill;
      TopPanel = new Panel();
      TopPanel.Dock = DockStyle.Top;
      TopPanel.Height = 0;
      TopPanel.ControlAdded += delegate(object sender, ControlEventArgs e)
      {
        e.Control.SizeChanged += TopControlChanged;
        e.Control.VisibleChanged += TopControlChanged;
        FitTopPanel();
      };
      TopPanel.ControlRemoved += delegate(object sender, ControlEventArgs e)
      {
        e.Control.SizeChanged -= TopControlChanged;
        e.Control.VisibleChanged -= TopControlChanged;
        FitTopPanel();
      };
      Controls.Add(BodyPanel);
      Controls.Add(TopPanel);
    }

    public Panel TopPanel { get; private set; }

    public Panel BodyPanel { get; private set; }

    private void TopControlChanged(object sender, EventArgs e)
    {
      FitTopPanel();
    }

    private void FitTopPanel()
    {
      int height = 0;
      foreach (Control control in TopPanel.Controls)
        if (control.Visible || !TopPanel.Visible)
          height += control.Height;
      TopPanel.Height = height;
    }
  }

  /// <summary>A splitter that paints without flicker.</summary>
  public class DoubleBufferedSplitter : Splitter
  {
    public DoubleBufferedSplitter()
    {
      SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
    }
  }

  /// <summary>
  /// Two sides next to each other with a splitter between them; the sides keep their shares of the
  /// width when the container is resized.
  /// </summary>
  public class MultiSplitContainer : Control
  {
    private readonly DoubleBufferedSplitter splitter;
    private readonly List<DoubleBufferedSplitter> splitters = new List<DoubleBufferedSplitter>();
    private double leftShare = 0.5;
    private bool layingOut;

    public MultiSplitContainer()
    {
      Dock = DockStyle.Fill;
      LeftPanel = new HostPanel();
      LeftPanel.Dock = DockStyle.Left;
      RightPanel = new HostPanel();
      RightPanel.Dock = DockStyle.Fill;
      splitter = new DoubleBufferedSplitter();
      splitter.Dock = DockStyle.Left;
      splitter.Width = 4;
      splitter.MinSize = 20;
      splitter.MinExtra = 20;
      splitter.SplitterMoved += delegate
      {
        if (!layingOut && Width > splitter.Width)
          leftShare = (double)LeftPanel.Width / (Width - splitter.Width);
      };
      splitters.Add(splitter);
      Controls.Add(RightPanel);
      Controls.Add(splitter);
      Controls.Add(LeftPanel);
    }

    public HostPanel LeftPanel { get; private set; }

    public HostPanel RightPanel { get; private set; }

    /// <summary>The splitters between the sides, left to right.</summary>
    public IList<DoubleBufferedSplitter> VericalSplitters
    {
      get { return splitters.AsReadOnly(); }
    }

    public int SplitterWidth
    {
      get { return splitter.Width; }
      set
      {
        splitter.Width = value;
        LayoutSides();
      }
    }

    protected override void OnResize(EventArgs e)
    {
      LayoutSides();
      base.OnResize(e);
    }

    private void LayoutSides()
    {
      layingOut = true;
      try
      {
        LeftPanel.Width = Math.Max(0, (int)Math.Round((Width - splitter.Width) * leftShare));
      }
      finally
      {
        layingOut = false;
      }
    }
  }

  public static class DrawHelper
  {
    /// <summary>Draws the line; with no pen or graphics, or coordinates GDI+ can't take, nothing is drawn.</summary>
    public static void SafeDrawLine(Graphics graphics, Pen pen, int x1, int y1, int x2, int y2)
    {
      if (graphics == null || pen == null)
        return;
      try
      {
        graphics.DrawLine(pen, x1, y1, x2, y2);
      }
      catch (OverflowException)
      {
      }
      catch (ArgumentException)
      {
      }
    }
  }
}
