using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Devart.IoC;
using Devart.Shell.Compare;
using Devart.Shell.Utils;

namespace Devart.FolderCompare
{
    #region FolderCompareActions

    /// <summary>
    /// Copy path action. Copy selected file paths to the clipboard.
    /// </summary>
    public class CopyPathAction : IAction, ICaptionProvider
    {
        private readonly IocServiceProvider serviceProvider;
        private readonly FolderCompareControl compareControl;

        /// <summary>
        /// Initializes a new instance of the <see cref="CopyPathAction"/> class.
        /// </summary>
        /// <param name="serviceProvider">Service provider.</param>
        /// <param name="compareControl">Folder compare control.</param>
        public CopyPathAction(IocServiceProvider serviceProvider, FolderCompareControl compareControl)
        {
            this.serviceProvider = serviceProvider;
            this.compareControl = compareControl;
        }

        #region IAction Members

        /// <summary>
        /// Gets a value indicating whether this instance is enabled.
        /// </summary>
        /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
        public bool Enabled
        {
            get
            {
                if (!compareControl.HasTreeFocus())
                {
                    return false;
                }
                if (compareControl.HasBusySession())
                {
                    return false;
                }
                var nodes = compareControl.GetSelectedItems();
                FolderComparerResult result = null;
                // A multiple selection leaves the result null, so the command is disabled unless
                // zero or one item is selected.
                if (nodes.Count == 1)
                {
                    result = nodes[0].Result;
                }
                else if (nodes.Count == 0)
                {
                    result = compareControl.GetCurrentResult();
                }

                CompareNode node = null;
                if (result != null)
                {
                    node = compareControl.IsLeftActive() ? result.SourceNode : result.TargetNode;
                }

                // A WaitNode disables the command even though it has a node.
                if (node is WaitNode)
                {
                    return false;
                }
                // The node must also have a name. This excludes the side of a result where the
                // item does not exist.
                return node != null && !string.IsNullOrEmpty(node.Name);
            }
        }
        
        /// <summary>
        /// Gets a description of this instance.
        /// </summary>
        /// <value>The description.</value>
        public string Description
        {
            get { return SR.Cmd_Folder_CopyPathDescr; }
        }

        /// <summary>
        /// Executes the specified parameters.
        /// </summary>
        /// <param name="args">The args.</param>
        /// <returns></returns>
        public bool Execute(params object[] args)
        {
            FolderComparerResult result = null;
            // Only the first selected item is used, even when several are selected. With nothing
            // selected, the current result is used instead.
            if (compareControl.GetSelectedItems().Count > 0)
            {
                result = compareControl.GetSelectedItems()[0].Result;
            }
            else
            {
                result = compareControl.GetCurrentResult();
            }

            var isSource = compareControl.IsLeftActive();
            // The active tree decides whether the left (source) or right (target) node of the
            // result is used. That same side's tree also builds the path below.
            var node = isSource ? result.SourceNode : result.TargetNode;

            // If the access check fails, the method stops here and the clipboard is not touched.
            if (!compareControl.GetActions().CanModifyNode(isSource, node, false))
            {
                return false;
            }
            string path = String.Empty;
            if (isSource)
            {
                path = compareControl.GetLeftTree().GetDisplayName(NodePath.FromNode(node));
            }
            else
            {
                path = compareControl.GetRightTree().GetDisplayName(NodePath.FromNode(node));
            }
            
            // An empty path is never put on the clipboard; the method returns false instead.
            if (!String.IsNullOrEmpty(path))
            {
                try
                {
                    // The second argument keeps the path on the clipboard after this process
                    // exits. The last two make up to 10 attempts 100 ms apart, so a clipboard held
                    // by another program delays this by about 1 second at most before giving up.
                    Clipboard.SetDataObject(path, true, 10, 100);
                    return true;
                }
                catch (ExternalException)
                {
                }
                catch (System.TimeoutException ex)
                {
                    Tracer.WriteException(ex);
                }
            }
            return false;
        }

        #endregion  IAction Members

        #region ICaptionProvider Members

        /// <summary>
        /// Gets the caption.
        /// </summary>
        /// <value>The caption.</value>
        public string Caption
        {
            get { return SR.Cmd_CopyPath; }
        }

        #endregion ICaptionProvider Members
    }

    /// <summary>
    /// Copy to folder action. Copy selected files to specified folder.
    /// </summary>
    public class CopyToFolderAction : IAction, ICaptionProvider
    {
        /// <summary>
        /// Both folder fields and lastCopyMode are static. The last chosen folder and mode are
        /// shared by every instance and last for the whole process.
        /// </summary>
        private static string savedCopyDirectory;
        private readonly IocServiceProvider serviceProvider;
        private readonly FolderCompareControl compareControl;
        private static string globalLastCopyDirectory;

        /// <summary>
        /// Initializes a new instance of the <see cref="CopyToFolderAction"/> class.
        /// </summary>
        /// <param name="serviceProvider">Service provider.</param>
        /// <param name="compareControl">Folder compare control.</param>
        public CopyToFolderAction(IocServiceProvider serviceProvider, FolderCompareControl compareControl)
        {
            this.serviceProvider = serviceProvider;
            this.compareControl = compareControl;
        }

        /// <summary>
        /// The mode starts as Relative until the dialog first returns OK.
        /// </summary>
        private static StructureCopyMode lastCopyMode= StructureCopyMode.Relative;

        private System.Collections.Generic.List<CompareItem> GetSelectedItems()
        {
            return compareControl.GetSelectedItems();
        }

        private IMessageService GetMessageService()
        {
            return serviceProvider.Resolve<IMessageService>();
        }

        #region IAction Members

        /// <summary>
        /// Gets a value indicating whether this instance is enabled.
        /// </summary>
        /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
        public bool Enabled
        {
            get
            {
                if (compareControl.HasBusySession())
                {
                    return false;
                }
                // This is the state in which the item is absent from the active side. With the
                // left tree active that is OnlyInTarget, and with the right active it is
                // OnlyInSource.
                ComparisonState correctState = (compareControl.IsLeftActive()) ? ComparisonState.OnlyInTarget : ComparisonState.OnlyInSource;

                foreach (CompareItem view in GetSelectedItems())
                {
                    ComparisonState state = view.Result.State;
                    // The command is enabled as soon as one selected item has a state other than
                    // Unknown and exists on the active side. For example, with the left tree active,
                    // a selection of only OnlyInTarget items keeps it disabled.
                    if (state != ComparisonState.Unknown && state != correctState)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Gets a description of this instance.
        /// </summary>
        /// <value>The description.</value>
        public string Description
        {
            get { return SR.Cmd_Folder_CopyToFolderDescr; }
        }

        /// <summary>
        /// Executes the specified parameters.
        /// </summary>
        /// <param name="args">The args.</param>
        /// <returns></returns>
        public bool Execute(params object[] args)
        {
            if (GetSelectedItems().Count > 0)
            {
                // если это первый пуск в сессии
                if (globalLastCopyDirectory == null)
                {
                    globalLastCopyDirectory = savedCopyDirectory;
                }
                FolderCopyDialog dialog = new FolderCopyDialog();
                if (globalLastCopyDirectory == null)
                {
                    globalLastCopyDirectory = savedCopyDirectory;
                }
                // The dialog is prefilled with the last folder and mode. These are null and
                // Relative on first use.
                dialog.TargetFolder = globalLastCopyDirectory;
                dialog.CopyMode = lastCopyMode;

                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // The folder and mode are stored only when the dialog is confirmed. Cancelling
                    // leaves the previous choices unchanged.
                    globalLastCopyDirectory = dialog.TargetFolder;
                    savedCopyDirectory = globalLastCopyDirectory;
                    lastCopyMode = dialog.CopyMode;
                    // The selection is read again after the dialog closes, and that is what gets
                    // copied.
                    compareControl.GetActions().CopyToFolder(GetSelectedItems(), globalLastCopyDirectory, lastCopyMode);
                    return true;
                }
            }
            return false;
        }

        #endregion  IAction Members

        #region ICaptionProvider Members

        /// <summary>
        /// Gets the caption.
        /// </summary>
        /// <value>The caption.</value>
        public string Caption
        {
            get { return SR.Cmd_Folder_CopyToFolder; }
        }

        #endregion ICaptionProvider Members
    }

    /// <summary>
    /// Represents command for copying selected items from Target to Source.
    /// </summary>
    public class CopyToLeftAction : MergeAction, ICaptionProvider
    {
        public CopyToLeftAction(IocServiceProvider serviceProvider, FolderCompareControl compareControl)
            : base(serviceProvider, compareControl)
        {
            // Items that exist only on the left have nothing on the right to copy from, so that
            // state is not offered for copying to the left.
            SupportedStates.Remove(ComparisonState.OnlyInSource);
        }

        internal override System.Collections.Generic.List<CompareItem> GetComparisonRows()
        {
            System.Collections.Generic.List<CompareItem> list = this.CompareControl.GetRightSelectedItems();
            // The right-side selection is preferred as the copy source.
            if (list.Count == 0)
            {
                System.Collections.Generic.List<CompareItem> sourceList = this.CompareControl.GetLeftSelectedItems();
                if (sourceList.Count == 1)
                {
                    System.Collections.Generic.List<CompareItem> targetList = new System.Collections.Generic.List<CompareItem>();
                    // When nothing is selected on the right but exactly one item is selected on
                    // the left, a CompareItem for the opposite side of the same result is built. A
                    // single left-side selection can then be copied leftward. With two or more
                    // left-side items, an empty list is returned.
                    targetList.Add(new CompareItem(sourceList[0].Result, !sourceList[0].IsSource()));
                    list = targetList;
                }
            }
            return list;
        }

        internal override bool KeepExtraItems()
        {
            return true;
        }

        #region ICaptionProvider Members

        /// <summary>
        /// Copy to left caption.
        /// </summary>
        public string Caption
        {
            get { return SR.Cmd_CopyToLeft; }
        }

        #endregion
    }

    /// <summary>
    /// Represents command for copying selected items from Source to Target
    /// </summary>
    public class CopyToRightAction : MergeAction, ICaptionProvider
    {
        public CopyToRightAction(IocServiceProvider serviceProvider, FolderCompareControl compareControl)
            : base(serviceProvider, compareControl)
        {
            // Items that exist only on the right have nothing on the left to copy from, so that
            // state is not offered for copying to the right.
            SupportedStates.Remove(ComparisonState.OnlyInTarget);
        }

        internal override System.Collections.Generic.List<CompareItem> GetComparisonRows()
        {
            System.Collections.Generic.List<CompareItem> list = this.CompareControl.GetLeftSelectedItems();
            // The left-side selection is preferred as the copy source.
            if (list.Count == 0)
            {
                System.Collections.Generic.List<CompareItem> targetList = this.CompareControl.GetRightSelectedItems();
                if (targetList.Count == 1)
                {
                    System.Collections.Generic.List<CompareItem> sourceList = new System.Collections.Generic.List<CompareItem>();
                    // When nothing is selected on the left but exactly one item is selected on the
                    // right, an item for the opposite side of the same result is created. This
                    // mirrors CopyToLeftAction.
                    sourceList.Add(new CompareItem(targetList[0].Result, !targetList[0].IsSource()));
                    list = sourceList;
                }
            }
            return list;
        }

        internal override bool KeepExtraItems()
        {
            return true;
        }

        #region ICaptionProvider Members

        /// <summary>
        /// Copy to right caption.
        /// </summary>
        public string Caption
        {
            get { return SR.Cmd_CopyToRight; }
        }

        #endregion
    }

    /// <summary>
    /// Create folder action. Makes new folder using name from input box.
    /// </summary>
    public class CreateFolderAction : IAction, ICaptionProvider
    {
        private readonly FolderCompareControl compareControl;

        /// <summary>
        /// Initializes a new instance of the <see cref="CreateFolderAction"/> class.
        /// </summary>
        /// <param name="compareControl">Folder compare control.</param>
        public CreateFolderAction(FolderCompareControl compareControl)
        {
            this.compareControl = compareControl;
        }

        #region IAction Members

        /// <summary>
        /// Gets a value indicating whether this instance is enabled.
        /// </summary>
        /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
        public bool Enabled
        {
            get
            {
                if (!compareControl.HasTreeFocus())
                {
                    return false;
                }
                if (compareControl.HasBusySession())
                {
                    return false;
                }
                var nodes = compareControl.GetSelectedItems();
                FolderComparerResult result = null;
                if (nodes.Count == 1)
                {
                    result = nodes[0].Result;
                }
                else if (nodes.Count == 0)
                {
                    result = compareControl.GetCurrentResult();
                }
                
                CompareNode node = null;
                if (result != null)
                {
                    node = compareControl.IsLeftActive() ? result.SourceNode : result.TargetNode;
                }

                if (node is WaitNode)
                {
                    return false;
                }
                return node != null && !string.IsNullOrEmpty(node.Name);
            }
        }

        /// <summary>
        /// Gets a description of this instance.
        /// </summary>
        /// <value>The description.</value>
        public string Description
        {
            get { return SR.Cmd_Folder_CreateFolderDescr; }
        }

        /// <summary>
        /// Executes the specified parameters.
        /// </summary>
        /// <param name="args">The args.</param>
        /// <returns></returns>
        public bool Execute(params object[] args)
        {
            FolderComparerResult result = null;
            if (compareControl.GetSelectedItems().Count > 0)
            {
                result = compareControl.GetSelectedItems()[0].Result;
                // When a file is selected, the new folder goes into its parent folder.
                if (!result.IsFolder)
                {
                    result = result.Parent;
                }
            }
            // With no selection, a null result is passed, and the active side chooses which tree
            // gets the folder.
            return compareControl.GetActions().CreateFolderAndEdit(result, compareControl.IsLeftActive());
        }

        #endregion  IAction Members

        #region ICaptionProvider Members

        /// <summary>
        /// Gets the caption.
        /// </summary>
        /// <value>The caption.</value>
        public string Caption
        {
            get { return SR.Cmd_Folder_CreateFolder; }
        }

        #endregion ICaptionProvider Members
    }
    
    /// <summary>
    /// Delete action. Delete selected files or folders.
    /// </summary>
    public class DeleteAction : IAction, IOverrideEditorShortcutAction, ICaptionProvider
    {
        private readonly IocServiceProvider serviceProvider;
        private readonly FolderCompareControl compareControl;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeleteAction"/> class.
        /// </summary>
        /// <param name="serviceProvider">Service provider.</param>
        /// <param name="compareControl">Folder compare control.</param>
        public DeleteAction(IocServiceProvider serviceProvider, FolderCompareControl compareControl)
        {
            this.serviceProvider = serviceProvider;
            this.compareControl = compareControl;
        }

        private bool CheckDelete(CompareItem view)
        {
            return CheckDelete(String.Format(SR.MsgDelete_OneConfirm, view.IsFolder() ? SR.wordFolder : SR.wordFile, view.Node.Name));
        }

        private bool CheckDelete()
        {
            return CheckDelete(SR.MsgDelete_MultiConfirm);
        }

        private bool CheckDelete(string message)
        {
            IMessageService messageService = serviceProvider.Resolve<IMessageService>();
            // If no message service can be resolved, the prompt counts as cancelled, so deletion
            // is never done without a confirmation.
            return messageService != null && messageService.ShowPromptOkCancel(message, null);
        }

        private System.Collections.Generic.List<CompareItem> GetSelectedCompareNodeViews()
        {
            System.Collections.Generic.List<CompareItem> allItems = compareControl.GetSelectedItems();
            // The capacity is the full selection size, the upper bound after filtering.
            System.Collections.Generic.List<CompareItem> items = new System.Collections.Generic.List<CompareItem>(allItems.Count);
            foreach (CompareItem view in allItems)
            {
                // Items with no node on their side are skipped. A selection made only of such
                // items leaves the command disabled.
                if (view.Node != null)
                {
                    items.Add(view);
                }
            }
            return items;
        }

        #region IAction Members

        /// <summary>
        /// Gets a value indicating whether this instance is enabled.
        /// </summary>
        /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
        public bool Enabled
        {
            get
            {
                if (!compareControl.HasTreeFocus())
                {
                    return false;
                }
                if (compareControl.HasBusySession())
                {
                    return false;
                }
                return GetSelectedCompareNodeViews().Count > 0;
            }
        }

        /// <summary>
        /// Gets a description of this instance.
        /// </summary>
        /// <value>The description.</value>
        public string Description
        {
            get { return SR.Cmd_Folder_DeleteDescr; }
        }

        public bool Execute(params object[] args)
        {
            // The Shift state is read before the confirmation prompt opens. It therefore reflects
            // the keys held when the command was invoked, not those held after the dialog closes.
            bool isShiftPressed = compareControl.IsShiftPressed();
            System.Collections.Generic.List<CompareItem> list = GetSelectedCompareNodeViews();
            // A single item gets a prompt that names it and says whether it is a file or a folder.
            // Any other count gets the generic multi-item prompt.
            bool result = (list.Count == 1) ? CheckDelete(list[0]) : CheckDelete();
            // Nothing is deleted unless the prompt returns OK.
            return (result) && compareControl.GetActions().DeleteItems(list, isShiftPressed);
        }

        #endregion  IAction Members

        #region ICaptionProvider Members

        /// <summary>
        /// Gets the caption.
        /// </summary>
        /// <value>The caption.</value>
        public string Caption
        {
            get { return SR.Cmd_Delete; }
        }

        #endregion ICaptionProvider Members

    }

    /// <summary>
    /// Expand all action. Expands all folders.
    /// </summary>
    public class ExpandAllAction : IAction, ICaptionProvider
    {
        private readonly FolderCompareControl compareControl;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExpandAllAction"/> class.
        /// </summary>
        /// <param name="compareControl">Folder compare control.</param>
        public ExpandAllAction(FolderCompareControl compareControl)
        {
            this.compareControl = compareControl;
        }

        #region IAction Members

        /// <summary>
        /// Gets a value indicating whether this instance is enabled.
        /// </summary>
        /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
        public bool Enabled
        {
            get
            {
                // A current result with no children counts as nothing to expand. A busy comparison
                // session also disables the command.
                return compareControl.GetCurrentResult() != null && compareControl.GetCurrentResult().Count > 0 && !compareControl.HasBusySession();
            }
        }

        /// <summary>
        /// Gets a description of this instance.
        /// </summary>
        /// <value>The description.</value>
        public string Description
        {
            get { return SR.Cmd_Tree_ExpandAllDescr; }
        }

        /// <summary>
        /// Executes the specified parameters.
        /// </summary>
        /// <param name="args">The args.</param>
        /// <returns></returns>
        public bool Execute(params object[] args)
        {
            // This always reports success; the outcome of ExpandAll is not checked.
            compareControl.GetActions().ExpandAllNodes();
            return true;
        }

        #endregion  IAction Members

        #region ICaptionProvider Members

        /// <summary>
        /// Gets the caption.
        /// </summary>
        /// <value>The caption.</value>
        public string Caption
        {
            get { return SR.Cmd_Tree_ExpandAll; }
        }

        #endregion ICaptionProvider Members
    }
    
    #endregion // FolderCompareActions

    #region Event Args

    /// <summary>
    /// FCCompareNodeCompletedEventArgs class
    /// </summary>
    public class FCCompareNodeCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// The result is set once in the constructor and cannot be replaced afterwards.
        /// </summary>
        private readonly FolderComparerResult completedResult;

        /// <summary>
        /// Initializes a new instance of the <see cref="FCCompareNodeCompletedEventArgs"/> class.
        /// </summary>
        /// <param name="completedResult">Result of compare.</param>
        public FCCompareNodeCompletedEventArgs(FolderComparerResult completedResult)
        {
            this.completedResult = completedResult;
        }

        /// <summary>
        /// Gets result of compare.
        /// </summary>
        /// <value>The result of compare.</value>
        public FolderComparerResult CompletedResult
        {
            get { return completedResult; }
        }
    }

    /// <summary>
    /// FCCompareCompletedEventArgs class
    /// </summary>
    public class FCCompareCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// The root is fixed at construction. Handlers all see the same instance.
        /// </summary>
        private readonly FolderComparerResult root;

        /// <summary>
        /// Initializes a new instance of the <see cref="FCCompareCompletedEventArgs"/> class.
        /// </summary>
        /// <param name="rootElement">Root element of compare result.</param>
        public FCCompareCompletedEventArgs(FolderComparerResult rootElement)
        {
            this.root = rootElement;
        }

        /// <summary>
        /// Gets root element of compare result.
        /// </summary>
        /// <value>The result of compare.</value>
        public FolderComparerResult Root
        {
            get { return root; }
        }
    }

    /// <summary>
    /// FCRefreshTreeCompletedEventArgs class
    /// </summary>
    public class FCRefreshTreeCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// The tree root is fixed at construction and is exposed read-only.
        /// </summary>
        private readonly FolderComparerResult treeRoot;

        /// <summary>
        /// Initializes a new instance of the <see cref="FCRefreshTreeCompletedEventArgs"/> class.
        /// </summary>
        /// <param name="treeRoot">The tree root.</param>
        public FCRefreshTreeCompletedEventArgs(FolderComparerResult treeRoot)
        {
            this.treeRoot = treeRoot;
        }

        /// <summary>
        /// Gets the tree root.
        /// </summary>
        /// <value>The tree root.</value>
        public FolderComparerResult TreeRoot
        {
            get { return treeRoot; }
        }
    }

    #endregion // Event Args
}
