/*
 * One side of a file comparison: it binds a ComparedFile to an editor in a HostPanel and to a
 * BrowseControl path bar docked at the panel's top. SetFile and SetExtension update the
 * ComparedFile and rebuild the editor. OnEditorChanged then refreshes the warning indicator and
 * the bar, and subscribes to IFileObserver so that renames arrive through NameChanged.
 * CreateComparableHost and UpdateBrowsePanel raise private events that the nested EditorWatcher
 * handles; it keeps the path of a file missing from disk visible, with a FileNotFoundWarning,
 * until the text is edited or saved. Disposal schedules one delayed garbage collection through a
 * static timer shared by all units.
 */
namespace Devart.FileCompare
{
  using System;
  using System.ComponentModel;
  using System.Windows.Forms;
  using System.Runtime.CompilerServices;
  using System.IO;
  using Devart.Common;
  using Devart.CodeCompare;
  using Devart.IoC;
  using Devart.Shell;
  using Devart.Shell.Compare;
  using Devart.Shell.TextCompare;
  using global::Resources;

  public class FileCompareUnit : CompareUnit, IFileObservationClient
  {
    /// <summary>
    /// Windows message that switches a window's redrawing off (wParam 0) or back on (wParam 1).
    /// SetFile uses it so the host panel is not repainted while the editor is rebuilt.
    /// </summary>
    private const int WM_SETREDRAW = 0x000B;

    private readonly FileCompareControl compareControl;
    private readonly ComparedFile comparedFile;
    private readonly UnitIndex unitIndex;
    /// <summary>
    /// Created in the constructor and set to null by Dispose. The internal helpers below check for
    /// null, so they do nothing after disposal.
    /// </summary>
    private BrowseControl browsePanel;
    private WarningIndicator warningsPanel;
    private EditorWatcher createEditorPortionCheck;

    public FileCompareUnit(IocServiceProvider serviceProvider, FileCompareControl compareControl, HostPanel hostPanel, ComparedFile comparedFile, UnitIndex unitIndex)
      : base(serviceProvider, compareControl, hostPanel)
    {
      this.compareControl = compareControl;
      this.comparedFile = comparedFile;
      this.unitIndex = unitIndex;

      this.createEditorPortionCheck = new EditorWatcher(this);

      InstantiateBrowseControl();
    }

    public override HostPanel HostPanel
    {
      get { return base.HostPanel; }
      set
      {
        // Moves the browse bar to the new panel's TopPanel, or detaches it when the panel is set
        // to null.
        if (HostPanel != value)
        {
          base.HostPanel = value;
          browsePanel.Parent = HostPanel != null ? HostPanel.TopPanel : null;
        }
      }
    }

    public ComparedFile ComparedFile
    {
      get { return comparedFile; }
    }

    public bool IsActiveBrowseControl
    {
      get { return browsePanel.IsActive; }
    }

    /// <summary>
    /// Shared by all units. The timer forces one garbage collection after units are disposed, and
    /// it is null when no collection is pending.
    /// </summary>
    private static Timer GcTimer;

    private void InstantiateBrowseControl()
    {
      // The browse bar is parented to HostPanel.TopPanel below, so a unit cannot be built without
      // a host panel.
      if (HostPanel == null)
        throw new InvalidOperationException(Strings.CompareUnitInvalidHostPanel);

      warningsPanel = new WarningIndicator();
      warningsPanel.Visible = false;
      warningsPanel.Location = new System.Drawing.Point(0, 4);

      // The index passed is the UnitIndex value minus one, so a unit whose index value is 1 gets
      // 0. The flag is true only for text or empty files.
      browsePanel = new BrowseControl(
        ServiceProvider,
        BrowseControlMode.Active,
        (int)unitIndex - 1,
        this.ComparedFile.Type == ComparedItemType.Text || this.ComparedFile.Type == ComparedItemType.Empty,
        new PathChoosing(OnPathChoosing),
        compareControl.GetBrowseParameters());

      MarkingHelper.UpdateMarker(browsePanel.MarkingPicture, ComparedFile.Type);
      browsePanel.Dock = DockStyle.Top;
      browsePanel.NotificationPanel.Controls.Add(warningsPanel);
      browsePanel.Parent = HostPanel.TopPanel;

      browsePanel.Activated += new EventHandler(browsePanel_Activated);
      // Failures in the browse bar are passed to the compare control and marked handled.
      browsePanel.OperationFailed += (sender, e) =>
      {
        compareControl.OnOperationFailed(e.Exception);
        e.Handled = true;
      };
      browsePanel.TabPressed += new TabEventHandler(browsePanel_TabPressed);
      browsePanel.SetupTooltip(Strings.ToolTip_FileCompareUnitBrowseControl);
      browsePanel.BringToFront();
    }

    /// <summary>
    /// With inlining disabled, the WSH interop types are resolved only when this method itself is
    /// compiled, not when its callers are.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public string GetFileNameFromLink(string linkFileName)
    {
      IWshRuntimeLibrary.WshShell shell = new IWshRuntimeLibrary.WshShellClass();
      IWshRuntimeLibrary.IWshShortcut link = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(linkFileName);
      return link.TargetPath;
    }

    public bool SetFile(string fileName, bool resetExtension)
    {
      // Read before the prompt because the prompt's document name depends on it;
      // ConfirmExitWithEditor sets it to false after a save.
      bool isNew = ServiceProvider.Resolve<IStudioFilesHelper>().IsFileNew(this);
      // Choosing Cancel at the unsaved-changes prompt aborts the load, leaves the unit unchanged
      // and returns false.
      if (!ConfirmExitWithEditor(ref isNew))
      {
        return false;
      }

      compareControl.Status = Strings.Compare_StatusLoadingFile;

      // A shortcut is replaced by its target path. If the shortcut cannot be read, the exception
      // is swallowed and the .lnk path itself is loaded.
      if (Path.GetExtension(fileName) == ".lnk")
      {
        try
        {
          fileName = GetFileNameFromLink(fileName);
        }
        catch { }
      }

      // Trailing backslashes are stripped, so C:\Data\ becomes C:\Data.
      ComparedFile.File = fileName.TrimEnd('\\');
      this.ComparedFile.Title = string.Empty;
      if (resetExtension)
        this.ComparedFile.LanguageExt = string.Empty;
      compareControl.RegisterFileHistory(unitIndex, this.ComparedFile);
      LeftResultsContainer.Clear();
      RightResultsContainer.Clear();

      // Redraw is suspended here and restored in finally, so an exception while the editor is
      // created still re-enables drawing, refreshes the panel and resets the status to Ready.
      if (HostPanel != null)
        UnsafeNativeMethods.SendMessage(HostPanel.Handle, WM_SETREDRAW, 0, 0);
      try
      {

        this.CreateEditor();

        compareControl.InitializeResults(this);

        UpdateBrowsePanel();
      }
      finally
      {
        if (HostPanel != null)
        {
          UnsafeNativeMethods.SendMessage(HostPanel.Handle, WM_SETREDRAW, 1, 0);
          HostPanel.Refresh();
        }

        compareControl.Status = Strings.Compare_StatusReady;
      }

      // Reached only when loading did not throw.
      compareControl.RaiseDocumentNameChanging();
      return true;
    }

    public bool SetExtension(string fileExtension, bool isVS)
    {
      // Keeps unsaved editor text so it survives rebuilding the editor for the new extension. It
      // stays null when the editor is unmodified or isVS is false.
      string content = null;
      if (isVS)
      {
        bool isNew = ServiceProvider.Resolve<IStudioFilesHelper>().IsFileNew(this);
        if (this.Editor.Modified)
          content = this.Editor.Text;

        // A new document that is not a temp file gets its path cleared instead of being looked for
        // on disk.
        bool nameless = isNew && !ComparedFile.IsTempFile;
        if (nameless)
          this.ComparedFile.File = string.Empty;
        else if (!System.IO.File.Exists(this.ComparedFile.File))
        {
          string message = string.Format(Strings.DocumentIsNotOnDisk, this.ComparedFile.File);
          ServiceProvider.Resolve<IMessageService>().ShowMessage(message, string.Empty, MessageBoxIcon.Warning);
          return true;
        }
      }
      this.ComparedFile.LanguageExt = fileExtension;

      if (isVS)
      {
        // The saved text is put back only after the editor has been recreated, because the old
        // editor is replaced.
        CreateEditor();

        if (Editor != null && content != null)
          Editor.Text = content;
      }

      UpdateBrowsePanel();
      return true;
    }

    public override void Dispose()
    {
      // The watcher is disposed first, so its handlers are detached before the browse bar goes
      // away.
      if(createEditorPortionCheck != null)
      {
        createEditorPortionCheck.Dispose();
        createEditorPortionCheck = null;
      }

      if (browsePanel != null)
      {
        // Resets the marker picture to the Empty state before the panel is disposed.
        MarkingHelper.UpdateMarker(browsePanel.MarkingPicture, ComparedItemType.Empty);
        browsePanel.Activated -= new EventHandler(browsePanel_Activated);
        browsePanel.TabPressed -= new TabEventHandler(browsePanel_TabPressed);
        browsePanel.Dispose();
        browsePanel = null;
      }

      // Each disposal restarts the shared one-second timer, so several units closed within a
      // second cause a single collection.
      FileCompareUnit.StartGcCollect();

      base.Dispose();
    }

    protected override IComparableHost CreateComparableHost()
    {
      // Runs only when a MemoryTrackService is registered. A failed memory check returns null, and
      // no host is created.
      if (ServiceProvider.CanResolve(typeof(MemoryTrackService)))
      {
        if (!ServiceProvider.Resolve<MemoryTrackService>().CheckMemory(this))
          return null;
      }

      // Raised before the factory call, so EditorWatcher can detect a missing file and empty the
      // ComparedFile first.
      if (comparableHostCreating != null)
        comparableHostCreating(this, EventArgs.Empty);

      IComparableHostFactory factory = ServiceProvider.Resolve<IComparableHostFactory>();
      return factory.CreateHost(this.compareControl, this);
    }

    protected override void OnEditorChanged()
    {
      // This subscription is undone in OnEditorRemoving, so NameChanged callbacks arrive only
      // while an editor is attached.
      ServiceProvider.Resolve<IFileObserver>().Subscribe(this);

      WarningCollection warnings = null;
      IWarningProvider warningProvider = this.Editor as IWarningProvider;
      if (warningProvider != null)
        warnings = warningProvider.GetWarnings();

      // The warnings are read from the editor first and then applied to the warning indicator
      // through SafeInvoker on the compare control.
      SafeInvoker.Invoke(compareControl, new MethodInvoker(() =>
                                                 {
                                                   warningsPanel.SetWarnings(warnings);
                                                 }));

      UpdateBrowsePanel();

      base.OnEditorChanged();
    }

    protected override void OnEditorRemoving()
    {
      ServiceProvider.Resolve<IFileObserver>().Unsubscribe(this);
      base.OnEditorRemoving();
    }

    protected override void SetupEditor()
    {
      base.SetupEditor();
      this.Editor.SetProperty(EditorProperties.FileComparisonMode, true);
    }

    private void UpdateBrowsePanel()
    {
      UpdateBrowsePanel(false);
    }

    private void UpdateBrowsePanel(bool keepInitialPath)
    {
      // Subscribers may cancel the update. EditorWatcher does so while the bar must keep showing a
      // missing file's path.
      if (createComparedHostStart != null)
      {
        CancelEventArgs e = new CancelEventArgs();
        createComparedHostStart(this, e);

        if (e.Cancel)
          return;
      }

      if (browsePanel != null)
      {
        browsePanel.Title = ComparedFile.Title;
        // New files show an empty path unless keepInitialPath is set, as it is when NameChanged
        // handles a rename.
        if (keepInitialPath || !ServiceProvider.Resolve<IStudioFilesHelper>().IsFileNew(this))
          browsePanel.InitialPath = ComparedFile.File;
        else
          browsePanel.InitialPath = string.Empty;
      }
    }

    internal bool IsBrowseChanged()
    {
      return browsePanel != null && browsePanel.IsChanged;
    }
    /// <summary>
    /// Returns the path typed into the bar if it was edited, otherwise the path last assigned to
    /// it, and null once the bar is gone.
    /// </summary>
    internal string GetCurrentPath()
    {
      if (browsePanel == null)
        return null;

      if (browsePanel.IsChanged)
        return browsePanel.CurrentPath;
      else
        return browsePanel.InitialPath;
    }

    internal void ResetBrowseState()
    {
      if (browsePanel != null)
        SetBrowsePathContent(browsePanel.Title, browsePanel.InitialPath);
    }
    /// <summary>
    /// Shows the given path in the bar with an empty title.
    /// </summary>
    internal void SetBrowsePath(string value)
    {
      SetBrowsePathContent(string.Empty, value);
    }

    internal void ActivateBrowse()
    {
      if (browsePanel != null && !browsePanel.IsDisposed)
        browsePanel.Activate();
    }

    internal void OpenBrowseDialog()
    {
      if (browsePanel != null && !browsePanel.IsDisposed)
        browsePanel.OpenDialog();
    }

    #region Event handlers
    private void SetBrowsePathContent(string title, string path)
    {
      if (browsePanel != null)
      {
        browsePanel.Title = title;
        browsePanel.InitialPath = path;
      }
    }

    void browsePanel_Activated(object sender, EventArgs e)
    {
      OnActivated();
    }

    private void browsePanel_OperationFailed(object sender, OperationFailedEventArgs e)
    {
      compareControl.OnOperationFailed(e.Exception);
      e.Handled = true;
    }

    void browsePanel_TabPressed(object sender, TabEventArgs e)
    {
      // Moves to the neighbouring unit's browse bar. When there is none, the mapping is asked
      // again with null; for example, pressing forward on the last unit falls back to
      // GetNextUnit(null).
      CompareUnit unit = e.Forward ? compareControl.UnitsMapping.GetNextUnit(this) : compareControl.UnitsMapping.GetPreviousUnit(this);
      if (unit == null)
        unit = e.Forward ? compareControl.UnitsMapping.GetNextUnit(null) : compareControl.UnitsMapping.GetPreviousUnit(null);
      if (unit != null)
        ((FileCompareUnit)unit).ActivateBrowse();
    }
    private bool OnPathChoosing(BrowseControl sender, string path)
    {
      BrowseAction action = this.compareControl.ActionService.GetAction<BrowseAction>();
      // Holding Ctrl while choosing a path passes true as the third argument. The action's result
      // becomes the return value handed back to the BrowseControl.
      return action.Execute(this, path, (Control.ModifierKeys & Keys.Control) != 0);
    }
    #endregion

    #region IFileObservationClient Members

    private bool ConfirmExitWithEditor(ref bool isNew)
    {
      // An unmodified editor passes without a prompt.
      if (Editor.Modified)
      {
        // A new document is named by its title in the prompt; other documents are named by their
        // file path.
        string docTitle = isNew ? this.ComparedFile.Title : this.ComparedFile.File;
        string prompt = string.Format(Strings.DocumentChanged, docTitle);

        // No continues without saving. Yes saves when the editor supports saving and marks the
        // document as no longer new. Cancel returns false so that the caller stops. Any other
        // result also continues.
        switch ((DialogResult)ServiceProvider.Resolve<IMessageService>().ShowPromptYesNoCancel(prompt, string.Empty))
        {
          case DialogResult.No:
            break;
          case DialogResult.Yes:
            if (this.Editor is ISavableEditor)
              ((ISavableEditor)this.Editor).Save(false);
            isNew = false;
            break;
          case DialogResult.Cancel:
            return false;
        }
      }

      return true;
    }

    public void NameChanged(string oldName, string newName)
    {
      // Ignored unless the unit holds oldName and the name really changes. With File = a.txt, a
      // rename from a.txt to b.txt is applied, while one from c.txt to d.txt is not.
      if (!(ComparedFile.File == oldName) || ComparedFile.File == newName)
        return;
      ComparedFile.File = newName;
      ComparedFile.Title = string.Empty;
      // keepInitialPath is true, so the renamed path is shown even if the document still counts as
      // new.
      UpdateBrowsePanel(true);
      compareControl.RegisterFileHistory(unitIndex, ComparedFile);
      compareControl.RaiseDocumentNameChanging();
    }
    #endregion

    /// <summary>
    /// Runs once: the timer is disposed and cleared, so the next StartGcCollect creates a new one.
    /// </summary>
    private static void gcTimer_Tick(object sender, EventArgs e)
    {
      GC.Collect();
      GcTimer.Dispose();
      GcTimer = null;
    }

    private static void StartGcCollect()
    {
      // A service for one-time garbage collection
      if (GcTimer == null)
      {
        GcTimer = new Timer();
        GcTimer.Interval = 1000;
        GcTimer.Tick += gcTimer_Tick;
      }
      // Stop followed by Start restarts the countdown, so the collection runs 1000 ms after the
      // latest call.
      GcTimer.Stop();
      GcTimer.Start();
    }

    private event CancelEventHandler createComparedHostStart;
    private event EventHandler comparableHostCreating;

    /// <summary>
    /// Keeps a missing file visible. When a host is created for a path that does not exist, the
    /// path is stored in lastPath and the ComparedFile is emptied. While lastPath is set, the new
    /// editor gets a FileNotFoundWarning and browse-bar updates are cancelled, so the bar keeps
    /// showing that path. The first edit or save ends this state.
    /// </summary>
    private sealed class EditorWatcher : IDisposable
    {
      private readonly FileCompareUnit compareUnit;
      private string lastTitle;
      private string lastPath;

      public EditorWatcher(FileCompareUnit compareUnit)
      {
        this.compareUnit = compareUnit;
        compareUnit.comparableHostCreating += OnReadFilesStart;
        compareUnit.EditorChanged += compareUnit_EditorChanged;
        compareUnit.EditorRemoving += compareUnit_EditorRemoving;
        compareUnit.createComparedHostStart += OnCreateComparedHostStart;
      }

      private void UnsubscribeEditor()
      {
        if (compareUnit.Editor != null)
        {
          compareUnit.Editor.TextChanged -= OnEditorTextChanged;
          ISavableEditor savableEditor = compareUnit.Editor as ISavableEditor;
          if (savableEditor != null)
            savableEditor.Saved -= OnEditSaved;
        }
        // Clearing lastPath ends the missing-file state, so later UpdateBrowsePanel calls are no
        // longer cancelled.
        lastTitle = lastPath = null;
      }

      private void RemoveFileNotFoundWarnings()
      {
        IWarningProvider provider = compareUnit.Editor as IWarningProvider;
        WarningCollection warnings = provider != null ? provider.GetWarnings() : null;
        if (warnings != null)
          warnings.RemoveAll<FileNotFoundWarning>();
      }

      private void OnReadFilesStart(object sender, EventArgs e)
      {
        if (!String.IsNullOrEmpty(compareUnit.ComparedFile.File) && !File.Exists(compareUnit.ComparedFile.File))
        {
          this.lastPath = compareUnit.ComparedFile.File;
          string languageExt = compareUnit.ComparedFile.LanguageExt;
          // The language extension is read before SetAsEmpty and assigned back after it, so the
          // emptied file keeps the chosen extension.
          compareUnit.ComparedFile.SetAsEmpty();
          compareUnit.ComparedFile.LanguageExt = languageExt;
        }
      }
      private void OnCreateComparedHostStart(object sender, CancelEventArgs e)
      {
        if (!String.IsNullOrEmpty(lastPath))
        {
          compareUnit.SetBrowsePathContent(string.Empty, lastPath);
          // Cancels the normal update and shows the remembered path with an empty title instead.
          e.Cancel = true;
        }
      }
      private void compareUnit_EditorChanged(object sender, EventArgs e)
      {
        if (!String.IsNullOrEmpty(lastPath))
        {
          // The title is kept so it can be put back in the bar once the user starts editing.
          lastTitle = compareUnit.ComparedFile.Title;

          IWarningProvider warningProvider = compareUnit.Editor as IWarningProvider;
          WarningCollection warnings = warningProvider != null ? warningProvider.GetWarnings() : null;
          if (warnings != null)
            warnings.Add(new FileNotFoundWarning());

          // These handlers are attached only in the missing-file state, and UnsubscribeEditor
          // removes them.
          compareUnit.Editor.TextChanged += OnEditorTextChanged;
          ISavableEditor savableEditor = compareUnit.Editor as ISavableEditor;
          if (savableEditor != null)
            savableEditor.Saved += OnEditSaved;
        }
      }
      private void compareUnit_EditorRemoving(object sender, EventArgs e)
      {
        UnsubscribeEditor();
      }
      private void OnEditorTextChanged(ITextEditor sender, TextChangedEventArgs e)
      {
        if (!String.IsNullOrEmpty(lastPath))
        {
          RemoveFileNotFoundWarnings();
          // Must run before UnsubscribeEditor, which sets lastTitle to null.
          compareUnit.SetBrowsePathContent(lastTitle, string.Empty);
          UnsubscribeEditor();
        }
      }
      private void OnEditSaved(object sender, EventArgs e)
      {
        if (!String.IsNullOrEmpty(lastPath))
        {
          RemoveFileNotFoundWarnings();
          // UnsubscribeEditor clears lastPath first, so the following UpdateBrowsePanel is not
          // cancelled by OnCreateComparedHostStart.
          UnsubscribeEditor();
          compareUnit.UpdateBrowsePanel();
        }
      }

      public void Dispose()
      {
        compareUnit.comparableHostCreating -= OnReadFilesStart;
        compareUnit.EditorChanged -= compareUnit_EditorChanged;
        compareUnit.createComparedHostStart -= OnCreateComparedHostStart;
        UnsubscribeEditor();
      }
    }
  }
}
