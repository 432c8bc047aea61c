using System;
using System.Windows.Forms;
using System.Collections.Generic;
using Devart.IoC;
using Devart.FileCompare;
using Devart.Shell;
using Devart.Shell.Compare;
using System.Collections.Specialized;
using Devart.Shell.TextCompare;
using System.IO;

namespace Devart.CodeCompare.Studio
{
	/// <summary>
	/// Lets registered controls accept files dropped from outside and loads them into the
	/// comparison panes. Drag enter and drag over show Copy only for one to three existing files. A
	/// drop also rejects files that are already open or fail validation, then fills panes starting
	/// at the one under the cursor.
	/// </summary>
	public class StudioDragDropService
	{
		readonly IocServiceProvider serviceProvider;
		/// <summary>
		/// Maps each drop control to its editor; the editor is the key used to find the target unit
		/// on drop.
		/// </summary>
		readonly Dictionary<Control, ITextEditor> targets = new Dictionary<Control, ITextEditor>();

		public StudioDragDropService(IocServiceProvider serviceProvider)
		{
			this.serviceProvider = serviceProvider;
		}

		public void RegisterTarget(Control target, ITextEditor editor)
		{
			// A second registration of the same control is ignored, so its handlers are never
			// attached twice.
			if (!targets.ContainsKey(target))
			{
				targets.Add(target, editor);
				target.AllowDrop = true;

				target.DragEnter += new DragEventHandler(Control_DragEnter);
				target.DragOver += new DragEventHandler(Control_DragOver);
				target.DragDrop += new DragEventHandler(Control_DragDrop);
			}
		}

		public void RevokeTarget(Control target)
		{
			// Unregistered controls are ignored, so revoking twice does nothing.
			if (targets.ContainsKey(target))
			{
				targets.Remove(target);

				target.DragEnter -= new DragEventHandler(Control_DragEnter);
				target.DragOver -= new DragEventHandler(Control_DragOver);
				target.DragDrop -= new DragEventHandler(Control_DragDrop);
			}
		}

		private void Control_DragEnter(Object sender, DragEventArgs e)
		{
			e.Effect = GetDragDropEffect(e.Data);
		}

		private void Control_DragOver(Object sender, DragEventArgs e)
		{
			e.Effect = GetDragDropEffect(e.Data);
		}

		private void Control_DragDrop(Object sender, DragEventArgs e)
		{
			StringCollection files = GetFilenames(e.Data);
			FileCompareControl compareControl = serviceProvider.Resolve<FileCompareControl>();

			// IsValidCount must come first: it rejects null, which CanLoadDroppedFiles would fail
			// on.
			if (IsValidCount(files) && CanLoadDroppedFiles(files))
			{
				// More files than visible panes switches to the left-center-right layout before
				// any file is placed.
				if (files.Count > compareControl.UnitsContainer.VisibleCount)
				{
					new LeftCenterRightViewModeAction(compareControl).Execute();
				}
				// The first file goes to the pane of the control dropped on, and each later file
				// goes to the pane GetNextUnit returns. When that is null, placement wraps to the
				// first visible unit; for example, two files dropped on the last pane fill it and
				// then the first visible pane.
				CompareUnit targetUnit = compareControl.UnitsContainer[targets[((Control)sender)]];
				for (int fileIndex = 0; fileIndex < files.Count; fileIndex++)
				{
					if (targetUnit == null)
					{
						targetUnit = compareControl.UnitsContainer[compareControl.UnitsMapping.FirstVisibleUnitIndex];
						if (targetUnit == null)
						{
							return;
						}
					}

					// A unit that is not a FileCompareUnit still uses up its file, which is then
					// not loaded anywhere.
					FileCompareUnit fileCompareUnit = targetUnit as FileCompareUnit;
					if (fileCompareUnit != null)
					{
						fileCompareUnit.SetFile(files[fileIndex], true);
					}

					targetUnit = compareControl.UnitsMapping.GetNextUnit(targetUnit);
				}
			}
		}

		private StringCollection GetFilenames(IDataObject data)
		{
			DataObject dataObject = data as DataObject;
			if (dataObject != null && dataObject.ContainsFileDropList())
			{
				StringCollection names = dataObject.GetFileDropList();
				foreach (string name in names)
				{
					// One missing path rejects the whole list; File.Exists is false for
					// directories, so dropping a folder gives null.
					if (!File.Exists(name))
					{
						return null;
					}
				}
				return names;
			}

			return null;
		}

		/// <summary>
		/// If any file is already open, one message is shown and nothing loads; otherwise every
		/// file must also pass ValidateFile.
		/// </summary>
		private bool CanLoadDroppedFiles(StringCollection names)
		{
			bool opened = false;
			foreach (string name in names)
			{
				opened = serviceProvider.Resolve<FileCompareControl>().IsFileAlreadyOpened(name);
				if (opened) break;
			}

			if (opened)
			{
				serviceProvider.Resolve<IMessageService>().ShowMessage(CodeCompareSR.MsgFileAlreadyOpened);
				return false;
			}

			foreach (string name in names)
			{
				if (!ComparisonWindows.ValidateFile(name))
				{
					return false;
				}
			}

			return true;
		}

		private bool IsValidCount(StringCollection names)
		{
			return (names != null)
				&& names.Count > 0
				&& names.Count <= 3;
		}

		/// <summary>
		/// Applies the same one-to-three count as IsValidCount but not the open-file and validation
		/// checks, so Copy can show for a drop that loads nothing.
		/// </summary>
		private DragDropEffects GetDragDropEffect(IDataObject data)
		{
			StringCollection files = GetFilenames(data);
			if (files == null ||
				 files.Count == 0 ||
				 files.Count > 3)
			{
				return DragDropEffects.None;
			}
			else
			{
				return DragDropEffects.Copy;
			}
		}
	}
}
