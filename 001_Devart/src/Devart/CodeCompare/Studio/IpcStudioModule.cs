/*
 * Connects the standalone studio to the inter-process command channel, the shell's close sequence
 * and a notification-area icon. Attach must run first: it starts the multicast listener,
 * subscribes the command, close and form handlers, and builds the icon that UpdateTrayIconState
 * dereferences. Commands from other processes are answered with an IpcResult. Self-calls run a
 * comparison or copy a registry value into an option group. Three flags carry state between
 * handlers: sessionEnding and justActivated let a close through studio_IdeClosing, and
 * hiddenToTray marks a form hidden rather than closed.
 */
using System;
using Devart.CodeCompare.Ipc;
using Devart.Common;
using Devart.Shell;
using Devart.Shell.Compare;
using Devart.Shell.Studio;
using Microsoft.Win32;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;
using Devart.Shell.Controls;
using Devart.Shell.TextCompare;

namespace Devart.CodeCompare.Studio
{
  [Guid("9260A0A6-AFBE-49eb-AEB7-21DDC6FE7FBD")]
  internal sealed class IpcStudioModule : IModule
  {
    /// <summary>
    /// justActivated is true only from Activated until the queued callback runs, and a close
    /// in that window is let through. sessionEnding lets one close through and is reset by that
    /// close.
    /// </summary>
    private bool justActivated, hiddenToTray, sessionEnding;
    /// <summary>
    /// Registry path under HKEY_CURRENT_USER from which the self-call handlers read the
    /// environment-choice values.
    /// </summary>
    private readonly string optionsKeyName = ProductPaths.RegistryKey + @"\ShellStudio\Options";
    /// <summary>
    /// Created in InitializeTrayIcon, then disposed and set to null when modules unload;
    /// UpdateTrayIconState dereferences it, so calling that outside this span throws
    /// NullReferenceException.
    /// </summary>
    private NotifyIcon notifyIcon;

    public void Attach()
    {
      SafeInvoker.SetCurrentThreadAsMain();
      IPCService.InitializeListener(ListenerType.Multicast);
      IPCService.IpcCommandReceived += IPCService_IpcCommandReceived;
      IPCService.SelfCallCommandReceived += IPCService_SelfCallCommandReceived;

      StudioShell studio = (StudioShell)ServiceManager.GetService<IShell>();
      studio.IdeClosing += studio_IdeClosing;
      studio.ExitInvoking += studio_ExitInvoking;

      // Form-driven behaviour (restore from tray, activation guard, end-of-session flag) is wired
      // only when a main form exists; the tray icon is created either way.
      Form mainForm = ServiceManager.TryGetService<IMainForm>() as Form;
      if (mainForm != null)
      {
        mainForm.SizeChanged += Form_SizeChanged;
        mainForm.Activated += Form_Activated;
        ((IMainForm)mainForm).EndSessionQueried += OnEndSessionQueried;
      }

      InitializeTrayIcon();
    }

    /// <summary>
    /// Setting the flag lets the close that follows an end-of-session query pass studio_IdeClosing
    /// without the comparison prompt.
    /// </summary>
    private void OnEndSessionQueried(object sender, EventArgs e)
    {
      sessionEnding = true;
    }

    public void Detach()
    {
      IPCService.FinalizeListener();
    }

    public IToolWindowControl CreateToolWindowControl(Guid guid)
    {
      return null;
    }

    public void SetupUI()
    {

    }

    public object GetServiceForType(Type type)
    {
      return GetService(type.GUID);
    }

    public object GetService(Guid guid)
    {
      return null;
    }

    /// <summary>
    /// Static entry point that passes false, where the tray paths pass true.
    /// </summary>
    internal static void ShowStudio()
    {
      ShowCodeCompareStudio(false);
    }
    
    /// <summary>
    /// Clears justActivated so that this explicit close is not mistaken for the close that
    /// follows activation.
    /// </summary>
    internal void CloseMainForm()
    {
      justActivated = false;
      Form mainForm = ServiceManager.TryGetService<IMainForm>() as Form;
      if (mainForm != null)
        mainForm.Close();
    }

    /// <summary>
    /// Making the main form visible again here is what undoes the hide performed in
    /// studio_IdeClosing.
    /// </summary>
    private static void ShowCodeCompareStudio(bool showTab)
    {
      CodeCompareUtils.ShowStudio();
      Form mainForm = ServiceManager.TryGetService<IMainForm>() as Form;
      if (mainForm != null)
        mainForm.Visible = true;
    }
    
    private void InitializeTrayIcon()
    {
      notifyIcon = new NotifyIcon();
      // The product icon is rebuilt at the system small-icon size, for example 16 by 16 at
      // standard DPI.
      notifyIcon.Icon = new Icon(ServiceManager.Shell.ProductInfo.Icon, SystemInformation.SmallIconSize.Width, SystemInformation.SmallIconSize.Height);
      notifyIcon.Text = ResourceStrings.LoadString(1148276369);
      notifyIcon.DoubleClick += notifyIcon_DoubleClick;
      ContextMenuStrip notifyIconMenuStrip = new ContextMenuStrip();
      // The first menu item shares the double-click handler and is drawn bold, the Windows
      // convention for a context menu's default action.
      ToolStripMenuItem item = new ToolStripMenuItem(ResourceStrings.LoadString(1148278216), null, notifyIcon_DoubleClick);
      item.Font = new Font(item.Font, item.Font.Style | FontStyle.Bold);
      notifyIconMenuStrip.Items.Add(item);
      // Quit goes through notifyIcon_Quit, which forces a real close instead of a hide.
      item = new ToolStripMenuItem("&Quit", null, notifyIcon_Quit);
      notifyIconMenuStrip.Items.Add(item);
      notifyIcon.ContextMenuStrip = notifyIconMenuStrip;
      // The icon is unsubscribed and disposed when modules unload, so it does not outlive the
      // shell.
      ServiceManager.GetService<IShell>().ModulesUnloading += IpcStudioModule_ModulesUnloading;
      // Sets the initial visibility; the OptionChanged subscription then keeps it in step with the
      // closing-behaviour option.
      UpdateTrayIconState();
      GlobalServices.OptionsStorage.GetOptions<CodeCompareOptions>().OptionChanged += IpcStudioModule_OptionChanged;
    }

    private void notifyIcon_DoubleClick(object sender, EventArgs e)
    {
      ShowCodeCompareStudio(true);
    }

    /// <summary>
    /// Sets sessionEnding before posting WM_CLOSE. The post returns at once, and when the close
    /// reaches studio_IdeClosing the flag lets it through.
    /// </summary>
    private void notifyIcon_Quit(object sender, EventArgs e)
    {
      sessionEnding = true;
      Form f = ServiceManager.TryGetService<IMainForm>() as Form;
      if (f != null)
      {
        UnsafeNativeMethods.PostMessage(f.Handle, UnsafeNativeMethods.WM_CLOSE, 0, 0);
      }
    }

    private void IpcStudioModule_ModulesUnloading()
    {
      if (notifyIcon != null)
      {
        // The option handler shows the icon, so it goes with it.
        GlobalServices.OptionsStorage.GetOptions<CodeCompareOptions>().OptionChanged -= IpcStudioModule_OptionChanged;
        // Nulling the field turns a second unload into a no-op.
        notifyIcon.Dispose();
        notifyIcon = null;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private IFileCompareService GetFileCompareService()
    {
      return ServiceManager.GetService<IFileCompareService>();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private IFolderCompareService GetFolderCompareService()
    {
      return ServiceManager.GetService<IFolderCompareService>();
    }

    /// <summary>
    /// Without a main window, every command gets LoadStarted. Otherwise the result starts as OK, so
    /// a command that sets nothing else, such as CheckLab, reports OK.
    /// </summary>
    private void IPCService_IpcCommandReceived(object sender, IpcCommandEventArgs e)
    {
      if (!AppCloseListener.HasMainWindow)
      {
        e.Result = IpcResult.LoadStarted;
        return;
      }    
      try
      {
        e.Result = IpcResult.OK;
        IpcCommand cmd = e.Command;
        switch (cmd.CommandType)
        {
          // File and folder comparisons are forwarded only when the matching service resolves; a
          // null service is reported as ShellIsNotInitialized, not as Error.
          case IpcCommandType.CompareFiles:
            if (GetFileCompareService() != null)
            {
              IpcHelper.ProcessCommand(e.Command);
              e.Result = IpcResult.CommandProcessStartedOnShell;
            }
            else
              e.Result = IpcResult.ShellIsNotInitialized;
            break;
          case IpcCommandType.CompareFolders:
            if (GetFolderCompareService() != null)
            {
              IpcHelper.ProcessCommand(e.Command);
              e.Result = IpcResult.CommandProcessStartedOnShell;
            }
            else
              e.Result = IpcResult.ShellIsNotInitialized;
            break;
          case IpcCommandType.ModifyEnvironmentChoice:
            IpcHelper.ProcessCommand(e.Command);
            e.Result = IpcResult.CommandProcessStartedOnShell;
            break;
          case IpcCommandType.ModifyEnvironmentChoiceBehavior:
            IpcHelper.ProcessCommand(e.Command);
            e.Result = IpcResult.CommandProcessStartedOnShell;
            break;
          // Raising acts only on a form hidden to the tray; a visible or merely minimized window
          // yields LoadStarted.
          case IpcCommandType.RaiseCodeCompareWindow:
            if (hiddenToTray)
            {
              ShowCodeCompareStudio(true);
              e.Result = IpcResult.CommandProcessStartedOnShell;
            }
            else
              e.Result = IpcResult.LoadStarted;
            break;
          case IpcCommandType.CheckLab:
            break;
          default:
            e.Result = IpcResult.LoadStarted;
            break;
        }
      }
      catch (Exception x)
      {
        // Any failure during dispatch goes to the shell's exception handler and is reported as
        // Error, overriding any result set earlier in the switch.
        ServiceManager.HandleException(this, x);
        e.Result = IpcResult.Error;
      }
    }

    /// <summary>
    /// Handles commands the process sends to itself. Comparisons run directly against the resolved
    /// services, and the two environment-choice commands copy a registry value into the option
    /// group.
    /// </summary>
    private void IPCService_SelfCallCommandReceived(object sender, SelfCallCommandEventArgs e)
    {
      if (!AppCloseListener.HasMainWindow)
      {
        e.Result = IpcResult.LoadStarted;
        return;
      }
      try
      {
        switch (e.Command.CommandType)
        {
          case IpcCommandType.CompareFiles:
            IpcHelper.CompareFiles(e.Command, ServiceManager.GetService<IFileCompareService>());
            e.Result = IpcResult.CommandProcessStartedOnShell;
            break;
          case IpcCommandType.CompareFolders:
            IpcHelper.CompareFolders(e.Command, ServiceManager.GetService<IFolderCompareService>());
            e.Result = IpcResult.CommandProcessStartedOnShell;
            break;
          case IpcCommandType.ModifyEnvironmentChoice:
            // Defaults to AskAlways when the key or the value is absent. A stored value that is
            // not an int makes the cast throw, which the catch turns into Error.
            EnvironmentChoiceBehavior envChoice = EnvironmentChoiceBehavior.AskAlways;
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(optionsKeyName, false))
            {
              if (key != null)
                envChoice = (EnvironmentChoiceBehavior)(int)key.GetValue(ResourceStrings.LoadString(1148280917), (int)envChoice);
            }
            // The value is written between StartEditGroup and FinishEditGroup, with the same true
            // that ShellOptionsPageBase passes when applying changes.
            IOptionGroup optGroup = ServiceManager.Options.StartEditGroup(ResourceStrings.LoadString(1148282135));
            optGroup.SetValue(ResourceStrings.LoadString(1148280917), envChoice);
            ServiceManager.Options.FinishEditGroup(ResourceStrings.LoadString(1148282135), true);
            e.Result = IpcResult.CommandProcessStartedOnShell;
            break;
          case IpcCommandType.ModifyEnvironmentChoiceBehavior:
            // Defaults to false. The stored value is converted through its text, so "True" or
            // "False" parse, and any other text makes bool.Parse throw, ending in Error.
            bool newChanges = false;
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(optionsKeyName, false))
            {
              if (key != null)
                newChanges = bool.Parse(key.GetValue(ResourceStrings.LoadString(1148280941), newChanges).ToString());
            }
            optGroup = ServiceManager.Options.StartEditGroup(ResourceStrings.LoadString(1148282135));
            optGroup.SetValue(ResourceStrings.LoadString(1148280941), newChanges);
            ServiceManager.Options.FinishEditGroup(ResourceStrings.LoadString(1148282135), true);
            e.Result = IpcResult.CommandProcessStartedOnShell;
            break;
          default:
            e.Result = IpcResult.LoadStarted;
            break;
        }
      }
      catch (Exception x)
      {
        ServiceManager.HandleException(this, x);
        e.Result = IpcResult.Error;
      }
    }

    /// <summary>
    /// Lets an exit invoked through the shell close without the comparison prompt or the hide to
    /// tray.
    /// </summary>
    void studio_ExitInvoking(object sender, EventArgs e)
    {
      sessionEnding = true;
    }

    /// <summary>
    /// Because &amp;&amp; binds tighter than ||, the test reads: sessionEnding, or (form present
    /// and minimized), or justActivated. Any of these returns at once with cancel untouched and
    /// clears sessionEnding.
    /// </summary>
    private void studio_IdeClosing(ref bool cancel)
    {
      Form mainForm = ServiceManager.TryGetService<IMainForm>() as Form;

      if (sessionEnding || (mainForm != null && mainForm.WindowState == FormWindowState.Minimized || justActivated))
      {
        sessionEnding = false;
        return;
      }
      // Otherwise the close proceeds unless CloseComparisons returns false. In that case it is
      // cancelled, and a form that is minimized at that point is hidden, its help closed and
      // hiddenToTray set so the icon shows.
      cancel = false;
      if (!CodeCompareUtils.CloseComparisons(GlobalServices.ServiceProvider, 
         ResourceStrings.LoadString(1148278253),
         false,
         delegate
         {
           return ServiceManager.Documents.CloseDocuments((System.Collections.ICollection)null, SaveOptions.NotDefined);
         }))
      {
        if (mainForm != null && mainForm.WindowState == FormWindowState.Minimized)
        {
          ChmHelpProvider.CloseHelp();
          mainForm.Visible = false;
          hiddenToTray = true;
          UpdateTrayIconState();
        }
        cancel = true;
      }
    }

    private void UpdateTrayIconState()
    {
      // Example: with ClosingBehavior.Tray the icon shows even while the form is visible; with any
      // other behaviour it shows only while hiddenToTray is true.
      notifyIcon.Visible = hiddenToTray || GlobalServices.OptionsStorage.GetOptions<CodeCompareOptions>().StandaloneClosingBehavior == ClosingBehavior.Tray;
    }

    void IpcStudioModule_OptionChanged(object sender, CompareOptionsChangeEventArgs e)
    {
      UpdateTrayIconState();
    }

    /// <summary>
    /// Restores from the tray: once a hidden form's state leaves Minimized, it is made visible,
    /// hiddenToTray is cleared and the icon state is recomputed.
    /// </summary>
    private void Form_SizeChanged(object sender, EventArgs e)
    {
      if (hiddenToTray)
      {
        Form f = sender as Form;
        if (f != null && !f.Visible && f.WindowState != FormWindowState.Minimized)
        {
          f.Visible = true;
          hiddenToTray = false;
          UpdateTrayIconState();
        }
      }
    }

    /// <summary>
    /// BeginInvoke posts the reset onto the form's message queue instead of running it now, so the
    /// flag stays set until the UI thread reaches that delegate. When sender is not a Form, the
    /// flag is set and never cleared here.
    /// </summary>
    private void Form_Activated(object sender, EventArgs e)
    {
      Form f = sender as Form;
      justActivated = true;
      if (f != null)
        f.BeginInvoke(new MethodInvoker(
        delegate
        {
          justActivated = false;
        }
        ));
    }
  }
}
