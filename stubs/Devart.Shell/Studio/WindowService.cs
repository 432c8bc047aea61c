// Stand-in for the shell framework's windows (Devart.Shell.Studio), written from their callers:
// document windows as tabs of the main window's document area (or as panes a caller places in its
// own control), tool windows made by the modules and docked at the right, the active window, and
// the UI contexts that follow the active view.
using System;
using Devart.Shell.Interfaces;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Devart.Shell.CommonRes;

namespace Devart.Shell.Studio
{
  /// <summary>
  /// Shows one view of a document: its control fills the window. As a command target it passes
  /// commands to the view's control, or to the document when the control is no command target.
  /// </summary>
  internal sealed class DocumentWindow : IDocumentWindow, ICommandTarget
  {
    private readonly WindowService service;
    private readonly IDocument document;
    private readonly bool isPane;
    private IDocumentView activeView;
    private bool opening;

    public DocumentWindow(WindowService service, IDocument document, bool isPane)
    {
      this.service = service;
      this.document = document;
      this.isPane = isPane;
      Dock = DockStyle.Fill;
      Utils.Document shellDocument = document as Utils.Document;
      if (shellDocument != null)
        shellDocument.Window = this;
      IDocumentView initial = document.Views[document.InitialView ?? string.Empty];
      if (initial == null)
        foreach (IDocumentView view in document.Views)
          if (view.Visible || initial == null)
          {
            initial = view;
            if (view.Visible)
              break;
          }
      if (initial != null)
        ShowView(initial);
    }

    public bool IsPane
    {
      get { return isPane; }
    }

    public TabPage TabPage { get; set; }

    public override IDocument Document
    {
      get { return document; }
    }

    public override IDocumentView ActiveView
    {
      get { return activeView; }
    }

    public override string Caption
    {
      get { return document.Name + (document.Modified ? " *" : string.Empty); }
    }

    public override void ShowView(IDocumentView view)
    {
      if (view == null)
        return;
      if (view.Control == null)
      {
        // The document makes the view's control when asked to open it; it calls back here.
        if (opening)
          return;
        opening = true;
        try
        {
          document.OpenView(view);
        }
        finally
        {
          opening = false;
        }
        if (view.Control == null || activeView == view)
          return;
      }
      if (activeView == view && view.Control.Parent == this)
        return;
      IDocumentView oldView = activeView;
      SuspendLayout();
      if (oldView != null && oldView.Control != null && oldView.Control.Parent == this)
        Controls.Remove(oldView.Control);
      view.Control.Dock = DockStyle.Fill;
      view.Visible = true;
      Controls.Add(view.Control);
      ResumeLayout(true);
      activeView = view;
      service.OnActiveViewChanged(this, oldView, view);
    }

    /// <summary>Takes the view controls out, so that they stay the document's to dispose.</summary>
    public void DetachViews()
    {
      foreach (IDocumentView view in document.Views)
        if (view.Control != null && view.Control.Parent == this)
          Controls.Remove(view.Control);
    }

    public override void Activate()
    {
      service.ActivateWindow(this, true);
    }

    public override void Close()
    {
      service.Shell.DocumentService.CloseDocument(document, SaveOptions.NotDefined);
    }

    public override void OnDocumentStateChanged()
    {
      if (TabPage != null)
      {
        TabPage.Text = Caption;
        TabPage.ToolTipText = document.Moniker;
      }
      service.Shell.MainForm.UpdateCaption();
    }

    protected override void OnEnter(EventArgs e)
    {
      base.OnEnter(e);
      service.ActivateWindow(this, false);
    }

    public string ShortcutContext
    {
      get
      {
        if (activeView != null && !string.IsNullOrEmpty(activeView.ShortcutContext))
          return activeView.ShortcutContext;
        ICommandTarget target = Target;
        return target != null ? target.ShortcutContext : string.Empty;
      }
    }

    private ICommandTarget Target
    {
      get
      {
        ICommandTarget control = activeView != null ? activeView.Control as ICommandTarget : null;
        return control ?? document as ICommandTarget;
      }
    }

    public void RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler invokeHandler, CommandHandler updateHandler)
    {
      ICommandTarget target = Target;
      if (target != null)
        target.RegisterCommandHandlers(commandName, commandGroup, invokeHandler, updateHandler);
    }

    public CommandStatus UpdateCommand(ICommand command, object arguments)
    {
      ICommandTarget target = Target;
      return target != null ? target.UpdateCommand(command, arguments) : CommandStatus.NotSupported;
    }

    public CommandStatus InvokeCommand(ICommand command, object arguments)
    {
      ICommandTarget target = Target;
      return target != null ? target.InvokeCommand(command, arguments) : CommandStatus.NotSupported;
    }
  }

  /// <summary>A tool window: the module's control on a tab of the tool window area.</summary>
  internal sealed class ToolWindow : IToolWindow
  {
    private readonly WindowService service;
    private readonly Guid id;
    private readonly Control control;
    private readonly TabPage page;

    public ToolWindow(WindowService service, Guid id, Control control, string caption)
    {
      this.service = service;
      this.id = id;
      this.control = control;
      control.Dock = DockStyle.Fill;
      page = new TabPage(caption);
      page.Controls.Add(control);
    }

    public Guid Id
    {
      get { return id; }
    }

    public string Caption
    {
      get { return page.Text; }
    }

    public Control HostedControl
    {
      get { return control; }
    }

    public TabPage Page
    {
      get { return page; }
    }

    public bool Visible
    {
      get { return service.IsToolWindowShown(this); }
    }

    /// <summary>Shows the window, brings its tab forward and gives it the focus.</summary>
    public void Activate()
    {
      service.ShowToolWindow(this, true);
    }

    public void Close()
    {
      service.HideToolWindow(this);
    }
  }

  internal sealed class WindowService : IWindowService
  {
    private readonly StudioShell shell;
    private readonly StudioMainForm form;
    private readonly Dictionary<Guid, ToolWindow> toolWindows = new Dictionary<Guid, ToolWindow>();
    private readonly Dictionary<Guid, string> toolWindowCaptions = new Dictionary<Guid, string>();
    private IWindow activeWindow;
    private DocumentWindow activeTabWindow;

    public event WindowEventHandler WindowActivated;
    public event WindowActiveViewChangedEventHandler WindowActiveViewChanged;

    public WindowService(StudioShell shell, StudioMainForm form)
    {
      this.shell = shell;
      this.form = form;
      form.DocumentTabs.SelectedIndexChanged += delegate { OnTabSelected(); };
      form.DocumentTabs.MouseUp += DocumentTabs_MouseUp;
      form.ToolWindowTabs.SelectedIndexChanged += delegate { form.UpdateToolWindowCaption(); };
      form.ToolWindowCloseButton.Click += delegate
      {
        ToolWindow window = SelectedToolWindow;
        if (window != null)
          HideToolWindow(window);
      };
      shell.UIContextsService.ActiveContextsChanged += OnActiveContextsChanged;
    }

    public StudioShell Shell
    {
      get { return shell; }
    }

    public IWin32Window DialogOwner
    {
      get
      {
        Form active = Form.ActiveForm;
        if (active != null && active != form && active.Modal)
          return active;
        return form;
      }
    }

    public IWindow ActiveWindow
    {
      get { return activeWindow; }
      set
      {
        if (value == null)
          return;
        DocumentWindow documentWindow = value as DocumentWindow;
        if (documentWindow != null)
          ActivateWindow(documentWindow, true);
        else
          value.Activate();
      }
    }

    public IDocumentWindow ActiveDocumentWindow
    {
      get { return activeTabWindow; }
    }

    public int OpenedTabsCount
    {
      get { return form.DocumentTabs.TabPages.Count; }
    }

    public IEnumerable<DocumentWindow> TabWindows
    {
      get
      {
        foreach (TabPage page in form.DocumentTabs.TabPages)
          if (page.Tag is DocumentWindow)
            yield return (DocumentWindow)page.Tag;
      }
    }

    public IEnumerable<ToolWindow> ToolWindows
    {
      get { return toolWindows.Values; }
    }

    /// <summary>The command target of the tool window that has the focus, or null.</summary>
    public ICommandTarget FocusedToolWindowTarget
    {
      get
      {
        if (!form.ToolWindowArea.Visible || !form.ToolWindowArea.ContainsFocus)
          return null;
        ToolWindow window = SelectedToolWindow;
        return window != null ? window.HostedControl as ICommandTarget : null;
      }
    }

    private ToolWindow SelectedToolWindow
    {
      get
      {
        TabPage page = form.ToolWindowTabs.SelectedTab;
        return page != null ? page.Tag as ToolWindow : null;
      }
    }

    public IDocumentWindow CreateDocumentWindow(IDocument document)
    {
      DocumentWindow existing = document.Window as DocumentWindow;
      if (existing != null && !existing.IsPane && !existing.IsDisposed)
      {
        existing.Activate();
        return existing;
      }
      DocumentWindow window = new DocumentWindow(this, document, false);
      TabPage page = new TabPage(window.Caption);
      page.ToolTipText = document.Moniker;
      page.Tag = window;
      page.Controls.Add(window);
      window.TabPage = page;
      form.DocumentTabs.TabPages.Add(page);
      form.DocumentTabs.Visible = true;
      ActivateWindow(window, true);
      return window;
    }

    public IDocumentWindow CreateDocumentWindowPane(IDocument document)
    {
      return new DocumentWindow(this, document, true);
    }

    /// <summary>A tab brought forward when asked, then the active window (raising WindowActivated).</summary>
    internal void ActivateWindow(DocumentWindow window, bool focus)
    {
      if (!window.IsPane && window.TabPage != null && form.DocumentTabs.SelectedTab != window.TabPage)
        form.DocumentTabs.SelectedTab = window.TabPage;
      if (!window.IsPane && activeTabWindow != window)
      {
        // The tab control reports the selection itself, but not when the tab was already chosen.
        activeTabWindow = window;
        OnTabActivated(window);
      }
      if (focus && window.ActiveView != null && window.ActiveView.Control != null && !window.ContainsFocus)
        window.ActiveView.Control.Focus();
      SetActiveWindow(window);
    }

    private void SetActiveWindow(IWindow window)
    {
      if (activeWindow == window)
        return;
      activeWindow = window;
      if (WindowActivated != null)
        WindowActivated(window);
    }

    private void OnTabSelected()
    {
      TabPage page = form.DocumentTabs.SelectedTab;
      DocumentWindow window = page != null ? page.Tag as DocumentWindow : null;
      if (window == activeTabWindow)
        return;
      activeTabWindow = window;
      if (window != null)
      {
        OnTabActivated(window);
        SetActiveWindow(window);
      }
      else
        UpdateUIContexts();
      form.UpdateCaption();
    }

    private void OnTabActivated(DocumentWindow window)
    {
      if (shell.DocumentService.ActiveDocument != window.Document)
        shell.DocumentService.ActiveDocument = window.Document;
      else
        shell.DocumentService.UpdateStatusBar(window.Document);
      UpdateUIContexts();
      form.UpdateCaption();
    }

    internal void OnActiveViewChanged(DocumentWindow window, IDocumentView oldView, IDocumentView newView)
    {
      if (WindowActiveViewChanged != null)
        WindowActiveViewChanged(window, oldView, newView);
      UpdateUIContexts();
    }

    /// <summary>
    /// The active UI contexts: those of the active view of the active tab and of the active
    /// document (a pane inside that tab, when one is active).
    /// </summary>
    internal void UpdateUIContexts()
    {
      List<string> names = new List<string>();
      if (activeTabWindow != null && activeTabWindow.ActiveView != null)
        names.Add(activeTabWindow.ActiveView.UIContext);
      IDocument document = shell.DocumentService.ActiveDocument;
      if (document != null && document.Window != null && document.Window != activeTabWindow && document.Window.ActiveView != null)
        names.Add(document.Window.ActiveView.UIContext);
      shell.UIContextsService.SetActiveContexts(names);
    }

    /// <summary>Takes a closed document's window away (a tab is removed); the view controls it
    /// shows go with it, before the document itself is disposed.</summary>
    internal void RemoveWindow(DocumentWindow window)
    {
      if (activeWindow == window)
        activeWindow = null;
      if (window.TabPage != null)
      {
        TabPage page = window.TabPage;
        window.TabPage = null;
        // Mono's tab control keeps the selected index of a page taken away and fails on it: the
        // neighbour is selected (and focused) first, and the control is hidden while it has no page.
        TabControl tabs = form.DocumentTabs;
        int index = tabs.TabPages.IndexOf(page);
        if (tabs.TabPages.Count == 1)
        {
          form.ActiveControl = null;
          tabs.Visible = false;
        }
        else if (tabs.SelectedIndex == index)
        {
          tabs.SelectedIndex = index > 0 ? index - 1 : 1;
          DocumentWindow next = tabs.SelectedTab.Tag as DocumentWindow;
          if (next != null && page.ContainsFocus)
            ActivateWindow(next, true);
        }
        form.DocumentTabs.TabPages.Remove(page);
        page.Dispose();
      }
      else
        window.Dispose();
      Utils.Document shellDocument = window.Document as Utils.Document;
      if (shellDocument != null && shellDocument.Window == window)
        shellDocument.Window = null;
      if (activeTabWindow == window)
        OnTabSelected();
    }

    private void DocumentTabs_MouseUp(object sender, MouseEventArgs e)
    {
      for (int i = 0; i < form.DocumentTabs.TabPages.Count; i++)
      {
        if (!form.DocumentTabs.GetTabRect(i).Contains(e.Location))
          continue;
        DocumentWindow window = form.DocumentTabs.TabPages[i].Tag as DocumentWindow;
        if (window == null)
          return;
        if (e.Button == MouseButtons.Middle)
          window.Close();
        else if (e.Button == MouseButtons.Right)
        {
          ContextMenuStrip menu = new ContextMenuStrip();
          menu.Items.Add(ShellRes.Close, null, delegate { window.Close(); });
          menu.Items.Add(ShellRes.CloseAllButThis, null, delegate
          {
            List<IDocument> others = new List<IDocument>();
            foreach (DocumentWindow other in TabWindows)
              if (other != window)
                others.Add(other.Document);
            shell.DocumentService.CloseDocuments(others, SaveOptions.NotDefined);
          });
          menu.Closed += delegate { form.BeginInvoke(new MethodInvoker(menu.Dispose)); };
          menu.Show(form.DocumentTabs, e.Location);
        }
        return;
      }
    }

    #region Tool windows

    public void SetToolWindowCaption(Guid id, string caption)
    {
      toolWindowCaptions[id] = caption;
    }

    public IToolWindow FindToolWindow(Guid id)
    {
      ToolWindow window;
      if (toolWindows.TryGetValue(id, out window))
        return window;
      foreach (IModule module in shell.Modules)
      {
        IToolWindowControl toolControl;
        try
        {
          toolControl = module.CreateToolWindowControl(id);
        }
        catch (Exception e)
        {
          ServiceManager.HandleException(module, e);
          continue;
        }
        Control control = toolControl as Control;
        if (control == null)
          continue;
        string caption = control.Text;
        if (string.IsNullOrEmpty(caption))
          toolWindowCaptions.TryGetValue(id, out caption);
        if (string.IsNullOrEmpty(caption))
          caption = control.GetType().Name;
        window = new ToolWindow(this, id, control, caption);
        window.Page.Tag = window;
        toolWindows.Add(id, window);
        return window;
      }
      return null;
    }

    internal bool IsToolWindowShown(ToolWindow window)
    {
      return form.ToolWindowTabs.TabPages.Contains(window.Page);
    }

    internal void ShowToolWindow(ToolWindow window, bool focus)
    {
      if (!IsToolWindowShown(window))
        form.ToolWindowTabs.TabPages.Add(window.Page);
      form.ToolWindowArea.Visible = true;
      form.ToolWindowSplitter.Visible = true;
      if (focus)
      {
        form.ToolWindowTabs.SelectedTab = window.Page;
        window.HostedControl.Focus();
        SetActiveWindow(window);
      }
      form.UpdateToolWindowCaption();
    }

    internal void HideToolWindow(ToolWindow window)
    {
      if (IsToolWindowShown(window))
        form.ToolWindowTabs.TabPages.Remove(window.Page);
      bool any = form.ToolWindowTabs.TabPages.Count > 0;
      form.ToolWindowArea.Visible = any;
      form.ToolWindowSplitter.Visible = any;
      if (activeWindow == window)
        activeWindow = null;
      form.UpdateToolWindowCaption();
    }

    /// <summary>
    /// A tool window tied to a UI context comes up when the context becomes active and goes when
    /// none of its contexts is active any more.
    /// </summary>
    private void OnActiveContextsChanged(ICollection<string> activated, ICollection<string> deactivated)
    {
      foreach (string context in deactivated)
        foreach (Guid id in shell.UIContextsService.GetToolWindows(context))
        {
          ToolWindow window;
          if (!toolWindows.TryGetValue(id, out window))
            continue;
          bool stillWanted = false;
          foreach (string other in activated)
            if (shell.UIContextsService.GetToolWindows(other).Contains(id))
              stillWanted = true;
          if (!stillWanted)
            HideToolWindow(window);
        }
      foreach (string context in activated)
        foreach (Guid id in shell.UIContextsService.GetToolWindows(context))
        {
          ToolWindow window = FindToolWindow(id) as ToolWindow;
          if (window != null)
            ShowToolWindow(window, false);
        }
    }

    #endregion
  }
}
