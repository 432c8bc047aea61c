/*
 * A WinForms user control that Visual Studio hosts as a document window pane. It answers the
 * persistence, window-pane and status-bar interfaces with fixed results, except for the abstract
 * members that subclasses supply. The constructor wraps the given service provider, fetches the
 * status bar and the shell, and registers for shell property changes. ClosePane undoes that
 * registration and disposes the wrapper, so it belongs at the end of the pane's life. Status text
 * and animation come from the GetStatusText and IsAnimationEnable overrides and reach the status
 * bar through SetInfo, which also runs again when the shell leaves its zombie state.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using SVsShell = Microsoft.VisualStudio.Shell.Interop.SVsShell;
using IVsShell = Microsoft.VisualStudio.Shell.Interop.IVsShell;
using Microsoft.VisualStudio;
using System.Windows.Forms;
using System.Reflection;
using System.Drawing;
using Devart.IoC;
using Devart.CodeCompare;
using Devart.CodeCompare.Vs;
using Devart.Common;
using Devart.Shell.Compare;

[System.Runtime.InteropServices.ComVisible(true)]
internal abstract class CompareDocumentPane : UserControl,
  IPersist,
  IPersistFileFormat,
  IVsPersistDocData,
  IVsShellPropertyEvents,
  IVsStatusbarUser,
  IVsWindowPane
{
  /// <summary>
  /// Loaded once per process from an embedded resource whose name combines a decoded string with
  /// the suffix from VsUtils, and shared by every pane.
  /// </summary>
  static readonly Bitmap animationBitmap = (Bitmap)Image.FromStream(Assembly.GetExecutingAssembly().
        GetManifestResourceStream(string.Format(StringResolver.DecodeString(-1947986540), VsUtils.GetResourcesSuffix())));

  /// <summary>
  /// Shared by all panes: it holds the bitmap handle given to the status bar while the animation
  /// runs and is null otherwise, and SetStatusBarText reads this to tell whether the animation is
  /// on.
  /// </summary>
  static object animation;
  private readonly IocServiceProvider serviceProvider;
  private IVsStatusbar statusbar;
  private IVsShell shell;
  /// <summary>
  /// Cookie from AdviseShellPropertyChanges, which ClosePane hands back to stop
  /// OnShellPropertyChange calls.
  /// </summary>
  private uint shellEventsCookie;
  /// <summary>
  /// Background panel filling the pane, created only when a ColorProvider can be resolved;
  /// DisposeBackPanel lets subclasses drop it.
  /// </summary>
  private Panel panel;
  /// <summary>
  /// Subscribers to pane closing, updated without locks by AddPaneClosed and RemovePaneClosed and
  /// invoked by ClosePane.
  /// </summary>
  private EventHandler closeHandler;

  /// <summary>
  /// Gets the caption of the pane.
  /// </summary>
  public abstract string GetCaption();

  /// <exclude/>
  public abstract int SetSite(Microsoft.VisualStudio.OLE.Interop.IServiceProvider psp);

  /// <exclude/>
  public abstract int IsDocDataDirty(out int pfDirty);

  /// <exclude/>
  public abstract int SaveDocData(VSSAVEFLAGS dwSave, out string pbstrMkDocumentNew, out int pfSaveCanceled);

  /// <exclude/>
  public abstract int IsDirty(out int pfIsDirty);

  public CompareDocumentPane(IocServiceProvider serviceProvider)
  {
    // The pane keeps its own wrapper around the provider, and ClosePane disposes that wrapper.
    this.serviceProvider = new IocServiceProvider(serviceProvider);
    this.statusbar = (GetServiceProvider().GetService(typeof(SVsStatusbar)) as IVsStatusbar);
    this.shell = this.serviceProvider.GetService(typeof(SVsShell)) as IVsShell;
    // From here the shell calls OnShellPropertyChange until ClosePane unadvises with the stored
    // cookie.
    shell.AdviseShellPropertyChanges(this, out shellEventsCookie);
    // The check and the Resolve go to the constructor argument rather than the wrapper; the panel
    // takes the theme background colour.
    if (serviceProvider.CanResolve(typeof(ColorProvider))) {
      ColorProvider cp = serviceProvider.Resolve<ColorProvider>();
      panel = new Panel();
      panel.Dock = DockStyle.Fill;
      panel.BackColor = cp.GetColor(ColorIndex.BackColor);
      this.Controls.Add(panel);
    }
  }

  public IActionService ResolveActionService()
  {
    return GetServiceProvider().Resolve<IActionService>();
  }

  /// <summary>
  /// Gets the service provider of the pane.
  /// </summary>        
  /// <returns>The service provider of the pane.</returns> 
  protected IocServiceProvider GetServiceProvider()
  {
    return serviceProvider;
  }

  protected virtual string GetStatusText()
  {
    return string.Empty;
  }

  protected virtual bool IsAnimationEnable()
  {
    return false;
  }

  protected virtual void OnStatusChanged()
  {
  }

  /// <exclude/>
  protected void DisposeBackPanel()
  {
    if (panel != null) {
      panel.Dispose();
      panel = null;
    }
  }

  /// <exclude/>
  public void AddPaneClosed(EventHandler handler)
  {
    EventHandler handler2 = closeHandler;
    EventHandler handler3;
    // Compare-and-swap loop: combine the handler with the snapshot and publish it only if no other
    // thread replaced the delegate in between, otherwise retry with the value CompareExchange
    // returned.
    do {
      handler3 = handler2;
      EventHandler handler4 = (EventHandler)Delegate.Combine(handler3, handler);
      handler2 = Interlocked.CompareExchange(ref closeHandler, handler4, handler3);
    } while (handler2 != handler3);
  }

  /// <exclude/>
  public void RemovePaneClosed(EventHandler handler)
  {
    EventHandler handler2 = closeHandler;
    EventHandler handler3;
    do {
      handler3 = handler2;
      // Same loop for removal; removing a handler that was never added leaves the delegate
      // unchanged, so the exchange succeeds on the first pass.
      EventHandler handler4 = (EventHandler)Delegate.Remove(handler3, handler);
      handler2 = Interlocked.CompareExchange(ref closeHandler, handler4, handler3);
    } while (handler2 != handler3);
  }

  /// <exclude/>
  public virtual int ClosePane()
  {
    // Subscribers, such as PromotionTooltips, run first, while the pane and its services are still
    // usable.
    if (closeHandler != null) {
      closeHandler(this, EventArgs.Empty);
    }

    // The status bar is cleared only when the current frame is not one that
    // IsCodeCompareOrChildFrame accepts, so text shown for such a frame stays.
    IVsWindowFrame frame = GlobalServices.ServiceProvider.Resolve<SelectionMonitor>().GetCurrentFrame();
    if (!VsDocumentUtils.IsCodeCompareOrChildFrame(frame)) {
      SetStatusBarText(string.Empty, false);
    }

    // After unadvising and disposing the provider wrapper, the pane must not reach its services
    // again.
    shell.UnadviseShellPropertyChanges(shellEventsCookie);
    GetServiceProvider().Dispose();
    return VSConstants.S_OK;
  }

  /// <exclude/>
  public int CreatePaneWindow(System.IntPtr parentHandle, int x, int y, int cx, int cy, out System.IntPtr hwnd)
  {
    // The control's own handle becomes the pane window, and reparenting it under the host's window
    // embeds it; the position and size arguments are not used.
    hwnd = this.Handle;
    UnsafeNativeMethods.SetParent(Handle, parentHandle);
    return VSConstants.S_OK;
  }

  /// <exclude/>
  public int GetDefaultSize(SIZE[] ps)
  {
    return VSConstants.E_NOTIMPL;
  }

  /// <exclude/>
  public int LoadViewState(Microsoft.VisualStudio.OLE.Interop.IStream pstream)
  {
    return VSConstants.E_NOTIMPL;
  }

  /// <exclude/>
  public int SaveViewState(Microsoft.VisualStudio.OLE.Interop.IStream pstream)
  {
    return VSConstants.E_NOTIMPL;
  }

  /// <exclude/>
  public int TranslateAccelerator(MSG[] lpmsg)
  {
    return VSConstants.E_NOTIMPL;
  }
  /// <exclude/>
  public int LoadDocData(string filename)
  {
    // These document-data calls report success without doing any work, so the shell proceeds as if
    // nothing needed loading, renaming or saving.
    return VSConstants.S_OK;
  }

  /// <exclude/>
  public int SetUntitledDocPath(string filename)
  {
    return VSConstants.S_OK;
  }

  /// <exclude/>
  public int GetGuidEditorType(out System.Guid guidEditorType)
  {
    guidEditorType = Guid.Empty;
    return VSConstants.S_OK;
  }

  /// <exclude/>
  public int Close()
  {
    return VSConstants.S_OK;
  }

  /// <exclude/>
  public int IsDocDataReloadable(out int pfReloadable)
  {
    // Zero tells the shell that this document data cannot be reloaded.
    pfReloadable = 0;
    return VSConstants.S_OK;
  }

  /// <exclude/>
  public int ReloadDocData(uint grfFlags)
  {
    return VSConstants.S_OK;
  }

  /// <exclude/>
  public int RenameDocData(uint grfAttribs, IVsHierarchy pHierNew, uint itemidNew, string pszMkDocumentNew)
  {
    return VSConstants.S_OK;
  }

  /// <exclude/>
  public int OnRegisterDocData(uint docCookie, IVsHierarchy pHierNew, uint itemidNew)
  {
    return VSConstants.S_OK;
  }

  /// <exclude/>
  public int GetReadOnlyStatus(out int readOnly)
  {
    // Always reports the document as writable; the setters below ignore their argument.
    readOnly = 0;
    return VSConstants.S_OK;
  }

  /// <exclude/>
  public int SetReadOnlyStatus(int readOnly)
  {
    return VSConstants.S_OK;
  }

  /// <exclude/>
  public int SetDocDataReadOnly(int readOnly)
  {
    return VSConstants.S_OK;
  }

  private string GetServer()
  {
    return null;
  }

  /// <exclude/>
  public int GetClassID(out Guid clsid)
  {
    clsid = Guid.Empty;
    return VSConstants.E_NOTIMPL;
  }
  /// <exclude/>
  public int InitNew(uint nFormatIndex)
  {
    return VSConstants.E_NOTIMPL;
  }

  int IPersistFileFormat.Load(string pszFilename, uint grfMode, int fReadOnly)
  {
    return VSConstants.E_NOTIMPL;
  }

  /// <exclude/>
  public int Save(string pszFilename, int fRemember, uint nFormatIndex)
  {
    // Reports a successful save without writing anything.
    return VSConstants.S_OK;
  }

  /// <exclude/>
  public int SaveCompleted(string pszFilename)
  {
    return VSConstants.S_OK;
  }

  /// <exclude/>
  public int GetCurFile(out string ppszFilename, out uint pnFormatIndex)
  {
    ppszFilename = string.Empty;
    pnFormatIndex = 0;
    return VSConstants.S_OK;
  }
  /// <exclude/>
  public int GetFormatList(out string ppszFormatList)
  {
    ppszFormatList = string.Empty;
    return VSConstants.E_NOTIMPL;
  }

  /// <exclude/>
  public int SetInfo()
  {
    // Pulls the text and the animation flag from the subclass overrides and pushes both to the
    // status bar.
    return SetStatusBarText(GetStatusText(), IsAnimationEnable());
  }

  private int SetStatusBarText(string resulttext, bool startAnimation)
  {
    int isFrozen = 0;
    // While the status bar is frozen, neither the text nor the animation is touched.
    statusbar.IsFrozen(out isFrozen);
    if (isFrozen == 0) {
      statusbar.SetText(resulttext);
      // Reads as (animation != null) != startAnimation, so it acts only on a change of state: with
      // no animation running and startAnimation true, false != true starts it; with one running
      // and true, true != true does nothing.
      if (animation != null != startAnimation) {
        if (startAnimation) {
          // Each start creates a new GDI bitmap handle from the shared image and passes it with 1
          // to turn the animation on.
          animation = animationBitmap.GetHbitmap();
          statusbar.Animation(1, ref animation);
        } else {
          // Passing 0 stops the animation, and clearing the field marks it as off for the next
          // call.
          statusbar.Animation(0, ref animation);
          animation = null;
        }
      }
    }
    return VSConstants.S_OK;
  }

  /// <exclude/>
  public int OnShellPropertyChange(int propid, object var)
  {
    if (propid == (int)__VSSPROPID.VSSPROPID_Zombie) {
      // For this property the shell passes a boolean value, which the cast relies on.
      bool isZombie = (bool)var;
      // Status text and animation are refreshed only when the shell leaves the zombie state.
      if (isZombie == false) {
        SetInfo();

        // Subclasses get their notification after the status bar has already been refreshed.
        this.OnStatusChanged();
      }
    }

    return VSConstants.S_OK;
  }
}
