/*
 * Wraps an existing Visual Studio window frame as the editor stub for one side of a comparison,
 * reading dirty and read-only state from the frame's document data and saving and closing through
 * the frame. The constructor subscribes to frame notifications and records a warning: unsupported
 * file when a frame exists, cannot open when it does not. Save commits through the document's
 * hierarchy item and raises Saved on success. CloseWindowFrame, reached from Dispose, unadvises at
 * most once, drops the frame and raises Closed. OnClose calls CloseFrame on a frame from the
 * service provider and returns E_ABORT if that did not lead to disposal.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Devart.Shell.TextCompare;
using Devart.FileCompare;
using Microsoft.VisualStudio.Shell.Interop;
using Devart.CodeCompare.Vs;
using Devart.Common;
using Microsoft.VisualStudio;
using System.Drawing;
using Devart.Shell.Compare;

internal sealed class FrameTextEditor : StubTextEditorBase, ICloseNotify, ISavableEditor, IWarningProvider, IVsWindowFrameNotify, IVsWindowFrameNotify3
{
  readonly IServiceProvider serviceProvider;

  private readonly object documentData;

  private IVsWindowFrame windowFrame;
  private nint parentHandle;
  private uint adviseCookie;
  private bool disposed;
  /// <summary>
  /// Filled only by the constructor; GetWarnings returns this same collection.
  /// </summary>
  private WarningCollection warnings = new WarningCollection();
  private EventHandler saved;
  private EventHandler closed;

  public FrameTextEditor(IServiceProvider serviceProvider, IVsWindowFrame windowFrame) {
    this.serviceProvider = serviceProvider;

    this.windowFrame = windowFrame;
    try {
      if (windowFrame != null) {
        IVsWindowFrame2 windowFrame2 = windowFrame as IVsWindowFrame2;
        if (windowFrame2 != null) {
          // The cookie stays zero unless Advise was called, and CloseWindowFrame checks this
          // before unadvising.
          windowFrame2.Advise(this, out adviseCookie);
        }

        // The document data is captured once here; Modified, ReadOnly and Save all query this
        // object.
        this.documentData = VsDocumentUtils.GetDocumentData<object>(windowFrame, false);

        warnings.Add(new UnsupportedFileWarning());
      } else {
        warnings.Add(new CantOpenFileWarning());
      }
    } catch (Exception exc) {
      Tracer.WriteException(exc);
      if (serviceProvider.GetService(typeof(IOperationFailedProvider)) != null) {
        (serviceProvider.GetService(typeof(IOperationFailedProvider)) as IOperationFailedProvider).ShowError(exc);
      }
    }
  }

  public object GetDocumentData()
  {
    return documentData;
  }

  protected void CloseWindowFrame(bool removeFromConfigItemsTable)
  {
    // Setting disposed before any work makes the method run at most once and is what OnClose
    // checks after asking the frame to close.
    if (this.disposed) {
      return;
    }
    this.disposed = true;
    try {
      if (windowFrame != null) {
        IVsWindowFrame2 windowFrame2 = windowFrame as IVsWindowFrame2;
        if (windowFrame2 != null && adviseCookie != 0) {
          windowFrame2.Unadvise(adviseCookie);
          adviseCookie = 0;
        }

        // Closed is raised only when a frame was present; exceptions from Unadvise or from
        // handlers are traced and swallowed, and disposed stays true.
        windowFrame = null;
        if (closed != null) {
          closed(this, EventArgs.Empty);
        }
      }
    } catch (Exception exc) {
      Tracer.WriteException(exc);
    }
  }

  public override bool Modified
  {
    get {
      // Document data that lacks IVsPersistDocData counts as unmodified; otherwise any nonzero
      // dirty flag means modified, and the call's return code is not checked.
      if (GetDocumentData() is IVsPersistDocData) {
        int rc = 0;
        (GetDocumentData() as IVsPersistDocData).IsDocDataDirty(out rc);
        if (rc != 0) {
          return true;
        } else {
          return false;
        }
      } else {
        return false;
      }
    }
    set {
      // The modified state can only be read.
      throw new NotSupportedException();
    }
  }

  public override bool ReadOnly
  {
    get {
      // Uses IVsPersistDocData2 in the same way; when it is missing, the getter returns false and
      // the setter does nothing.
      if (GetDocumentData() is IVsPersistDocData2) {
        int rc = 0;
        (GetDocumentData() as IVsPersistDocData2).IsDocDataReadOnly(out rc);
        if (rc != 0) {
          return true;
        } else {
          return false;
        }
      } else {
        return false;
      }
    }
    set {
      if (GetDocumentData() is IVsPersistDocData2) {
        (GetDocumentData() as IVsPersistDocData2).SetDocDataReadOnly(value ? 1 : 0);
      }
    }
  }

  public override System.Drawing.Point ClientToScreen(System.Drawing.Point point)
  {
    // The parent window handle is looked up on first use and cached for later calls.
    if (parentHandle == IntPtr.Zero) {
      parentHandle = VsDocumentUtils.GetDocumentParentHwnd(windowFrame);
    }
    UnsafeNativeMethods.ClientToScreen(parentHandle, ref point);
    // The converted point is moved down by one pixel before it is returned.
    point.Y += 1;
    return point;
  }

  public override void Activate()
  {
    base.Activate();
    if (this.windowFrame != null) {
      this.windowFrame.Show();
    }
  }

  public override void Dispose()
  {
    CloseWindowFrame(true);
  }

  public int OnClose(ref uint pgrfSaveOptions)
  {
    // If the editor is not yet disposed, it asks the provider's frame to close with the given save
    // options, then vetoes with E_ABORT unless that close disposed the editor; once disposed,
    // closing is allowed.
    if (!disposed) {
      IVsWindowFrame windowFrame = serviceProvider.GetService(typeof(IVsWindowFrame)) as IVsWindowFrame;
      if (windowFrame != null) {
        windowFrame.CloseFrame(pgrfSaveOptions);
      }

      if (!disposed) {
        return VSConstants.E_ABORT;
      }
    }
    return VSConstants.S_OK;
  }

  public int OnDockableChange(int fDockable, int x, int y, int w, int h)
  {
    return VSConstants.S_OK;
  }

  public int OnMove(int x, int y, int w, int h)
  {
    return VSConstants.S_OK;
  }

  public int OnShow(int fShow)
  {
    return VSConstants.S_OK;
  }

  public int OnSize(int x, int y, int w, int h)
  {
    return VSConstants.S_OK;
  }

  public bool Save(bool force)
  {
    // Returns false when the frame is gone or has no persistable hierarchy item.
    if (this.windowFrame == null) {
      return false;
    }

    IVsPersistHierarchyItem persistHierarchyItem = VsDocumentUtils.GetDocumentHierarchyItem(this.windowFrame, true);
    if (persistHierarchyItem == null) {
      return false;
    }

    bool commited;
    int documentItemId = VsDocumentUtils.GetDocumentItemID(windowFrame, true);
    // GetIUnknownForObject adds a COM reference, which the finally block releases even if SaveItem
    // throws.
    IntPtr docData = System.Runtime.InteropServices.Marshal.GetIUnknownForObject(GetDocumentData());
    int pfCanceled;
    try {
      // force chooses Save As over a plain save; success means SaveItem returned S_OK, and
      // pfCanceled is not consulted.
      commited = persistHierarchyItem.SaveItem(
        (force ? VSSAVEFLAGS.VSSAVE_SaveAs : VSSAVEFLAGS.VSSAVE_Save),
        String.Empty,
        (uint)documentItemId,
        docData,
        out pfCanceled) == VSConstants.S_OK;
    } finally {
      System.Runtime.InteropServices.Marshal.Release(docData);
    }
    if (commited) {
      if (saved != null) {
        saved(this, EventArgs.Empty);
      }
    }
    return commited;
  }

  public event EventHandler Saved
  {
    // Same lock-free compare-and-swap pattern as the pane's close handlers, applied to the Saved
    // and Closed events.
    add {
      EventHandler handler2 = saved;
      EventHandler handler3;
      do {
        handler3 = handler2;
        EventHandler handler4 = (EventHandler)Delegate.Combine(handler3, value);
        handler2 = Interlocked.CompareExchange(ref saved, handler4, handler3);
      } while (handler2 != handler3);
    }
    remove {
      EventHandler handler2 = saved;
      EventHandler handler3;
      do {
        handler3 = handler2;
        EventHandler handler4 = (EventHandler)Delegate.Remove(handler3, value);
        handler2 = Interlocked.CompareExchange(ref saved, handler4, handler3);
      } while (handler2 != handler3);
    }
  }

  public event EventHandler Closed
  {
    add {
      EventHandler handler2 = closed;
      EventHandler handler3;
      do {
        handler3 = handler2;
        EventHandler handler4 = (EventHandler)Delegate.Combine(handler3, value);
        handler2 = Interlocked.CompareExchange(ref closed, handler4, handler3);
      } while (handler2 != handler3);
    }
    remove {
      EventHandler handler2 = closed;
      EventHandler handler3;
      do {
        handler3 = handler2;
        EventHandler handler4 = (EventHandler)Delegate.Remove(handler3, value);
        handler2 = Interlocked.CompareExchange(ref closed, handler4, handler3);
      } while (handler2 != handler3);
    }
  }

  public WarningCollection GetWarnings()
  {
    return warnings;
  }

  /// <summary>
  /// The IVsWindowFrameNotify3 variants, like the others, accept every change.
  /// </summary>
  public int OnDockableChange(int fDockable)
  {
    return VSConstants.S_OK;
  }

  public int OnMove()
  {
    return VSConstants.S_OK;
  }

  public int OnSize()
  {
    return VSConstants.S_OK;
  }
}
