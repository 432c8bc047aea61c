/*
 * Bridges native OLE drag-and-drop callbacks to a Windows Forms IDropTarget owner. Each callback
 * builds a DragEventArgs, passes it to the owner, and writes the effect the owner chose back into
 * the native effect argument. The data object and effect are kept between calls because
 * OleDragOver receives no data object. OleDrop clears both.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Devart.Common;
using IOleDropTarget = Devart.Common.UnsafeNativeMethods.IOleDropTarget;

namespace Devart.FileCompare {
	/// <summary>
	/// The adapter of the drop target
	/// </summary>
	public class DropTargetAdapter : IOleDropTarget {
		private IDataObject dataObject;
		private DragDropEffects dropEffect = DragDropEffects.None;
		private IDropTarget owner;

		/// <summary>
		/// Initializes a new instance of the <see cref="Devart.FileCompare.DropTargetAdapter"/> class.
		/// </summary>
		/// <param name="owner">The owner of adapter</param>
		public DropTargetAdapter(IDropTarget owner) {
			this.owner = owner;
		}

		private DragEventArgs MakeDragEventArgs(object data, int grfKeyState, NativeMethods.POINT pt, int allowedEffects) {

			IDataObject dataObject = null;
			// A null data argument reuses the object cached by an earlier call; OleDragOver always
			// passes null here.
			if (data == null) {
				//same dataObject as last operation
				dataObject = this.dataObject;
			}
			else {
				dataObject = new DataObject(data);
			}

			// The current effect passed in is the one the owner set in the previous callback.
			DragEventArgs e = new DragEventArgs(dataObject, grfKeyState, pt.x, pt.y, (DragDropEffects)allowedEffects,
											 dropEffect);
			// Caching here lets the following OleDragOver calls see the same data.
			this.dataObject = dataObject;

			return e;

		}

		private NativeMethods.POINT ConvertLparamToPoint(long pt) {
			NativeMethods.POINT point = new NativeMethods.POINT();
			// The low 32 bits become x and the high 32 bits become y; for example
			// 0x0000000500000003 gives x 3 and y 5.
			point.x = (int)(pt & 0x00000000ffffffff);
			point.y = (int)((pt & unchecked((long)0xffffffff00000000)) >> 32);

			return point;
		}

		# region IOleDropTarget Members

		int IOleDropTarget.OleDragEnter(object pDataObj, int grfKeyState, long pt, ref int pdwEffect) {
			DragEventArgs dragEvent = MakeDragEventArgs(pDataObj, grfKeyState, ConvertLparamToPoint(pt), pdwEffect);

			owner.OnDragEnter(dragEvent);

			pdwEffect = (int)dragEvent.Effect;
			this.dropEffect = dragEvent.Effect;

			return NativeMethods.S_OK;
		}

		int IOleDropTarget.OleDragLeave() {

			//Arguments don't matter: event being passed is an Empty event

			owner.OnDragLeave(System.EventArgs.Empty);

			return NativeMethods.S_OK;
		}

		int IOleDropTarget.OleDragOver(int grfKeyState, long pt, ref int pdwEffect) {
			DragEventArgs e = MakeDragEventArgs(null, grfKeyState, ConvertLparamToPoint(pt), pdwEffect);
			owner.OnDragOver(e);

			pdwEffect = (int)e.Effect;
			this.dropEffect = e.Effect;


			return NativeMethods.S_OK;
		}

		int IOleDropTarget.OleDrop(object pDataObj, int grfKeyState, long pt, ref int pdwEffect) {
			DragEventArgs drgevent = MakeDragEventArgs(pDataObj, grfKeyState, ConvertLparamToPoint(pt), pdwEffect);

			if (drgevent != null) {
				owner.OnDragDrop(drgevent);
				pdwEffect = (int)drgevent.Effect;
			}
			else {
				pdwEffect = (int)DragDropEffects.None;
			}

			// Resetting here keeps state from this drop out of the next drag.
			this.dropEffect = DragDropEffects.None;
			this.dataObject = null;

			return NativeMethods.S_OK;
		}

		# endregion

	}
}
