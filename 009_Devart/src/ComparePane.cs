/*
 * Hosts a file comparison control as a Visual Studio document pane and connects the shell's
 * callbacks to it. SetSite registers the frame, the pane and shell-specific services in the pane's
 * IoC provider. The control is built lazily on the first FRAMESHOW_WinShown in OnShow, from
 * compare arguments stored under the frame's document moniker. After that, Exec and QueryStatus
 * route commands to the control's CommandDispatcher, dirty and save calls go to the units'
 * editors, and ClosePane unhooks and disposes the control. Many members check _control for null
 * because shell calls can arrive before initialization or after close.
 */
using System;
using System.Windows.Forms;
using Devart.IoC;
using Devart.CodeCompare;
using Devart.CodeCompare.Vs;
using Devart.FileCompare;
using Devart.Shell.TextCompare;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System.Collections.Generic;
using IOleCommandTarget = Microsoft.VisualStudio.OLE.Interop.IOleCommandTarget;
using OLECMDTEXT = Microsoft.VisualStudio.OLE.Interop.OLECMDTEXT;
using Microsoft.VisualStudio.Text.UI.Wpf;
using Tasks = System.Threading.Tasks;
using Devart.Common;
using Devart.Shell.Compare;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;

internal sealed class ComparePane : CompareDocumentPane, IStructureNavigateProvider, IOleCommandTarget, IVsWindowFrameNotify3, IPersistFileFormat
{
	private const int WM_SETFOCUS = 0x0007;

	private const int OLECMDERR_E_NOTSUPPORTED = unchecked((int)0x80040100);
	private const int OLECMDERR_E_CANCELED = unchecked((int)0x80040103);

	private const uint CmdIdCloseDocument = 223;
	private const uint CmdIdSaveProjectItemAs = 226;
	private const uint CmdIdSaveProjectItem = 331;

	private const uint CloseFrameOptions = 0x10400;

	private const int VSFPROPID_UserContext = -3010;

	private const int FRAMESHOW_WinHidden = 0;
	private const int FRAMESHOW_WinShown = 1;
	private const int FRAMESHOW_TabActivated = 2;
	private const int FRAMESHOW_TabDeactivated = 3;
	private const int FRAMESHOW_WinRestored = 4;
	private const int FRAMESHOW_WinMinimized = 5;
	private const int FRAMESHOW_WinClosed = 7;
	private const int FRAMESHOW_AutoHideSlideBegin = 9;
	private const int FRAMESHOW_WinActivated = 12;

	/// <summary>
	/// Resolved at construction. SetSite registers it, wrapped in a DispatcherAdapter, under
	/// CommandDispatcher.
	/// </summary>
	private readonly CommandDispatcher _commandTarget;
	private FileCompareControl _control;
	/// <summary>
	/// Set by PerformControlInitialize so the control is built only once, on the first shown
	/// notification.
	/// </summary>
	private bool _initialized;
	/// <summary>
	/// Holds Environment.TickCount from the previous WM_SETFOCUS; WndProc compares it with the last
	/// input time.
	/// </summary>
	private int _lastTick;
	private EventHandler _localOptionsChanged;
	private EventHandler _structureNavigatorCreatedDispatcher;
	private EventHandler _structureNavigatorClosedDispatcher;

	public ComparePane(IocServiceProvider serviceProvider)
		: base(serviceProvider)
	{
		_commandTarget = serviceProvider.GetService(typeof(CommandDispatcher)) as CommandDispatcher;
	}

	/// <summary>
	/// Lock-free subscribe. Delegate.Combine builds a new list, and CompareExchange installs it
	/// only if the field still holds the list that was read. Otherwise the loop retries with the
	/// current value, so concurrent add and remove calls are not lost. The event accessors below
	/// use the same loop.
	/// </summary>
	internal void AddOptionsChangedHandler(EventHandler value)
	{
		EventHandler localOptionsChanged = _localOptionsChanged, oldValues;
		do
		{
			oldValues = localOptionsChanged;
			var newValues = (EventHandler)Delegate.Combine(oldValues, value);
			localOptionsChanged = System.Threading.Interlocked.CompareExchange(ref _localOptionsChanged, newValues, oldValues);
		} while (localOptionsChanged != oldValues);
	}

	/// <summary>
	/// Same compare-and-swap loop with Delegate.Remove; removing a handler that is not subscribed
	/// leaves the list unchanged.
	/// </summary>
	internal void RemoveOptionsChangedHandler(EventHandler value)
	{
		EventHandler localOptionsChanged = _localOptionsChanged, oldValues;
		do
		{
			oldValues = localOptionsChanged;
			var newValues = (EventHandler)Delegate.Remove(oldValues, value);
			localOptionsChanged = System.Threading.Interlocked.CompareExchange(ref _localOptionsChanged, newValues, oldValues);
		} while (localOptionsChanged != oldValues);
	}

	/// <summary>
	/// Returns files from FileCompareUnit units only, in container order. The array is empty before
	/// initialization or after close.
	/// </summary>
	public string[] GetComparedFiles()
	{
		List<string> files = new List<string>();
		if (_control != null)
		{
			foreach (CompareUnit unit in _control.UnitsContainer)
			{
				if (unit is FileCompareUnit)
					files.Add(((FileCompareUnit)unit).ComparedFile.File);
			}
		}
		return files.ToArray();
	}

	public override string GetCaption()
	{
		if (_control != null)
			return _control.DocumentName;
		else
			return string.Empty;
	}

	protected override string GetStatusText()
	{
		if (_control != null)
			return _control.Status;
		else
			return base.GetStatusText();
	}

	protected override bool IsAnimationEnable()
	{
		if (_control != null)
			return _control.InProgress;
		else
			return base.IsAnimationEnable();
	}

	/// <summary>
	/// Forces every visible editor to redraw. Skipped once the control is disposed, since its units
	/// may no longer be usable.
	/// </summary>
	protected override void OnStatusChanged()
	{
		if (_control != null && !_control.IsDisposed)
		{
			foreach (CompareUnit unit in _control.UnitsContainer.VisibleUnits)
			{
				if (unit.Editor != null)
					unit.Editor.Redraw(true);
			}
		}
	}

	public void ActivateCompare()
	{
		_control.Activate();
	}

	/// <summary>
	/// Forwards a frame-show notification only to editors hosted in the given frame; other units
	/// are left alone.
	/// </summary>
	internal void UpdateEditorsForFrame(IVsWindowFrame frame, Guid action, int menuIndex)
	{
		if (_control != null && !_control.IsDisposed)
		{
			foreach (CompareUnit unit in _control.UnitsContainer)
			{
				VsEditorAdapter editor = unit.Editor as VsEditorAdapter;
				if (editor != null && editor.DocFrame == frame)
					editor.NotifyFrameShow(action, menuIndex);
			}
		}
	}

	/// <summary>
	/// Collects the document frame of each VsEditorAdapter that has one. The list is empty when
	/// there is no control or it is disposed.
	/// </summary>
	internal List<IVsWindowFrame> GetDocumentFrames()
	{
		List<IVsWindowFrame> frames = new List<IVsWindowFrame>();
		if (_control != null && !_control.IsDisposed)
		{
			foreach (CompareUnit unit in _control.UnitsContainer)
			{
				if (unit.Editor is VsEditorAdapter && ((VsEditorAdapter)unit.Editor).DocFrame != null)
					frames.Add(((VsEditorAdapter)unit.Editor).DocFrame);
			}
		}
		return frames;
	}

	internal FileCompareOptions GetCompareOptions()
	{
		if (_control != null)
			return _control.Options as FileCompareOptions;
		else
			return null;
	}

	/// <summary>
	/// Fills in RepositoryFilePath and Revision when they are empty, choosing a parser by comparing
	/// action with two resolved strings; any other action leaves them empty. A path that is set,
	/// whether found here or already present, is passed to
	/// ReviewAssistantService.AssociateRepositoryFile.
	/// </summary>
	private void ProcessAssociatedData(string action, ComparedFile file)
	{
		if (string.IsNullOrEmpty(file.RepositoryFilePath))
		{
			string path = string.Empty;
			string version = string.Empty;

			if (action == StringResolver.DecodeString(-1947990142))
				GetRepoFilePathFromTempFile(file.File, out path, out version);
			else if (action == StringResolver.DecodeString(-1947990125))
				GetRepoFilePathFromDiffPaneTitle(file.Title, out path, out version);

			// Revision is written only together with a non-empty path, so a failed parse leaves
			// the file unchanged.
			if (!string.IsNullOrEmpty(path))
			{
				file.RepositoryFilePath = path;
				file.Revision = version;
			}
		}

		if (!string.IsNullOrEmpty(file.RepositoryFilePath))
			ReviewAssistantService.AssociateRepositoryFile(action, file.File, file.RepositoryFilePath, file.Revision);
	}

	/// <summary>
	/// Parses a temp file path relative to the temp directory. Example: with temp root C:\T\ and
	/// file C:\T\x\a.cs.7.12\b.cs, the remainder splits into x, a.cs.7.12 and b.cs. The last dot
	/// part, 12, becomes version, and the last two dot parts are dropped, leaving a.cs. The first
	/// segment x is dropped, and path becomes the resolved string + a.cs + the resolved string +
	/// b.cs.
	/// </summary>
	private void GetRepoFilePathFromTempFile(string tempFilePath, out string path, out string version)
	{
		path = string.Empty;
		version = string.Empty;

		if (tempFilePath != null)
		{
			string tempFilesDir = System.IO.Path.GetTempPath();
			// The temp root must match at the start, ignoring case, and leave at least one
			// character after it.
			if (tempFilePath.IndexOf(tempFilesDir, StringComparison.OrdinalIgnoreCase) == 0
				&& tempFilePath.Length > tempFilesDir.Length)
			{
				int index = tempFilesDir.Length;
				int count = tempFilePath.Length - tempFilesDir.Length;
				// Skips a separating backslash when the temp root has no trailing one.
				if (tempFilePath[index] == '\\')
				{
					index++;
					count--;
				}
				string tempRepoFilePath = tempFilePath.Substring(index, count);
				string[] dirPaths = tempRepoFilePath.Split('\\');
				// Needs at least three path segments and at least three dot parts in the second
				// segment; otherwise both outputs stay empty.
				if (dirPaths.Length > 2)
				{
					string resourcePath2 = dirPaths[1];
					string[] parts = resourcePath2.Split('.');
					if (parts.Length > 2)
					{
						version = parts[parts.Length - 1];
						dirPaths[1] = string.Join(".", parts, 0, parts.Length - 2);

						path = StringResolver.DecodeString(-1947990043) + string.Join(StringResolver.DecodeString(-1947990043), dirPaths, 1, dirPaths.Length - 1);
					}
				}
			}
		}
	}

	/// <summary>
	/// Extracts path and version from a title such as x $/a.cs;v12. The path runs from the first $
	/// up to the next semicolon ($/a.cs). The one character after the semicolon is skipped, and the
	/// run of digits after it (12) becomes the version.
	/// </summary>
	private void GetRepoFilePathFromDiffPaneTitle(string fileTitle, out string path, out string version)
	{
		path = string.Empty;
		version = string.Empty;

		if (fileTitle != null)
		{
			int vsssRecordStartIndex = fileTitle.IndexOf('$');
			if (vsssRecordStartIndex >= 0)
			{
				int vsssFilePathDelimiterIndex = fileTitle.IndexOf(";", vsssRecordStartIndex);
				// The semicolon needs at least two characters after it: the skipped one and a
				// first digit.
				if (vsssFilePathDelimiterIndex >= 0
					&& vsssFilePathDelimiterIndex < fileTitle.Length - 2)
				{
					int vsssVersionEndIndex = vsssFilePathDelimiterIndex + 1;
					while (vsssVersionEndIndex < fileTitle.Length - 1
						&& Char.IsDigit(fileTitle[vsssVersionEndIndex + 1]))
						vsssVersionEndIndex++;

					// If no digit follows the skipped character, both outputs stay empty.
					if (vsssVersionEndIndex > vsssFilePathDelimiterIndex + 1)
					{
						version = fileTitle.Substring(vsssFilePathDelimiterIndex + 2, vsssVersionEndIndex - vsssFilePathDelimiterIndex - 1);
						path = fileTitle.Substring(vsssRecordStartIndex, vsssFilePathDelimiterIndex - vsssRecordStartIndex);
					}
				}
			}
		}
	}

	/// <summary>
	/// Runs once, from OnShow. The compare arguments are read from ComparedArgsMap under the
	/// frame's moniker and then removed, so the entry is consumed. Each compared file gets
	/// repository data before the control is built from the arguments.
	/// </summary>
	private void PerformControlInitialize()
	{
		_initialized = true;
		IActionService actionService;

		var frame = GetServiceProvider().Resolve<IVsWindowFrame>();
		var fileNamePath = VsDocumentUtils.GetDocumentMoniker(frame);
		var cArgs = ComparedArgsMap.Instance[fileNamePath];
		ComparedArgsMap.Instance.Remove(fileNamePath);
		foreach (ComparedFile file in cArgs.ToArray())
			ProcessAssociatedData(cArgs.SourceControl, file);

		FileCompareControl control = new FileCompareControl(GetServiceProvider(), cArgs, new BrowseControl.Parameters(true))
		{
			IsVs = true,
			Dock = DockStyle.Fill
		};
		control.RequestUpdateUI += OnControlRequestUpdateUI;
		control.DocumentNameChanged += OnControlDocumentNameChanged;
		control.StatusChanged += OnControlStatusChanged;

		actionService = control.ActionService;

		// Replaces the base BrowseAction with VsBrowseAction unless VsBrowseAction is already
		// registered.
		if (!actionService.HasAction<VsBrowseAction>())
		{
			actionService.UnregisterAction(typeof(BrowseAction));
			actionService.RegisterAction(typeof(BrowseAction), typeof(VsBrowseAction));
		}

		actionService.RegisterAction(typeof(VsChooseExtensionAction), typeof(VsChooseExtensionAction));
		actionService.RegisterAction<VsChooseCSExtensionAction>();
		actionService.RegisterAction<VsChooseCppExtensionAction>();
		actionService.RegisterAction<VsChooseHTMLExtensionAction>();
		actionService.RegisterAction<VsChooseTextExtensionAction>();
		actionService.RegisterAction<VsChooseVBExtensionAction>();
		actionService.RegisterAction<VsChooseXMLExtensionAction>();
		actionService.RegisterAction<VsChooseAssemblerExtensionAction>();
		actionService.RegisterAction<VsChoosePascalExtensionAction>();
		actionService.RegisterAction<VsChoosePHPExtensionAction>();
		actionService.RegisterAction<VsChoosePythonExtensionAction>();
		actionService.RegisterAction<VsChooseSQLExtensionAction>();

		Controls.Add(control);

		DisposeBackPanel();

		PromotionTooltips.ShowTooltip(this);

		// _control is assigned before StructureNavigatorCreated fires, so handlers that call
		// GetStructureNavigator get the new control's navigator.
		_control = control;
		_control.LocalOptionsChanged += OnControlLocalOptionsChanged;

		if (_structureNavigatorCreatedDispatcher != null)
			_structureNavigatorCreatedDispatcher(this, EventArgs.Empty);
	}

	private void OnControlLocalOptionsChanged(object sender, EventArgs e)
	{
		if (_localOptionsChanged != null)
			_localOptionsChanged(this, EventArgs.Empty);
	}

	/// <summary>
	/// Refreshes status info only when the current frame is this pane's frame or one of its
	/// editors' document frames.
	/// </summary>
	private void OnControlStatusChanged(object sender, EventArgs e)
	{
		IVsWindowFrame windowFrame = GetServiceProvider().Resolve<SelectionMonitor>().GetCurrentFrame();
		if (windowFrame == GetServiceProvider().Resolve<IVsWindowFrame>() || this.GetDocumentFrames().Exists(delegate (IVsWindowFrame frame) { return frame == windowFrame; }))
		{
			SetInfo();
		}
	}

	public override bool AllowDrop
	{
		get { return true; }
	}

	/// <summary>
	/// Drops are refused at DragEnter even though AllowDrop returns true.
	/// </summary>
	protected override void OnDragEnter(DragEventArgs e)
	{
		e.Effect = DragDropEffects.None;
	}

	/// <summary>
	/// WM_SETFOCUS is handled entirely here and never reaches base.WndProc.
	/// </summary>
	protected override void WndProc(ref Message m)
	{
		if (m.Msg == WM_SETFOCUS)
		{
			var activationTime = new NativeMethods.LASTINPUTINFO();
			UnsafeNativeMethods.GetLastInputInfo(ref activationTime);

			// Acts only if user input happened after the previous focus message. The signed
			// subtraction keeps the comparison valid across tick counter wraparound.
			if ((int)activationTime.dwTime - _lastTick > 0)
			{
				if (_control != null)
				{
					var adapter = (_control.ActiveUnit != null) ?
						_control.ActiveUnit.Editor as VsEditorAdapter : null;
					if (adapter != null && adapter.DocFrame != null)
					{
						// Shows the active editor's document frame, then posts the WPF focus call
						// with BeginInvoke. The posted lambda rechecks _control because the pane
						// can close before it runs.
						adapter.DocFrame.Show();
						_control.BeginInvoke(new Action(() =>
						{
							if (_control != null && _control.ActiveUnit != null)
							{
								var wpfEditorAdapter = _control.ActiveUnit.Editor as VsWpfEditorAdapter;
								if (wpfEditorAdapter != null && wpfEditorAdapter.WpfTextView != null)
								{
									var visualElement = wpfEditorAdapter.WpfTextView.VisualElement;
									if (visualElement != null && !visualElement.IsFocused)
										wpfEditorAdapter.WpfTextView.VisualElement.Focus();
								}
							}
						}));
					}
				}
			}
			// Updated on every WM_SETFOCUS, whether or not a frame was shown.
			_lastTick = Environment.TickCount;
		}
		else
			base.WndProc(ref m);
	}

	private void OnControlRequestUpdateUI(object sender, EventArgs e)
	{
		// Asks the shell to refresh command state only when VsDocumentUtils accepts the active
		// document's frame.
		if (VsDocumentUtils.IsCodeCompareOrChildFrame(VsDocumentUtils.FrameOfActiveDocument))
		{
			IVsUIShell uiShell = GetServiceProvider().GetService(typeof(SVsUIShell)) as IVsUIShell;
			if (uiShell != null)
				uiShell.UpdateCommandUI(0);
		}
	}

	private void OnControlDocumentNameChanged(object sender, EventArgs e)
	{
		// Puts the caption into a resolved format string and sets the result as the frame's
		// hierarchy caption.
		var title = string.Format(StringResolver.DecodeString(-1947986486), GetCaption());
		IVsWindowFrame frame = GetServiceProvider().Resolve<IVsWindowFrame>();
		VsDocumentUtils.SetUIHierarchyCaption(frame, title, true);
	}

	/// <summary>
	/// Unsubscribes all four control events before disposing the control, so no handler runs
	/// against a disposed control. It then deletes the file named by the frame's document moniker,
	/// raises StructureNavigatorClosed and closes the base pane. Any exception is reported and
	/// returned as E_FAIL.
	/// </summary>
	public override int ClosePane()
	{
		try
		{
			if (_control != null)
			{
				_control.RequestUpdateUI -= OnControlRequestUpdateUI;
				_control.DocumentNameChanged -= OnControlDocumentNameChanged;
				_control.StatusChanged -= OnControlStatusChanged;
				_control.LocalOptionsChanged -= OnControlLocalOptionsChanged;
				_control.Dispose();
				_control = null;
			}
			IVsWindowFrame frame = GetServiceProvider().GetService(typeof(IVsWindowFrame)) as IVsWindowFrame;
			if (frame != null)
			{
				var movingWindowFrame = VsDocumentUtils.GetDocumentMoniker(frame);
				System.IO.File.Delete(movingWindowFrame);
			}
			if (_structureNavigatorClosedDispatcher != null)
				_structureNavigatorClosedDispatcher(this, EventArgs.Empty);
			base.ClosePane();
		}
		catch (Exception ex)
		{
			VsOperationFailedProvider.HandleException(ex);
			return VSConstants.E_FAIL;
		}
		return VSConstants.S_OK;
	}

	/// <summary>
	/// Adds an F1 lookup attribute to the frame's user context and pushes that context to selection
	/// tracking. It then registers the frame, this pane and the shell-specific services that later
	/// code resolves from GetServiceProvider. A null frame or a failed property call throws and is
	/// reported as E_FAIL.
	/// </summary>
	public override int SetSite(Microsoft.VisualStudio.OLE.Interop.IServiceProvider psp)
	{
		int hr;
		try
		{
			var serviceProvider = new ServiceProvider(psp);
			IVsWindowFrame frame = serviceProvider.GetService(typeof(IVsWindowFrame)) as IVsWindowFrame;

			IVsUserContext context;
			Object context_Unknown;
			ErrorHandler.ThrowOnFailure(frame.GetProperty(VSFPROPID_UserContext, out context_Unknown));
			context = (IVsUserContext)context_Unknown;
			ErrorHandler.ThrowOnFailure(context.AddAttribute(VSUSERCONTEXTATTRIBUTEUSAGE.VSUC_Usage_LookupF1, StringResolver.DecodeString(-1947990026), StringResolver.DecodeString(-1947986882)));

			var trackSelection = serviceProvider.GetService(typeof(SVsTrackSelectionEx)) as IVsTrackSelectionEx;
			trackSelection.OnElementValueChange((uint)VSConstants.VSSELELEMID.SEID_UserContext, 0, context);

			VsDocumentUtils.SetDocumentViewHelper(frame, this, true);

			GetServiceProvider().Add(typeof(IVsWindowFrame), frame);
			GetServiceProvider().Add(typeof(ComparePane), this);
			GetServiceProvider().Add(typeof(DragDropService), typeof(VsDragDropService));
			GetServiceProvider().Add(typeof(ILanguageObtainService), typeof(VsLanguageObtainService));
			GetServiceProvider().Add(typeof(CommandDispatcher), new DispatcherAdapter(_commandTarget));
			GetServiceProvider().Add(typeof(IShortcutProvider), typeof(CommandShortcutProvider));
			hr = VSConstants.S_OK;
		}
		catch (Exception ex)
		{
			VsOperationFailedProvider.HandleException(ex);
			hr = VSConstants.E_FAIL;
		}
		return hr;
	}

	/// <summary>
	/// Save, Save As and Close from the standard command set are handled before generic dispatch;
	/// Save As is signalled by passing true to Save. Other commands, and saves whose active editor
	/// is not an ISavableEditor, go to the control's dispatcher. Exceptions become
	/// OLECMDERR_E_CANCELED.
	/// </summary>
	public int Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
	{
		try
		{
			if (pguidCmdGroup == VsMenus.guidStandardCommandSet97)
			{
				switch (nCmdID)
				{
					case CmdIdSaveProjectItemAs:
					case CmdIdSaveProjectItem:
						if (_control.ActiveUnit.Editor is ISavableEditor)
						{
							((ISavableEditor)_control.ActiveUnit.Editor).Save(nCmdID == CmdIdSaveProjectItemAs);
							return VSConstants.S_OK;
						}
						break;

					case CmdIdCloseDocument:
						var windowFrame = GetServiceProvider().GetService(typeof(IVsWindowFrame)) as IVsWindowFrame;
						if (windowFrame != null)
							windowFrame.CloseFrame(CloseFrameOptions);
						// Close reports S_OK even when no frame is found.
						return VSConstants.S_OK;
				}
			}
			if (_control != null)
			{
				CommandDispatcher commandTarget = _control.GetService<CommandDispatcher>();
				if (commandTarget != null)
					return commandTarget.ExecuteCommand(_control.GetService(typeof(IActionService)) as IActionService, ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut);
			}
		}
		catch (Exception ex)
		{
			VsOperationFailedProvider.HandleException(ex);
			return OLECMDERR_E_CANCELED;
		}
		return OLECMDERR_E_NOTSUPPORTED;
	}

	/// <summary>
	/// Has no special cases. Without a control or a dispatcher, the command is reported
	/// unsupported.
	/// </summary>
	public int QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText)
	{
		try
		{
			if (_control != null)
			{
				CommandDispatcher commandTarget = _control.GetService<CommandDispatcher>();
				if (commandTarget != null)
					return commandTarget.QueryCommandStatus(_control.GetService(typeof(IActionService)) as IActionService, ref pguidCmdGroup, cCmds, prgCmds, pCmdText);
			}
		}
		catch (Exception ex)
		{
			VsOperationFailedProvider.HandleException(ex);
			return OLECMDERR_E_CANCELED;
		}
		return OLECMDERR_E_NOTSUPPORTED;
	}

	/// <summary>
	/// Reports clean when there is no control.
	/// </summary>
	public override int IsDocDataDirty(out int pfDirty)
	{
		pfDirty = 0;
		try
		{
			if (_control != null)
				pfDirty = _control.IsModified ? 1 : 0;
		}
		catch (Exception ex)
		{
			VsOperationFailedProvider.HandleException(ex);
			return VSConstants.E_FAIL;
		}
		return VSConstants.S_OK;
	}

	/// <summary>
	/// pfSaveCanceled starts at 1 and is cleared only if every modified savable editor saves
	/// successfully. Because result &amp;= still evaluates Save after a failure, the remaining
	/// editors are saved too. Unmodified editors are skipped.
	/// </summary>
	public override int SaveDocData(VSSAVEFLAGS dwSave, out string pbstrMkDocumentNew, out int pfSaveCanceled)
	{
		pbstrMkDocumentNew = null;
		pfSaveCanceled = 1;
		try
		{
			bool result = true;
			foreach (CompareUnit unit in _control.UnitsContainer)
			{
				if ((unit.Editor is ISavableEditor) && unit.Editor.Modified)
					result &= ((ISavableEditor)unit.Editor).Save(false);
			}
			if (result)
				pfSaveCanceled = 0;
		}
		catch (Exception ex)
		{
			VsOperationFailedProvider.HandleException(ex);
			return VSConstants.E_FAIL;
		}
		return VSConstants.S_OK;
	}

	public override int IsDirty(out int pbDirty)
	{
		pbDirty = (_control != null && _control.IsModified) ? 1 : 0;
		try
		{
			if (_control != null)
			{
				if (_control.IsModified)
					pbDirty = 1;
			}
		}
		catch (Exception ex)
		{
			VsOperationFailedProvider.HandleException(ex);
			return VSConstants.E_FAIL;
		}
		return VSConstants.S_OK;
	}

	/// <summary>
	/// Frame notifications other than OnShow need no work and report success.
	/// </summary>
	public int OnClose(ref uint pgrfSaveOptions)
	{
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

	/// <summary>
	/// On the first WinShown, this builds the control, queues focus and sets ShowDifferences true.
	/// WinHidden, TabDeactivated, WinMinimized, WinClosed and AutoHideSlideBegin set it false.
	/// WinRestored, WinActivated and TabActivated leave it unchanged, and any other value sets it
	/// true.
	/// </summary>
	public int OnShow(int fShow)
	{
		bool needShowDiff = true;
		try
		{
			switch (fShow)
			{
				case FRAMESHOW_WinShown:
					if (!_initialized)
					{
						this.PerformControlInitialize();
						if (_control.ActiveUnit != null)
						{
							// Deferred with BeginInvoke so focus is applied after OnShow returns;
							// it is queued only when there is an active unit.
							_control.BeginInvoke(new Action(this.SetFocus));
						}
						_control.RaiseDocumentNameChanging();
					}
					break;

				case FRAMESHOW_WinHidden:
				case FRAMESHOW_TabDeactivated:
				case FRAMESHOW_WinMinimized:
				case FRAMESHOW_WinClosed:
				case FRAMESHOW_AutoHideSlideBegin:
					needShowDiff = false;
					break;
			}
			if (_control != null && fShow != FRAMESHOW_WinRestored &&
				fShow != FRAMESHOW_WinActivated && fShow != FRAMESHOW_TabActivated)
			{
				_control.ShowDifferences = needShowDiff;
			}
		}
		catch (Exception ex)
		{
			VsOperationFailedProvider.HandleException(ex);
			return VSConstants.E_FAIL;
		}
		return VSConstants.S_OK;
	}

	public int OnSize(int x, int y, int w, int h)
	{
		return VSConstants.S_OK;
	}

	/// <summary>
	/// Returns null before initialization and after ClosePane.
	/// </summary>
	public IStructureNavigator GetStructureNavigator()
	{
		if (_control != null)
			return _control.StructureNavigator;
		else
			return null;
	}

	/// <summary>
	/// Raised from PerformControlInitialize once the control exists.
	/// </summary>
	public event EventHandler StructureNavigatorCreated
	{
		add
		{
			EventHandler structureNavigatorCreatedDispatcher = _structureNavigatorCreatedDispatcher, oldValues;
			do
			{
				oldValues = structureNavigatorCreatedDispatcher;
				var newValues = (EventHandler)Delegate.Combine(oldValues, value);
				structureNavigatorCreatedDispatcher = System.Threading.Interlocked.CompareExchange(ref _structureNavigatorCreatedDispatcher, newValues, oldValues);
			} while (structureNavigatorCreatedDispatcher != oldValues);
		}
		remove
		{
			EventHandler structureNavigatorCreatedDispatcher = _structureNavigatorCreatedDispatcher, oldValues;
			do
			{
				oldValues = structureNavigatorCreatedDispatcher;
				var newValues = (EventHandler)Delegate.Remove(oldValues, value);
				structureNavigatorCreatedDispatcher = System.Threading.Interlocked.CompareExchange(ref _structureNavigatorCreatedDispatcher, newValues, oldValues);
			} while (structureNavigatorCreatedDispatcher != oldValues);
		}
	}

	/// <summary>
	/// Raised from ClosePane after the control has been disposed.
	/// </summary>
	public event EventHandler StructureNavigatorClosed
	{
		add
		{
			EventHandler structureNavigatorClosedDispatcher = _structureNavigatorClosedDispatcher, oldValues;
			do
			{
				oldValues = structureNavigatorClosedDispatcher;
				var newValues = (EventHandler)Delegate.Combine(oldValues, value);
				structureNavigatorClosedDispatcher = System.Threading.Interlocked.CompareExchange(ref _structureNavigatorClosedDispatcher, newValues, oldValues);
			} while (structureNavigatorClosedDispatcher != oldValues);
		}
		remove
		{
			EventHandler structureNavigatorClosedDispatcher = _structureNavigatorClosedDispatcher, oldValues;
			do
			{
				oldValues = structureNavigatorClosedDispatcher;
				var newValues = (EventHandler)Delegate.Remove(oldValues, value);
				structureNavigatorClosedDispatcher = System.Threading.Interlocked.CompareExchange(ref _structureNavigatorClosedDispatcher, newValues, oldValues);
			} while (structureNavigatorClosedDispatcher != oldValues);
		}
	}

	/// <summary>
	/// Reached only through the BeginInvoke in OnShow, which is queued only when ActiveUnit was
	/// non-null.
	/// </summary>
	private void SetFocus()
	{
		var adapter = _control.ActiveUnit.Editor as VsWpfEditorAdapter;
		if (adapter != null && adapter.WpfTextView != null && adapter.WpfTextView.VisualElement != null)
			adapter.WpfTextView.VisualElement.Focus();
	}
}
