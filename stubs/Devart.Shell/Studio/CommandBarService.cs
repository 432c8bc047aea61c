// Stand-in for the shell framework's command bars (Devart.Shell.Studio), written from their
// callers: the bars (toolbars and popups) and bar controls modules add by name, built into the
// main window's menu and toolbars, ordered by position (a new hundred starts a new group), kept
// in step with their commands' state and with the UI contexts that show them.
using System;
using Devart.Shell.Interfaces;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Devart.Shell.CommonRes;

namespace Devart.Shell.Studio
{
  internal sealed class BarInfo
  {
    public CommandBarType Type;
    public string Name;
    public string DisplayName;
    public string Parent;
    public int Position;
    public bool Visible;
    public Guid UIContext;
    public Image Image;
    public string ToolTip;
    public int Order;
    public ToolStrip ToolStrip;

    public string Text
    {
      get { return string.IsNullOrEmpty(DisplayName) ? Name : DisplayName; }
    }
  }

  internal sealed class ControlInfo
  {
    public CommandBarControlType Type;
    public string CommandName;
    public string CommandGroup;
    public int Position;
    public bool BeginGroup;
    public string Caption;
    public int Width;
    public bool DropDownList;
    public int Order;
  }

  /// <summary>What a built menu item or button stands for.</summary>
  internal sealed class ItemBinding
  {
    public BarInfo Bar;
    public ControlInfo Control;
    public Command Command;
    public bool Dynamic;
  }

  internal sealed class CommandBarService : ICommandBarService
  {
    private readonly StudioShell shell;
    private readonly Dictionary<string, BarInfo> bars = new Dictionary<string, BarInfo>();
    private readonly List<ControlInfo> controls = new List<ControlInfo>();
    private readonly Dictionary<ControlInfo, string> controlParents = new Dictionary<ControlInfo, string>();
    private readonly Dictionary<string, Action<ToolStripItemCollection>> fillers = new Dictionary<string, Action<ToolStripItemCollection>>();
    private readonly List<ToolStrip> toolbars = new List<ToolStrip>();
    private int order;
    private bool updatingCombo;

    public CommandBarService(StudioShell shell)
    {
      this.shell = shell;
    }

    public IEnumerable<BarInfo> Toolbars
    {
      get
      {
        foreach (ToolStrip strip in toolbars)
          yield return (BarInfo)strip.Tag;
      }
    }

    public void AddCommandBar(CommandBarType type, string name, string displayName, string parentBar, int position, bool visible,
      Image image, string toolTip, Guid uiContext)
    {
      bars[name] = new BarInfo
      {
        Type = type, Name = name, DisplayName = displayName, Parent = parentBar, Position = position, Visible = visible,
        UIContext = uiContext, Image = image, ToolTip = toolTip, Order = order++
      };
    }

    public void AddBarControl(CommandBarControlType type, string commandName, string commandGroup, string parentBar, int position)
    {
      AddControl(new ControlInfo { Type = type, CommandName = commandName, CommandGroup = commandGroup, Position = position }, parentBar);
    }

    public void AddBarControl(CommandBarControlType type, string commandName, string commandGroup, string parentBar, int position,
      CommandBarItemFlags flags)
    {
      AddControl(new ControlInfo
      {
        Type = type, CommandName = commandName, CommandGroup = commandGroup, Position = position,
        BeginGroup = (flags & CommandBarItemFlags.BeginGroup) != 0
      }, parentBar);
    }

    public void AddBarControl(CommandBarControlType type, string commandName, string commandGroup, string parentBar, int position,
      string caption)
    {
      AddControl(new ControlInfo { Type = type, CommandName = commandName, CommandGroup = commandGroup, Position = position, Caption = caption },
        parentBar);
    }

    public void AddBarComboBox(CommandBarControlType type, string commandName, string commandGroup, string parentBar, int position,
      int width, bool dropDownList)
    {
      AddControl(new ControlInfo
      {
        Type = type, CommandName = commandName, CommandGroup = commandGroup, Position = position, Width = width,
        DropDownList = dropDownList
      }, parentBar);
    }

    private void AddControl(ControlInfo control, string parentBar)
    {
      control.Order = order++;
      controls.Add(control);
      controlParents[control] = parentBar ?? string.Empty;
    }

    /// <summary>Items of that bar made at each opening by the shell (recent files, window list...).</summary>
    public void SetFiller(string barName, Action<ToolStripItemCollection> filler)
    {
      fillers[barName] = filler;
    }

    #region Building

    /// <summary>
    /// A bar named as a parent that nobody created is one of the host's the shell does not know;
    /// it becomes a menu of the main menu (captioned with its name) that holds what names it.
    /// </summary>
    private void AddMissingParents()
    {
      List<string> missing = new List<string>();
      foreach (BarInfo bar in bars.Values)
        if (bar.Type == CommandBarType.Popup && !string.IsNullOrEmpty(bar.Parent) && !bars.ContainsKey(bar.Parent) && !missing.Contains(bar.Parent))
          missing.Add(bar.Parent);
      foreach (ControlInfo control in controls)
      {
        string parent = controlParents[control];
        if (!string.IsNullOrEmpty(parent) && !bars.ContainsKey(parent) && !missing.Contains(parent))
          missing.Add(parent);
      }
      missing.Remove(MenuManager.Identifiers.MainMenu);
      foreach (string name in missing)
        bars[name] = new BarInfo
        {
          Type = CommandBarType.Popup, Name = name, Parent = MenuManager.Identifiers.MainMenu, Position = 500, Visible = true, Order = order++
        };
    }

    private List<object> GetChildren(string barName)
    {
      List<object> children = new List<object>();
      foreach (BarInfo bar in bars.Values)
        if (bar.Type == CommandBarType.Popup && bar.Name != barName && bar.Parent == barName)
          children.Add(bar);
      foreach (ControlInfo control in controls)
        if (controlParents[control] == barName)
          children.Add(control);
      children.Sort(delegate(object a, object b)
      {
        int result = PositionOf(a).CompareTo(PositionOf(b));
        return result != 0 ? result : OrderOf(a).CompareTo(OrderOf(b));
      });
      return children;
    }

    private static int PositionOf(object child)
    {
      return child is BarInfo ? ((BarInfo)child).Position : ((ControlInfo)child).Position;
    }

    private static int OrderOf(object child)
    {
      return child is BarInfo ? ((BarInfo)child).Order : ((ControlInfo)child).Order;
    }

    /// <summary>Builds the main menu and the toolbars into the main window.</summary>
    public void Build(StudioMainForm form)
    {
      AddMissingParents();
      form.MenuStrip.Items.Clear();
      AddItems(form.MenuStrip.Items, MenuManager.Identifiers.MainMenu, false, true);
      List<BarInfo> toolbarBars = new List<BarInfo>();
      foreach (BarInfo bar in bars.Values)
        if (bar.Type == CommandBarType.Toolbar)
          toolbarBars.Add(bar);
      toolbarBars.Sort((a, b) => a.Position != b.Position ? a.Position.CompareTo(b.Position) : a.Order.CompareTo(b.Order));
      form.ToolBarArea.SuspendLayout();
      foreach (BarInfo bar in toolbarBars)
      {
        ToolStrip strip = new ToolStrip
        {
          Tag = bar, Text = bar.Text, Dock = DockStyle.None, ShowItemToolTips = true, AutoSize = true, GripStyle = ToolStripGripStyle.Visible,
          ImageList = shell.ImageService.ImageList, Margin = Padding.Empty
        };
        AddItems(strip.Items, bar.Name, true, false);
        bar.ToolStrip = strip;
        toolbars.Add(strip);
        form.ToolBarArea.Controls.Add(strip);
      }
      form.ToolBarArea.ResumeLayout(true);
      UpdateBars();
    }

    private void AddItems(ToolStripItemCollection items, string barName, bool toolbar, bool topLevel)
    {
      int lastBlock = int.MinValue;
      foreach (object child in GetChildren(barName))
      {
        ToolStripItem item = child is BarInfo ? CreatePopupItem((BarInfo)child, toolbar && !topLevel) : CreateControlItem((ControlInfo)child, toolbar);
        if (item == null)
          continue;
        int block = PositionOf(child) / 100;
        bool beginGroup = child is ControlInfo && ((ControlInfo)child).BeginGroup;
        if (!topLevel && items.Count > 0 && (beginGroup || block != lastBlock))
          items.Add(new ToolStripSeparator());
        lastBlock = block;
        items.Add(item);
      }
    }

    private ToolStripItem CreatePopupItem(BarInfo bar, bool toolbar)
    {
      ToolStripDropDownItem item = toolbar ? (ToolStripDropDownItem)new ToolStripDropDownButton(bar.Text) : new ToolStripMenuItem(bar.Text);
      item.Tag = new ItemBinding { Bar = bar };
      item.Image = bar.Image;
      item.ToolTipText = bar.ToolTip;
      AddItems(item.DropDownItems, bar.Name, false, false);
      item.DropDownOpening += DropDown_Opening;
      if (item.DropDownItems.Count == 0 && !fillers.ContainsKey(bar.Name))
        return null;
      if (item.DropDownItems.Count == 0)
        item.DropDownItems.Add(new ToolStripMenuItem { Available = false, Tag = new ItemBinding { Dynamic = true } });
      return item;
    }

    private ToolStripItem CreateControlItem(ControlInfo control, bool toolbar)
    {
      Command command = shell.CommandService.FindCommand(control.CommandGroup, control.CommandName) as Command;
      ItemBinding binding = new ItemBinding { Control = control, Command = command };
      if (control.Type == CommandBarControlType.DynamicMRUFilesGroup)
      {
        if (!shell.InitParameters.UI.MenuRecentFiles)
          return null;
        string caption = control.Caption ?? (command != null ? command.DisplayText : ShellRes.FileRecentFiles);
        ToolStripDropDownItem recent = toolbar ? (ToolStripDropDownItem)new ToolStripDropDownButton(caption) : new ToolStripMenuItem(caption);
        recent.Tag = binding;
        recent.DropDownItems.Add(new ToolStripMenuItem { Available = false, Tag = new ItemBinding { Dynamic = true } });
        recent.DropDownOpening += RecentFiles_Opening;
        return recent;
      }
      if (command == null)
        return null;
      if (control.Type == CommandBarControlType.ComboBox)
      {
        ToolStripComboBox combo = new ToolStripComboBox { Tag = binding, ToolTipText = command.ToolTip };
        combo.DropDownStyle = control.DropDownList ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown;
        if (control.Width > 0)
          combo.Size = new Size(control.Width, combo.Height);
        combo.SelectedIndexChanged += Combo_SelectedIndexChanged;
        return combo;
      }
      string text = control.Caption ?? command.DisplayText;
      if ((command.Behaviour & CommandBehaviour.SubMenu) != 0)
      {
        ToolStripDropDownItem list = toolbar ? (ToolStripDropDownItem)new ToolStripDropDownButton(text) : new ToolStripMenuItem(text);
        list.Tag = binding;
        list.ToolTipText = command.ToolTip;
        list.DropDownItems.Add(new ToolStripMenuItem { Available = false, Tag = new ItemBinding { Dynamic = true } });
        list.DropDownOpening += ListCommand_Opening;
        return list;
      }
      Image image = GetImage(command);
      ToolStripItem item;
      if (toolbar)
      {
        ToolStripButton button = new ToolStripButton(text, image);
        button.DisplayStyle = image != null ? ToolStripItemDisplayStyle.Image : ToolStripItemDisplayStyle.Text;
        item = button;
      }
      else
      {
        ToolStripMenuItem menuItem = new ToolStripMenuItem(text, image);
        menuItem.ShortcutKeyDisplayString = shell.ShortcutManager.GetShortcutText(command);
        item = menuItem;
      }
      item.Tag = binding;
      item.ToolTipText = string.IsNullOrEmpty(command.ToolTip) ? text : command.ToolTip;
      item.Click += Item_Click;
      return item;
    }

    private Image GetImage(Command command)
    {
      if (command.ImageIndex < 0)
        return null;
      int index = shell.ImageService.GetImageIndex(command.ImageIndex);
      return index >= 0 ? shell.ImageService.ImageList.Images[index] : null;
    }

    /// <summary>Shows a popup bar that no menu holds (an editor's) as a context menu.</summary>
    public void ShowContextMenu(string barName, Control control, Point location)
    {
      ContextMenuStrip menu = new ContextMenuStrip();
      AddItems(menu.Items, barName, false, false);
      UpdateItems(menu.Items);
      menu.Closed += delegate { control.BeginInvoke((MethodInvoker)menu.Dispose); };
      menu.Show(control, location);
    }

    #endregion

    #region State

    /// <summary>Shows the toolbars and menus of the active UI contexts and updates the toolbars.</summary>
    public void UpdateBars()
    {
      foreach (ToolStrip strip in toolbars)
        strip.Visible = IsBarVisible((BarInfo)strip.Tag);
      UpdateItems(shell.MainForm.MenuStrip.Items);
      UpdateToolbarItems();
    }

    public void UpdateToolbarItems()
    {
      foreach (ToolStrip strip in toolbars)
        if (strip.Visible)
          UpdateItems(strip.Items);
    }

    public bool IsBarVisible(BarInfo bar)
    {
      IList<string> contexts = shell.UIContextsService.GetBarContexts(bar.Name);
      if (contexts == null && bar.UIContext != Guid.Empty)
      {
        string name = shell.UIContextsService.GetContextName(bar.UIContext);
        contexts = name != null ? new string[] { name } : null;
      }
      if (contexts == null)
        return bar.Visible;
      foreach (string context in contexts)
        if (shell.UIContextsService.IsUIContextActive(context))
          return true;
      return false;
    }

    /// <summary>Sets the toolbar's own visibility (View > Toolbars) until its UI context changes.</summary>
    public void SetToolbarVisible(BarInfo bar, bool visible)
    {
      bar.Visible = visible;
      if (bar.ToolStrip != null)
        bar.ToolStrip.Visible = visible;
    }

    private void UpdateItems(ToolStripItemCollection items)
    {
      foreach (ToolStripItem item in items)
      {
        ItemBinding binding = item.Tag as ItemBinding;
        if (binding == null || binding.Dynamic)
          continue;
        if (binding.Bar != null)
        {
          item.Available = IsBarVisible(binding.Bar);
          continue;
        }
        Command command = binding.Command;
        if (command == null)
          continue;
        shell.CommandService.UpdateCommand(command);
        item.Available = command.Visible;
        item.Enabled = command.Enabled;
        if (item is ToolStripMenuItem)
          ((ToolStripMenuItem)item).Checked = command.Checked;
        else if (item is ToolStripButton)
          ((ToolStripButton)item).Checked = command.Checked;
        if (item is ToolStripComboBox)
          UpdateCombo((ToolStripComboBox)item, command);
        else if (binding.Control.Caption == null && (command.Behaviour & CommandBehaviour.SubMenu) == 0)
          item.Text = command.DisplayText;
      }
      UpdateSeparators(items);
    }

    /// <summary>A separator shows only between two shown items.</summary>
    private static void UpdateSeparators(ToolStripItemCollection items)
    {
      ToolStripItem pending = null;
      bool shownBefore = false;
      foreach (ToolStripItem item in items)
      {
        if (item is ToolStripSeparator)
        {
          item.Available = false;
          if (shownBefore)
            pending = item;
          continue;
        }
        if (!item.Available)
          continue;
        if (pending != null)
          pending.Available = true;
        pending = null;
        shownBefore = true;
      }
    }

    private void UpdateCombo(ToolStripComboBox combo, Command command)
    {
      updatingCombo = true;
      try
      {
        bool same = combo.Items.Count == command.Items.Count;
        for (int i = 0; same && i < command.Items.Count; i++)
          same = Equals(combo.Items[i], command.Items[i]);
        if (!same)
        {
          combo.Items.Clear();
          foreach (object value in command.Items)
            combo.Items.Add(value);
        }
        if (command.SelectedIndex < combo.Items.Count && combo.SelectedIndex != command.SelectedIndex && !combo.DroppedDown)
          combo.SelectedIndex = command.SelectedIndex;
      }
      finally
      {
        updatingCombo = false;
      }
    }

    #endregion

    #region Events

    private void DropDown_Opening(object sender, EventArgs e)
    {
      ToolStripDropDownItem item = (ToolStripDropDownItem)sender;
      UpdateItems(item.DropDownItems);
      ItemBinding binding = item.Tag as ItemBinding;
      Action<ToolStripItemCollection> filler;
      if (binding != null && binding.Bar != null && fillers.TryGetValue(binding.Bar.Name, out filler))
      {
        RemoveDynamicItems(item.DropDownItems);
        filler(item.DropDownItems);
      }
    }

    private static void RemoveDynamicItems(ToolStripItemCollection items)
    {
      for (int i = items.Count - 1; i >= 0; i--)
      {
        ItemBinding binding = items[i].Tag as ItemBinding;
        if (binding != null && binding.Dynamic)
          items.RemoveAt(i);
      }
    }

    /// <summary>Items a filler adds, removed again at the next opening.</summary>
    public static ToolStripMenuItem CreateDynamicItem(string text, bool isChecked, EventHandler click)
    {
      ToolStripMenuItem item = new ToolStripMenuItem(text, null, click);
      item.Checked = isChecked;
      item.Tag = new ItemBinding { Dynamic = true };
      return item;
    }

    public static ToolStripSeparator CreateDynamicSeparator()
    {
      return new ToolStripSeparator { Tag = new ItemBinding { Dynamic = true } };
    }

    private void ListCommand_Opening(object sender, EventArgs e)
    {
      ToolStripDropDownItem item = (ToolStripDropDownItem)sender;
      Command command = ((ItemBinding)item.Tag).Command;
      RemoveDynamicItems(item.DropDownItems);
      shell.CommandService.UpdateCommand(command);
      for (int i = 0; i < command.Items.Count; i++)
      {
        string value = Convert.ToString(command.Items[i]);
        ToolStripMenuItem valueItem = CreateDynamicItem(value, i == command.SelectedIndex, delegate
        {
          command.Text = value;
          shell.CommandService.InvokeCommand(command, value);
        });
        valueItem.Enabled = command.Enabled;
        item.DropDownItems.Add(valueItem);
      }
      if (item.DropDownItems.Count == 0)
        item.DropDownItems.Add(new ToolStripMenuItem { Available = false, Tag = new ItemBinding { Dynamic = true } });
    }

    private void RecentFiles_Opening(object sender, EventArgs e)
    {
      ToolStripDropDownItem item = (ToolStripDropDownItem)sender;
      RemoveDynamicItems(item.DropDownItems);
      FillRecentFiles(item.DropDownItems);
      if (item.DropDownItems.Count == 0)
        item.DropDownItems.Add(new ToolStripMenuItem { Available = false, Tag = new ItemBinding { Dynamic = true } });
    }

    public void FillRecentFiles(ToolStripItemCollection items)
    {
      IList<string> files = shell.DocumentService.RecentFiles;
      for (int i = 0; i < files.Count; i++)
      {
        string file = files[i];
        items.Add(CreateDynamicItem("&" + (i + 1) + " " + file, false, delegate { shell.OpenFile(file); }));
      }
    }

    private void Item_Click(object sender, EventArgs e)
    {
      ItemBinding binding = ((ToolStripItem)sender).Tag as ItemBinding;
      if (binding != null && binding.Command != null)
        shell.CommandService.InvokeCommand(binding.Command, null);
      UpdateToolbarItems();
    }

    private void Combo_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (updatingCombo)
        return;
      ToolStripComboBox combo = (ToolStripComboBox)sender;
      Command command = ((ItemBinding)combo.Tag).Command;
      if (combo.SelectedIndex < 0)
        return;
      string value = Convert.ToString(combo.SelectedItem);
      command.Text = value;
      shell.CommandService.InvokeCommand(command, value);
      UpdateToolbarItems();
    }

    #endregion
  }
}
