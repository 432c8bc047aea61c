/*
 * Embeds a Visual Studio document editor frame in a WinForms control so it can serve as one side
 * of a comparison. SetParent drives the lifecycle: on first attach OpenDocumentView wraps the
 * frame in an ITextEditorEx adapter and re-parents the frame's window under this control.
 * SetParent then sizes the child window, registers a drag-and-drop target and applies outlining.
 * Painting reaches subscribers of the Render event either straight from the adapter's own Render
 * event or from TextPainted wrapped in a GDI+ renderer. When the adapter reports it has closed, a
 * borrowed frame is handed back to the IDE, and any other frame is closed.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Devart.Common;
using Devart.FileCompare;
using Devart.Shell.TextCompare;
using Devart.Shell.Compare;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Shell.Interop;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Devart.Shell;

namespace Devart.CodeCompare.Vs
{
    /// <summary>
    /// Defines the class which provides a capability to instantiate and display Visual Studio's code compare windows within CodeCompare.
    /// </summary>
    public class VsComparableHost : FixedUserControl, IComparableHost
    {
        #region Constants
        private const int GW_CHILD = 5;
        private const uint SWP_NOACTIVATE = 0x0010;
        private const uint CloseFrameOptions = 0x10100;
        #endregion

        /// <summary>
        /// Supplies the compared item type, which decides whether RegisterDragDropTarget registers
        /// the target for file drops.
        /// </summary>
        private readonly FileCompareUnit _compareUnit;
        /// <summary>
        /// Set to null when re-parenting fails, and from then on the host shows the adapter without
        /// an embedded frame.
        /// </summary>
        private IVsWindowFrame _childWindowFrame;
        private IVsWindowFrame _parentWindowFrame;
        /// <summary>
        /// First child window of this control, found after the frame is re-parented. It is resized
        /// to fill the control.
        /// </summary>
        private IntPtr _hWnd;
        private ITextEditorEx _adapter;
        /// <summary>
        /// True when the editor frame belongs to an already open document, so closing must return
        /// it to the IDE rather than close it.
        /// </summary>
        private bool _isBorrowed;
        /// <summary>
        /// Set on the first successful SetParent; later calls skip opening the view again and skip
        /// reapplying outlining.
        /// </summary>
        private bool _isAttached;
        private DragDropService _dragDropService;
        private IntPtr _dragDropTargetHandle;
        private RenderEventHandler _render;

        public VsComparableHost(IVsWindowFrame childFrame, bool editorBorrowed, 
            FileCompareUnit compareUnit)
        {
            this._childWindowFrame = childFrame;
            _isBorrowed = editorBorrowed;
            this._compareUnit = compareUnit;
        }

        #region Windows event handlers

        /// <summary>
        /// Handles the window resize event.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            // SetParent passes EventArgs.Empty to resize the embedded window without raising the
            // base SizeChanged event.
            if (e != EventArgs.Empty)
                base.OnSizeChanged(e);
            if (_hWnd != IntPtr.Zero)
                UnsafeNativeMethods.SetWindowPos(_hWnd, IntPtr.Zero, 0, 0, Width, Height, SWP_NOACTIVATE);
        }

        #endregion

        #region IComparableHost Members

        /// <summary>
        /// Gets an editor abstraction.
        /// </summary>
        public ITextEditorEx GetEditor()
        {
            return _adapter;
        }

        private bool OpenDocumentView(IServiceProvider svcProvider)
        {
            // Each call wraps the frame anew, so the previous adapter is disposed first.
            if (_adapter != null)
                ((IDisposable)_adapter).Dispose();
            IVsTextEditorFactory factory = (IVsTextEditorFactory)svcProvider.GetService(typeof(IVsTextEditorFactory));
            _adapter = factory.WrapTextEditor(svcProvider, _childWindowFrame);
            if (_adapter == null)
                return false;
            // Adapters that render the diff themselves raise Render directly. Other adapters are
            // painted through TextPainted and a GDI+ renderer.
            if (_adapter is IDiffRendererSupport)
                ((IDiffRendererSupport)_adapter).Render += editor_Render;
            else
                _adapter.TextPainted += OnEditorTextPainted;
            if (_adapter is ICloseNotify)
                ((ICloseNotify)_adapter).Closed += VsEditorAdapter_Closed;

            _parentWindowFrame = svcProvider.GetService(typeof(IVsWindowFrame)) as IVsWindowFrame;

            Dock = DockStyle.Fill;
            if (_childWindowFrame != null)
            {
                // The current parent frame is saved so the frame can be put back if moving its
                // window under this control fails.
                IVsWindowFrame oldParent = VsDocumentUtils.GetDocumentParentFrame(_childWindowFrame);
                if (!VsDocumentUtils.SetDocumentParentFrame(_childWindowFrame, _parentWindowFrame))
                    return false;
                if (!VsDocumentUtils.SetDocumentParentHwnd(_childWindowFrame, Handle))
                {
                    VsDocumentUtils.SetDocumentParentFrame(_childWindowFrame, oldParent);
                    return false;
                }
                // Gives the embedded editor the key bindings registered under Guids.TertiaryGuid.
                VsDocumentUtils.SetDocumentParentKeyBindings(_childWindowFrame, Guids.TertiaryGuid);
            }
            else
                BorderStyle = BorderStyle.FixedSingle;
            return true;
        }

        /// <summary>
        /// Replaces the default parent for the document editor and sets the initial size of the wrappers.
        /// </summary>
        public void SetParent(IServiceProvider svcProvider, Control parentControl)
        {
            // Attaching again to the same parent is a no-op.
            if (Parent == parentControl && _isAttached)
                return;
            if (Parent != null)
                Parent.Controls.Remove(this);
            // If the frame cannot be re-parented, it is dropped and the view is opened a second
            // time without a frame, so an adapter still exists.
            if (!_isAttached && !OpenDocumentView(svcProvider) && _childWindowFrame != null)
            {
                _childWindowFrame = null;
                OpenDocumentView(svcProvider);
            }
            if (_childWindowFrame != null)
            {
                if (parentControl != null && parentControl.Visible)
                    _childWindowFrame.Show();
                // The embedded editor's window is found as the first child of this control's
                // handle, which is valid only after re-parenting.
                _hWnd = UnsafeNativeMethods.GetWindow(Handle, GW_CHILD);
                if (parentControl != null)
                    RegisterDragDropTarget(svcProvider);
            }
            if (!_isAttached)
            {
                _isAttached = true;
                if (_childWindowFrame != null)
                {
                    // Outlining is applied once, on first attach, and only when both the compare
                    // pane and the coordinator service are found.
                    ComparePane comparePane = VsDocumentUtils.GetDocumentView<ComparePane>(_parentWindowFrame);
                    CompareFrameCoordinator coordinator = svcProvider.GetService(typeof(CompareFrameCoordinator)) as CompareFrameCoordinator;
                    if (comparePane != null && coordinator != null)
                        coordinator.ApplyOutlining(comparePane, _childWindowFrame);
                }
            }
            if (parentControl != null)
            {
                parentControl.Controls.Add(this);
                BringToFront();
                // EventArgs.Empty makes OnSizeChanged resize the embedded window to the new
                // parent's size without raising SizeChanged.
                OnSizeChanged(EventArgs.Empty);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Unsubscribes the same event that OpenDocumentView chose for this adapter type.
            if (_adapter is IDiffRendererSupport)
                ((IDiffRendererSupport)_adapter).Render -= editor_Render;
            else if (_adapter != null)
                _adapter.TextPainted -= OnEditorTextPainted;
            if (_adapter is ICloseNotify)
                ((ICloseNotify)_adapter).Closed -= VsEditorAdapter_Closed;
            base.Dispose(disposing);
        }
        #endregion

        #region Method which is invoked when the document editor is closed

        /// <summary>
        /// Occurs when view is closing.
        /// </summary>
        private void VsEditorAdapter_Closed(object sender, EventArgs e)
        {
            if (_childWindowFrame != null)
            {
                if (_dragDropService != null)
                {
                    // The drop target is revoked before the frame is hidden or closed, while its
                    // window handle still refers to the registered target.
                    _dragDropService.RevokeTarget(_dragDropTargetHandle);
                    _dragDropTargetHandle = IntPtr.Zero;
                    _dragDropService = null;
                }

                if (_isBorrowed)
                {
                    // A borrowed frame is hidden, detached from this control's window, given back
                    // its default key bindings and shown again, so the document stays open in the
                    // IDE.
                    _childWindowFrame.Hide();
                    VsDocumentUtils.SetDocumentParentHwnd(_childWindowFrame, IntPtr.Zero, true);
                    VsDocumentUtils.SetDocumentParentKeyBindings(_childWindowFrame, Guid.Empty);
                    _childWindowFrame.Show();
                }
                else
                    _childWindowFrame.CloseFrame(CloseFrameOptions);
            }
        }

        #endregion

        #region Method which is invoked in order to render the document editor

        private void OnEditorTextPainted(object sender, PaintEventArgs e)
        {
            // Wraps the paint Graphics in a GDI+ renderer so subscribers get the same
            // RenderEventArgs as with diff-rendering adapters.
            if (_render != null)
                _render(this, new RenderEventArgs(
                    new GdiPlusEditorRenderer(_adapter, e.Graphics)));
        }

        #endregion

        #region Subclassing of the document editor

        public event RenderEventHandler Render
        {
            // Explicit accessors keep a single combined delegate, and both paint paths raise it
            // with this host as the sender.
            add { _render = (RenderEventHandler)Delegate.Combine(_render, value); }
            remove { _render = (RenderEventHandler)Delegate.Remove(_render, value); }
        }

        private void editor_Render(object sender, RenderEventArgs e)
        {
            if (_render != null)
                _render(this, e);
        }

        /// <summary>
        /// Gets the list of the child windows for the specified window handle.
        /// </summary>
        private List<IntPtr> GetChildWindows(IntPtr hwndParent)
        {
            List<IntPtr> result = new List<IntPtr>();
            // The GCHandle lets the native enumeration carry the managed list through lParam; it
            // is freed in finally even if enumeration throws.
            GCHandle listHandle = GCHandle.Alloc(result);
            try
            {
                UnsafeNativeMethods.EnumChildWindows(hwndParent, EnumWindowCallBack, GCHandle.ToIntPtr(listHandle));
            }
            finally
            {
                if (listHandle.IsAllocated)
                    listHandle.Free();
            }
            return result;
        }

        /// <summary>
        /// Enumerates windows.
        /// </summary>
        private bool EnumWindowCallBack(IntPtr hwnd, IntPtr lParam)
        {
            GCHandle gch = GCHandle.FromIntPtr(lParam);
            List<IntPtr> list = gch.Target as List<IntPtr>;
            if (list == null)
                throw new InvalidCastException(StringResolver.DecodeString(-1947986182));
            // Returning true asks EnumChildWindows to continue, so every descendant window is
            // collected.
            list.Add(hwnd);
            return true;
        }

        /// <summary>
        /// Gets child windows of the HWND of child window frame and registers the drag and drop target.
        /// </summary>
        private void RegisterDragDropTarget(IServiceProvider svcProvider)
        {
            // The first child of the embedded window is the default target. It is replaced only
            // when a descendant's class name contains the searched text.
            _dragDropTargetHandle = UnsafeNativeMethods.GetWindow(_hWnd, GW_CHILD);
            List<IntPtr> windows = GetChildWindows(_dragDropTargetHandle);
            foreach (IntPtr window in windows)
            {
                StringBuilder className = new StringBuilder(100);
                // Class names longer than the 100-character buffer are truncated before the match.
                UnsafeNativeMethods.GetClassName(window, className, 100);
                if (className.ToString().Contains(StringResolver.DecodeString(-1947986638)))
                {
                    _dragDropTargetHandle = window;
                    break;
                }
            }
            if (_dragDropTargetHandle != IntPtr.Zero)
            {
                _dragDropService =
                    svcProvider.GetService(typeof(DragDropService)) as DragDropService;
                _dragDropService.RegisterTarget(_dragDropTargetHandle,
                    svcProvider.GetService(typeof(FileCompareControl)) as FileCompareControl,
                    _adapter, _compareUnit.ComparedFile.Type != ComparedItemType.Folder
                    && _compareUnit.ComparedFile.Type != ComparedItemType.Unknown);
            }
        }

        #endregion
    }
}
