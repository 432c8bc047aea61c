// Stand-in for the shell framework's main window (Devart.Shell.Studio), written from its callers:
// a WinForms window with the main menu, the toolbars, the tabbed document area, the tool window
// area at the right and the status bar; it passes keys to the shortcut tables, dropped files to
// the program and its closing to the shell.
using System;
using Devart.Shell.Interfaces;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Devart.Shell.CommonRes;
using Microsoft.Win32;

namespace Devart.Shell.Studio
{
  internal sealed class StudioMainForm : Form, IMainForm
  {
    private const int WM_QUERYENDSESSION = 0x0011;

    private readonly StudioShell shell;
    private readonly MenuStrip menuStrip;
    private readonly FlowLayoutPanel toolBarArea;
    private readonly TabControl documentTabs;
    private readonly Panel toolWindowArea;
    private readonly Label toolWindowCaption;
    private readonly Button toolWindowCloseButton;
    private readonly TabControl toolWindowTabs;
    private readonly Splitter toolWindowSplitter;
    private readonly StatusStrip statusStrip;
    private readonly ToolStripStatusLabel statusText;
    private readonly ToolStripStatusLabel statusAnimation;
    private bool closingApproved;
    private bool endSessionRaised;

    public event EventHandler EndSessionQueried;

    public StudioMainForm(StudioShell shell)
    {
      this.shell = shell;
      StudioInitParameters parameters = shell.InitParameters;
      Text = parameters.MainFormCaption;
      Icon = shell.ProductInfo.Icon;
      ShowInTaskbar = true;
      KeyPreview = false;
      AllowDrop = true;
      StartPosition = FormStartPosition.WindowsDefaultBounds;
      Size = new Size(1024, 720);

      documentTabs = new TabControl { Dock = DockStyle.Fill, ShowToolTips = true, Visible = false };

      toolWindowArea = new Panel { Dock = DockStyle.Right, Width = 280, Visible = false };
      toolWindowTabs = new TabControl { Dock = DockStyle.Fill, Alignment = TabAlignment.Bottom };
      Panel header = new Panel { Dock = DockStyle.Top, Height = 22, BackColor = SystemColors.ActiveCaption };
      toolWindowCloseButton = new Button { Dock = DockStyle.Right, Width = 22, Text = "×", FlatStyle = FlatStyle.Flat, TabStop = false };
      toolWindowCloseButton.FlatAppearance.BorderSize = 0;
      toolWindowCaption = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, ForeColor = SystemColors.ActiveCaptionText };
      header.Controls.Add(toolWindowCaption);
      header.Controls.Add(toolWindowCloseButton);
      toolWindowArea.Controls.Add(toolWindowTabs);
      toolWindowArea.Controls.Add(header);
      toolWindowSplitter = new Splitter { Dock = DockStyle.Right, Visible = false };

      toolBarArea = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, WrapContents = true, Padding = Padding.Empty };
      menuStrip = new MenuStrip { Dock = DockStyle.Top, LayoutStyle = ToolStripLayoutStyle.Flow };
      MainMenuStrip = menuStrip;

      statusStrip = new StatusStrip();
      statusText = new ToolStripStatusLabel(ShellRes.Ready) { Spring = true, TextAlign = ContentAlignment.MiddleLeft };
      statusAnimation = new ToolStripStatusLabel { Visible = false };
      statusStrip.Items.Add(statusText);
      statusStrip.Items.Add(statusAnimation);

      // Docking goes from the last control added to the first: status bar, menu and toolbars,
      // then the tool window area, then the documents in what is left.
      Controls.Add(documentTabs);
      Controls.Add(toolWindowSplitter);
      Controls.Add(toolWindowArea);
      Controls.Add(toolBarArea);
      Controls.Add(menuStrip);
      Controls.Add(statusStrip);
      LoadBounds();
    }

    public MenuStrip MenuStrip
    {
      get { return menuStrip; }
    }

    /// <summary>The toolbars, side by side in position order, wrapping when the window is narrow.</summary>
    public FlowLayoutPanel ToolBarArea
    {
      get { return toolBarArea; }
    }

    public TabControl DocumentTabs
    {
      get { return documentTabs; }
    }

    public Panel ToolWindowArea
    {
      get { return toolWindowArea; }
    }

    public TabControl ToolWindowTabs
    {
      get { return toolWindowTabs; }
    }

    public Splitter ToolWindowSplitter
    {
      get { return toolWindowSplitter; }
    }

    public Button ToolWindowCloseButton
    {
      get { return toolWindowCloseButton; }
    }

    public StatusStrip StatusStrip
    {
      get { return statusStrip; }
    }

    public ToolStripStatusLabel StatusText
    {
      get { return statusText; }
    }

    public ToolStripStatusLabel StatusAnimation
    {
      get { return statusAnimation; }
    }

    /// <summary>Closes the window without asking the shell again (the shell already agreed).</summary>
    public bool ClosingApproved
    {
      get { return closingApproved; }
      set { closingApproved = value; }
    }

    public void UpdateCaption()
    {
      string caption = shell.InitParameters.MainFormCaption;
      IDocumentWindow window = shell.WindowService != null ? shell.WindowService.ActiveDocumentWindow : null;
      Text = window != null ? window.Caption + " - " + caption : caption;
    }

    public void UpdateToolWindowCaption()
    {
      TabPage page = toolWindowTabs.SelectedTab;
      toolWindowCaption.Text = page != null ? page.Text : string.Empty;
    }

    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      if (shell.ShortcutManager != null && shell.ShortcutManager.ProcessKey(keyData))
        return true;
      return base.ProcessCmdKey(ref msg, keyData);
    }

    protected override void WndProc(ref Message m)
    {
      if (m.Msg == WM_QUERYENDSESSION)
        RaiseEndSessionQueried();
      base.WndProc(ref m);
    }

    private void RaiseEndSessionQueried()
    {
      if (endSessionRaised)
        return;
      endSessionRaised = true;
      if (EndSessionQueried != null)
        EndSessionQueried(this, EventArgs.Empty);
    }

    protected override void OnFormClosing(FormClosingEventArgs e)
    {
      if (e.CloseReason == CloseReason.WindowsShutDown)
        RaiseEndSessionQueried();
      base.OnFormClosing(e);
      if (e.Cancel || closingApproved)
        return;
      if (!shell.CanClose())
      {
        e.Cancel = true;
        endSessionRaised = false;
        return;
      }
      SaveBounds();
    }

    protected override void OnFormClosed(FormClosedEventArgs e)
    {
      base.OnFormClosed(e);
      shell.Unload();
    }

    protected override void OnDragEnter(DragEventArgs e)
    {
      base.OnDragEnter(e);
      if (e.Data.GetDataPresent(DataFormats.FileDrop))
        e.Effect = DragDropEffects.Copy;
    }

    protected override void OnDragDrop(DragEventArgs e)
    {
      base.OnDragDrop(e);
      string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];
      if (files != null && files.Length > 0)
        shell.OnFilesDropped(new List<string>(files));
    }

    private string LayoutKey
    {
      get { return shell.RegistryRoot + @"\ShellStudio\Layout"; }
    }

    private void LoadBounds()
    {
      try
      {
        using (RegistryKey key = Registry.CurrentUser.OpenSubKey(LayoutKey))
        {
          if (key == null)
            return;
          Rectangle bounds = new Rectangle(Convert.ToInt32(key.GetValue("Left", 0)), Convert.ToInt32(key.GetValue("Top", 0)),
            Convert.ToInt32(key.GetValue("Width", 1024)), Convert.ToInt32(key.GetValue("Height", 720)));
          if (bounds.Width < 200 || bounds.Height < 150 || !Screen.GetWorkingArea(bounds).IntersectsWith(bounds))
            return;
          StartPosition = FormStartPosition.Manual;
          Bounds = bounds;
          if (Convert.ToInt32(key.GetValue("Maximized", 0)) != 0)
            WindowState = FormWindowState.Maximized;
        }
      }
      catch (Exception e)
      {
        ServiceManager.TraceException(e);
      }
    }

    private void SaveBounds()
    {
      try
      {
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(LayoutKey))
        {
          Rectangle bounds = WindowState == FormWindowState.Normal ? Bounds : RestoreBounds;
          key.SetValue("Left", bounds.Left);
          key.SetValue("Top", bounds.Top);
          key.SetValue("Width", bounds.Width);
          key.SetValue("Height", bounds.Height);
          key.SetValue("Maximized", WindowState == FormWindowState.Maximized ? 1 : 0);
        }
      }
      catch (Exception e)
      {
        ServiceManager.TraceException(e);
      }
    }
  }
}
