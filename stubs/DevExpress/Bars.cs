// Stand-in for the DevExpress toolbar library's bar manager (DevExpress.XtraBars), written from its
// callers: a manager holding bars and items, which shows each bar docked at the top as a tool
// strip in the top dock control, its buttons raising ItemClick and following Enabled and Down.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
  public enum BarButtonStyle { Default, Check }
  public enum BarCanDockStyle { All, Top }
  public enum BarDockStyle { None, Top }
  public enum AnimationType { System, None }

  public class ItemClickEventArgs : EventArgs
  {
    public ItemClickEventArgs(BarItem item)
    {
      Item = item;
    }

    public BarItem Item { get; }
  }

  public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

  public class BarItem
  {
    internal ToolStripButton Button { get; } = new ToolStripButton();

    public int Id { get; set; }
    public string Name { get { return Button.Name; } set { Button.Name = value; } }
    public string Caption { get { return Button.Text; } set { Button.Text = value; } }
    public string Hint { get { return Button.ToolTipText; } set { Button.ToolTipText = value; } }
    public int ImageIndex { get { return Button.ImageIndex; } set { Button.ImageIndex = value; } }
    public bool Enabled { get { return Button.Enabled; } set { Button.Enabled = value; } }

    public event ItemClickEventHandler ItemClick;

    public BarItem()
    {
      Button.Click += (sender, e) => ItemClick?.Invoke(this, new ItemClickEventArgs(this));
    }
  }

  public class BarButtonItem : BarItem
  {
    public BarButtonStyle ButtonStyle { get; set; }

    /// <summary>
    /// Pressed state of a check button.
    /// </summary>
    public bool Down { get { return Button.Checked; } set { Button.Checked = value; } }

    public BarButtonItem()
    {
      Button.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
    }
  }

  public class LinkPersistInfo
  {
    public LinkPersistInfo(BarItem item)
    {
      Item = item;
    }

    public BarItem Item { get; }
  }

  public class LinkPersistInfoCollection : List<LinkPersistInfo> { }

  public class OptionsBar
  {
    public bool AllowQuickCustomization { get; set; }
    public bool DisableClose { get; set; }
    public bool DisableCustomization { get; set; }
    public bool DrawDragBorder { get; set; }
    public bool UseWholeRow { get; set; }
  }

  public class Bar
  {
    public string BarName { get; set; }
    public BarCanDockStyle CanDockStyle { get; set; }
    public int DockCol { get; set; }
    public int DockRow { get; set; }
    public BarDockStyle DockStyle { get; set; }
    public LinkPersistInfoCollection LinksPersistInfo { get; } = new LinkPersistInfoCollection();
    public OptionsBar OptionsBar { get; } = new OptionsBar();
    public bool Visible { get; set; }
  }

  /// <summary>
  /// A place at a side of the form where bars dock; it sizes itself to the strips it holds.
  /// </summary>
  public class BarDockControl : Panel
  {
    public BarDockControl()
    {
      AutoSize = true;
      AutoSizeMode = AutoSizeMode.GrowAndShrink;
    }
  }

  public class BarAndDockingController : Component, ISupportInitialize
  {
    public BarAndDockingController(IContainer container)
    {
      container?.Add(this);
    }

    public string PaintStyleName { get; set; }
    public BarPropertiesBar PropertiesBar { get; } = new BarPropertiesBar();
    public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel();

    public void BeginInit() { }
    public void EndInit() { }
  }

  public class BarPropertiesBar
  {
    public bool AllowLinkLighting { get; set; }
    public bool ScaleIcons { get; set; }
  }

  public class BarManager : Component, ISupportInitialize
  {
    public BarManager(IContainer container)
    {
      container?.Add(this);
    }

    public bool AllowCustomization { get; set; }
    public bool AllowShowToolbarsPopup { get; set; }
    public bool AllowQuickCustomization { get; set; }
    public List<Bar> Bars { get; } = new List<Bar>();
    public BarAndDockingController Controller { get; set; }
    public List<BarDockControl> DockControls { get; } = new List<BarDockControl>();
    public Control Form { get; set; }
    public List<BarItem> Items { get; } = new List<BarItem>();
    public int MaxItemId { get; set; }
    public AnimationType MenuAnimationType { get; set; }
    public ImageList Images { get; set; }

    public void BeginInit() { }

    /// <summary>
    /// Builds a tool strip for each visible bar in the first dock control (the top one, as the
    /// callers add them), with a button for each of its links.
    /// </summary>
    public void EndInit()
    {
      if (DockControls.Count == 0)
        return;
      BarDockControl top = DockControls[0];
      top.Dock = DockStyle.Top;
      foreach (Bar bar in Bars)
      {
        if (!bar.Visible || bar.DockStyle != BarDockStyle.Top)
          continue;
        var strip = new ToolStrip { Name = bar.BarName, ImageList = Images, GripStyle = ToolStripGripStyle.Hidden, Dock = DockStyle.Top };
        foreach (LinkPersistInfo link in bar.LinksPersistInfo)
          strip.Items.Add(link.Item.Button);
        top.Controls.Add(strip);
      }
    }
  }
}

namespace DevExpress.LookAndFeel
{
  public enum LookAndFeelStyle { Flat, UltraFlat, Style3D, Office2003, Skin }

  public class UserLookAndFeel
  {
    public bool UseDefaultLookAndFeel { get; set; } = true;
    public LookAndFeelStyle Style { get; set; }
  }
}
