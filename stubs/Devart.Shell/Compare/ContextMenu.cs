// Stand-in for the shell framework's context menus of the comparison views (Devart.Shell.Compare),
// written from their callers (006 FCTreeListView, 001 and 009 which register the service, 001
// CloseCurrentTabAction which asks whether a menu is open): a menu described as a list of items
// (actions, custom commands, separators, the shell items of files) shown as a ContextMenuStrip.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Devart.IoC;

namespace Devart.Shell.Compare
{
  /// <summary>The caption of an action in menus.</summary>
  public interface ICaptionProvider
  {
    string Caption { get; }
  }

  public abstract class ContextMenuItemInfo
  {
  }

  /// <summary>An action: enabled, checked (latched) and shown as the action says; runs it.</summary>
  public class ActionContextMenuItemInfo : ContextMenuItemInfo
  {
    /// <param name="imageIndex">Index into the menu's image strip; -1 for none.</param>
    public ActionContextMenuItemInfo(string caption, int imageIndex, IAction action)
    {
      Caption = caption;
      ImageIndex = imageIndex;
      Action = action;
    }

    public string Caption { get; private set; }

    public int ImageIndex { get; private set; }

    public IAction Action { get; private set; }
  }

  /// <summary>A command of the menu's owner; a null action shows the item only.</summary>
  public class CustomActionContextMenuItemInfo : ContextMenuItemInfo
  {
    public CustomActionContextMenuItemInfo(string caption, bool enabled, bool isChecked, Action action)
    {
      Caption = caption;
      Enabled = enabled;
      Checked = isChecked;
      Action = action;
    }

    public string Caption { get; private set; }

    public bool Enabled { get; private set; }

    public bool Checked { get; private set; }

    public Action Action { get; private set; }
  }

  public class SeparatorContextMenuItemInfo : ContextMenuItemInfo
  {
  }

  /// <summary>The shell's commands for the files and folders: open them with their programs.</summary>
  public class ExplorerContextMenuItemInfo : ContextMenuItemInfo
  {
    public ExplorerContextMenuItemInfo(List<string> paths)
    {
      Paths = paths ?? new List<string>();
    }

    public List<string> Paths { get; private set; }
  }

  public class ContextMenuInfo
  {
    /// <param name="imageStrip">The images of the items, 16 pixels wide each; may be null.</param>
    public ContextMenuInfo(Image imageStrip, List<ContextMenuItemInfo> items)
    {
      ImageStrip = imageStrip;
      Items = items ?? new List<ContextMenuItemInfo>();
    }

    public Image ImageStrip { get; private set; }

    /// <summary>Null entries are skipped.</summary>
    public List<ContextMenuItemInfo> Items { get; private set; }
  }

  public interface IContextMenuService
  {
    bool IsContextMenuShown { get; }

    /// <summary>Shows the menu at x, y of the control's client area.</summary>
    void ShowContextMenu(Control control, ContextMenuInfo info, int x, int y, IShortcutProvider shortcutProvider);
  }

  public class ContextMenuService : IContextMenuService
  {
    private const int ImageSize = 16;

    private readonly IocServiceProvider serviceProvider;
    private ContextMenuStrip shownMenu;

    public ContextMenuService() : this(null)
    {
    }

    public ContextMenuService(IocServiceProvider serviceProvider)
    {
      this.serviceProvider = serviceProvider;
    }

    public bool IsContextMenuShown
    {
      get { return shownMenu != null; }
    }

    public void ShowContextMenu(Control control, ContextMenuInfo info, int x, int y, IShortcutProvider shortcutProvider)
    {
      if (shortcutProvider == null && serviceProvider != null && serviceProvider.CanResolve(typeof(IShortcutProvider)))
        shortcutProvider = serviceProvider.Resolve<IShortcutProvider>();
      ContextMenuStrip menu = BuildMenu(info, shortcutProvider);
      if (menu.Items.Count == 0)
      {
        menu.Dispose();
        return;
      }
      menu.Closed += delegate
      {
        shownMenu = null;
        // Disposed after the clicked item's handler has run.
        if (control.IsHandleCreated && !control.IsDisposed)
          control.BeginInvoke(new MethodInvoker(menu.Dispose));
      };
      shownMenu = menu;
      menu.Show(control, new Point(x, y));
    }

    /// <summary>The menu of the items; separators at the ends or next to each other are dropped.</summary>
    public static ContextMenuStrip BuildMenu(ContextMenuInfo info, IShortcutProvider shortcutProvider)
    {
      ContextMenuStrip menu = new ContextMenuStrip();
      foreach (ContextMenuItemInfo item in info.Items)
      {
        if (item is SeparatorContextMenuItemInfo)
        {
          if (menu.Items.Count > 0 && !(menu.Items[menu.Items.Count - 1] is ToolStripSeparator))
            menu.Items.Add(new ToolStripSeparator());
        }
        else if (item is ActionContextMenuItemInfo)
        {
          ToolStripMenuItem menuItem = CreateActionItem((ActionContextMenuItemInfo)item, info.ImageStrip, shortcutProvider);
          if (menuItem != null)
            menu.Items.Add(menuItem);
        }
        else if (item is CustomActionContextMenuItemInfo)
        {
          CustomActionContextMenuItemInfo custom = (CustomActionContextMenuItemInfo)item;
          ToolStripMenuItem menuItem = new ToolStripMenuItem(custom.Caption);
          menuItem.Enabled = custom.Enabled;
          menuItem.Checked = custom.Checked;
          if (custom.Action != null)
            menuItem.Click += delegate { custom.Action(); };
          menu.Items.Add(menuItem);
        }
        else if (item is ExplorerContextMenuItemInfo)
        {
          List<string> paths = ((ExplorerContextMenuItemInfo)item).Paths;
          ToolStripMenuItem menuItem = new ToolStripMenuItem("Open");
          menuItem.Enabled = paths.Count > 0;
          menuItem.Click += delegate { OpenPaths(paths); };
          menu.Items.Add(menuItem);
          menu.Items.Add(new ToolStripSeparator());
        }
      }
      while (menu.Items.Count > 0 && menu.Items[menu.Items.Count - 1] is ToolStripSeparator)
        menu.Items.RemoveAt(menu.Items.Count - 1);
      return menu;
    }

    private static ToolStripMenuItem CreateActionItem(ActionContextMenuItemInfo item, Image imageStrip, IShortcutProvider shortcutProvider)
    {
      IAction action = item.Action;
      if (action == null || (action is IVisibleAction && !((IVisibleAction)action).Visible))
        return null;
      string caption = item.Caption;
      if (string.IsNullOrEmpty(caption))
        caption = action is IDynamicTextAction ? ((IDynamicTextAction)action).Text : action.Description;
      ToolStripMenuItem menuItem = new ToolStripMenuItem(caption);
      menuItem.Enabled = action.Enabled;
      menuItem.Checked = action is ILatchedAction && ((ILatchedAction)action).Latched;
      menuItem.Image = CutImage(imageStrip, item.ImageIndex);
      if (shortcutProvider != null)
        menuItem.ShortcutKeyDisplayString = shortcutProvider.GetShortcut(action.GetType());
      menuItem.Click += delegate { action.Execute(); };
      return menuItem;
    }

    private static Image CutImage(Image strip, int index)
    {
      if (strip == null || index < 0 || (index + 1) * ImageSize > strip.Width)
        return null;
      Bitmap image = new Bitmap(ImageSize, Math.Min(ImageSize, strip.Height));
      using (Graphics g = Graphics.FromImage(image))
        g.DrawImage(strip, new Rectangle(0, 0, image.Width, image.Height), new Rectangle(index * ImageSize, 0, image.Width, image.Height), GraphicsUnit.Pixel);
      return image;
    }

    private static void OpenPaths(List<string> paths)
    {
      foreach (string path in paths)
      {
        if (!File.Exists(path) && !Directory.Exists(path))
          continue;
        ProcessStartInfo start = new ProcessStartInfo(path);
        start.UseShellExecute = true;
        Process.Start(start);
      }
    }
  }
}
