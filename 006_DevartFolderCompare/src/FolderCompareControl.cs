/*
 * Shows two folder trees side by side in a Windows Forms control, compares them on background
 * threads, keeps the two panes in step, and copies, deletes, renames or creates items on either
 * side. The outer control owns the two FCTreeListView panes, a BrowseControl path box over each
 * pane, one IFileSystemAccess adapter per side and an IocServiceProvider that the panes, actions
 * and helpers resolve services from. The nested FolderActions class carries out user operations
 * through the adapters and then rebuilds the result tree. The nested ComparisonSession runs the
 * comparison engine on worker threads, keeps the current FolderComparerResult tree, and passes
 * view updates to the UI thread through Update. Option changes restart the comparison or only
 * rebuild the views, and the FInChanged flag stops a change mirrored from one pane from being
 * mirrored back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Text;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Drawing;

using Devart.CodeCompare;
using Devart.Common;
using Devart.Shell.Compare;
using Devart.Shell.Compare.TreeViewEx;
using Devart.IoC;

namespace Devart.FolderCompare
{
    /// <summary>
    /// Acts as the status source for the host through Status, InProgress and StatusChanged. Acts as
    /// a service provider by forwarding every GetService call to mServices, so objects holding the
    /// control can reach the same container the panes use.
    /// </summary>
    public class FolderCompareControl : global::System.Windows.Forms.Control, IStatusProvider, IServiceProvider
    {
        #region Fields & Properties

        /// <summary>
        /// Static, so it is shared by every instance in the process: the first constructor sets it
        /// and registers the diff palette, and later instances skip that registration.
        /// </summary>
        static bool mFirst;

        /// <summary>
        /// Holds the left and right panels; each has a TopPanel for the path box and a BodyPanel
        /// for the tree, and its vertical splitters are painted by SplitterPaint.
        /// </summary>
        private MultiSplitContainer FSplitContainer;
        /// <summary>
        /// Left pane, showing the source side of each result; its selection, expansion and
        /// scrolling are mirrored onto FSecondTreeListView by the handlers below.
        /// </summary>
        private FCTreeListView FFirstTreeListView;
        private FCTreeListView FSecondTreeListView;
        /// <summary>
        /// Path box over the left pane; after Dispose it is null, which is why the browse helpers
        /// check FDisposed first.
        /// </summary>
        private BrowseControl FSourceHistoryControl;
        private BrowseControl FTargetHistoryControl;

        /// <summary>
        /// Adapter for the source folder, replaced by InitAdapter whenever the source path changes
        /// or the sides are swapped; FolderActions and the comparison engines reach it through
        /// GetLeftTree.
        /// </summary>
        private IFileSystemAccess FSourceAdapter;
        private IFileSystemAccess FTargetAdapter;
        /// <summary>
        /// The reference is readonly, but SwapSourceAndTarget exchanges its two ComparedFolder
        /// members, so SourceFolder and TargetFolder always read the current assignment.
        /// </summary>
        private readonly ComparedArgs FComparedArgs;
        /// <summary>
        /// Set to null at the end of Dispose; code that runs after that must not use it.
        /// </summary>
        private ComparisonSession FAsyncOperations;
        /// <summary>
        /// Performs user actions on the two trees; exposed through GetActions and used directly for
        /// view refreshes.
        /// </summary>
        private FolderActions FUpdater;
        private bool FInProgress;
        /// <summary>
        /// True when the left pane is the active side; set by the panes' GotFocus handlers and by
        /// ActivateSide, and read by IsLeftActive.
        /// </summary>
        private bool FActiveFirst;
        /// <summary>
        /// The options object this control reacts to; it is kept in step with the storage's object
        /// by OptionChanged and OptionChangedCritical.
        /// </summary>
        private readonly FolderCompareOptions FOptions;
        /// <summary>
        /// Set while one pane is changed in code to match the other; the pane handlers return at
        /// once while it is true, so a mirrored change is not mirrored back again.
        /// </summary>
        private bool FInChanged;
        /// <summary>
        /// Set first thing in Dispose; browse-box helpers check it because the path boxes are
        /// disposed and set to null there.
        /// </summary>
        private bool FDisposed;
        /// <summary>
        /// Starts as the normal status text and is replaced while a comparison or synchronisation
        /// runs.
        /// </summary>
        private string FStatus = SR.Compare_Normal;

        /// <summary>
        /// Either the parent's provider passed to the constructor or a new container; the
        /// constructor registers this control and its helpers in it, and Dispose disposes it in
        /// both cases.
        /// </summary>
        private readonly IocServiceProvider mServices;

        public string SourceFolder
        {
            // Read through FComparedArgs each time, so after a swap this reports the folder now
            // shown on the left.
            get { return FComparedArgs.SourceComparedFolder.Path; }
        }

        public string TargetFolder
        {
            get { return FComparedArgs.TargetComparedFolder.Path; }
        }

        public FolderCompareOptions Options
        {
            get { return FOptions; }
        }

        /// <summary>
        /// Kept in the service container, not in a field, so code holding only the container
        /// resolves the same comparer; the getter returns null when none is registered.
        /// </summary>
        public IFileComparer FileComparer
        {
            get
            {
                if (mServices.CanResolve(typeof(IFileComparer)))
                    return mServices.Resolve<IFileComparer>();
                return null;
            }
            set
            {
                // Assigning the instance already registered does nothing, so the current comparer
                // is not disposed by re-assignment.
                if (!ReferenceEquals(FileComparer, value))
                {
                    // The old comparer is unhooked, disposed and removed before the new one goes
                    // in; assigning null therefore just drops and disposes the old one, which
                    // Dispose relies on.
                    if (mServices.CanResolve(typeof(IFileComparer)))
                    {
                        FileComparer.ComparisonCompleted -= HandleComparisonCompleted;
                        FileComparer.Dispose();
                        mServices.RemoveService(typeof(IFileComparer), true);
                    }
                    if (value != null)
                    {
                        mServices.AddService(typeof(IFileComparer), value);
                        // The getter now resolves the value just added, so the handler is attached
                        // to the new comparer.
                        FileComparer.ComparisonCompleted += HandleComparisonCompleted;
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when no SearchService is registered; the constructor registers it by type.
        /// </summary>
        public SearchService SearchHelper
        {
            get
            {
                if (mServices.CanResolve(typeof(SearchService)))
                    return mServices.Resolve<SearchService>();
                return null;
            }
        }

        /// <summary>
        /// Builds the caption from both sides, preferring each folder's Title and falling back to
        /// the last segment of its Path. Example: source Title empty with Path C:\Work\Src\ gives
        /// Src after TrimEnd and GetFileName, target Title Base gives Base, and the result is "Src
        /// ↔ Base".
        /// </summary>
        public string DocumentName
        {
            get
            {
                List<string> list = new List<string>();

                if (!string.IsNullOrEmpty(FComparedArgs.SourceComparedFolder.Title) || !string.IsNullOrEmpty(FComparedArgs.SourceComparedFolder.Path))
                {
                    // The trailing separator is trimmed because Path.GetFileName returns an empty
                    // string for a path ending in a separator.
                    if (string.IsNullOrEmpty(FComparedArgs.SourceComparedFolder.Title))
                        list.Add(Path.GetFileName(FComparedArgs.SourceComparedFolder.Path.TrimEnd('\\', '/')));
                    else
                        list.Add(FComparedArgs.SourceComparedFolder.Title);
                }
                else
                    list.Add(SR.Compare_EmptyFolderTitle);
                if (!string.IsNullOrEmpty(FComparedArgs.TargetComparedFolder.Title) || !string.IsNullOrEmpty(FComparedArgs.TargetComparedFolder.Path))
                {
                    if (string.IsNullOrEmpty(FComparedArgs.TargetComparedFolder.Title))
                        list.Add(Path.GetFileName(FComparedArgs.TargetComparedFolder.Path.TrimEnd('\\', '/')));
                    else
                        list.Add(FComparedArgs.TargetComparedFolder.Title);
                }
                else
                    list.Add(SR.Compare_EmptyFolderTitle);

                // The separator is a double-headed arrow with a space on each side.
                return string.Join(" \u2194 ", list.ToArray());
            }
        }

        /// <summary>
        /// Follows FActiveFirst, the same flag IsLeftActive returns.
        /// </summary>
        public FCTreeListView ActiveTreeView
        {
            get
            {
                if (!IsLeftActive())
                    return FSecondTreeListView;
                else
                    return FFirstTreeListView;
            }
        }
        #endregion Fields & Properties

        #region Constructor, Dispose
        /// <summary>
        /// Uses ComparedArgs.Empty and no parent container, so the control gets its own
        /// IocServiceProvider.
        /// </summary>
        public FolderCompareControl() : this(null, ComparedArgs.Empty) { }

        public FolderCompareControl(ComparedArgs comparedArgs) : this(null, comparedArgs) { }

        /// <summary>
        /// The order matters: mServices must exist before the FileComparer setter and AddActions
        /// use it, the panes before RefreshColumns and the path boxes, and the path boxes before
        /// UpdateInterface writes paths into them.
        /// </summary>
        public FolderCompareControl(IocServiceProvider parentServiceProvider, ComparedArgs comparedArgs)
            : base()
        {
            // Runs only for the first instance in the process because mFirst is static.
            if (!mFirst)
            {
                mFirst = true;

                GlobalServices.ColorsObserver.RegisterDiffPalette(FolderComparePalette.Instance);
            }

            // The object from GetOptions(true) becomes FOptions and its changes go to
            // OptionChangedCritical; the storage's own object, subscribed on the next line, is
            // treated as a separate object, and the two handlers copy settings between them.
            FOptions = GlobalServices.OptionsStorage.GetOptions<FolderCompareOptions>(true);
            FOptions.OptionChanged += OptionChangedCritical;
            GlobalServices.OptionsStorage.GetOptions<FolderCompareOptions>().OptionChanged += OptionChanged;

            // The cast selects the constructor overload that takes an IServiceProvider parent;
            // here the parent is null.
            mServices = parentServiceProvider ?? new IocServiceProvider((IServiceProvider)null);

            FComparedArgs = comparedArgs;

            // Both helpers only keep a reference to this control here, so creating them before the
            // panes exist is allowed.
            FAsyncOperations = new ComparisonSession(this);
            FUpdater = new FolderActions(this);
            // Goes through the property setter, which registers the shared comparer in mServices
            // and subscribes HandleComparisonCompleted.
            FileComparer = CodeCompareFileComparer.Comparer;
            // Done before InitAdapter and CreateEngine, which create their providers through
            // ProviderFactory.
            ProviderFactory.SetServiceProvider(mServices);

            // Registers this control so services and actions can resolve it from the container.
            mServices.AddService(typeof(FolderCompareControl), this);
            mServices.AddService(typeof(ILogService), new LogManager(mServices));
            mServices.AddService(typeof(InlineEditBoxService), new InlineEditBoxService());
            mServices.AddService(typeof(IStatusProvider), this);
            // Registered by type rather than by instance, unlike the services above.
            mServices.Add(typeof(SearchService), typeof(SearchService));

            // Actions are registered before the panes are created, so the panes find the action
            // service in the container.
            AddActions();

            // Creates the split container and both panes; RefreshColumns and CreateBrowsePanel
            // below depend on them.
            CreateSplittersFrame();

            RefreshColumns();

            // CreateBrowsePanel decides the side by comparing the panel with the left TopPanel, so
            // each box gets its own history unit and browse callback.
            CreateBrowsePanel(FSplitContainer.LeftPanel.TopPanel, out FSourceHistoryControl);
            CreateBrowsePanel(FSplitContainer.RightPanel.TopPanel, out FTargetHistoryControl);
            
            // Tab in the source path box moves to the target path box, and Tab in the target path
            // box moves back to the source path box.
            FSourceHistoryControl.TabPressed += new TabEventHandler(SourceHistoryControlTabPressed);
            FTargetHistoryControl.TabPressed += new TabEventHandler(TargetHistoryControlTabPressed);

            // Tab in the left tree activates the right tree, and Tab in the right tree activates
            // the left one, so Tab toggles between the panes.
            FFirstTreeListView.TabPressed += new TabEventHandler(delegate(object sender, TabEventArgs e) { ActivateSide(false, false); });
            FSecondTreeListView.TabPressed += new TabEventHandler(SecondTreeListViewTabPressed);

            // Each side runs InitAdapter and StartComparison in turn. The second call aborts the
            // first call's thread, so one comparison of both folders remains. The target's adapter
            // is there before the first call, since its comparison may reach both sides before the
            // abort does.
            InitAdapter(false);
            // Each call also writes that side's path and title into its path box and adds the path
            // to that box's history.
            UpdateInterface(true);
            UpdateInterface(false);
        }
        #endregion Constructor

        #region Events

        /// <summary>
        /// Occurs when the document name is changed.
        /// </summary>
        public event global::System.EventHandler DocumentNameChanged;

        /// <summary>
        /// Occurs when the UI can be updated.
        /// </summary>
        public event global::System.EventHandler RequestUpdateUI;

        /// <summary>
        /// Occurs when the status text or the progress flag is changed.
        /// </summary>
        public event global::System.EventHandler StatusChanged;

        #endregion Events

        #region IStatusProvider Members

        /// <summary>
        /// The setter raises StatusChanged on every assignment, even when the text is unchanged.
        /// </summary>
        public string Status
        {
            get { return FStatus; }
            protected internal set
            {
                FStatus = value;
                if (StatusChanged != null)
                    StatusChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Set true when a comparison or synchronisation starts and false when it ends; every
        /// assignment raises StatusChanged.
        /// </summary>
        public bool InProgress
        {
            get { return FInProgress; }
            protected internal set
            {
                FInProgress = value;
                if (StatusChanged != null)
                    StatusChanged(this, EventArgs.Empty);
            }
        }
        #endregion IStatusProvider Members

        #region IServiceProvider Members

        /// <summary>
        /// Forwards to mServices, so the container answers every lookup made through this control.
        /// </summary>
        public object GetService(Type serviceType)
        {
            return mServices.GetService(serviceType);
        }
        #endregion IServiceProvider Members

        #region IOperationFailedProvider Members

        /// <summary>
        /// Gives a registered IOperationFailedProvider the chance to show the error and mark it
        /// handled; when no provider is registered, or it leaves Handled false, the exception is
        /// thrown again to the caller.
        /// </summary>
        protected internal void OnOperationFailed(Exception ex)
        {
            OperationFailedEventArgs e = new OperationFailedEventArgs(ex);

            if (mServices.CanResolve(typeof(IOperationFailedProvider)))
                mServices.Resolve<IOperationFailedProvider>().ShowError(e);

            if (!e.Handled)
                throw ex;
        }
        #endregion IOperationFailedProvider Members

        #region Public Methods

        /// <summary>
        /// Replaces that side's path, clears its title so DocumentName falls back to the path,
        /// restarts the comparison and raises DocumentNameChanged; it always returns true.
        /// </summary>
        public bool SetFolder(bool isSource, string folderPath)
        {
            ComparedFolder folder = isSource ? FComparedArgs.SourceComparedFolder : FComparedArgs.TargetComparedFolder;
            folder.Path = folderPath;
            folder.Title = string.Empty;
            UpdateInterface(isSource);
            RaiseDocumentNameChanging();
            return true;
        }

        /// <summary>
        /// Raises DocumentNameChanged; called after a path change or a swap so the host can refresh
        /// its caption from DocumentName.
        /// </summary>
        public void RaiseDocumentNameChanging()
        {
            if (DocumentNameChanged != null)
                DocumentNameChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Focuses the tree of the active side only; the path boxes are not considered.
        /// </summary>
        public void RestoreFocus()
        {
            if (IsLeftActive())
            {
                FFirstTreeListView.Focus();
                return;
            }
            FSecondTreeListView.Focus();
        }
        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Splitter painting is hooked once the handle exists, and the comparison is started again:
        /// StartComparison aborts any thread still running from the constructor's calls and shows a
        /// fresh waiting tree.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            foreach (DoubleBufferedSplitter splitter in FSplitContainer.VericalSplitters)
                splitter.Paint += SplitterPaint;

            FAsyncOperations.StartComparison();
        }

        /// <summary>
        /// Unhooks the splitter painters; Dispose unhooks them as well, and removing a handler that
        /// is not attached has no effect.
        /// </summary>
        protected override void OnHandleDestroyed(EventArgs e)
        {
            base.OnHandleDestroyed(e);
            foreach (DoubleBufferedSplitter splitter in FSplitContainer.VericalSplitters)
                splitter.Paint -= SplitterPaint;
        }

        /// <summary>
        /// Handles an options change: a comparison-critical change restarts the full comparison,
        /// otherwise a tree-critical change only rebuilds the views from the existing result;
        /// columns are refreshed in every case. This is a different overload from
        /// UpdateInterface(bool isSource).
        /// </summary>
        private void UpdateInterface(bool comparisonChanged, bool treeChanged)
        {
            if (comparisonChanged)
                FAsyncOperations.StartComparison();
            else if (treeChanged)
                FUpdater.RefreshViewsSafely();

            RefreshColumns();
        }

        /// <summary>
        /// Draws a line down each outer edge of a splitter, starting at the top of the left body
        /// panel so the strip beside the path boxes stays plain. With SplitterWidth 6 the lines
        /// fall at x = 0 and x = 5.
        /// </summary>
        void SplitterPaint(object sender, PaintEventArgs e)
        {
            Control splitter = sender as Control;
            int gripTop = FSplitContainer.LeftPanel.BodyPanel.Top;

            DrawHelper.SafeDrawLine(e.Graphics, FSplitterPen, 0, gripTop, 0, splitter.Height);
            DrawHelper.SafeDrawLine(e.Graphics, FSplitterPen, splitter.Width - 1, gripTop, splitter.Width - 1, splitter.Height);
        }

        /// <summary>
        /// Raised by the ColorProvider; reapplies the background colour and splitter pen.
        /// </summary>
        private void ColorChanged(object sender, EventArgs e)
        {
            UpdateColors();
        }

        /// <summary>
        /// With no action service in the container, ActionService is registered by type; with one
        /// already there, such as the parent's, a new ActionService is built on top of it and
        /// registered as an instance, so the actions below are added to this control's service.
        /// </summary>
        private void AddActions()
        {
            if (!mServices.CanResolve(typeof(IActionService)))
                mServices.Add(typeof(IActionService), typeof(ActionService));
            else
                mServices.AddService(typeof(IActionService), new ActionService(mServices, mServices.Resolve<IActionService>()));
            // Resolves whichever service the branch above registered.
            IActionService actions = mServices.Resolve<IActionService>();

            actions.RegisterAction<ActivateFirstAction>();
            actions.RegisterAction<ActivateSecondAction>();
            actions.RegisterAction<ActivateFirstPathAction>();
            actions.RegisterAction<ActivateSecondPathAction>();
            actions.RegisterAction<BrowseAction>();
            actions.RegisterAction<RefreshAction>();
            actions.RegisterAction<SwapAction>();
            actions.RegisterAction<CompareAction>();
            actions.RegisterAction<CopyToLeftAction>();
            actions.RegisterAction<CopyToRightAction>();
            actions.RegisterAction<CopyToFolderAction>();
            actions.RegisterAction<MergeAllToLeftAction>();
            actions.RegisterAction<MergeAllToRightAction>();
            actions.RegisterAction<RefreshSelectedAction>();
            actions.RegisterAction<SelectAllAction>();
            actions.RegisterAction<OpenInExplorerAction>();
            actions.RegisterAction<CreateFolderAction>();
            actions.RegisterAction<RenameAction>();
            actions.RegisterAction<DeleteAction>();
            actions.RegisterAction<CopyPathAction>();
            actions.RegisterAction<ExpandAllAction>();
            actions.RegisterAction<CollapseAllAction>();
            actions.RegisterAction<NavigateToNextAction>();
            actions.RegisterAction<NavigateToPreviousAction>();
            actions.RegisterAction<HideIdenticalFilesAction>();
            actions.RegisterAction<HideEmptyFoldersAction>();
            actions.RegisterAction<ShowDateColumnAction>();
            actions.RegisterAction<ShowSizeColumnAction>();
            actions.RegisterAction<ShowNameColumnAction>();
            actions.RegisterAction<SelectAddedAction>();
            actions.RegisterAction<SelectRemovedAction>();
            actions.RegisterAction<SelectModifiedAction>();
            actions.RegisterAction<InvertSelectionAction>();
            actions.RegisterAction<ShowOptionsAction>();
            actions.RegisterAction<OpenFirstFolderAction>();
            actions.RegisterAction<OpenSecondFolderAction>();
        }

        /// <summary>
        /// Builds the split container with the two panes and their event wiring, and suspends
        /// layout until all children are added.
        /// </summary>
        private void CreateSplittersFrame()
        {
            FSplitContainer = new MultiSplitContainer();
            FFirstTreeListView = new FCTreeListView(mServices, true);
            // Default pen for the splitter edges; UpdateColors replaces it when a ColorProvider is
            // registered.
            FSplitterPen = SystemPens.ControlDark;
            FSecondTreeListView = new FCTreeListView(mServices, false);

            SuspendLayout();

            // FIRST TREELIST
            FFirstTreeListView.Dock = DockStyle.Fill;
            // Only the right pane shows a vertical scrollbar; the VScrollChanged handlers copy
            // each pane's scroll value to the other, so that one scrollbar scrolls both.
            FFirstTreeListView.IsShowVScrollbar = false;
            FFirstTreeListView.AfterSelect += FFirstTreeListViewAfterSelect;
            FFirstTreeListView.NotifyBeforeExpand += FFirstTreeListViewNotifyBeforeExpand;
            FFirstTreeListView.NotifyAfterExpand += FFirstTreeListViewNotifyAfterExpand;
            FFirstTreeListView.VScrollChanged += FFirstTreeListViewVScrollChanged;
            // Focusing a pane directly, for example by clicking it, marks the left side active
            // without the selection changes ActivateSide makes.
            FFirstTreeListView.GotFocus += delegate(object sender, EventArgs e) { FActiveFirst = true; };

            FSplitContainer.LeftPanel.BodyPanel.Controls.Add(FFirstTreeListView);
            // Brought to the front so the docked pane gets its place inside the body panel.
            FFirstTreeListView.BringToFront();

            // Selection changes in either pane raise RequestUpdateUI so the host can refresh
            // command states.
            FFirstTreeListView.NodesSelection.UpdateNodeRequired += OnNodeUpdateRequired;
            FFirstTreeListView.NodesSelection.UpdateNodesRequired += OnSelectionChanged;

            // SECOND TREELIST
            FSecondTreeListView.Dock = DockStyle.Fill;
            FSecondTreeListView.IsShowVScrollbar = true;
            FSecondTreeListView.AfterSelect += FSecondTreeListViewAfterSelect;
            FSecondTreeListView.NotifyBeforeExpand += FSecondTreeListViewNotifyBeforeExpand;
            FSecondTreeListView.NotifyAfterExpand += FSecondTreeListViewNotifyAfterExpand;
            FSecondTreeListView.VScrollChanged += FSecondTreeListViewVScrollChanged;
            // Clicking into the right pane marks the right side active.
            FSecondTreeListView.GotFocus += delegate(object sender, EventArgs e) { FActiveFirst = false; };

            FSplitContainer.RightPanel.BodyPanel.Controls.Add(FSecondTreeListView);
            FSecondTreeListView.BringToFront();
            FSecondTreeListView.NodesSelection.UpdateNodeRequired += OnNodeUpdateRequired;
            FSecondTreeListView.NodesSelection.UpdateNodesRequired += OnSelectionChanged;
            // Splitter width in pixels; SplitterPaint draws at 0 and at width minus 1.
            FSplitContainer.SplitterWidth = 6;

            Controls.Add(FSplitContainer);
            // The control itself is not a tab stop; Tab moves between the panes and path boxes
            // through the TabPressed handlers.
            TabStop = false;

            // Subscribes to colour changes first and then applies the current colours once.
            SubscribeColorChange(true);
            UpdateColors();

            // Passing false resumes layout without forcing an immediate layout pass.
            ResumeLayout(false);
        }

        /// <summary>
        /// Applies a new path for one side: the adapter is rebuilt first because CreateEngine reads
        /// both adapters, then the comparison restarts, the path box shows the folder and the path
        /// is added to history.
        /// </summary>
        private void UpdateInterface(bool isSource)
        {
            InitAdapter(isSource);
            FAsyncOperations.StartComparison();

            ApplyComparedFolders(isSource);
            AddToHistory(isSource);
        }

        /// <summary>
        /// Creates the adapter for that side's current path; it is called for both sides after a
        /// swap.
        /// </summary>
        private void InitAdapter(bool isSource)
        {
            if (isSource)
                FSourceAdapter = ProviderFactory.CreateProvider(SourceFolder);
            else
                FTargetAdapter = ProviderFactory.CreateProvider(TargetFolder);
        }

        /// <summary>
        /// Raises RequestUpdateUI if anyone is subscribed.
        /// </summary>
        private void RaiseRequestUpdateUI()
        {
            if (RequestUpdateUI != null)
                RequestUpdateUI(this, EventArgs.Empty);
        }

        private void OnNodeUpdateRequired(Node node)
        {
            RaiseRequestUpdateUI();
        }

        private void OnSelectionChanged(object sender, EventArgs e)
        {
            RaiseRequestUpdateUI();
        }

        /// <summary>
        /// Runs when the file comparer finishes a comparison. Temporary copies are deleted, then
        /// results whose display path matches a real compared file are refreshed so their dates,
        /// sizes and states match the disk. Returns at once when no result tree is registered yet.
        /// </summary>
        private void HandleComparisonCompleted(object sender, FileComparisonCompletedEventArgs completedresult)
        {
            if (GetCurrentResult() == null)
                return;

            // A temporary left copy is deleted; a failed delete leaves the file and does not stop
            // the refresh.
            if (completedresult.IsLeftFileTemp)
            {
                try
                {
                    File.Delete(completedresult.LeftPath);
                }
                catch
                {
                }
            }

            if (completedresult.IsRightFileTemp)
            {
                try
                {
                    File.Delete(completedresult.RightPath);
                }
                catch
                {
                }
            }

            // Keyed by path, so each compared path maps to at most one result.
            Dictionary<string, FolderComparerResult> files = new Dictionary<string, FolderComparerResult>();
            
            // Only non-temporary, non-empty paths are looked up; temporary copies are not part of
            // either tree.
            List<string> list = new List<string>();
            if (!string.IsNullOrEmpty(completedresult.LeftPath)
                && !completedresult.IsLeftFileTemp)
                list.Add(completedresult.LeftPath);
            if (!string.IsNullOrEmpty(completedresult.RightPath)
                && !completedresult.IsRightFileTemp)
                list.Add(completedresult.RightPath);

            // When both sides were temporary or empty, there is nothing to refresh.
            if (list.Count > 0)
            {
                FindResultsByPath(GetCurrentResult(), files, list);

                foreach (FolderComparerResult file in files.Values)
                {
                    // Folder results are skipped; only file results are refreshed.
                    if (!file.IsFolder)
                        FAsyncOperations.RefreshResult(file);
                }
            }
        }

        /// <summary>
        /// Depth-first search of the result tree that maps each wanted path to the result whose
        /// source or target display name equals it. It returns true once every path is found, and
        /// the parent's loop then stops descending. Example: with paths C:\A\x.txt and D:\B\x.txt
        /// both matching one result, the dictionary fills at that result and no children are
        /// searched.
        /// </summary>
        bool FindResultsByPath(FolderComparerResult result, Dictionary<string, FolderComparerResult> found, List<string> paths)
        {
            string pathA = string.Empty;
            if (result.SourceNode != null)
                pathA = GetLeftTree().GetDisplayName(NodePath.FromNode(result.SourceNode));

            string pathB = string.Empty;
            if (result.TargetNode != null)
                pathB = GetRightTree().GetDisplayName(NodePath.FromNode(result.TargetNode));

            // An empty side name never matches, and a path already found keeps its first result.
            foreach (string path in paths)
                if (!found.ContainsKey(path) && ((path == pathA && !string.IsNullOrEmpty(pathA))
                    || (path == pathB && !string.IsNullOrEmpty(pathB))))
                    found.Add(path, result);

            // Children are searched only while some paths are still missing.
            if (found.Count != paths.Count)
                foreach (FolderComparerResult temp in result)
                    if (FindResultsByPath(temp, found, paths))
                        break;

            return found.Count == paths.Count;
        }

        /// <summary>
        /// Mirrors the left pane's focused item onto the right pane. With Ctrl or Shift held the
        /// user is extending a selection, so nothing is mirrored; with FInChanged set the change
        /// came from the right pane and must not echo back.
        /// </summary>
        private void FFirstTreeListViewAfterSelect(Node node)
        {
            if ((Control.ModifierKeys & Keys.Control) != 0)
                return;
            if ((Control.ModifierKeys & Keys.Shift) != 0)
                return;

            if (FInChanged)
                return;

            // Finds the right-pane node that holds the same FolderComparerResult; with no left
            // node, the right pane's focus is cleared.
            Node newNode = node != null ? FSecondTreeListView.FindNodeByResultInDepth((node.Tag as CompareItem).GetResult()) : null;
            // FInChanged brackets the change so that the right pane's AfterSelect, if setting
            // FocusedNode raises it, returns at once.
            FInChanged = true;
            FSecondTreeListView.NodesSelection.Clear();
            FSecondTreeListView.FocusedNode = newNode;
            FInChanged = false;
        }

        /// <summary>
        /// Called before a node collapses so that selection and focus do not stay on hidden
        /// children. When exactly one node is selected, selected nodes in the subtree, the node
        /// itself included, are removed and the collapsing node is selected instead. When focus is
        /// inside, it moves to the collapsing node. Example: child C selected and focused, parent P
        /// collapses, so C is deselected and P becomes focused and selected.
        /// </summary>
        private void UpdateNodeSelection(Node node, FCTreeListView treeView)
        {
            bool anySelectedInside = false;
            bool focusInside = false;
            bool singleSelection = treeView.NodesSelection.Count == 1;
            // With more than one node selected, nothing is deselected; only focus is moved.
            UpdateNodeSelectionRec(node, treeView, singleSelection, ref anySelectedInside, ref focusInside);

            if (focusInside)
                treeView.FocusedNode = node;
            if (anySelectedInside)
                if (singleSelection)
                    treeView.NodesSelection.Add(node);
        }

        /// <summary>
        /// Visits the node and then all its descendants, setting anySelected when any of them is
        /// selected and focusInside when one of them is focused; with deselect true, each selected
        /// node found is removed from the selection.
        /// </summary>
        private void UpdateNodeSelectionRec(Node node, FCTreeListView treeView, bool deselect, ref bool anySelected, ref bool focusInside)
        {
            if (treeView.NodesSelection.Contains(node))
            {
                anySelected = true;

                if (deselect)
                    treeView.NodesSelection.Remove(node);
            }

            if (node == treeView.FocusedNode)
                focusInside = true;

            foreach (Node childNode in node.Nodes)
                UpdateNodeSelectionRec(childNode, treeView, deselect, ref anySelected, ref focusInside);
        }

        /// <summary>
        /// Mirrors an expand or collapse from the left pane onto the matching right-pane node. It
        /// first fixes selection in a collapsing subtree, then sets FInChanged so the right pane's
        /// BeforeExpand handler returns at once instead of mirroring back.
        /// </summary>
        private void FFirstTreeListViewNotifyBeforeExpand(Node node, bool expand)
        {
            if (FInChanged)
                return;

            if (!expand)
                UpdateNodeSelection(node, FFirstTreeListView);

            // The node's Tag is cast to CompareItem; the match is made by the
            // FolderComparerResult, not by name.
            Node ctrlNode = FSecondTreeListView.FindNodeByResultInDepth((node.Tag as CompareItem).GetResult());
            if (ctrlNode != null)
            {
                FInChanged = true;

                if (expand)
                    ctrlNode.Expand();
                else
                    ctrlNode.Collapse();
                FInChanged = false;
            }
        }

        /// <summary>
        /// Redraws the node's image after its expanded state changes.
        /// </summary>
        private void FFirstTreeListViewNotifyAfterExpand(Node node, bool expand)
        {
            FFirstTreeListView.UpdateNodeImage(node);
        }

        /// <summary>
        /// Same as FFirstTreeListViewAfterSelect with the panes reversed: mirrors the right pane's
        /// focus onto the left pane.
        /// </summary>
        private void FSecondTreeListViewAfterSelect(Node node)
        {
            if ((Control.ModifierKeys & Keys.Control) != 0)
                return;
            if ((Control.ModifierKeys & Keys.Shift) != 0)
                return;

            if (FInChanged)
                return;

            Node newNode = node != null ? FFirstTreeListView.FindNodeByResultInDepth((node.Tag as CompareItem).GetResult()) : null;
            FInChanged = true;
            FFirstTreeListView.NodesSelection.Clear();
            FFirstTreeListView.FocusedNode = newNode;
            FInChanged = false;
        }

        /// <summary>
        /// Same as FFirstTreeListViewNotifyBeforeExpand with the panes reversed.
        /// </summary>
        private void FSecondTreeListViewNotifyBeforeExpand(Node node, bool expand)
        {
            if (FInChanged)
                return;

            if (!expand)
                UpdateNodeSelection(node, FSecondTreeListView);

            Node ctrlNode = FFirstTreeListView.FindNodeByResultInDepth((node.Tag as CompareItem).GetResult());
            if (ctrlNode != null)
            {
                FInChanged = true;

                if (expand)
                    ctrlNode.Expand();
                else
                    ctrlNode.Collapse();

                FInChanged = false;
            }
        }

        /// <summary>
        /// Redraws the right node's image after its expanded state changes.
        /// </summary>
        private void FSecondTreeListViewNotifyAfterExpand(Node node, bool expand)
        {
            FSecondTreeListView.UpdateNodeImage(node);
        }

        /// <summary>
        /// Copies the left pane's scroll value to the right pane; min is not used. FInChanged stops
        /// the right pane's scroll event from copying the value straight back.
        /// </summary>
        private void FFirstTreeListViewVScrollChanged(int min, int value)
        {
            if (FInChanged)
                return;

            FInChanged = true;

            FSecondTreeListView.SetVScrollValue(value);
            FInChanged = false;
        }

        /// <summary>
        /// Copies the right pane's scroll value to the left pane, guarded by FInChanged in the same
        /// way.
        /// </summary>
        private void FSecondTreeListViewVScrollChanged(int min, int value)
        {
            if (FInChanged)
                return;

            FInChanged = true;

            FFirstTreeListView.SetVScrollValue(value);
            FInChanged = false;
        }

        /// <summary>
        /// Creates a path box docked at the top of the given panel. The left box gets unit index 0
        /// and the Browse callback, the right box unit index 1 and BrowseReverse; the unit index
        /// selects the path history used by AddToHistory and is exchanged by SwapBrowseSettings.
        /// </summary>
        private void CreateBrowsePanel(Panel panel, out BrowseControl control)
        {
            bool isFirst = panel == FSplitContainer.LeftPanel.TopPanel;

            PathChoosing pathChoosing = (isFirst)
                ? new PathChoosing(Browse)
                : new PathChoosing(BrowseReverse);

            BrowseControl.Parameters prm = new BrowseControl.Parameters(true);
            control = new BrowseControl(mServices,
                BrowseControlMode.FolderPathHistoryList,
                isFirst ? 0 : 1, 
                true,
                pathChoosing,
                prm
            );                
            
            control.Dock = DockStyle.Top;
            // Errors from the path box go through OnOperationFailed and are marked handled only
            // when that returns.
            control.OperationFailed += ControlOperationFailed;
            control.SetupTooltip();
            panel.Controls.Add(control);
            control.BringToFront();
        }

        /// <summary>
        /// Tab in the right tree focuses the left tree.
        /// </summary>
        private void SecondTreeListViewTabPressed(object sender, TabEventArgs e)
        {
            ActivateSide(true, false);
        }

        /// <summary>
        /// Tab in the source path box focuses the target path box.
        /// </summary>
        private void SourceHistoryControlTabPressed(object sender, TabEventArgs e)
        {
            ActivateSide(false, true);
        }

        /// <summary>
        /// Tab in the target path box focuses the source path box.
        /// </summary>
        private void TargetHistoryControlTabPressed(object sender, TabEventArgs e)
        {
            ActivateSide(true, true);
        }

        /// <summary>
        /// Callback of the left path box: runs the registered BrowseAction for the source side with
        /// the chosen path; the action's result is cast to bool, so it must return a boxed bool.
        /// </summary>
        private bool Browse(BrowseControl sender, string path)
        {
            BrowseAction action = mServices.Resolve<IActionService>().GetAction<BrowseAction>();
            return (bool)action.Execute(true, path);
        }

        /// <summary>
        /// Callback of the right path box: the same BrowseAction for the target side.
        /// </summary>
        private bool BrowseReverse(BrowseControl sender, string path)
        {
            BrowseAction action = mServices.Resolve<IActionService>().GetAction<BrowseAction>();
            return (bool)action.Execute(false, path);
        }

        /// <summary>
        /// Handled is set only after OnOperationFailed returns; if that method throws again, the
        /// path box sees the exception instead.
        /// </summary>
        void ControlOperationFailed(object sender, OperationFailedEventArgs e)
        {
            OnOperationFailed(e.Exception);
            e.Handled = true;
        }

        /// <summary>
        /// Writes the side's current path and title into its path box; after Dispose the boxes are
        /// gone, so it returns at once.
        /// </summary>
        private void ApplyComparedFolders(bool isSource)
        {
            if (FDisposed)
                return;

            BrowseControl pathControl = isSource ? FSourceHistoryControl : FTargetHistoryControl;
            ComparedFolder folder = isSource ? FComparedArgs.SourceComparedFolder : FComparedArgs.TargetComparedFolder;

            pathControl.InitialPath = folder.Path;
            pathControl.Title = folder.Title;
        }

        /// <summary>
        /// Adds the side's path to the history selected by its box's UnitIndex; a failure goes to
        /// OnOperationFailed, which may throw it again.
        /// </summary>
        private void AddToHistory(bool isSource)
        {
            try
            {
                if (isSource)
                    PathHistoryStore.GetFolders(FSourceHistoryControl.UnitIndex).AddHistory(SourceFolder);
                else
                    PathHistoryStore.GetFolders(FTargetHistoryControl.UnitIndex).AddHistory(TargetFolder);
            }
            catch (Exception ex)
            {
                OnOperationFailed(ex);
            }
        }
        #endregion Private Methods

        #region Internal Members Of FolderCompare

        /// <summary>
        /// Returns the selected items of the active pane, based on IsLeftActive.
        /// </summary>
        internal List<CompareItem> GetSelectedItems()
        {
            if (!IsLeftActive())
                return GetRightSelectedItems();
            return GetLeftSelectedItems();
        }

        /// <summary>
        /// Returns only the top-level nodes of the active pane, not their descendants; the list
        /// capacity is preset to that count, and a node whose Tag is not a CompareItem adds null.
        /// </summary>
        internal List<CompareItem> GetAllItems()
        {
            FCTreeListView activeView = IsLeftActive() ? FFirstTreeListView : FSecondTreeListView;

            List<CompareItem> result = new List<CompareItem>(activeView.Nodes.Count);
            foreach (Node node in activeView.Nodes)
                result.Add(node.Tag as CompareItem); 

            return result;
        }

        /// <summary>
        /// Selected items of the left pane in selection order, whichever side is active.
        /// </summary>
        internal List<CompareItem> GetLeftSelectedItems()
        {
            List<CompareItem> result = new List<CompareItem>();
            foreach (Node node in FFirstTreeListView.NodesSelection)
                result.Add(node.Tag as CompareItem);
            return result;
        }

        /// <summary>
        /// Selected items of the right pane, whichever side is active.
        /// </summary>
        internal List<CompareItem> GetRightSelectedItems()
        {
            List<CompareItem> result = new List<CompareItem>();
            foreach (Node node in FSecondTreeListView.NodesSelection)
                result.Add(node.Tag as CompareItem);
            return result;
        }

        /// <summary>
        /// Returns the result behind the active pane's focused node, or null when no node is
        /// focused.
        /// </summary>
        internal FolderComparerResult GetFocusedResult()
        {
            FCTreeListView activeView = IsLeftActive() ? FFirstTreeListView : FSecondTreeListView;

            return activeView.FocusedNode != null
                   ? (activeView.FocusedNode.Tag as CompareItem).GetResult()
                   : null;
        }

        internal bool IsLeftActive()
        {
            return FActiveFirst;
        }

        /// <summary>
        /// Tests for Shift alone: Shift+Ctrl returns false, unlike the AfterSelect handlers, which
        /// test each key bit separately.
        /// </summary>
        internal bool IsShiftPressed()
        {
            return (Control.ModifierKeys == Keys.Shift);           
        }

        /// <summary>
        /// The source adapter set by InitAdapter; FolderActions reads it through its LeftTree
        /// property.
        /// </summary>
        internal IFileSystemAccess GetLeftTree()
        {
            return FSourceAdapter;
        }

        internal IFileSystemAccess GetRightTree()
        {
            return FTargetAdapter;
        }

        internal FolderActions GetActions()
        {
            return FUpdater;
        }

        /// <summary>
        /// The result tree last registered by the session; null until a comparison or refresh has
        /// registered one.
        /// </summary>
        internal FolderComparerResult GetCurrentResult()
        {
            return FAsyncOperations.GetCurrentResult();
        }

        /// <summary>
        /// True while the comparison thread or the apply-results thread field is set; each thread
        /// clears its field when it finishes, and abort or dispose clears it too.
        /// </summary>
        internal bool HasBusySession()
        {
            return FAsyncOperations.IsRunning();
        }

        internal bool HasTreeFocus()
        {
            // True when either pane has focus; the path boxes do not count.
            return FFirstTreeListView.Focused || FSecondTreeListView.Focused;
        }

        internal IActionService GetActionService()
        {
            return mServices.Resolve<IActionService>();
        }

        /// <summary>
        /// Opens the folder dialog of that side's path box.
        /// </summary>
        internal void OpenBrowseDialog(bool isSource)
        {
            if (isSource)
            {
                FSourceHistoryControl.OpenDialog();
                return;
            }
            FTargetHistoryControl.OpenDialog();
        }

        /// <summary>
        /// Activates a side and focuses its tree rather than its path box.
        /// </summary>
        internal void SetActiveSide(bool isSource)
        {
            ActivateSide(isSource, false);
        }

        /// <summary>
        /// Makes one side active. When the side changes, a single selection on the pane losing
        /// activity is dropped and the newly active pane's focused node joins its selection.
        /// Example: the left pane is active with its focused node selected and Tab is pressed in
        /// it, so the left selection is cleared, the right focused node is selected and the right
        /// tree gets focus. The flag is set first, so the later GotFocus only sets the same value
        /// again.
        /// </summary>
        internal void ActivateSide(bool isSource, bool focusAddress)
        {
            if (isSource != IsLeftActive())
            {
                FActiveFirst = isSource;

                if (IsLeftActive())
                {
                    // Only a single selection is dropped; a multi-selection on the other pane is
                    // kept.
                    if (FSecondTreeListView.NodesSelection.Count == 1)
                        FSecondTreeListView.NodesSelection.Remove(FSecondTreeListView.FocusedNode);

                    if (FFirstTreeListView.FocusedNode != null)
                        FFirstTreeListView.NodesSelection.Add(FFirstTreeListView.FocusedNode);
                }
                else
                {
                    if (FFirstTreeListView.NodesSelection.Count == 1)
                        FFirstTreeListView.NodesSelection.Remove(FFirstTreeListView.FocusedNode);

                    if (FSecondTreeListView.FocusedNode != null)
                        FSecondTreeListView.NodesSelection.Add(FSecondTreeListView.FocusedNode);
                }
            }

            // restore control focus
            if (focusAddress)
            {
                // With focusAddress the side's path box is activated instead of its tree.
                if (isSource)
                    FSourceHistoryControl.Activate();
                else
                    FTargetHistoryControl.Activate();
            }
            else
            {
                if (isSource)
                    FocusActiveTreeListView(FFirstTreeListView);
                else
                    FocusActiveTreeListView(FSecondTreeListView);
            }
        }

        /// <summary>
        /// Focuses the first top-level node when nothing is focused, so keyboard navigation in a
        /// non-empty tree starts on a node.
        /// </summary>
        private void FocusActiveTreeListView(FCTreeListView treeView)
        {
            if (treeView.FocusedNode == null && treeView.Nodes.Count > 0)
                treeView.FocusedNode = treeView.Nodes[0];
            treeView.Focus();
        }

        /// <summary>
        /// Both panes reapply column visibility from their own settings.
        /// </summary>
        internal void RefreshColumns()
        {
            FFirstTreeListView.UpdateColumnsVisibility();
            FSecondTreeListView.UpdateColumnsVisibility();
        }

        /// <summary>
        /// After dispose nothing is reported as changed, because the boxes are gone.
        /// </summary>
        internal bool IsBrowseChanged(bool source)
        {
            // Otherwise it reports the path box's IsChanged flag for the requested side.
            if (FDisposed)
                return false;

            if (!source)
                return FTargetHistoryControl.IsChanged;
            else
                return FSourceHistoryControl.IsChanged;
        }

        /// <summary>
        /// Returns the text currently in the path box, which may differ from the applied
        /// InitialPath; null after Dispose.
        /// </summary>
        internal string GetCurrentPath(bool source)
        {
            if (FDisposed)
                return null;

            if (!source)
                return FTargetHistoryControl.CurrentPath;
            else
                return FSourceHistoryControl.CurrentPath;
        }

        /// <summary>
        /// Writes the box's own title and initial path back into it through SetBrowseTitleAndPath.
        /// </summary>
        internal void RefreshBrowseTitle(bool source)
        {
            // This returns when the control is disposed, because the boxes are gone.
            if (FDisposed)
                return;

            // Chooses the source or target box by the flag.
            BrowseControl control = source ? FSourceHistoryControl : FTargetHistoryControl;
            SetBrowseTitleAndPath(source, control.Title, control.InitialPath);
        }

        /// <summary>
        /// The title is cleared so the box shows the path.
        /// </summary>
        internal void SetBrowsePath(bool isSource, string path)
        {
            SetBrowseTitleAndPath(isSource, string.Empty, path);
        }

        /// <summary>
        /// Exchanges the history unit, initial path, title and current path between the two path
        /// boxes after a swap; it does nothing once Dispose has set the boxes to null.
        /// </summary>
        internal void SwapBrowseSettings()
        {
            if (FSourceHistoryControl != null && FTargetHistoryControl != null)
            {
                // The holder keeps the source values in constructor order: item 1 unit index, item
                // 2 initial path, item 3 current path, item 4 title.
                BrowseSettings<int, string, string, string> temp = new BrowseSettings<int, string, string, string>(
                    FSourceHistoryControl.UnitIndex,
                    FSourceHistoryControl.InitialPath,
                    FSourceHistoryControl.CurrentPath,
                    FSourceHistoryControl.Title);

                FSourceHistoryControl.UnitIndex = FTargetHistoryControl.UnitIndex;
                FSourceHistoryControl.InitialPath = FTargetHistoryControl.InitialPath;
                FSourceHistoryControl.Title = FTargetHistoryControl.Title;
                FSourceHistoryControl.CurrentPath = FTargetHistoryControl.CurrentPath;

                // Restored in the order used for the source box, with the current path set last.
                FTargetHistoryControl.UnitIndex = temp.GetItem1();
                FTargetHistoryControl.InitialPath = temp.GetItem2();
                FTargetHistoryControl.Title = temp.GetItem4();
                FTargetHistoryControl.CurrentPath = temp.GetItem3();
            }
        }

        /// <summary>
        /// Sets a box's title and initial path together; returns after Dispose, since the boxes are
        /// gone.
        /// </summary>
        private void SetBrowseTitleAndPath(bool source, string title, string path)
        {
            if (FDisposed)
                return;

            BrowseControl control = source ? FSourceHistoryControl : FTargetHistoryControl;
            control.Title = title;
            control.InitialPath = path;
        }

        #endregion Internal Methods

        #region Color Settings
        /// <summary>
        /// Drawn by SplitterPaint; set in CreateSplittersFrame and replaced by UpdateColors.
        /// </summary>
        private Pen FSplitterPen;

        /// <summary>
        /// Attaches or detaches ColorChanged; when no ColorProvider is registered, it does nothing
        /// in either direction.
        /// </summary>
        private void SubscribeColorChange(bool activate)
        {
            if (mServices.CanResolve(typeof(ColorProvider)))
            {
                ColorProvider colorProvider = mServices.Resolve<ColorProvider>();

                if (activate)
                    colorProvider.Changed += ColorChanged;
                else
                    colorProvider.Changed -= ColorChanged;
            }
        }

        /// <summary>
        /// Applies the background colour and the splitter pen from the ColorProvider, then
        /// invalidates the visible splitters so they repaint with the new pen; with no provider,
        /// nothing changes.
        /// </summary>
        private void UpdateColors()
        {
            if (mServices.CanResolve(typeof(ColorProvider)))
            {
                ColorProvider colorProvider = mServices.Resolve<ColorProvider>();

                BackColor = colorProvider.GetColor(ColorIndex.DefaultUsual);
                FSplitterPen = colorProvider.GetPen(ColorIndex.UnresolvedGridLine);

                foreach (DoubleBufferedSplitter splitter in FSplitContainer.VericalSplitters)
                    if (splitter.Visible)
                        splitter.Invalidate();
            }
        }
        #endregion

        /// <summary>
        /// Tears down once: FDisposed makes later calls return before base.Dispose. With disposing
        /// true it unhooks events, disposes both panes while tracing their errors instead of
        /// throwing them, drops the file comparer, aborts the session's threads, disposes the path
        /// boxes and the service container, and tells FComparedArgs that the comparison closed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (FDisposed)
                return;
            FDisposed = true;
            if (disposing)
            {
                SubscribeColorChange(false);

                // Removing a newly built delegate for the same method detaches the handler added
                // earlier with the method group.
                FFirstTreeListView.AfterSelect -= new TreeListView.AfterSelectHandler(FFirstTreeListViewAfterSelect);
                FFirstTreeListView.NotifyBeforeExpand -= FFirstTreeListViewNotifyBeforeExpand;
                FFirstTreeListView.NotifyAfterExpand -= FFirstTreeListViewNotifyAfterExpand;
                FFirstTreeListView.VScrollChanged -= FFirstTreeListViewVScrollChanged;
                FFirstTreeListView.NodesSelection.UpdateNodeRequired -= OnNodeUpdateRequired;
                FFirstTreeListView.NodesSelection.UpdateNodesRequired -= OnSelectionChanged;
                // A failure while disposing the pane is traced so the rest of the teardown still
                // runs.
                try
                {
                    FFirstTreeListView.Dispose();
                }
                catch (Exception e)
                {
                    Tracer.WriteException(e);
                }

                FSecondTreeListView.AfterSelect -= FSecondTreeListViewAfterSelect;
                FSecondTreeListView.NotifyBeforeExpand -= FSecondTreeListViewNotifyBeforeExpand;
                FSecondTreeListView.NotifyAfterExpand -= FSecondTreeListViewNotifyAfterExpand;
                FSecondTreeListView.VScrollChanged -= FSecondTreeListViewVScrollChanged;
                FSecondTreeListView.NodesSelection.UpdateNodeRequired -= OnNodeUpdateRequired;
                FSecondTreeListView.NodesSelection.UpdateNodesRequired -= OnSelectionChanged;
                
                try
                {
                    FSecondTreeListView.Dispose();
                }
                catch (Exception e)
                {
                    Tracer.WriteException(e);
                }

                // Goes through the setter, which unhooks, disposes and unregisters the current
                // comparer.
                FileComparer = null;
                // Aborts any running comparison or apply thread; the field is then cleared, so
                // later code must not use the session.
                FAsyncOperations.Dispose();
                FAsyncOperations = null;

                GlobalServices.OptionsStorage.GetOptions<FolderCompareOptions>().OptionChanged -= OptionChanged;

                // The boxes are set to null after disposal; the FDisposed checks keep the browse
                // helpers from reaching them.
                if (FSourceHistoryControl != null)
                {
                    FSourceHistoryControl.Dispose();
                    FSourceHistoryControl = null;
                }
                if (FTargetHistoryControl != null)
                {
                    FTargetHistoryControl.Dispose();
                    FTargetHistoryControl = null;
                }

                foreach (DoubleBufferedSplitter splitter in FSplitContainer.VericalSplitters)
                    splitter.Paint -= SplitterPaint;

                // The container is disposed even when it came from a parent.
                mServices.Dispose();
                FComparedArgs.OnCloseCompare();
             }
             base.Dispose(disposing);
        }

        /// <summary>
        /// The storage's options changed: their settings are copied into FOptions, except that
        /// FOptions keeps its own hide-empty-folders and hide-identical-files values.
        /// </summary>
        private void OptionChanged(object sender, CompareOptionsChangeEventArgs e)
        {
            FolderCompareOptions FNewOptions = GlobalServices.OptionsStorage.GetOptions<FolderCompareOptions>();
            ApplyOptionsInternal(FNewOptions, FOptions);
        }

        /// <summary>
        /// FOptions changed: the comparison is restarted or the views rebuilt according to the
        /// changed categories, then FOptions is copied into the storage's object, which keeps its
        /// own two hide flags. The two hide flags therefore never cross between the objects through
        /// these handlers.
        /// </summary>
        private void OptionChangedCritical(object sender, CompareOptionsChangeEventArgs e)
        {
            UpdateInterface(e.IsCategoryChanged(FolderCompareOptions.ComparisonCriticalCategory), e.IsCategoryChanged(FolderCompareOptions.VisualTreeCriticalCategory));

            FolderCompareOptions FOldOptions = FOptions;
            FolderCompareOptions FNewOptions = GlobalServices.OptionsStorage.GetOptions<FolderCompareOptions>();
            
            ApplyOptionsInternal(FOldOptions, FNewOptions);
        }

        /// <summary>
        /// Set while one options object is copied into the other, so an OptionChanged raised by
        /// that copy returns at once instead of copying back.
        /// </summary>
        private bool FApplyingOptions;

        /// <summary>
        /// Copies every setting from sourseOptions to destOptions except the two hide flags, which
        /// destOptions keeps. BeginUpdate and EndUpdate bracket the copy, and EndUpdate runs before
        /// the guard clears, so any change event it raises still finds the guard set.
        /// </summary>
        private void ApplyOptionsInternal(FolderCompareOptions sourseOptions, FolderCompareOptions destOptions)
        {
            if (FApplyingOptions)
                 return;

            destOptions.BeginUpdate();
            FApplyingOptions = true;

            try
            {
                // Snapshot order: item 1 is IsHideEmptyFolders and item 2 is IsHideIdenticalFiles,
                // restored below after Assign.
                OptionsSnapshot<bool, bool> save = new OptionsSnapshot<bool, bool>(destOptions.IsHideEmptyFolders, destOptions.IsHideIdenticalFiles);
                destOptions.Assign(sourseOptions);
                destOptions.IsHideIdenticalFiles = save.GetItem2();
                destOptions.IsHideEmptyFolders = save.GetItem1();
            }
            finally
            {
                destOptions.EndUpdate();
                FApplyingOptions = false;
            }
        }

        /// <summary>
        /// Performs the user's file operations on the two sides and refreshes the views afterwards.
        /// FSkip and FAllow hold answers the user asked to remember: FSkip for the
        /// target-modification prompt, reset by each TransferItems, and FAllow for the overwrite
        /// prompt in DataProviderCopy, reset by each CopyToTree.
        /// </summary>
        internal sealed class FolderActions
        {
            /// <summary>
            /// The Windows message number for turning window redraw off and on; SwapSourceAndTarget
            /// sends it with 0 and then 1.
            /// </summary>
            private const int WM_SETREDRAW = 11;

            private readonly FolderCompareControl mCompare;
            private ILogService FLogService;
            private bool? FSkip;
            private bool? FAllow;

            public FolderActions(FolderCompareControl compare)
            {
                this.mCompare = compare;
            }

            private IFileSystemAccess LeftTree
            {
                get { return mCompare.GetLeftTree(); }
            }

            private IFileSystemAccess RightTree
            {
                get { return mCompare.GetRightTree(); }
            }

            /// <summary>
            /// Resolved from the container on first use and cached; it stays null if no ILogService
            /// is registered.
            /// </summary>
            private ILogService LogService
            {
                get
                {
                    if (FLogService == null && mCompare.mServices.CanResolve(typeof(ILogService)))
                        FLogService = mCompare.mServices.Resolve<ILogService>();
                    return FLogService;
                }
            }

            /// <summary>
            /// Rebuilds both views from the current result inside DoUpdate. On failure the error
            /// goes to OnOperationFailed, and if that returns, both panes drop their saved context.
            /// </summary>
            internal void RefreshViewsSafely()
            {
                try
                {
                    DoUpdate(new MethodInvoker(UpdateStructureInternal));
                }
                catch (Exception e)
                {
                    mCompare.OnOperationFailed(e);
                    mCompare.FFirstTreeListView.ClearContext();
                    mCompare.FSecondTreeListView.ClearContext();
                }
            }

            /// <summary>
            /// Exchanges the folders of both sides. Redraw of the control is turned off while the
            /// folders, adapters and path boxes are swapped and the comparison restarts, then
            /// turned on again and repainted in one pass. SetActiveSide with the current side
            /// changes no selection; it only refocuses that side's tree.
            /// </summary>
            internal void SwapSourceAndTarget()
            {
                mCompare.SetActiveSide(mCompare.IsLeftActive());
                // Reading Handle creates the window handle if it does not exist yet.
                UnsafeNativeMethods.SendMessage(mCompare.Handle, WM_SETREDRAW, 0, 0);
                ComparedFolder folder = mCompare.FComparedArgs.SourceComparedFolder;
                mCompare.FComparedArgs.SourceComparedFolder = mCompare.FComparedArgs.TargetComparedFolder;
                mCompare.FComparedArgs.TargetComparedFolder = folder;
                // Both adapters are rebuilt before StartComparison, because the engine reads them.
                mCompare.InitAdapter(true);
                mCompare.InitAdapter(false);
                mCompare.FAsyncOperations.StartComparison();

                mCompare.SwapBrowseSettings();
                UnsafeNativeMethods.SendMessage(mCompare.Handle, WM_SETREDRAW, 1, 0);
                mCompare.Refresh();
                mCompare.RaiseDocumentNameChanging();
            }

            /// <summary>
            /// Runs each pane's SmartCollapse inside DoUpdate, so the panes repaint once.
            /// </summary>
            internal void SmartCollapseAll()
            {
                DoUpdate(new MethodInvoker(SmartCollapse));
            }

            /// <summary>
            /// Collapses every node in both panes inside one update bracket.
            /// </summary>
            internal void CollapseAllNodes()
            {
                DoUpdate(new MethodInvoker(delegate
                {
                    mCompare.FFirstTreeListView.CollapseAll();
                    mCompare.FSecondTreeListView.CollapseAll();
                }));
            }

            /// <summary>
            /// Expands every node in both panes inside one update bracket.
            /// </summary>
            internal void ExpandAllNodes()
            {
                DoUpdate(new MethodInvoker(delegate
                {
                    mCompare.FFirstTreeListView.ExpandAll();
                    mCompare.FSecondTreeListView.ExpandAll();
                }));
            }
            
            /// <summary>
            /// Selects all nodes of the active pane only.
            /// </summary>
            internal void SelectAllNodes()
            {
                if (mCompare.IsLeftActive())
                    mCompare.FFirstTreeListView.SelectAllNodes();
                else
                    mCompare.FSecondTreeListView.SelectAllNodes();
            }

            /// <summary>
            /// Starts a full rescan of both folders, aborting one already running.
            /// </summary>
            internal void RefreshSession()
            {
                mCompare.FAsyncOperations.StartComparison();
            }
            
            /// <summary>
            /// Orders the results by their place in the result tree and processes them on the
            /// session's apply thread.
            /// </summary>
            internal void ApplyResults(List<FolderComparerResult> results)
            {
                mCompare.FAsyncOperations.ApplyResultsAsync(ProcessNodeList(results));
            }

            /// <summary>
            /// Makes one side match the other for the chosen items. The side of the first item
            /// decides the direction and items from the other side are ignored. Each item's result
            /// subtree is split into nodes to copy and nodes that exist only on the destination and
            /// are to be deleted. The user confirms a summary, then copies and deletions run, and
            /// the comparison is rebuilt with copied files marked Identical. Returns false when
            /// nothing was done, the user cancelled, or any step failed.
            /// </summary>
            internal bool TransferItems(List<CompareItem> nodes, bool keepExtraItems)
            {
                FSkip = null;
                StringBuilder stringBuilder;
                OperationStatus status = OperationStatus.OK;
                LogService.Clear();

                List<CompareItem> processNodeList = ProcessNodeList(nodes);
                // ProcessNodeList keeps only items whose results it finds in the tree; with none
                // left there is nothing to do.
                if (processNodeList.Count == 0)
                    return false;

                bool fromSource = processNodeList[0].IsSourceSelected();
                List<CompareNode> nodesToCopy = new List<CompareNode>();
                List<CompareNode> nodesToDelete = new List<CompareNode>();

                foreach (CompareItem selectedListViewItem in processNodeList)
                {
                    // Items from the side opposite the first item are skipped, so one call copies
                    // in one direction only.
                    if (selectedListViewItem.IsSourceSelected() == fromSource)
                        CollectNodes(selectedListViewItem.GetResult(), selectedListViewItem.IsSourceSelected(), nodesToCopy, nodesToDelete);
                }

                // With keepExtraItems, items found only on the destination are kept.
                if (keepExtraItems)
                    nodesToDelete.Clear();

                if (nodesToCopy.Count == 0 && nodesToDelete.Count == 0)
                    return false;

                // The destination is the side opposite the chosen items; the source is the side
                // they were chosen on.
                IFileSystemAccess targetTree = fromSource ? mCompare.GetRightTree() : mCompare.GetLeftTree();
                IFileSystemAccess sourceTree = fromSource ? mCompare.GetLeftTree() : mCompare.GetRightTree();

                int newFiles = 0;
                int overwrittenFiles = 0;
                int deletedFiles = 0;
                int createdFolders = 0;
                int deletedFolders = 0;

                foreach (CompareNode node in nodesToCopy)
                {
                    if (node is IFileNode)
                    {
                        NodePath path = NodePath.FromNode(node);

                        // True means the file exists on the target and will be overwritten. The
                        // counters only feed the prompt text.
                        if (targetTree.NodeExists(path, false))
                            overwrittenFiles++;
                        else
                            newFiles++;
                    }
                }

                // Every delete node counts either as a file or, otherwise, as a folder.
                foreach (CompareNode node in nodesToDelete)
                {
                    if (node is IFileNode)
                        deletedFiles++;
                    else
                        deletedFolders++;
                }

                // Each folder returned for the copy list that does not yet exist on the
                // destination adds one to the count of folders to create.
                List<CompareNode> containers = TreeUtils.GetAllContainers(nodesToCopy, CompareNodeTreeAdapter.Instance);
                foreach (CompareNode node in containers)
                {
                    NodePath path = NodePath.FromNode(node);

                    if (!targetTree.NodeExists(path, true))
                        createdFolders++;
                }

                // The prompt is shown only when at least one counter is above zero. Each line goes
                // through AppendCountItemEntry; for example, newFiles 3 yields a line with "3
                // files" and newFiles 1 one with "1 file".
                if (newFiles + overwrittenFiles + deletedFiles + createdFolders + deletedFolders > 0)
                {
                    stringBuilder = new StringBuilder();
                    stringBuilder.AppendLine(string.Format("The operation will change the source folder '{0}':", sourceTree.GetRootPath()));
                    stringBuilder.AppendLine(string.Format("to make the folder '{0}' identical to it.", targetTree.GetRootPath()));
                    stringBuilder.AppendLine("\r\nThe operation will include to run the following actions:\r\n----------------------------------------");
                    if (newFiles > 0)
                        stringBuilder.AppendLine(AppendCountItemEntry("{0} file{1} will be copied from destination folder to source", newFiles));
                    if (overwrittenFiles > 0)
                        stringBuilder.AppendLine(AppendCountItemEntry("Read-Only flag will be removed for write in {0} file{1}", overwrittenFiles));
                    if (deletedFiles > 0)
                        stringBuilder.AppendLine(AppendCountItemEntry(StringResolver.LookupString(755386885), deletedFiles));
                    if (createdFolders > 0)
                        stringBuilder.AppendLine(AppendCountItemEntry("{0} folder{1} will be created in source", createdFolders));
                    if (deletedFolders > 0)
                        stringBuilder.AppendLine(AppendCountItemEntry(StringResolver.LookupString(755387087), deletedFolders));
                    // Ends the last line with a full stop, before the line break AppendLine added.
                    stringBuilder.Insert(stringBuilder.Length - Environment.NewLine.Length, '.');
                    // The question is appended after the list of actions.
                    stringBuilder.AppendLine("Do you want to continue?");

                    IMessageService messageService = mCompare.mServices.Resolve<IMessageService>();
                    // Cancel returns before any file is touched and without showing the log; the
                    // dialog caption depends on keepExtraItems.
                    if (!messageService.ShowPromptOkCancel(stringBuilder.ToString(), keepExtraItems ? "Compare Source" : "Compare Target"))
                        return false;
                }

                bool result = true;
                // Collects copied files as Identical so the rebuild after copying does not show
                // them as changed.
                Dictionary<NodePath, ComparisonState> completedNodes = new Dictionary<NodePath, ComparisonState>();

                // A Cancel answer stops the remaining copies and the deletions below; the
                // comparison is still refreshed.
                foreach (CompareNode node in nodesToCopy)
                {
                    // OK records the file; No marks the whole call as failed but goes on with the
                    // next node; Cancel stops.
                    status = CopyNode(node, fromSource);
                    if (status == OperationStatus.OK)
                    {
                        // Only files are recorded; folders get their state from their children.
                        if (node is IFileNode)
                            completedNodes.Add(NodePath.FromNode(node), ComparisonState.Identical);
                    }
                    else if (status == OperationStatus.No)
                        result = false;
                    else if (status == OperationStatus.Cancel)
                    {
                        result = false;

                        break;
                    }
                }

                // Deletions run only when extra items are not kept and no copy was cancelled;
                // deletions go to the side opposite fromSource, since those nodes exist only on
                // the destination.
                if (!keepExtraItems && status != OperationStatus.Cancel)
                    foreach (CompareNode node in nodesToDelete)
                        if (!DeleteNode(node, !fromSource))
                            result = false;

                // The result tree is rebuilt even when some steps failed, so the views show what
                // happened on disk.
                mCompare.FAsyncOperations.RefreshComparisonWithStates(completedNodes);

                // On any failure the collected log messages are shown.
                if (!result)
                    LogService.ShowMessages(true);
                return result;
            }

            /// <summary>
            /// Copies the chosen items into a plain folder on disk. The folder is normalised with
            /// Path.GetFullPath; an invalid path shows an error box and returns false. A missing
            /// folder is created only after the user answers Yes. The copy itself goes through
            /// CopyToTree with a file-system provider rooted at the folder.
            /// </summary>
            internal bool CopyToFolder(List<CompareItem> nodes, string folder, StructureCopyMode copyMode)
            {
                bool exists = false;
                try
                {
                    // GetFullPath can throw for a malformed path, which lands in the catch below.
                    folder = Path.GetFullPath(folder);
                    exists = Directory.Exists(folder);
                }
                catch (Exception ex)
                {
                    CustomMessageBox.Show(string.Format(StringResolver.LookupString(755387261), folder, ex.Message), StringResolver.LookupString(755387218),
                        CustomMessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return false;
                }

                if (!exists)
                {
                    // Any answer other than Yes returns false without creating the folder.
                    if (CustomMessageBox.Show(string.Format(StringResolver.LookupString(755387182), folder), StringResolver.LookupString(755387165),
                        CustomMessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                        return false;

                    try
                    {
                        Directory.CreateDirectory(folder);
                    }
                    catch (Exception ex)
                    {
                        CustomMessageBox.Show(string.Format(StringResolver.LookupString(755387375), folder, ex.Message), StringResolver.LookupString(755387218),
                            CustomMessageBoxButtons.OK, MessageBoxIcon.Hand);
                        return false;
                    }
                }

                // A new provider rooted at the chosen folder becomes the destination tree for
                // CopyToTree.
                FileSystemNodeInfoProvider target = new FileSystemNodeInfoProvider(mCompare.mServices, folder);
                return CopyToTree(nodes, target, copyMode);
            }

            /// <summary>
            /// Copies the selected nodes into another tree. In Relative mode the paths are kept
            /// from the topmost selected folder down; in Base mode they are kept from the root.
            /// Mixing sides throws. This method returns false when the user cancels.
            /// </summary>
            internal bool CopyToTree(List<CompareItem> nodesToCopy, IFileSystemAccess target, StructureCopyMode copyMode)
            {
                // A null target throws ArgumentNullException.
                if (target == null)
                    throw new ArgumentNullException();

                // Overwrite answers remembered during an earlier call are dropped, so the question
                // is asked again.
                FAllow = null;

                // A null or empty list copies nothing and returns true.
                if (nodesToCopy != null && nodesToCopy.Count > 0)
                {
                    IFileSystemAccess oldContext;
                    List<CompareNode> nodesList;

                    // All items must come from the side of the first item; a mismatch throws
                    // before any file is copied.
                    bool copyFromSource = nodesToCopy[0].IsSourceSelected();

                    nodesList = new List<CompareNode>(nodesToCopy.Count);

                    // Items without a node on their chosen side are left out of the copy list.
                    foreach (CompareItem info in nodesToCopy)
                        if (info.IsSourceSelected() != copyFromSource)
                            throw new InvalidOperationException("Different sides copying files");
                        else
                            if (info.GetNode() != null)
                                nodesList.Add(info.GetNode());

                    CompareNode fromNode = null;

                    // Relative starts from the common ancestor, but that value is replaced for
                    // each node in the loop below; Base keeps the root of the first node, so every
                    // path is copied in full from the root.
                    switch (copyMode)
                    {
                        case StructureCopyMode.Relative:
                            fromNode = TreeUtils.FindCommonAncestor(nodesList, CompareNodeTreeAdapter.Instance);
                            break;
                        case StructureCopyMode.Base:
                            fromNode = TreeUtils.GetRoot(nodesList[0], CompareNodeTreeAdapter.Instance);
                            break;
                    }

                    // The set of folders among the chosen nodes.
                    HashSet<TreeUtils.NodeKey<CompareNode>> nodeSet = TreeUtils.GetSubSet(
                        nodesList,
                        delegate(CompareNode node)
                        {
                            return node is IFolderNode;
                        });

                    // Starts with every chosen folder; each folder that FindNearestParent returns
                    // for some chosen node is removed below.
                    HashSet<TreeUtils.NodeKey<CompareNode>> parentFolders = new HashSet<TreeUtils.NodeKey<CompareNode>>(nodeSet);

                    foreach (CompareNode node in nodesList)
                    {
                        // Stops early once no folder is left to remove.
                        if (parentFolders.Count == 0)
                            break;

                        CompareNode parent = TreeUtils.FindNearestParent(node, nodeSet, CompareNodeTreeAdapter.Instance);

                        if (parent != null)
                            parentFolders.Remove(new TreeUtils.NodeKey<CompareNode>(parent));
                    }

                    // Every chosen folder still in the set has all its descendants appended to
                    // nodesList, so its whole contents are copied.
                    foreach (TreeUtils.NodeKey<CompareNode> key in parentFolders)
                        TreeUtilsIterateChildNodesRec(nodesList, key.Node as IFolderNode);

                    // Reads from the adapter of the side the items were chosen on.
                    oldContext = copyFromSource ? LeftTree : RightTree;
                    foreach (CompareNode node in nodesList)
                    {
                        // In Relative mode the path is kept from the parent of the farthest chosen
                        // folder above the node, or from the node's own parent when there is none.
                        // Example: a file X\y.txt chosen with none of its folders is copied as
                        // y.txt, while files under a chosen folder A keep their path from A, as
                        // A\B\c.txt.
                        if (copyMode == StructureCopyMode.Relative)
                        {
                            fromNode = TreeUtils.FindFarthestParent(node, nodeSet, CompareNodeTreeAdapter.Instance);

                            fromNode = fromNode == null ? node.ParentNode : fromNode.ParentNode;
                        }

                        NodePath sourcePath = NodePath.FromNode(node);

                        // The destination path is the node's path taken relative to fromNode.
                        NodePath targetPath = NodePath.FromNode(node, fromNode);

                        OperationStatus status = DataProviderCopy(sourcePath, targetPath,
                            oldContext, target, node is IFolderNode);

                        // Cancel stops the whole copy and returns false; No skips only this node.
                        if (status == OperationStatus.Cancel)
                            return false;
                    }
                }
                return true;
            }

            /// <summary>
            /// Deletes each chosen item from the side it was chosen on, in the order of the result
            /// tree, then rebuilds the comparison. permanent is passed on inverted as the third
            /// argument of TryDeleteNode. Returns false and shows the log when any delete failed.
            /// </summary>
            internal bool DeleteItems(List<CompareItem> nodesToDelete, bool permanent)
            {
                LogService.Clear();

                List<CompareItem> processNodeList = ProcessNodeList(nodesToDelete);
                bool result = true;

                foreach (CompareItem item in processNodeList)
                {
                    CompareNode node = item.IsSourceSelected() ? item.GetResult().SourceNode : item.GetResult().TargetNode;
                    if (!DeleteNode(node, item.IsSourceSelected(), permanent))
                        result = false;
                }

                // The result tree is rebuilt once after all deletions, not after each one.
                mCompare.FAsyncOperations.RefreshComparison();

                if (!result)
                    LogService.ShowMessages(true);
                return result;
            }

            /// <summary>
            /// Starts inline renaming in the pane of the given side after checking that the node
            /// still exists there; if it is missing, the log is shown and nothing is edited.
            /// RenameNode runs when the edit is committed.
            /// </summary>
            internal void BeginRename(FolderComparerResult result, bool isSource)
            {
                LogService.Clear();

                if (!CanModifyNode(isSource, isSource ? result.SourceNode : result.TargetNode, false))
                    return;

                if (isSource)
                {
                    mCompare.FFirstTreeListView.EditNode(result, true, new FCTreeListView.RenameEventHandler(RenameNode));
                    return;
                }
                mCompare.FSecondTreeListView.EditNode(result, false, new FCTreeListView.RenameEventHandler(RenameNode));
            }

            /// <summary>
            /// Creates a new folder under the given result, or under the root when result is null,
            /// and then starts renaming it. The log is shown when creation fails; renaming starts
            /// only when the new folder's result was found.
            /// </summary>
            internal bool CreateFolderAndEdit(FolderComparerResult result, bool isSource)
            {
                LogService.Clear();

                if (result == null)
                    result = mCompare.GetCurrentResult();

                FolderComparerResult createdResult = null;
                bool created = CreateFolder(result, isSource, ref createdResult);

                if (!created)
                    LogService.ShowMessages(true);

                if (created && createdResult != null)
                    BeginRename(createdResult, isSource);

                return created;
            }

            /// <summary>
            /// Checks that the node is still present in the chosen side's tree.
            /// </summary>
            internal bool CanModifyNode(bool isSource, CompareNode node, bool silent)
            {
                IFileSystemAccess tree = isSource ? LeftTree : RightTree;
                return CheckNodeExists(tree, node, silent);
            }

            /// <summary>
            /// Writes a message naming the item type and name when the node is gone; silent only
            /// keeps the log from being shown now.
            /// </summary>
            internal bool CheckNodeExists(IFileSystemAccess tree, CompareNode node, bool silent)
            {
                bool available = tree.IsNodeAvailable(node);

                if (!available)
                {
                    LogService.WriteMessage(string.Format(StringResolver.LookupString(755387317),
                        node is IFolderNode ? StringResolver.LookupString(755385898) : StringResolver.LookupString(755385951),
                        node.Name));

                    if (!silent)
                        LogService.ShowMessages(true);
                }

                return available;
            }

            /// <summary>
            /// Focuses and selects the result in both panes and scrolls it into view. Nothing
            /// changes unless both panes contain a node for it. FInChanged is held for the whole
            /// change, so the AfterSelect and scroll handlers do not mirror it again.
            /// </summary>
            internal void SelectResult(FolderComparerResult result)
            {
                // A null result throws ArgumentNullException.
                if (result == null)
                    throw new ArgumentNullException(StringResolver.LookupString(755386322));

                mCompare.FInChanged = true;
                try
                {
                    Node leftNode = mCompare.FFirstTreeListView.FindNodeByResultInDepth(result);
                    Node rightNode = mCompare.FSecondTreeListView.FindNodeByResultInDepth(result);

                    if (leftNode != null && rightNode != null)
                    {
                        DoUpdate(new MethodInvoker(delegate
                        {
                            mCompare.FFirstTreeListView.FocusedNode = leftNode;
                            mCompare.FFirstTreeListView.NodesSelection.Clear();
                            mCompare.FFirstTreeListView.NodesSelection.Add(leftNode);
                            leftNode.MakeVisible();

                            mCompare.FSecondTreeListView.FocusedNode = rightNode;
                            mCompare.FSecondTreeListView.NodesSelection.Clear();
                            mCompare.FSecondTreeListView.NodesSelection.Add(rightNode);
                            rightNode.MakeVisible();
                        }));

                        // EnsureVisible runs after DoUpdate has ended the update bracket on both
                        // panes.
                        mCompare.FFirstTreeListView.EnsureVisible(leftNode);
                        mCompare.FSecondTreeListView.EnsureVisible(rightNode);
                    }
                }
                finally
                {
                    // Cleared in finally, so an exception cannot leave the mirroring handlers
                    // switched off.
                    mCompare.FInChanged = false;
                }

                mCompare.Refresh();
            }

            /// <summary>
            /// Applies the predicate to the items of the active pane through its SelectNodes.
            /// </summary>
            internal void SelectItems(Predicate<CompareItem> match)
            {
                FCTreeListView treeView = mCompare.IsLeftActive() ? mCompare.FFirstTreeListView : mCompare.FSecondTreeListView;
                treeView.SelectNodes(delegate(Node node)
                {
                    return match(node.Tag as CompareItem);
                });
            }

            /// <summary>
            /// Collects the files covered by the current selection, with selected folders expanded
            /// into all their descendants, then selects in the active pane every file item not in
            /// that set. Folders are never selected by this. Example: with folder F holding a.txt
            /// and b.txt selected and c.txt outside it, only c.txt matches.
            /// </summary>
            internal void InvertSelection()
            {
                List<CompareNode> list = new List<CompareNode>();
                foreach (CompareItem root in mCompare.GetSelectedItems())
                {
                    if (root.GetNode() is IFileNode)
                        list.Add(root.GetNode());
                    else
                        if (root.GetNode() is IFolderNode)
                            TreeUtilsIterateChildNodesRec(list, (IFolderNode)root.GetNode());
                }

                // A set built from the collected nodes makes each check in the predicate a lookup.
                HashSet<TreeUtils.NodeKey<CompareNode>> exist = TreeUtils.GetSet(list);

                SelectItems(
                    delegate(CompareItem o)
                    {
                        return o.GetNode() is IFileNode && !exist.Contains(TreeUtils.GetNodeKey(o.GetNode()));
                    });
            }

            /// <summary>
            /// Clears the selection of the active pane only.
            /// </summary>
            internal void ClearSelection()
            {
                FCTreeListView treeView = mCompare.IsLeftActive() ? mCompare.FFirstTreeListView : mCompare.FSecondTreeListView;
                treeView.NodesSelection.Clear();
            }

            /// <summary>
            /// Copies one node into another provider. A folder is OK when it exists or can be
            /// created. For a file the parent folder is created when missing. Only when the parent
            /// already existed can the file exist, and then the overwrite question is asked.
            /// Example: a file whose parent folder was just created is copied without a question.
            /// </summary>
            private OperationStatus DataProviderCopy(NodePath sourceRelative, NodePath destRelative, IFileSystemAccess treeProviderFrom, IFileSystemAccess treeProviderTo, bool isFolder)
            {
                if (isFolder)
                {
                    if (treeProviderTo.NodeExists(destRelative, true) || treeProviderTo.TryCreateNode(destRelative, true))
                        return OperationStatus.OK;
                    else
                        return OperationStatus.No;
                }

                NodePath parentPath = NodePath.GetParentPath(destRelative);
                bool parentExisted = true;
                // An empty parent path means the file goes to the destination root, which needs no
                // creation.
                if (!parentPath.IsEmpty && !treeProviderTo.NodeExists(parentPath, true))
                {
                    if (!treeProviderTo.TryCreateNode(parentPath, true))
                        return OperationStatus.No;
                    parentExisted = false;
                }

                bool exists = false;
                if (parentExisted)
                {
                    exists = treeProviderTo.NodeExists(destRelative, false);

                    if (exists)
                    {
                        // The answer may come from FAllow when the user asked to remember it;
                        // Cancel stops the whole CopyToTree and any other non-OK answer skips this
                        // file.
                        OperationStatus result = ConfirmCopyOverwrite(destRelative.Name);
                        if (result == OperationStatus.Cancel)
                            return OperationStatus.Cancel;
                        if (result != OperationStatus.OK)
                            return OperationStatus.No;
                    }
                }

                // A missing file is created first; the copy then opens it for writing without
                // asking, since askOverwrite is false.
                if (!exists)
                    treeProviderTo.TryCreateNode(destRelative, false);

                return CopyFileCore(sourceRelative, destRelative, treeProviderFrom, treeProviderTo, false);
            }

            /// <summary>
            /// Copies one node to the opposite side and keeps the in-memory node tree in step. It
            /// checks the source node still exists, ensures the parent folders exist on the
            /// destination, creates the item there if missing, and copies file content and
            /// attributes. The destination node's cached date and size are then refreshed. Returns
            /// No when any step fails.
            /// </summary>
            private OperationStatus CopyNode(CompareNode node, bool sourceIsActive)
            {
                CompareNode correspondingNode;
                IFileSystemAccess treeProvider = sourceIsActive ? RightTree : LeftTree;

                OperationStatus results = OperationStatus.OK;
                bool isFolder = node is IFolderNode;

                if (!CanModifyNode(sourceIsActive, node, true))
                    return OperationStatus.No;

                // The parent path is taken from the source side; paths are relative to each side's
                // root, so the same path is used on the destination.
                NodePath parentPath = NodePath.GetParentPath(NodePath.FromNode(node));

                // !sourceIsActive selects the destination tree, since EnsureParentNode's flag
                // means the source tree when true.
                CompareNode parentNode = EnsureParentNode(parentPath, !sourceIsActive);
                if (parentNode != null)
                {
                    correspondingNode = null;
                    NodePath relativePath = NodePath.Combine(NodePath.FromNode(parentNode), node.Name);

                    // An item not found on the destination is created; its failure marks the node
                    // as No.
                    if (!treeProvider.NodeExists(relativePath, isFolder))
                        results = treeProvider.TryCreateNode(relativePath, isFolder) ? OperationStatus.OK : OperationStatus.No;

                    // Looks up an existing destination node at the same path so the node tree is
                    // not given a duplicate.
                    correspondingNode = GetExistingCompareNode(relativePath, !sourceIsActive);

                    // A new node is added only when the item exists on disk and no node was found.
                    if ((results == OperationStatus.OK) && (correspondingNode == null))
                        correspondingNode = CompareNode.Create(isFolder, node.Name, parentNode,
                            treeProvider as INodeInfoProvider);

                    if ((results == OperationStatus.OK) && !isFolder)
                    {
                        // Copies the content, which asks the remembered modification question
                        // through FSkip, and then the file state.
                        results = CopyFileAttempt(NodePath.FromNode(node), relativePath, sourceIsActive);

                        if (correspondingNode != null)
                        {
                            ((INodeInfoProvider)treeProvider).ClearInfo(correspondingNode);
                            ((INodeInfoProvider)treeProvider).CheckNodeModifiedDate(correspondingNode);
                            ((INodeInfoProvider)treeProvider).CheckFileNodeLength(correspondingNode as IFileNode);
                        }
                    }
                }
                else
                    results = OperationStatus.No;

                return results;
            }

            /// <summary>
            /// Deletes with permanent false.
            /// </summary>
            private bool DeleteNode(CompareNode node, bool sourceSelected)
            {
                return DeleteNode(node, sourceSelected, false);
            }

            /// <summary>
            /// Deletes the node's item on disk and, on success, removes it from the node tree. A
            /// null node counts as success. A node no longer available on disk is not deleted again
            /// but is still removed from the tree, since result stays true.
            /// </summary>
            private bool DeleteNode(CompareNode node, bool sourceSelected, bool permanent)
            {
                bool result = true;

                if (node != null)
                {
                    NodePath relativePath = NodePath.FromNode(node);
                    if (sourceSelected)
                    {
                        if (LeftTree.IsNodeAvailable(node))
                            result = LeftTree.TryDeleteNode(relativePath, node is IFolderNode, !permanent);
                    }
                    else if (RightTree.IsNodeAvailable(node))
                        result = RightTree.TryDeleteNode(relativePath, node is IFolderNode, !permanent);

                    if (result)
                    {
                        // A deleted folder loses its children in the model as well.
                        if (node is IFolderNode)
                            ((IFolderNode)node).Children.Clear();
                        // The node is detached from its parent, whose type is assumed to be a
                        // folder.
                        if (node.ParentNode != null)
                            ((IFolderNode)node.ParentNode).Children.Remove(node);
                    }
                }
                return result;
            }

            /// <summary>
            /// Maps every file below the node, or the node itself when it is a file, to Unknown;
            /// the indexer overwrites, so a path met twice is allowed.
            /// </summary>
            private void CollectFilePaths(Dictionary<NodePath, ComparisonState> paths, CompareNode node)
            {
                IFolderNode folder = node as IFolderNode;
                if (folder != null)
                {
                    foreach (CompareNode child in folder.Children)
                        CollectFilePaths(paths, child);
                }
                else
                    paths[NodePath.FromNode(node)] = ComparisonState.Unknown;
            }

            /// <summary>
            /// Appends every descendant of the folder in depth-first pre-order: each child, then
            /// its subtree.
            /// </summary>
            private void TreeUtilsIterateChildNodesRec(List<CompareNode> results, IFolderNode node)
            {
                IFolderNode folder;

                foreach (CompareNode child in node.Children)
                {
                    results.Add(child);

                    folder = child as IFolderNode;
                    if (folder != null)
                        TreeUtilsIterateChildNodesRec(results, folder);
                }
            }

            /// <summary>
            /// Renames an item on disk in its current folder and updates the model. File paths
            /// under the node are marked Unknown both before and after the rename, so neither the
            /// old nor the new paths inherit a recorded state in the rebuilt comparison. The
            /// renamed item is then focused and selected again in its pane. Returns false and shows
            /// the log when the rename fails.
            /// </summary>
            private bool RenameNode(CompareNode node, bool isSource, string newName)
            {
                FCTreeListView treeView;
                bool renamed = false;
                NodePath oldPath = NodePath.FromNode(node);
                Dictionary<NodePath, ComparisonState> states;
                NodePath newPath = NodePath.Combine(NodePath.GetParentPath(oldPath), newName);

                if (isSource)
                    renamed = LeftTree.TryRenameNode(oldPath, newPath, node is IFolderNode);
                else
                    renamed = RightTree.TryRenameNode(oldPath, newPath, node is IFolderNode);

                if (renamed)
                {
                    states = new Dictionary<NodePath, ComparisonState>();
                    CollectFilePaths(states, node);
                    node.Rename(newName);
                    // Collecting again after Rename adds the new paths next to the old ones.
                    CollectFilePaths(states, node);
                    mCompare.FAsyncOperations.RefreshComparisonWithStates(states);

                    // Looked up after the rebuild, because the rebuild creates new result objects.
                    FolderComparerResult result = mCompare.FAsyncOperations.FindResultForNode(isSource, node);
                    if (result != null)
                    {
                        treeView = isSource ? mCompare.FFirstTreeListView : mCompare.FSecondTreeListView;
                        treeView.NodesSelection.Clear();
                        treeView.FocusedNode = treeView.FindNodeByResultInDepth(result);
                        treeView.NodesSelection.Add(treeView.FocusedNode);
                    }
                }

                if (!renamed)
                    LogService.ShowMessages(true);
                return renamed;
            }

            /// <summary>
            /// Creates a uniquely named folder under the result's node on the chosen side, adds a
            /// node for it, rebuilds the comparison and focuses the new folder in its pane with its
            /// parent expanded. createdResult stays null when the new node is not found in the
            /// rebuilt tree.
            /// </summary>
            private bool CreateFolder(FolderComparerResult result, bool isSource, ref FolderComparerResult createdResult)
            {
                FCTreeListView treeView;
                IFileSystemAccess tree = isSource ? LeftTree : RightTree;
                CompareNode parentNode = isSource ? result.SourceNode : result.TargetNode;
                NodePath parentPath = NodePath.FromNode(parentNode);
                // The base name comes from the string table; GetUniqueName returns a name not yet
                // used in that folder.
                string folderName = tree.GetUniqueName(parentPath, StringResolver.LookupString(755386472));
                bool created = tree.TryCreateNode(NodePath.Combine(parentPath, folderName), true);

                if (created)
                {
                    CompareNode node = CompareNode.Create(true, folderName, parentNode, tree as INodeInfoProvider);
                    mCompare.FAsyncOperations.RefreshComparison();
                    createdResult = mCompare.FAsyncOperations.FindResultForNode(isSource, node);

                    if (createdResult != null)
                    {
                        treeView = isSource ? mCompare.FFirstTreeListView : mCompare.FSecondTreeListView;

                        Node parent = treeView.FindNodeByResultInDepth(createdResult.Parent);
                        if (parent != null)
                            parent.Expand();

                        treeView.NodesSelection.Clear();
                        treeView.FocusedNode = treeView.FindNodeByResultInDepth(createdResult);
                    }
                }

                return created;
            }

            /// <summary>
            /// Returns the items whose results occur in the current result tree, in the order the
            /// tree walk meets them. The caller's list is changed: moved items are taken out of it.
            /// </summary>
            private List<CompareItem> ProcessNodeList(List<CompareItem> nodes)
            {
                List<CompareItem> results = new List<CompareItem>();
                MoveMatchesInTreeOrder(nodes, results, mCompare.GetCurrentResult(), EqualsFolderNodeComparerResult);
                return results;
            }

            private List<FolderComparerResult> ProcessNodeList(List<FolderComparerResult> nodes)
            {
                List<FolderComparerResult> results = new List<FolderComparerResult>();
                MoveMatchesInTreeOrder(nodes, results, mCompare.GetCurrentResult(), EqualsFolderComparerResultComparerResult);
                return results;
            }

            /// <summary>
            /// Walks the result tree depth-first from rightparam. At each result it moves the first
            /// matching item from source to result and returns, without visiting that result's
            /// children; with no match it goes on into the children. Removing the item inside the
            /// foreach is followed at once by return, so the enumeration does not go on over the
            /// changed list.
            /// </summary>
            private void MoveMatchesInTreeOrder<T>(List<T> source, List<T> result, FolderComparerResult rightparam, NodeMatcher handler)
            {
                if (handler == null)
                {
                    // A null matcher throws ArgumentNullException.
                    throw new ArgumentNullException(StringResolver.LookupString(755386489));
                }

                foreach (T nodes in source)
                {
                    if (handler(nodes, rightparam))
                    {
                        result.Add(nodes);
                        source.Remove(nodes);
                        return;
                    }
                }

                foreach (FolderComparerResult t in rightparam)
                    MoveMatchesInTreeOrder(source, result, t, handler);
            }

            /// <summary>
            /// Runs the action with both panes inside BeginUpdate and EndUpdate; the finally block
            /// ends both updates even when the action throws. A null action throws.
            /// </summary>
            private void DoUpdate(MethodInvoker action)
            {
                if (action == null)
                    throw new ArgumentNullException(StringResolver.LookupString(755386432));
                mCompare.FFirstTreeListView.BeginUpdate();
                mCompare.FSecondTreeListView.BeginUpdate();
                try
                {
                    action();
                }
                finally
                {
                    mCompare.FFirstTreeListView.EndUpdate();
                    mCompare.FSecondTreeListView.EndUpdate();
                }
            }

            /// <summary>
            /// Splits a result subtree into nodes to copy and nodes to delete. The root result
            /// itself is not added; its children are. A node that exists only on the destination is
            /// deleted; every other node is copied from the chosen side. Example: copying from
            /// source, a folder X present only in the target, with a file y inside, puts both X and
            /// y in the delete list.
            /// </summary>
            private void CollectNodes(FolderComparerResult result, bool fromSource, List<CompareNode> nodesToCopy, List<CompareNode> nodesToDelete)
            {
                if (result.Parent != null)
                {
                    if (result.State == ComparisonState.OnlyInSource && !fromSource)
                        nodesToDelete.Add(result.SourceNode);
                    else if (result.State == ComparisonState.OnlyInTarget && fromSource)
                        nodesToDelete.Add(result.TargetNode);
                    else
                        nodesToCopy.Add(fromSource ? result.SourceNode : result.TargetNode);
                }

                // Children are visited even below a node added for deletion, so their contents are
                // listed too.
                foreach (FolderComparerResult child in result)
                    CollectNodes(child, fromSource, nodesToCopy, nodesToDelete);
            }

            /// <summary>
            /// Finds or builds the folder chain for path in one side's tree, starting at that
            /// side's root node. Parts are matched by name until one is missing or is not a folder;
            /// from then on each prefix is created on disk and a folder node is added. Example: for
            /// a\b\c with only a present, a is reused, then a\b and a\b\c are created. Returns null
            /// if a creation fails, and the root node for an empty path.
            /// </summary>
            private CompareNode EnsureParentNode(NodePath path, bool source)
            {
                int i;
                CompareNode existingNode;
                IFileSystemAccess treeProvider = source ? LeftTree : RightTree;
                FolderComparerResult rootResult = mCompare.GetCurrentResult();
                bool missing = false;
                CompareNode currentNode = source ? rootResult.SourceNode : rootResult.TargetNode;

                for (i = 0; i < path.Parts.Count; i++)
                {
                    string part = path.Parts[i];

                    if (!missing)
                    {
                        existingNode = null;

                        foreach (CompareNode child in ((IFolderNode)currentNode).Children)
                        {
                            if (PathHelper.PathsAreEqual(child.Name, part))
                            {
                                existingNode = child;
                                break;
                            }
                        }

                        if (existingNode != null && existingNode is IFolderNode)
                        {
                            currentNode = existingNode;
                            continue;
                        }

                        // Once a part is missing, every later part is created without searching,
                        // since it cannot exist below a new folder.
                        missing = true;
                    }

                    NodePath subPath = path.Subpath(0, i + 1);
                    if (!treeProvider.TryCreateNode(subPath, true))
                        return null;

                    currentNode = CompareNode.Create(true, part, currentNode, treeProvider as INodeInfoProvider);
                }

                return currentNode;
            }

            /// <summary>
            /// Returns the node at path in one side's tree by matching names from the root, or null
            /// when a part is not found or the path is empty. Intermediate parts must be folders to
            /// descend; the last part may be a file or a folder.
            /// </summary>
            private CompareNode GetExistingCompareNode(NodePath path, bool source)
            {
                int i;
                CompareNode getExistingCompareNode;

                FolderComparerResult rootResult = mCompare.GetCurrentResult();
                CompareNode secondNode = source ? rootResult.SourceNode : rootResult.TargetNode;

                for (i = 0; i < path.Parts.Count; i++)
                {
                    string part = path.Parts[i];

                    getExistingCompareNode = null;

                    foreach (CompareNode child in ((IFolderNode)secondNode).Children)
                    {
                        if (PathHelper.PathsAreEqual(child.Name, part))
                        {
                            getExistingCompareNode = child;
                            break;
                        }
                    }

                    if (getExistingCompareNode is IFolderNode && i < path.Parts.Count - 1)
                        secondNode = getExistingCompareNode;
                    else
                        return getExistingCompareNode;
                }

                return null;
            }
            
            /// <summary>
            /// Fills {0} with the count and {1} with "s" when the count is above 1. Example: 1
            /// gives "1 file", 3 gives "3 files".
            /// </summary>
            private string AppendCountItemEntry(string pattern, int count)
            {
                return string.Format(pattern, count, count > 1 ? "s" : string.Empty);
            }

            /// <summary>
            /// Copies the content and then the file state from the source side; a failure to
            /// transfer the state turns an OK copy into No.
            /// </summary>
            private OperationStatus CopyFileAttempt(NodePath sourceRelative, NodePath destRelative, bool sourceIsActive)
            {
                OperationStatus status = CopyFileBetweenSides(sourceRelative, destRelative, sourceIsActive);

                if (status != OperationStatus.OK)
                    return status;

                if (!ApplyAddedAttributes(sourceRelative, destRelative, sourceIsActive))
                    return OperationStatus.No;

                return OperationStatus.OK;
            }

            /// <summary>
            /// Copies in 32 KB chunks until Read returns 0. Any exception ends the copy with No.
            /// </summary>
            private OperationStatus CopyFile(System.IO.Stream input, System.IO.Stream output)
            {
                try
                {
                    const int bufSize = 0x8000;
                    byte[] buf = new byte[bufSize];

                    while (true)
                    {
                        int bytesRead = input.Read(buf, 0, buf.Length);

                        if (bytesRead <= 0)
                            return OperationStatus.OK;

                        output.Write(buf, 0, bytesRead);
                    }
                }
                catch (UnauthorizedAccessException)
                {
                }
                catch
                {
                }

                return OperationStatus.No;
            }

            /// <summary>
            /// Asks a Yes/No/Cancel question with a "don't show again" box unless an answer is
            /// remembered. Cancel is never remembered; Yes or No is stored in rememberedAnswer when
            /// the box is ticked, and later calls return OK or No without a dialog. Example: No
            /// with the box ticked sets the answer to false, and every later call returns No.
            /// </summary>
            private OperationStatus AskConfirmation(string text, string checkBoxText, ref bool? rememberedAnswer)
            {
                bool notShowAgain = false;

                if (!rememberedAnswer.HasValue)
                {
                    System.Windows.Forms.DialogResult result = CustomMessageBox.Show(text, "Compare AddingFile",
                        CustomMessageBoxButtons.YesNoCancel, MessageBoxIcon.Asterisk, checkBoxText, ref notShowAgain);

                    if (result == DialogResult.Cancel)
                        return OperationStatus.Cancel;

                    if (result == DialogResult.Yes)
                    {
                        if (notShowAgain)
                            rememberedAnswer = true;
                        return OperationStatus.OK;
                    }

                    if (notShowAgain)
                        rememberedAnswer = false;
                    
                    return OperationStatus.No;
                }

                if (!rememberedAnswer.Value)
                    return OperationStatus.No;

                return OperationStatus.OK;
            }

            /// <summary>
            /// Passed to OpenStream as the overwrite callback when copying between sides; its
            /// answer is remembered in FSkip.
            /// </summary>
            private OperationStatus Overwrite(string path)
            {
                return AskConfirmation(string.Format("Modify file '{0}' at target content?", Path.GetFileName(path)), 
                    "Compare Modification", ref FSkip);
            }

            /// <summary>
            /// Asked by DataProviderCopy before writing over an existing file; its answer is
            /// remembered in FAllow.
            /// </summary>
            private OperationStatus ConfirmCopyOverwrite(string path)
            {
                return AskConfirmation(string.Format("Is file attribute 'Read/only' required in deleted {0}", 
                    Path.GetFileName(path)), "Compare RemoveAttributes", ref FAllow);
            }

            /// <summary>
            /// Copies between the two compared sides with the overwrite question enabled.
            /// </summary>
            private OperationStatus CopyFileBetweenSides(NodePath sourceRelative, NodePath destRelative, bool sourceIsActive)
            {
                IFileSystemAccess treeProviderFrom = sourceIsActive ? LeftTree : RightTree;
                IFileSystemAccess treeProviderTo = sourceIsActive ? RightTree : LeftTree;
                return CopyFileCore(sourceRelative, destRelative, treeProviderFrom, treeProviderTo, true);
            }

            /// <summary>
            /// Opens the source for reading and the destination for writing, truncates the
            /// destination, then copies the bytes. The input is disposed in finally and the output
            /// by using. When either stream is null, no bytes are copied and the result stays No
            /// unless the open reported a cancel.
            /// </summary>
            private OperationStatus CopyFileCore(NodePath sourceRelativePath, NodePath destRelativePath, IFileSystemAccess treeProviderFrom, IFileSystemAccess treeProviderTo, bool askOverwrite)
            {
                OperationStatus result = OperationStatus.No;

                bool isCancel;
                Stream input = treeProviderFrom.OpenRead(sourceRelativePath);
                try
                {
                    using (Stream output = treeProviderTo.OpenStream(destRelativePath, FileAccess.Write, 
                        askOverwrite ? new Func<string, OperationStatus>(Overwrite) : null, out isCancel))
                    {
                        if (isCancel)
                            result = OperationStatus.Cancel;
                        if (input != null && output != null)
                        {
                            // Truncating first stops a shorter source from leaving old bytes at
                            // the end of the file.
                            output.SetLength(0);
                            result = CopyFile(input, output);
                        }
                    }
                }
                finally
                {
                    if (input != null)
                    {
                        input.Dispose();
                    }
                }
                return result;
            }

            /// <summary>
            /// Reads the file state snapshot from the source side and writes it to the destination;
            /// either step failing returns false.
            /// </summary>
            private bool ApplyAddedAttributes(NodePath sourceRelativePath, NodePath destRelativePath, bool sourceIsActive)
            {
                IFileSystemAccess treeProviderFrom = sourceIsActive ? LeftTree : RightTree;
                IFileSystemAccess treeProviderTo = sourceIsActive ? RightTree : LeftTree;
                FileStateSnapshot transferAttributes = default(FileStateSnapshot);
                if (!treeProviderFrom.TryGetFileState(sourceRelativePath, ref transferAttributes))
                    return false;
                if (!treeProviderTo.TrySetFileState(destRelativePath, transferAttributes))
                    return false;
                return true;
            }

            /// <summary>
            /// Saves each pane's context against the current result, rebuilds both panes from it
            /// and restores the context; the result tree itself is not changed, so the same result
            /// is passed as both old and new.
            /// </summary>
            private void UpdateStructureInternal()
            {
                mCompare.FFirstTreeListView.SaveContext(mCompare.FAsyncOperations.GetCurrentResult());
                mCompare.FSecondTreeListView.SaveContext(mCompare.FAsyncOperations.GetCurrentResult());
                mCompare.FFirstTreeListView.UpdateNodes(mCompare.FAsyncOperations.GetCurrentResult(), true);
                mCompare.FSecondTreeListView.UpdateNodes(mCompare.FAsyncOperations.GetCurrentResult(), false);
                mCompare.FFirstTreeListView.RestoreContext(mCompare.FAsyncOperations.GetCurrentResult(), mCompare.FAsyncOperations.GetCurrentResult());
                mCompare.FSecondTreeListView.RestoreContext(mCompare.FAsyncOperations.GetCurrentResult(), mCompare.FAsyncOperations.GetCurrentResult());
            }

            private void SmartCollapse()
            {
                mCompare.FFirstTreeListView.SmartCollapse();
                mCompare.FSecondTreeListView.SmartCollapse();
            }

            /// <summary>
            /// Matches when both sides resolve to the same FolderComparerResult instance; a
            /// CompareItem resolves through GetResult, and anything that resolves to null never
            /// matches.
            /// </summary>
            private static bool EqualsFolderNodeComparerResult(object a, object b)
            {
                FolderComparerResult result = (a as FolderComparerResult);
                if (result == null && a is CompareItem)
                    result = (a as CompareItem).GetResult();

                FolderComparerResult result2 = b as FolderComparerResult;
                if (result2 == null && b is CompareItem)
                    result2 = (b as CompareItem).GetResult();

                return (result == null || result2 == null) ? false : ReferenceEquals(result, result2);
            }

            /// <summary>
            /// Matches two results by Equals; anything that is not a result never matches.
            /// </summary>
            private static bool EqualsFolderComparerResultComparerResult(object a, object b)
            {
                return (a is FolderComparerResult)
                    && (b is FolderComparerResult)
                    && (a.Equals(b));
            }

            /// <summary>
            /// Signature of the matchers passed to MoveMatchesInTreeOrder.
            /// </summary>
            internal delegate bool NodeMatcher(object leftParam, object rightParam);
        }

        /// <summary>
        /// Runs comparisons and holds the current result tree. A full comparison runs on one worker
        /// thread and applying results on another; both threads are aborted when a new comparison
        /// starts or the session is disposed. View changes are sent to the UI thread through
        /// Update. FPendingResults links each folder re-comparison engine to the result it will
        /// replace.
        /// </summary>
        private sealed class ComparisonSession : IDisposable
        {
            private readonly FolderCompareControl FFolderCompareControl;
            private Thread FComparisonThread;
            private Thread FApplyResultsThread;

            /// <summary>
            /// The current result tree; replaced by the tree-refresh handler of a full comparison
            /// and by RefreshComparisonWithStates.
            /// </summary>
            private FolderComparerResult FRegisteredResult;
            /// <summary>
            /// Times of the last throttled repaint for full-comparison events and for folder
            /// re-comparisons.
            /// </summary>
            private DateTime FUpdateTime = DateTime.Now;
            private DateTime FNodeUpdateTime = DateTime.Now;
            private Dictionary<FolderCompareEngine, FolderComparerResult> FPendingResults = new Dictionary<FolderCompareEngine, FolderComparerResult>();

            public ComparisonSession(FolderCompareControl vFolderCompareControl)
            {
                FFolderCompareControl = vFolderCompareControl;
            }

            public FolderComparerResult GetCurrentResult()
            {
                return FRegisteredResult;
            }

            private void SetRegisteredResult(FolderComparerResult result)
            {
                FRegisteredResult = result;
            }

            /// <summary>
            /// True while either thread field is set; each thread clears its own field when it
            /// finishes normally.
            /// </summary>
            public bool IsRunning()
            {
                return FComparisonThread != null || FApplyResultsThread != null;
            }

            private FCTreeListView FirstTreeView { get { return FFolderCompareControl.FFirstTreeListView;} }
            private FCTreeListView SecondTreeView { get { return FFolderCompareControl.FSecondTreeListView; } }

            /// <summary>
            /// Drops and re-reads the cached date and length of the result's nodes on each side,
            /// then lets a new engine compare this single result again on the calling thread;
            /// HandleRestoreProcess updates the views and the states of the parents.
            /// </summary>
            public void RefreshResult(FolderComparerResult result)
            {
                if (result.SourceNode != null)
                {
                    INodeInfoProvider sourceInfo = (INodeInfoProvider)FFolderCompareControl.GetLeftTree();
                    sourceInfo.ClearInfo(result.SourceNode);
                    sourceInfo.CheckNodeModifiedDate(result.SourceNode);
                    sourceInfo.CheckFileNodeLength(result.SourceNode as IFileNode);
                }

                if (result.TargetNode != null)
                {
                    INodeInfoProvider targetInfo = (INodeInfoProvider)FFolderCompareControl.GetRightTree();
                    targetInfo.ClearInfo(result.TargetNode);
                    targetInfo.CheckNodeModifiedDate(result.TargetNode);
                    targetInfo.CheckFileNodeLength(result.TargetNode as IFileNode);
                }

                FolderCompareEngine engine = CreateEngine(FFolderCompareControl.SourceFolder, FFolderCompareControl.TargetFolder);
                engine.AddNodeCompletedHandler(HandleRestoreProcess);
                engine.RefreshResult(result);
            }

            /// <summary>
            /// Starts a full comparison. Running threads are aborted, both panes show a waiting
            /// tree, and an engine for the current folders is wired to three events before it runs
            /// on a new thread. The tree-refresh event registers the new result, node events update
            /// single rows, and the completion event finishes the views and resets the status.
            /// </summary>
            public void StartComparison()
            {
                FolderComparerResult resultB;
                ComparisonThreadContext c = new ComparisonThreadContext();
                c.session = this;

                if (FComparisonThread != null)
                {
                    FComparisonThread.Abort();
                    FComparisonThread = null;
                }
                if (FApplyResultsThread != null)
                {
                    FApplyResultsThread.Abort();
                    FApplyResultsThread = null;
                }

                // Placeholder root with one waiting child per side, shown until the engine
                // delivers its tree.
                resultB = CreateWaitingResult(FFolderCompareControl.SourceFolder, FFolderCompareControl.TargetFolder);

                FirstTreeView.UpdateNodes(resultB, true);
                SecondTreeView.UpdateNodes(resultB, false);

                c.comparison = CreateEngine(FFolderCompareControl.SourceFolder, FFolderCompareControl.TargetFolder);
                c.comparison.AddRefreshTreeCompletedHandler(delegate(object o, FCRefreshTreeCompletedEventArgs e)
                {
                    Update(delegate
                    {
                        FirstTreeView.UpdateNodes(e.TreeRoot, true);
                        SecondTreeView.UpdateNodes(e.TreeRoot, false);
                    });
                    // The result is registered after the view update has been passed to Update.
                    SetRegisteredResult(e.TreeRoot);
                });

                c.comparison.AddNodeCompletedHandler(delegate(object o, FCCompareNodeCompletedEventArgs e)
                {
                    // Each finished node updates its row in both panes; these calls are made
                    // directly, without Update.
                    FirstTreeView.UpdateNode(e.CompletedResult, true);
                    SecondTreeView.UpdateNode(e.CompletedResult, false);
                    // Repaints at most about once a second. Example: after a repaint at 0 ms,
                    // events at 400 and 800 ms only update rows, and the event at 1200 ms repaints
                    // and resets the time.
                    if ((DateTime.Now.Subtract(FUpdateTime)).TotalMilliseconds > 1000)
                    {
                        TimeUpdate();
                        FUpdateTime = DateTime.Now;
                    }
                });
                // When the comparison completes, the final view work runs on the UI thread.
                c.comparison.AddCompareCompletedHandler(delegate(object o, FCCompareCompletedEventArgs e)
                {
                    Update(new MethodInvoker(HandleRefreshTreeProcessed));
                });

                // The status is set on the calling thread before the worker starts.
                FFolderCompareControl.Status = SR.Compare_ComparingInfoText;
                FFolderCompareControl.InProgress = true;
                FComparisonThread = new Thread(new ThreadStart(c.RunComparison));
                // The worker thread runs in a single-threaded apartment.
                FComparisonThread.SetApartmentState(ApartmentState.STA);
                FComparisonThread.Start();
            }

            /// <summary>
            /// Updates the refreshed row in both panes and recomputes the states of all its
            /// ancestors.
            /// </summary>
            private void HandleRestoreProcess(object sender, FCCompareNodeCompletedEventArgs e)
            {
                FirstTreeView.UpdateNode(e.CompletedResult, true);
                SecondTreeView.UpdateNode(e.CompletedResult, false);
                UpdateParentState(e.CompletedResult);
            }
            
            /// <summary>
            /// Reconciles the given results with the disk on a worker thread; only one such run may
            /// be active, and a second call while one runs throws. When done, the status is reset
            /// on the UI thread and the thread field is cleared.
            /// </summary>
            public void ApplyResultsAsync(List<FolderComparerResult> results)
            {
                if (FApplyResultsThread != null)
                    throw new InvalidOperationException(StringResolver.LookupString(755386677));

                FFolderCompareControl.Status = "Synchronizing...";
                FFolderCompareControl.InProgress = true;

                FApplyResultsThread = new Thread(new ThreadStart( delegate() 
                {
                    ProcessContext(results);
                    Update(delegate
                    {
                        FFolderCompareControl.Status = SR.Compare_Normal;
                        FFolderCompareControl.InProgress = false;
                    });
                    FApplyResultsThread = null; 
                }));
                FApplyResultsThread.SetApartmentState(ApartmentState.STA);
                FApplyResultsThread.Start();
            }

            /// <summary>
            /// Reconciles one side of a result with the disk. When the model and the disk disagree
            /// about whether the item exists, and the parent folder on that side is known, the node
            /// is created from the other side's type and name or removed from its parent. The state
            /// becomes Unknown and restored is set so the caller rebuilds the comparison. Example:
            /// a file deleted outside the program loses its node on that side.
            /// </summary>
            private void UpdateStructure(FolderComparerResult result, bool src, IFileSystemAccess treeProvider, ref bool restored)
            {
                CompareNode sourceNode = result.GetNode(src);
                CompareNode node = result.GetNode(!src);

                bool isActive = sourceNode != null;
                // When this side has no node, availability is checked with the other side's node,
                // relying on the relative paths being the same on both sides.
                bool refreshed = treeProvider.IsNodeAvailable(sourceNode ?? node);

                if (isActive != refreshed)
                {
                    IFolderNode parentNode = result.Parent != null ? result.Parent.GetNode(src) as IFolderNode : null;

                    if (parentNode != null)
                    {
                        if (refreshed)
                        {
                            result.SetNode(src, CompareNode.Create((node is IFolderNode), node.Name, (CompareNode)parentNode, treeProvider as INodeInfoProvider));
                        }
                        else
                        {
                            parentNode.Children.Remove(sourceNode);
                            result.SetNode(src, null);
                        }

                        result.State = ComparisonState.Unknown;

                        restored = true;
                    }
                }
            }

            /// <summary>
            /// Runs on the apply thread in four steps: fix each result's structure on both sides,
            /// save the pane context and clear both selections, recompare folders and refresh
            /// files, then rebuild and restore both panes; if any structure changed, the whole
            /// result tree is rebuilt at the end.
            /// </summary>
            private void ProcessContext(List<FolderComparerResult> results)
            {
                bool restored = false;

                foreach (FolderComparerResult result in results)
                {
                    UpdateStructure(result, true, FFolderCompareControl.GetLeftTree(), ref restored);
                    UpdateStructure(result, false, FFolderCompareControl.GetRightTree(), ref restored);
                }

                Update(delegate
                {
                    FirstTreeView.SaveContext(GetCurrentResult());
                    SecondTreeView.SaveContext(GetCurrentResult());

                    FirstTreeView.NodesSelection.Clear();
                    SecondTreeView.NodesSelection.Clear();
                });

                foreach (FolderComparerResult result in results)
                {
                    // A result left with no node on either side has nothing to compare.
                    if (result.SourceNode == null && result.TargetNode == null)
                        continue;

                    if (result.IsFolder)
                        CheckResult(result);
                    else
                        RefreshResult(result);
                }

                Update(delegate
                {
                    FirstTreeView.UpdateNodes(GetCurrentResult(), true);
                    SecondTreeView.UpdateNodes(GetCurrentResult(), false);

                    FirstTreeView.RestoreContext(GetCurrentResult(), GetCurrentResult());
                    SecondTreeView.RestoreContext(GetCurrentResult(), GetCurrentResult());
                });
                
                if (restored)
                    RefreshComparison();
            }

            /// <summary>
            /// Compares one folder pair again with its own engine. keepEmptyFolders is false, so a
            /// side without the folder gets no provider. The engine is recorded in FPendingResults
            /// before it runs so HandleFolderTreeRefreshed can find the result to replace.
            /// </summary>
            private void CheckResult(FolderComparerResult result)
            {
                string pathA = string.Empty;
                if (result.SourceNode != null)
                    pathA = FFolderCompareControl.GetLeftTree().GetDisplayName(NodePath.FromNode(result.SourceNode));

                string pathB = string.Empty;
                if (result.TargetNode != null)
                    pathB = FFolderCompareControl.GetRightTree().GetDisplayName(NodePath.FromNode(result.TargetNode));

                FolderCompareEngine engine = CreateEngine(pathA, pathB, false);
                engine.AddCompareCompletedHandler(HandleFolderCompared);
                engine.AddNodeCompletedHandler(HandleFolderNodeCompared);
                engine.AddRefreshTreeCompletedHandler(HandleFolderTreeRefreshed);
                FPendingResults.Add(engine, result);
                engine.RunComparison();
            }

            /// <summary>
            /// Puts the new subtree from a folder re-comparison in place of the old one. The engine
            /// is looked up and removed from FPendingResults; the old node on each side is replaced
            /// at the same index in its parent, and the old result at the same index in the parent
            /// result. When the new tree has no node for a side, the old node is only removed;
            /// unknown engines are ignored.
            /// </summary>
            private void HandleFolderTreeRefreshed(object sender, FCRefreshTreeCompletedEventArgs param)
            {
                FolderComparerResult result;
                IFolderNode parentNode1, parentNode2;
                FolderCompareEngine engine = sender as FolderCompareEngine;

                if (engine == null || !FPendingResults.ContainsKey(engine))
                    return;

                result = FPendingResults[engine];
                FPendingResults.Remove(engine);

                FolderComparerResult parentResult = result.Parent;
                parentNode1 = (result.SourceNode != null) ? result.SourceNode.ParentNode as IFolderNode : null;
                parentNode2 = (result.TargetNode != null) ? result.TargetNode.ParentNode as IFolderNode : null;

                int oldPosition1 = (parentNode1 != null) ? parentNode1.Children.IndexOf(result.SourceNode) : -1;
                if (oldPosition1 != -1)
                {
                    parentNode1.Children.RemoveAt(oldPosition1);
                    if (param.TreeRoot.SourceNode != null)
                    {
                        parentNode1.Children.Insert(oldPosition1, param.TreeRoot.SourceNode);
                        param.TreeRoot.SourceNode.SetParentNode(parentNode1 as CompareNode);
                    }
                }
                int oldPosition2 = (parentNode2 != null) ? parentNode2.Children.IndexOf(result.TargetNode) : -1;
                if (oldPosition2 != -1)
                {
                    parentNode2.Children.RemoveAt(oldPosition2);
                    if (param.TreeRoot.TargetNode != null)
                    {
                        parentNode2.Children.Insert(oldPosition2, param.TreeRoot.TargetNode);
                        param.TreeRoot.TargetNode.SetParentNode(parentNode2 as CompareNode);
                    }
                }
                int pos = parentResult.IndexOf(result);

                parentResult.RemoveAt(pos);
                parentResult.Insert(pos, param.TreeRoot);
            }

            /// <summary>
            /// Updates rows during a folder re-comparison, with its own one-second repaint throttle
            /// separate from the full comparison's.
            /// </summary>
            private void HandleFolderNodeCompared(object sender, FCCompareNodeCompletedEventArgs e)
            {
                FirstTreeView.UpdateNode(e.CompletedResult, true);
                SecondTreeView.UpdateNode(e.CompletedResult, false);
                if ((DateTime.Now.Subtract(FNodeUpdateTime)).TotalMilliseconds > 1000)
                {
                    TimeUpdate();
                    FNodeUpdateTime = DateTime.Now;
                }
            }

            /// <summary>
            /// When a folder re-comparison finishes, the states of its ancestors are recomputed.
            /// </summary>
            private void HandleFolderCompared(object sender, FCCompareCompletedEventArgs e)
            {
                UpdateParentState(e.Root);
            }

            /// <summary>
            /// Records the state of each file result under its path, skipping files present on one
            /// side only, since their state depends on how the new tree pairs them. A path already
            /// in the dictionary keeps its value, so states passed in by the caller take priority.
            /// </summary>
            private void RecordFileStates(Dictionary<NodePath, ComparisonState> completedNodes, FolderComparerResult result)
            {
                if (result.IsFolder)
                {
                    foreach (FolderComparerResult child in result)
                    {
                        RecordFileStates(completedNodes, child);
                    }
                }
                else if (result.State != ComparisonState.OnlyInSource && result.State != ComparisonState.OnlyInTarget)
                {
                    CompareNode node = result.SourceNode ?? result.TargetNode;
                    if (node != null)
                    {
                        NodePath path = NodePath.FromNode(node);
                        if (!completedNodes.ContainsKey(path))
                        {
                            completedNodes[path] = result.State;
                        }
                    }
                }
            }
            
            /// <summary>
            /// Gives each file in the new tree the state recorded for its path, skipping one-sided
            /// files, so the rebuild keeps known states without recomparing.
            /// </summary>
            private void ApplyRecordedStates(Dictionary<NodePath, ComparisonState> completedNodes, FolderComparerResult result)
            {
                if (result.IsFolder)
                {
                    foreach (FolderComparerResult o in result)
                    {
                        ApplyRecordedStates(completedNodes, o);
                    }
                }
                else if (result.State != ComparisonState.OnlyInSource && result.State != ComparisonState.OnlyInTarget)
                {
                    CompareNode node = result.SourceNode ?? result.TargetNode;
                    if (node != null)
                    {
                        NodePath path = NodePath.FromNode(node);
                        ComparisonState state;
                        if (completedNodes.TryGetValue(path, out state))
                        {
                            result.State = state;
                        }
                    }
                }
            }

            /// <summary>
            /// Rebuilds the result tree with no caller-supplied states.
            /// </summary>
            public FolderComparerResult RefreshComparison()
            {
                return RefreshComparisonWithStates(new Dictionary<NodePath, ComparisonState>());
            }

            /// <summary>
            /// Rebuilds the comparison from the existing node trees without rescanning the disk.
            /// States are carried over from the old result, and states passed in take priority,
            /// because RecordFileStates never overwrites an existing key. The view context is
            /// saved against the old result and restored onto the new one.
            /// </summary>
            public FolderComparerResult RefreshComparisonWithStates(Dictionary<NodePath, ComparisonState> completedNodes)
            {
                // Context is saved against the old result before a new one exists, so it can be
                // mapped onto the new one below.
                FirstTreeView.SaveContext(GetCurrentResult());
                SecondTreeView.SaveContext(GetCurrentResult());

                FolderCompareEngine engine = new FolderCompareEngine(FFolderCompareControl, FFolderCompareControl.GetLeftTree(), FFolderCompareControl.GetRightTree());
                // Pairs the existing node trees of both sides; the disk is not scanned again.
                FolderComparerResult result = engine.CompareRoots(GetCurrentResult().SourceNode, GetCurrentResult().TargetNode);
                RecordFileStates(completedNodes, GetCurrentResult());
                ApplyRecordedStates(completedNodes, result);

                engine.CompleteComparison(result, false);

                Update(delegate
                {
                    FirstTreeView.UpdateNodes(result, true);
                    SecondTreeView.UpdateNodes(result, false);

                    // Maps the saved context from the old result onto the new one before the new
                    // result is registered.
                    FirstTreeView.RestoreContext(GetCurrentResult(), result);
                    SecondTreeView.RestoreContext(GetCurrentResult(), result);
                });

                SetRegisteredResult(result);

                return result;
            }

            /// <summary>
            /// Recomputes the state of each ancestor from its children, up to the root. Children
            /// that all share one state give the parent that state, and mixed states give Modified.
            /// Children all present on one side only also give Modified when the parent folder
            /// exists on the other side. Example: children Identical and Modified give Modified. A
            /// parent whose children leave the state Unknown, or that has no children, keeps its
            /// state.
            /// </summary>
            public void UpdateParentState(FolderComparerResult result)
            {
                FolderComparerResult parent = result.Parent;

                if (parent == null)
                    return;

                ComparisonState parentState = ComparisonState.Unknown;
                bool changed = false;
                foreach (FolderComparerResult child in parent)
                {
                    if (parentState != ComparisonState.Unknown && parentState != child.State)
                        changed = true;
                    parentState = child.State;
                }
                
                // The parent folder exists on the other side even though all its children are
                // one-sided, so the folders differ.
                if (parentState == ComparisonState.OnlyInSource && FFolderCompareControl.GetRightTree().IsNodeAvailable(parent.TargetNode) ||
                    parentState == ComparisonState.OnlyInTarget && FFolderCompareControl.GetLeftTree().IsNodeAvailable(parent.SourceNode))
                    parent.State = ComparisonState.Modified;
                else if (parentState != ComparisonState.Unknown)
                    parent.State = changed ? ComparisonState.Modified : parentState;
                
                UpdateParentState(parent);
            }

            /// <summary>
            /// Searches the current result tree for the result that holds exactly this node
            /// instance on the given side.
            /// </summary>
            public FolderComparerResult FindResultForNode(bool source, CompareNode node)
            {
                return FindResultIn(GetCurrentResult(), source, node);
            }

            /// <summary>
            /// Depth-first search by reference, testing each child and then its subtree; the
            /// starting result itself is not tested, and null is returned when nothing matches.
            /// </summary>
            public FolderComparerResult FindResultIn(FolderComparerResult result, bool source, CompareNode node)
            {
                FolderComparerResult temp = null;
                foreach (FolderComparerResult res in result)
                {
                    if (source)
                        temp = ReferenceEquals(res.SourceNode, node) ? res : null;
                    else
                        temp = ReferenceEquals(res.TargetNode, node) ? res : null;

                    if (temp == null)
                        temp = FindResultIn(res, source, node);

                    if (temp != null)
                        return temp;
                }

                return temp;
            }

            /// <summary>
            /// Only repaints both panes through Update, without rebuilding them.
            /// </summary>
            public void TimeUpdate()
            {
                Update(null);
            }

            /// <summary>
            /// Marshals the work to the control's UI thread through SafeInvoker. With an invoker it
            /// runs between BeginUpdate and EndUpdate on both panes; with null it only refreshes
            /// them.
            /// </summary>
            public void Update(MethodInvoker invoker)
            {
                SafeInvoker.Invoke(FFolderCompareControl,
                    new MethodInvoker(delegate
                    {
                        if (invoker != null)
                        {
                            FirstTreeView.BeginUpdate();
                            SecondTreeView.BeginUpdate();

                            invoker();

                            FirstTreeView.EndUpdate();
                            SecondTreeView.EndUpdate();
                        }
                        else
                        {
                            FirstTreeView.Refresh();
                            SecondTreeView.Refresh();
                        }
                    })
                );
            }

            /// <summary>
            /// Builds the placeholder tree shown while a comparison starts: each root is named
            /// after the last folder in its path with a trailing backslash, and has one waiting
            /// child. Example: C:\Data\ becomes Data\ after TrimEnd and GetFileName; an empty path
            /// gives an empty name.
            /// </summary>
            private FolderComparerResult CreateWaitingResult(string sourceFolder, string targetFolder)
            {
                string sf = string.Empty;
                string tf = string.Empty;

                if (!string.IsNullOrEmpty(sourceFolder))
                    sf = Path.GetFileName(sourceFolder.TrimEnd('\\')) + "\\";

                if (!string.IsNullOrEmpty(targetFolder))
                    tf = Path.GetFileName(targetFolder.TrimEnd('\\')) + "\\";

                FolderComparerResult result = new FolderComparerResult(new FolderNode(sf), new FolderNode(tf), ComparisonState.Unknown);
                result.Add(new FolderComparerResult(new WaitNode(sf), new WaitNode(tf), ComparisonState.Unknown));

                return result;
            }

            /// <summary>
            /// Keeps empty folders: a provider is created even for an empty path.
            /// </summary>
            private FolderCompareEngine CreateEngine(string sourceFolder, string targetFolder)
            {
                return CreateEngine(sourceFolder, targetFolder, true);
            }

            /// <summary>
            /// Creates tree providers for the two paths and an engine that also uses the control's
            /// adapters; with keepEmptyFolders false, an empty path gets no provider, so that side
            /// is treated as absent.
            /// </summary>
            private FolderCompareEngine CreateEngine(string sourceFolder, string targetFolder, bool keepEmptyFolders)
            {
                ITreeProvider sourceProvider = ProviderFactory.CreateTreeProvider(sourceFolder);
                if (!keepEmptyFolders && string.IsNullOrEmpty(sourceFolder))
                    sourceProvider = null;

                ITreeProvider targetProvider = ProviderFactory.CreateTreeProvider(targetFolder);
                if (!keepEmptyFolders && string.IsNullOrEmpty(targetFolder))
                    targetProvider = null;

                return new FolderCompareEngine(FFolderCompareControl, sourceProvider, targetProvider,
                    FFolderCompareControl.GetLeftTree(), FFolderCompareControl.GetRightTree());
            }

            #region IDisposable Members

            /// <summary>
            /// Aborts both worker threads if running and clears their fields.
            /// </summary>
            public void Dispose()
            {
                if (FComparisonThread != null)
                {
                    FComparisonThread.Abort();
                    FComparisonThread = null;
                }

                if (FApplyResultsThread != null)
                {
                    FApplyResultsThread.Abort();
                    FApplyResultsThread = null;
                }
            }

            #endregion

            /// <summary>
            /// Runs on the UI thread when a full comparison completes: rebuilds both panes,
            /// optionally expands non-identical nodes down to the configured level, and resets the
            /// status and progress flag.
            /// </summary>
            private void HandleRefreshTreeProcessed()
            {
                FirstTreeView.UpdateNodes(GetCurrentResult(), true);
                SecondTreeView.UpdateNodes(GetCurrentResult(), false);

                if (FFolderCompareControl.Options.ExpandModifiedAutomatically)
                {
                    FirstTreeView.ExpandNonIdenticalNodes(FFolderCompareControl.Options.ExpandModifiedToLevel);
                    SecondTreeView.ExpandNonIdenticalNodes(FFolderCompareControl.Options.ExpandModifiedToLevel);
                }

                FFolderCompareControl.Status = SR.Compare_Normal;
                FFolderCompareControl.InProgress = false;
            }

            /// <summary>
            /// Carries the engine and the session into the worker thread's start method.
            /// </summary>
            internal sealed class ComparisonThreadContext
            {
                public FolderCompareEngine comparison;
                public ComparisonSession session;

                public void RunComparison()
                {
                    comparison.RunComparison();
                    // Cleared only after the run returns normally; an aborted thread was already
                    // cleared by StartComparison or Dispose.
                    session.FComparisonThread = null;
                }
            }
        }
    }
}
