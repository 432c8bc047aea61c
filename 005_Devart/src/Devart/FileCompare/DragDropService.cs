using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Devart.Common;
using Devart.Shell;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;

namespace Devart.FileCompare {
	/// <summary>
	/// Service for handling the drag and dropping functionality of two and three files in comparison control
	/// </summary>
	public class DragDropService {
		private readonly Dictionary<IntPtr, System.Windows.Forms.IDropTarget> targets = new Dictionary<IntPtr, System.Windows.Forms.IDropTarget>();

		/// <summary>
		/// Initializes a new instance of the <see cref="Devart.FileCompare.DragDropService"/> class.
		/// </summary>
		public DragDropService() {

		}

		/// <summary>
		/// Registers the drop target
		/// </summary>
		/// <param name="hWnd">The handle of window</param>
		/// <param name="compControl">The <see cref="Devart.FileCompare.FileCompareControl"/> instance</param>
		/// <param name="editor">The text editor that receives the dropped files</param>
		/// <param name="isDragDenied"><see langword="true"/>, if dragging is not allowed; otherwise, <see langword="false"/></param>
		public void RegisterTarget(IntPtr hWnd, FileCompareControl compControl, ITextEditor editor, bool isDragDenied) {
			// A zero handle or a window already registered is ignored, so each window holds at
			// most one drop target.
			if (!targets.ContainsKey(hWnd) && hWnd != IntPtr.Zero) {
				System.Windows.Forms.IDropTarget dropTarget = CreateDropTarget(compControl, editor, isDragDenied);
				targets.Add(hWnd, dropTarget);
				RegisterTargetInternal(hWnd, dropTarget);
			}
		}

		/// <summary>
		/// Revokes the drop target
		/// </summary>
		/// <param name="hWnd">The handle of window</param>
		public void RevokeTarget(IntPtr hWnd) {
			if (targets.ContainsKey(hWnd)) {				
				// The entry is dropped first, so the window is no longer tracked even if revoking
				// it throws.
				targets.Remove(hWnd);
				RevokeTargetInternal(hWnd);
			}
		}

		/// <summary>
		/// Called to register the target
		/// </summary>
		/// <param name="hWnd">The handle of window</param>
		/// <param name="target">Drop target</param>
		protected virtual void RegisterTargetInternal(IntPtr hWnd, System.Windows.Forms.IDropTarget target) {
			int hres = UnsafeNativeMethods.RegisterDragDrop(hWnd, new DropTargetAdapter(target));
			// DRAGDROP_E_ALREADYREGISTERED
			if (hres == unchecked((int)0x80040101)) {
				RevokeTargetInternal(hWnd);
				UnsafeNativeMethods.RegisterDragDrop(hWnd, new DropTargetAdapter(target));
			}
		}

		/// <summary>
		/// Called to revoke target
		/// </summary>
		/// <param name="hWnd">The handle of window</param>
		protected virtual void RevokeTargetInternal(IntPtr hWnd) {
			UnsafeNativeMethods.RevokeDragDrop(hWnd);
		}

		/// <summary>
		/// When implemented in a derived class, creates the <see cref="System.Windows.Forms.IDropTarget"/> instance
		/// </summary>
		/// <param name="compControl">The <see cref="Devart.FileCompare.FileCompareControl"/> instance</param>
		/// <param name="editor">The text editor that receives the dropped files</param>
		/// <param name="isDragDenied"><see langword="true"/>, if dragging is not allowed; otherwise, <see langword="false"/></param>
		/// <returns>The <see cref="System.Windows.Forms.IDropTarget"/> instance</returns>
		protected virtual System.Windows.Forms.IDropTarget CreateDropTarget(FileCompareControl compControl, ITextEditor editor, bool isDragDenied) {
			return new DropTarget(compControl, editor, isDragDenied);
		}

		/// <summary>
		/// Represents the drop target implementation
		/// </summary>
		protected class DropTarget : System.Windows.Forms.IDropTarget {
			private readonly FileCompareControl compareControl;
			private readonly ITextEditor editor;
			private readonly bool isDragDenied = false;

			/// <summary>
			/// Initializes a new instance of the <see cref="Devart.FileCompare.DragDropService.DropTarget"/> class.
			/// </summary>
			/// <param name="compareControl">The compare control</param>
			/// <param name="editor">The text editor that receives the dropped files</param>
			/// <param name="isDragDenied">Indicates whether the drag denied</param>
			public DropTarget(FileCompareControl compareControl, ITextEditor editor, bool isDragDenied) {
				this.compareControl = compareControl;
				this.editor = editor;
				this.isDragDenied = isDragDenied;
			}

			/// <summary>
			/// Gets the <see cref="Devart.FileCompare.FileCompareControl"/> instance
			/// </summary>
			protected FileCompareControl CompareControl {
				get { return compareControl; }
			}

			/// <summary>
			/// Returns the <see cref="System.Collections.Specialized.StringCollection"/> collection of files
			/// </summary>
			/// <param name="data">The <see cref="System.Windows.Forms.IDataObject"/> instance</param>
			/// <returns>The <see cref="System.Collections.Specialized.StringCollection"/> collection of file names</returns>
			protected virtual StringCollection GetFileList(System.Windows.Forms.IDataObject data) {
				if (!isDragDenied) {
					System.Windows.Forms.DataObject dataObject = data as System.Windows.Forms.DataObject;
					if (dataObject != null && dataObject.ContainsFileDropList()) {
						StringCollection files = dataObject.GetFileDropList();
						foreach (string file in files) {
							// A single missing file rejects the whole drop, which also turns away
							// folders, since File.Exists returns false for a directory.
							if (!System.IO.File.Exists(file))
								return null;
						}
						return files;
					}
				}
				return null;
			}

			/// <summary>
			/// Determines whether the specified file name exists in the collection of comparison files.
			/// </summary>
			/// <param name="fileList">The collection of file names</param>
			/// <returns><see langword="true"/>, if the specified file name does not exist; otherwise, <see langword="false"/></returns>
			protected virtual bool ValidateFileList(StringCollection fileList) {
				// Drops that reach a disposed control are ignored.
				if (compareControl.IsDisposed)
					return false;
				foreach (string file in fileList) {
					if (compareControl.IsFileAlreadyOpened(file)) {
						compareControl.GetService<IMessageService>().ShowMessage(Resources.Strings.FileAlreadyCompared, System.Windows.Forms.MessageBoxIcon.Error);
						return false;
					}
				}
				return true;
			}

			/// <summary>
			/// Accepts one to three files, one for each visible unit at most.
			/// </summary>
			private bool IsValidFilesList(StringCollection fileList) {
				if (fileList == null)
					return false;
				if (fileList.Count == 0)
					return false;
				if (fileList.Count > 3)
					return false;
				return true;
			}

			/// <summary>
			/// Called to handle the <see cref="System.Windows.Forms.DragEventArgs.DragDrop"/> event
			/// </summary>
			/// <param name="e">The <see cref="System.Windows.Forms.DragEventArgs"/> instance</param>
			public void OnDragDrop(System.Windows.Forms.DragEventArgs e) {
				StringCollection fileList = GetFileList(e.Data);
				if(IsValidFilesList(fileList) && ValidateFileList(fileList)) {
					// When more files are dropped than units are visible, the layout switches to
					// three panes so every file gets a unit.
					if(fileList.Count > compareControl.UnitsContainer.VisibleCount)
						new LeftCenterRightViewModeAction(compareControl).Execute();
				
					MemoryTrackService memoryTrackService = compareControl.GetService<MemoryTrackService>();
					// Memory tracking is started just for the file loads and always stopped in
					// finally, even when a load throws.
					if(memoryTrackService != null)
						memoryTrackService.BeginTrackMemory();
					try {
						CompareUnit currentUnit = compareControl.UnitsContainer[editor];
						for(int i = 0; i < fileList.Count; i++) {
							// Files fill units starting from the unit under the drop; when the
							// units run out, filling wraps to the first visible unit.
							if(currentUnit == null) {
								currentUnit = compareControl.UnitsContainer[compareControl.UnitsMapping.FirstVisibleUnitIndex];
								if(currentUnit == null)
									break;
							}
							// Units that are not FileCompareUnit receive no file, but they still
							// use up one of the dropped files.
							if(currentUnit is FileCompareUnit)
								(currentUnit as FileCompareUnit).SetFile(fileList[i], true);
							currentUnit = compareControl.UnitsMapping.GetNextUnit(currentUnit);
						}
					} finally {
						if(memoryTrackService != null)
							memoryTrackService.EndTrackMemory();
					}
				}
			}

			/// <summary>
			/// Called to handle the <see cref="System.Windows.Forms.DragEventArgs.DragEnter"/> event
			/// </summary>
			/// <param name="e">The <see cref="System.Windows.Forms.DragEventArgs"/> instance</param>
			public void OnDragEnter(System.Windows.Forms.DragEventArgs e) {
				// A drop is refused unless the file list is valid; whether a file is already open
				// is checked only at drop time.
				e.Effect = System.Windows.Forms.DragDropEffects.None;
				if(!IsValidFilesList(GetFileList(e.Data)))
					return;
				e.Effect = System.Windows.Forms.DragDropEffects.Copy;
				return;
			}

			/// <summary>
			/// Called to handle the <see cref="System.Windows.Forms.DragEventArgs.DragLeave"/> event
			/// </summary>
			/// <param name="e">The <see cref="System.Windows.Forms.DragEventArgs"/> instance</param>
			public void OnDragLeave(EventArgs e) {

			}

			/// <summary>
			/// Called to handle the <see cref="System.Windows.Forms.DragEventArgs.DragOver"/> event
			/// </summary>
			/// <param name="e">The <see cref="System.Windows.Forms.DragEventArgs"/> instance</param>
			public void OnDragOver(System.Windows.Forms.DragEventArgs e) {

			}
		}
	}
}
