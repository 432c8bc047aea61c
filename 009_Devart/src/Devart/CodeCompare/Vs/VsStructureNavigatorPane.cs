/*
 * Hosts the structure navigator of the active compare document inside a tool window. When the
 * window is created, the pane subscribes to frame changes from SelectionMonitor and to color
 * changes, then loads the navigator for the current frame. Each frame change swaps the hosted
 * navigator through LoadCurrentStructureNavigator. That method detaches the previous provider
 * before attaching the new one, and it shows the message label when no provider is found. The
 * frame handler is removed in OnClose, and the color handler is removed in Dispose.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.ComponentModel.Design;
using System.Windows.Forms;
using Devart.IoC;
using Devart.Shell.Compare;
using Devart.Shell.Utils;
using Devart.Common;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;

namespace Devart.CodeCompare.Vs
{
  [Guid(GuidString)]
  public class VsStructureNavigatorPane : Microsoft.VisualStudio.Shell.ToolWindowPane, IVsWindowFrameNotify3
  {
    public const string GuidString = "D58D3D87-862E-47e9-9B82-D4C6F9186D92";

    private IocServiceProvider serviceProvider;
    private SelectionMonitor frameChangeListener;
    private IStructureNavigateProvider structureNavigateProvider;
    private Control holderControl;
    private FlatCenteredLabel messageLabel;

    #region Constructors
    /// <summary>
    /// Standard constructor for the tool window.
    /// </summary>
    public VsStructureNavigatorPane() :
      base(null)
    {
      // Construction failures go to VsOperationFailedProvider instead of escaping the constructor.
      try
      {
        // Set the bitmap ID and index
        // 300 is Vs2010 because it has large icons in header
        BitmapResourceID = 300 + VsUtils.GetResourcesSuffix();
        BitmapIndex = 14;
        Caption = Vs.DiffExplorerCaption;

        ToolBar = new CommandID(Guids.SecondaryGuid, 20480);
        ToolBarLocation = (int)VSTWT_LOCATION.VSTWT_TOP;

        // holderControl is the only surface returned to the shell. Both the message label and any
        // navigator control are added as its children.
        holderControl = new Control();
        messageLabel = new FlatCenteredLabel();
      }
      catch (Exception ex)
      {
        VsOperationFailedProvider.HandleException(ex);
      }
    }
    #endregion

    #region Overridden Package Implementation

    public override IWin32Window Window
    {
      get
      {
        return holderControl;
      }
    }

    public override void OnToolWindowCreated()
    {
      try
      {
        base.OnToolWindowCreated(); 

        // The label starts 32 pixels down and fills the rest of the holder's current height. For
        // example, a holder 300 pixels high gives a label 268 pixels high.
        messageLabel.Location = new Point(0, 32);
        messageLabel.Size = new Size(holderControl.Width, holderControl.Height - 32);
        holderControl.Font = new Font("Arial", 8.0F, FontStyle.Regular, GraphicsUnit.Point);

        holderControl.Controls.Add(messageLabel);
        VsDocumentUtils.SetDocumentViewHelper((IVsWindowFrame)Frame, this, true);

        // The service provider comes from the owning package. It is only read here, so
        // SubscribeColorChanges, SetColors and the monitor lookup must stay after this line.
        serviceProvider = ((VsCodeComparePackage)base.Package).ServiceProvider;

        frameChangeListener = serviceProvider.Resolve<SelectionMonitor>();
        // The handler is registered before the current document is loaded, so later frame changes
        // update the pane.
        frameChangeListener.AddFrameChangedHandler(OnFrameChanged);

        SubscribeColorChanges(true);
        SetColors();

        // Loads the navigator for whatever document is already active, instead of waiting for the
        // next frame change.
        LoadCurrentDocument();
      }
      catch (Exception ex)
      {
        VsOperationFailedProvider.HandleException(ex);
      }
    }

    /// <summary>
    /// Looks first for a provider in the current frame's own view. If there is none, it falls back
    /// to a ComparePane in the parent frame. With no active document or no current frame, the
    /// hosted navigator is left unchanged.
    /// </summary>
    private void LoadCurrentDocument()
    {
      if (VsDocumentUtils.ActiveDocument != null)
      {
        // try to find current diff document
        IVsWindowFrame windowFrame = frameChangeListener.GetCurrentFrame();
        if (windowFrame != null)
        {
          IVsWindowFrame parentWindowFrame = VsDocumentUtils.GetDocumentParentFrame(windowFrame);
          LoadCurrentStructureNavigator(VsDocumentUtils.GetDocumentView<IStructureNavigateProvider>(windowFrame));
          if (structureNavigateProvider == null && parentWindowFrame != null)
          {
            // try to find file or folder compare page
            LoadCurrentStructureNavigator(VsDocumentUtils.GetDocumentView<ComparePane>(parentWindowFrame));
          }
        }
      }
    }

    /// <summary>
    /// The order matters. The old provider is detached first: its events are unsubscribed, its
    /// navigator is suppressed, and its control is removed. Only then is the new provider stored
    /// and attached. Passing null clears the pane and shows the message label.
    /// </summary>
    private void LoadCurrentStructureNavigator(IStructureNavigateProvider structureNavigateProvider)
    {
      if (this.structureNavigateProvider != null)
      {
        // Unsubscribing before the swap keeps events from a replaced provider from touching this
        // pane.
        this.structureNavigateProvider.StructureNavigatorClosed -= StructureNavigatorClosed;
        this.structureNavigateProvider.StructureNavigatorCreated -= StructureNavigatorCreated;

        var structureNavigator = this.structureNavigateProvider.GetStructureNavigator();
        if (structureNavigator != null)
        {
          structureNavigator.Suppressed = true;
          holderControl.Controls.Remove(structureNavigator.Control);
        }
      }

      this.structureNavigateProvider = structureNavigateProvider;
      if (this.structureNavigateProvider == null)
      {
        messageLabel.Visible = true;
      }
      else
      {
        this.structureNavigateProvider.StructureNavigatorClosed += StructureNavigatorClosed;
        if (this.structureNavigateProvider.GetStructureNavigator() != null)
        {
          Control navControl = this.structureNavigateProvider.GetStructureNavigator().Control;
          // A control that already has a parent is not added here. In that case the label's
          // visibility is left as it was.
          if (navControl.Parent == null)
          {
            ShowNavigatorControl(navControl);
          }
        }
        else
        {
          // The navigator does not exist yet, so the pane waits for its creation.
          // StructureNavigatorCreated removes this subscription after it has shown the control.
          this.structureNavigateProvider.StructureNavigatorCreated += StructureNavigatorCreated;
        }
      }
    }

    private void StructureNavigatorClosed(object sender, EventArgs e)
    {
      // Close events from a provider that is no longer current are ignored.
      if (sender == structureNavigateProvider)
      {
        LoadCurrentStructureNavigator(null);
      }
    }

    /// <summary>
    /// Both callers check that structureNavigateProvider and its navigator are non-null before
    /// calling this method. The navigator is unsuppressed so that it becomes active again while it
    /// is hosted.
    /// </summary>
    private void ShowNavigatorControl(Control navControl)
    {
      messageLabel.Visible = false;
      navControl.Dock = DockStyle.Fill;
      structureNavigateProvider.GetStructureNavigator().Suppressed = false;
      holderControl.Controls.Add(navControl);
    }

    private void StructureNavigatorCreated(object sender, EventArgs e)
    {
      if (structureNavigateProvider != null)
      {
        var structureNavigator = structureNavigateProvider.GetStructureNavigator();
        if (structureNavigator != null)
        {
          structureNavigateProvider.StructureNavigatorCreated -= StructureNavigatorCreated;
          ShowNavigatorControl(structureNavigator.Control);
        }
      }
    }

    private void SubscribeColorChanges(bool subscribe)
    {
      // Nothing happens when no ColorProvider is registered. SetColors follows the same rule.
      if (serviceProvider.CanResolve(typeof(ColorProvider)))
      {
        var colorProvider = serviceProvider.Resolve<ColorProvider>();
        if (subscribe)
          colorProvider.Changed += ColorChanged;
        else
          colorProvider.Changed -= ColorChanged;
      }
    }

    private void SetColors()
    {
      if (serviceProvider.CanResolve(typeof(ColorProvider)))
      {
        var colorProvider = serviceProvider.Resolve<ColorProvider>();
        holderControl.BackColor = colorProvider.GetColor(ColorIndex.Background);
        messageLabel.ForeColor = colorProvider.GetColor(ColorIndex.Text);
      }
    }

    private void ColorChanged(object sender, EventArgs e)
    {
      SetColors();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // The color handler is only unsubscribed on explicit disposal. The frame handler is
        // removed separately in OnClose.
        SubscribeColorChanges(false);
      }

      base.Dispose(disposing);
    }

    public int OnClose(ref uint pgrfSaveOptions)
    {
      frameChangeListener.RemoveFrameChangedHandler(OnFrameChanged);
      return NativeMethods.S_OK;
    }

    /// <summary>
    /// These frame callbacks only acknowledge with S_OK and change no state.
    /// </summary>
    public int OnDockableChange(int fDockable, int x, int y, int w, int h)
    {
      return NativeMethods.S_OK;
    }

    public int OnMove(int x, int y, int w, int h)
    {
      return NativeMethods.S_OK;
    }

    public int OnShow(int fShow)
    {
      return NativeMethods.S_OK;
    }

    public int OnSize(int x, int y, int w, int h)
    {
      return NativeMethods.S_OK;
    }

    private void OnFrameChanged(object sender, FrameChangedEventArgs args)
    {
      // Once the main window is destroyed, frame changes are ignored.
      if (AppCloseListener.IsMainWindowDestroyed)
        return;

      try
      {
        IVsWindowFrame windowFrame = args.NewFrame;

        IVsWindowFrame parentWindowFrame = VsDocumentUtils.GetDocumentParentFrame(windowFrame);

        // This liveness check only gates the ComparePane fallback. The direct provider lookup runs
        // either way.
        bool mainWindowIsAlive = AppCloseListener.Instance.IsMainWindowAlive(System.Diagnostics.Process.GetCurrentProcess());

        if (windowFrame != null)
        {
          LoadCurrentStructureNavigator(VsDocumentUtils.GetDocumentView<IStructureNavigateProvider>(windowFrame));
          if (structureNavigateProvider == null && parentWindowFrame != null)
          {
            // try to find file or folder compare page
            if (mainWindowIsAlive)
            {
              LoadCurrentStructureNavigator(VsDocumentUtils.GetDocumentView<ComparePane>(parentWindowFrame));
            }
          }
        }
        else
        {
          // A null frame clears the hosted navigator and shows the message label.
          LoadCurrentStructureNavigator(null);
        }
      }
      catch (Exception ex)
      {
        // Failures are reported through the handler instead of propagating back to the selection
        // monitor.
        VsOperationFailedProvider.HandleException("cannot change tab in structure navigator", ex);
      }
    }

    public int OnSelectionChanged(IVsHierarchy pHierOld, uint itemidOld, IVsMultiItemSelect pMISOld,
      ISelectionContainer pSCOld, IVsHierarchy pHierNew, uint itemidNew, IVsMultiItemSelect pMISNew, ISelectionContainer pSCNew)
    {
      return NativeMethods.S_OK;
    }

    #endregion
  }
}
