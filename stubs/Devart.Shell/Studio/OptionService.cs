// Stand-in for the shell framework's options (Devart.Shell.Studio), written from their callers:
// option groups made on first use (by the shell, which a program may override, and by the modules
// that provide options), loaded from and saved to the registry, edited through sessions on a copy,
// exported, imported and reset as XML, and the options dialog that hosts the modules' pages.
using System;
using Devart.Shell.Interfaces;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using Devart.Shell.CommonRes;
using Devart.Shell.Controls;
using Microsoft.Win32;

namespace Devart.Shell.Studio
{
  internal sealed class OptionService : IOptionService
  {
    private readonly StudioShell shell;
    private readonly Dictionary<string, IOptionGroup> groups = new Dictionary<string, IOptionGroup>();
    private readonly Dictionary<string, IOptionGroup> editCopies = new Dictionary<string, IOptionGroup>();
    private readonly HashSet<string> missing = new HashSet<string>();

    public event OptionsChangedEventHandler OptionsChanged;

    public OptionService(StudioShell shell)
    {
      this.shell = shell;
    }

    private string KeyName(string group)
    {
      return shell.RegistryRoot + @"\ShellStudio\Options\" + group;
    }

    public IEnumerable<string> GroupNames
    {
      get { return groups.Keys; }
    }

    public IOptionGroup GetOptionGroup(string name)
    {
      if (string.IsNullOrEmpty(name))
        return null;
      IOptionGroup group;
      if (groups.TryGetValue(name, out group))
        return group;
      if (missing.Contains(name))
        return null;
      group = shell.CreateOptionGroup(name);
      if (group == null)
      {
        missing.Add(name);
        return null;
      }
      try
      {
        using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyName(name)))
          if (key != null)
            group.Load(key);
      }
      catch (Exception e)
      {
        ServiceManager.TraceException(e);
      }
      groups[name] = group;
      return group;
    }

    /// <summary>
    /// A group that cannot be copied (not ICloneable) is edited in place.
    /// </summary>
    public IOptionGroup StartEditGroup(string name)
    {
      IOptionGroup copy;
      if (editCopies.TryGetValue(name ?? string.Empty, out copy))
        return copy;
      IOptionGroup group = GetOptionGroup(name);
      if (group == null)
        return null;
      ICloneable cloneable = group as ICloneable;
      copy = cloneable != null ? (IOptionGroup)cloneable.Clone() : group;
      editCopies[name] = copy;
      return copy;
    }

    /// <summary>
    /// Applying makes the edited copy the group, saves it and raises OptionsChanged; a page that
    /// finishes after the session ended saves the (already applied) group again.
    /// </summary>
    public void FinishEditGroup(string name, bool apply)
    {
      if (string.IsNullOrEmpty(name))
        return;
      IOptionGroup copy;
      bool inSession = editCopies.TryGetValue(name, out copy);
      editCopies.Remove(name);
      if (!apply)
        return;
      if (inSession)
        groups[name] = copy;
      if (groups.ContainsKey(name))
        Commit(name);
    }

    private void Commit(string name)
    {
      IOptionGroup group = groups[name];
      try
      {
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyName(name)))
          group.Save(key);
      }
      catch (Exception e)
      {
        ServiceManager.HandleException(this, e);
      }
      RaiseOptionsChanged(name);
    }

    private void RaiseOptionsChanged(string name)
    {
      if (OptionsChanged != null)
        OptionsChanged(name);
    }

    public void EditOptions(string pageName)
    {
      using (OptionsDialog dialog = new OptionsDialog(shell, this, pageName))
        dialog.ShowDialog(shell.WindowService.DialogOwner);
    }

    /// <summary>Every group made so far and every group the layout names.</summary>
    private List<string> AllGroups()
    {
      foreach (string name in shell.Layout.OptionGroups)
        GetOptionGroup(name);
      return new List<string>(groups.Keys);
    }

    public void Export(string fileName)
    {
      XmlWriterSettings settings = new XmlWriterSettings { Indent = true };
      using (XmlWriter writer = XmlWriter.Create(fileName, settings))
      {
        writer.WriteStartElement("ShellOptions");
        foreach (string name in AllGroups())
        {
          writer.WriteStartElement("Group");
          writer.WriteAttributeString("Name", name);
          groups[name].Save(writer);
          writer.WriteEndElement();
        }
        writer.WriteEndElement();
      }
    }

    /// <summary>Each group of the file reads its own element; groups the shell does not know are skipped.</summary>
    public void Import(string fileName)
    {
      XmlDocument document = new XmlDocument();
      document.Load(fileName);
      foreach (XmlElement element in document.SelectNodes("/ShellOptions/Group"))
      {
        IOptionGroup group = GetOptionGroup(element.GetAttribute("Name"));
        if (group == null)
          continue;
        using (XmlReader reader = new XmlNodeReader(element))
        {
          reader.Read();
          group.Load(reader);
        }
        Commit(element.GetAttribute("Name"));
      }
    }

    public void ResetAll()
    {
      foreach (string name in AllGroups())
      {
        groups[name].SetDefaults();
        Commit(name);
      }
    }
  }

  /// <summary>
  /// The pages the layout lists, in a tree of its categories; each made by the first module that
  /// provides it, loaded when first shown, applied on OK and discarded on Cancel.
  /// </summary>
  internal sealed class OptionsDialog : Form
  {
    private readonly StudioShell shell;
    private readonly OptionService service;
    private readonly TreeView tree = new TreeView { Dock = DockStyle.Left, Width = 200, HideSelection = false };
    private readonly Panel pagePanel = new Panel { Dock = DockStyle.Fill, Padding = new Padding(8) };
    private readonly Label pageTitle = new Label { Dock = DockStyle.Top, Height = 24, Font = new System.Drawing.Font(Control.DefaultFont, System.Drawing.FontStyle.Bold) };
    private readonly List<IOptionPage> loadedPages = new List<IOptionPage>();
    private readonly Dictionary<ShellLayout.OptionPageInfo, IOptionPage> pages = new Dictionary<ShellLayout.OptionPageInfo, IOptionPage>();
    private IOptionPage currentPage;

    public OptionsDialog(StudioShell shell, OptionService service, string pageName)
    {
      this.shell = shell;
      this.service = service;
      Text = ShellRes.OptionsCaption;
      StartPosition = FormStartPosition.CenterParent;
      ShowInTaskbar = false;
      MinimizeBox = false;
      MaximizeBox = false;
      Size = new System.Drawing.Size(760, 520);
      Font = SystemFonts();

      FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 40, Padding = new Padding(6) };
      Button cancel = new Button { Text = GlossaryRes.CancelButton, DialogResult = DialogResult.Cancel };
      Button ok = new Button { Text = GlossaryRes.OkButton };
      Button help = new Button { Text = ShellRes.HelpButton };
      Button reset = new Button { Text = ShellRes.OptionsReset, AutoSize = true };
      Button export = new Button { Text = ShellRes.OptionsExport, AutoSize = true };
      Button import = new Button { Text = ShellRes.OptionsImport, AutoSize = true };
      ok.Click += Ok_Click;
      cancel.Click += delegate { DiscardAll(); };
      help.Click += delegate { ShowPageHelp(); };
      export.Click += Export_Click;
      import.Click += Import_Click;
      reset.Click += Reset_Click;
      buttons.Controls.AddRange(new Control[] { cancel, ok, help, reset, export, import });
      AcceptButton = ok;
      CancelButton = cancel;

      pagePanel.Controls.Add(pageTitle);
      Controls.Add(pagePanel);
      Controls.Add(new Splitter { Dock = DockStyle.Left });
      Controls.Add(tree);
      Controls.Add(buttons);

      TreeNode select = null;
      AddNodes(tree.Nodes, shell.Layout.OptionPages, pageName, ref select);
      tree.ExpandAll();
      tree.AfterSelect += delegate { ShowPage(tree.SelectedNode); };
      if (select == null)
        select = FirstPageNode(tree.Nodes);
      if (select != null)
        tree.SelectedNode = select;
      else
        pageTitle.Text = ShellRes.OptionsNoPages;
    }

    private static System.Drawing.Font SystemFonts()
    {
      return System.Drawing.SystemFonts.MessageBoxFont ?? Control.DefaultFont;
    }

    private void AddNodes(TreeNodeCollection nodes, IList<ShellLayout.OptionPageInfo> infos, string pageName, ref TreeNode select)
    {
      foreach (ShellLayout.OptionPageInfo info in infos)
      {
        if (info.Name != null && CreatePage(info) == null)
          continue;
        TreeNode node = new TreeNode(info.Caption) { Tag = info };
        AddNodes(node.Nodes, info.Children, pageName, ref select);
        if (info.Name == null && node.Nodes.Count == 0)
          continue;
        nodes.Add(node);
        if (select == null && info.Name != null && pageName != null
          && (string.Equals(info.Name, pageName, StringComparison.OrdinalIgnoreCase) || string.Equals(info.Caption, pageName, StringComparison.OrdinalIgnoreCase)))
          select = node;
      }
    }

    private static TreeNode FirstPageNode(TreeNodeCollection nodes)
    {
      foreach (TreeNode node in nodes)
      {
        if (((ShellLayout.OptionPageInfo)node.Tag).Name != null)
          return node;
        TreeNode child = FirstPageNode(node.Nodes);
        if (child != null)
          return child;
      }
      return null;
    }

    private IOptionPage CreatePage(ShellLayout.OptionPageInfo info)
    {
      IOptionPage page;
      if (pages.TryGetValue(info, out page))
        return page;
      foreach (IModule module in shell.Modules)
      {
        IOptionProvider provider = module as IOptionProvider;
        if (provider == null)
          continue;
        try
        {
          page = provider.CreateOptionPage(info.Name);
        }
        catch (Exception e)
        {
          ServiceManager.HandleException(provider, e);
          page = null;
        }
        if (page != null)
          break;
      }
      pages[info] = page;
      return page;
    }

    private void ShowPage(TreeNode node)
    {
      ShellLayout.OptionPageInfo info = node != null ? (ShellLayout.OptionPageInfo)node.Tag : null;
      if (info != null && info.Name == null)
      {
        TreeNode first = FirstPageNode(node.Nodes);
        if (first != null)
          tree.SelectedNode = first;
        return;
      }
      IOptionPage page = info != null ? CreatePage(info) : null;
      Control control = page as Control;
      if (control == null)
        return;
      if (currentPage is Control && currentPage != page)
        ((Control)currentPage).Visible = false;
      if (!loadedPages.Contains(page))
      {
        control.Dock = DockStyle.Fill;
        pagePanel.Controls.Add(control);
        control.BringToFront();
        try
        {
          LoadPage(page);
          loadedPages.Add(page);
        }
        catch (Exception e)
        {
          ServiceManager.HandleException(page, e);
        }
      }
      control.Visible = true;
      pageTitle.Text = info.Caption;
      currentPage = page;
    }

    private static void LoadPage(IOptionPage page)
    {
      BaseOptionsControl baseControl = page as BaseOptionsControl;
      if (baseControl != null)
        baseControl.LoadPage();
      else
        page.LoadToControls();
    }

    private void Ok_Click(object sender, EventArgs e)
    {
      foreach (IOptionPage page in loadedPages)
      {
        try
        {
          page.ApplyChanges();
        }
        catch (Exception x)
        {
          ServiceManager.HandleException(page, x);
        }
      }
      loadedPages.Clear();
      DialogResult = DialogResult.OK;
      Close();
    }

    private void DiscardAll()
    {
      foreach (IOptionPage page in loadedPages)
      {
        try
        {
          page.DiscardChanges();
        }
        catch (Exception x)
        {
          ServiceManager.TraceException(x);
        }
      }
      loadedPages.Clear();
    }

    protected override void OnFormClosing(FormClosingEventArgs e)
    {
      base.OnFormClosing(e);
      if (!e.Cancel && DialogResult != DialogResult.OK)
        DiscardAll();
    }

    private void ShowPageHelp()
    {
      string keyword = currentPage != null ? currentPage.HelpKeyword : null;
      shell.HelpService.ShowHelpFromF1Keyword(keyword ?? shell.HelpKeyword);
    }

    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      if (keyData == Keys.F1)
      {
        ShowPageHelp();
        return true;
      }
      return base.ProcessCmdKey(ref msg, keyData);
    }

    /// <summary>The loaded pages show the options again, after an import or a reset.</summary>
    private void ReloadPages()
    {
      foreach (IOptionPage page in loadedPages)
      {
        try
        {
          page.DiscardChanges();
          LoadPage(page);
        }
        catch (Exception x)
        {
          ServiceManager.HandleException(page, x);
        }
      }
    }

    private void Export_Click(object sender, EventArgs e)
    {
      using (SaveFileDialog dialog = new SaveFileDialog { Filter = ShellRes.OptionsFilter, DefaultExt = "xml" })
      {
        if (dialog.ShowDialog(this) != DialogResult.OK)
          return;
        try
        {
          service.Export(dialog.FileName);
        }
        catch (Exception x)
        {
          ServiceManager.HandleException(this, x);
        }
      }
    }

    private void Import_Click(object sender, EventArgs e)
    {
      using (OpenFileDialog dialog = new OpenFileDialog { Filter = ShellRes.OptionsFilter })
      {
        if (dialog.ShowDialog(this) != DialogResult.OK)
          return;
        try
        {
          service.Import(dialog.FileName);
        }
        catch (Exception x)
        {
          ServiceManager.HandleException(this, x);
        }
      }
      ReloadPages();
    }

    private void Reset_Click(object sender, EventArgs e)
    {
      if (MessageBox.Show(this, ShellRes.OptionsResetQuestion, Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
        return;
      try
      {
        service.ResetAll();
      }
      catch (Exception x)
      {
        ServiceManager.HandleException(this, x);
      }
      ReloadPages();
    }
  }
}
