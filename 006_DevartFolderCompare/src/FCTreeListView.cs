/*
 * Shows one side, source or target, of a folder comparison as a tree list with name, size and
 * modified-date columns. UpdateNodes rebuilds the tree from the children of a root
 * FolderComparerResult, and every node it creates carries a CompareItem from which the cells and
 * icon are filled. The owning FolderCompareControl and the services are resolved lazily from the
 * IoC provider. Double-click, Enter and the context menus run actions from the action service.
 * SaveContext and RestoreContext keep scroll, selection and expansion across a subtree rebuild,
 * and the nested InlineRenameController lays an edit box over the name cell, cancelling it when
 * the tree is rebuilt or smart-collapsed. Colors follow ColorProvider and palette events, and
 * those subscriptions are removed in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;

using Devart.Shell.Compare;
using Devart.Shell.Compare.TreeViewEx;

using Devart.IoC;

namespace Devart.FolderCompare
{
    /// <summary>
    /// Class of the tree view used to display the folder comparison results.
    /// </summary>
    public class FCTreeListView : TreeListView
    {
        /// <summary>
        /// IoC container that supplies the control, action service, context menu service, shortcut
        /// provider and color provider whenever they are needed.
        /// </summary>
        private readonly IocServiceProvider serviceProvider;
        /// <summary>
        /// Picks the side this view stands for: the left or right file-system access and selection
        /// in menus, the copy and merge direction, and the per-side action icons.
        /// </summary>
        private bool isSourceTree = true;
        /// <summary>
        /// Cache filled by GetControl on the first successful resolve and reused afterwards.
        /// </summary>
        private FolderCompareControl control;

        /// <summary>
        /// Created in the constructor with this view as owner and disposed in Dispose, which
        /// cancels any edit still open.
        /// </summary>
        private readonly InlineRenameController inplaceEditService;

        /// <summary>
        /// Kept as fields so UpdateColumnsVisibility and RecalculateColumnsWidth can reach them;
        /// their keys "Name", "Length" and "LastWriteTime" are also the cell keys the UpdateNode*
        /// methods write.
        /// </summary>
        private TreeListColumn filenameColumn;
        private TreeListColumn lengthColumn;
        private TreeListColumn lastWriteTimeColumn;

        /// <summary>
        /// Pen for the top and bottom border lines drawn in OnPaint; replaced by the color
        /// provider's border pen in UpdateColors.
        /// </summary>
        private Pen grayBorderPen;

        /// <summary>
        /// Saved view states keyed by result instance: SaveContext adds an entry and RestoreContext
        /// consumes and removes it. A second SaveContext for the same result is ignored, so the
        /// first snapshot stands until it is restored or ClearContext runs.
        /// </summary>
        private Dictionary<FolderComparerResult, CurrentContext> currentContexts = new Dictionary<FolderComparerResult, CurrentContext>();

        /// <summary>
        /// Setup comparison tree
        /// </summary>
        /// <param name="isSourceTree"></param>
        public FCTreeListView(IocServiceProvider serviceProvider, bool isSourceTree)
        {
            // Must be set before SetupView, because SetupView resolves the control and color
            // provider through it.
            this.serviceProvider = serviceProvider;
            this.isSourceTree = isSourceTree;
            // Needs only the view reference here; the edit box service is looked up later, when an
            // edit starts.
            this.inplaceEditService = new InlineRenameController(this);
            // Column widths come from measuring text in the column font, so a font change must
            // re-measure them.
            this.FontChanged += this.UpdateColumnsWidth;

            // SetupView creates the columns that UpdateColumnsWidth and UpdateColors work on, so
            // it has to run before anything else touches them.
            this.SetupView();
            this.SetupImageList();

            // The palette is a shared singleton; the handler is removed in Dispose so the
            // singleton holds no reference to a disposed view.
            FolderComparePalette.Instance.Changed += FolderComparePalette_Changed;
        }

        /// <summary>
        /// Returns the cached control, resolving it only once the provider can supply it; while it
        /// cannot, this returns null and tries again on the next call.
        /// </summary>
        private FolderCompareControl GetControl()
        {
            if (this.control == null && this.serviceProvider.CanResolve(typeof(FolderCompareControl)))
            {
                this.control = this.serviceProvider.Resolve<FolderCompareControl>();
            }

            return this.control;
        }

        /// <summary>
        /// Resolved on every call rather than cached.
        /// </summary>
        private IActionService GetActionService()
        {
            return this.serviceProvider.Resolve<IActionService>();
        }

        /// <summary>
        /// Update visibility of columns.
        /// </summary>
        public void UpdateColumnsVisibility()
        {
            // Name is always the first column; size and date keep fixed positions 1 and 2 when
            // their options are on, and -1 hides them.
            this.filenameColumn.VisibleIndex = 0;
            this.lengthColumn.VisibleIndex = this.GetControl().Options.IsShowSizeColumn ? 1 : -1;
            this.lastWriteTimeColumn.VisibleIndex = this.GetControl().Options.IsShowModifiedDateColumn ? 2 : -1;
        }

        private void SetupView()
        {
            // Default border pen, used only until UpdateColors finds a ColorProvider.
            grayBorderPen = SystemPens.ControlDark;

            // Set through the TreeListPainter type, so this grid pen is not held per view;
            // UpdateColors may overwrite it from the palette.
            TreeListPainter.GridLinePen = new Pen(DefaultColors.LightThemeGridLineColor, 0);
            // The painter receives whatever GetControl returns at construction time.
            this.CellPainter = new FolderCellPainter(this, this.GetControl());

            this.MultiSelect = true;
            this.RowOptions.ShowHeader = false;

            this.Cursor = Cursors.Arrow;
            this.ColumnsOptions.DrawColumnHeaders = true;
            this.ColumnsOptions.IsAllowResize = false;
            this.ColumnsOptions.IsDrawHotColumn = false;

            // The name column sizes itself automatically but never shrinks below 200.
            this.filenameColumn = new TreeListColumn("Name", Res.STCompareColumnName, true);
            this.filenameColumn.AutoSizeMinSize = 200;
            this.filenameColumn.AutoSize = true;
            this.Columns.Add(this.filenameColumn);

            this.lengthColumn = new TreeListColumn("Length", Res.STCompareColumnLength);
            // Sizes are right-aligned so their digits line up.
            this.lengthColumn.CellFormat.TextAlignment = ContentAlignment.MiddleRight;
            this.Columns.Add(this.lengthColumn);

            this.lastWriteTimeColumn = new TreeListColumn("LastWriteTime", Res.STCompareColumnLastWriteTime);
            this.Columns.Add(this.lastWriteTimeColumn);

            // First width measurement, made with the initial font; later changes arrive through
            // FontChanged.
            this.UpdateColumnsWidth(null, EventArgs.Empty);

            // Subscribes first, then applies the current colors so the view does not wait for a
            // change event.
            this.SubscribeColorProvider(true);
            this.UpdateColors();
        }

        private void SetupImageList()
        {
            // 32-bit depth keeps the icons' alpha channel.
            this.Images = new ImageList();
            this.Images.ColorDepth = ColorDepth.Depth32Bit;
            this.Images.ImageSize = new Size(16, 16);
            // AddStrip cuts the strip into 16x16 images, so the indices returned by
            // FolderCompareIconsProvider are positions in this strip.
            this.Images.Images.AddStrip(FolderCompareIconsProvider.GetImageStrip());
        }

        /// <summary>
        /// Override function to replace default exception handler with own.
        /// </summary>
        /// <param name="m"></param>
        protected override void WndProc(ref Message m)
        {
            // These two message codes go straight to base handling; every other message is wrapped
            // so an exception raised while it is processed goes to the control's OnOperationFailed
            // instead of leaving WndProc.
            if (m.Msg == 0x0085 || m.Msg == 0x000F)
            {
                base.WndProc(ref m);
                return;
            }

            try
            {
                base.WndProc(ref m);
            }
            catch (Exception exception)
            {
                // We have a exceptional situation somewhere during the performing comparison.
                this.GetControl().OnOperationFailed(exception);
                // The exception is swallowed once reported; the message gets no further
                // processing.
                return;
            }
        }

        /// <summary>
        /// Overridden. Process a double clicking over nodes on the comparison tree.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            // A double-click with Shift or Ctrl held does nothing at all, not even the base
            // expand/collapse handling.
            if ((ModifierKeys & Keys.Shift) == Keys.Shift)
            {
                return;
            }
            if ((ModifierKeys & Keys.Control) == Keys.Control)
            {
                return;
            }

            if (e.Button == MouseButtons.Left)
            {
                // Only a left-button double-click on a node is handled here; anything else falls
                // through to base handling.
                Node node = this.CalcHitNode(new Point(e.X, e.Y));
                if (node != null)
                {
                    bool isInExpandArea = false;
                    // A double-click on the expand glyph is left to the base class so it keeps
                    // toggling expansion.
                    if (this.IsInExpandPlus(node, e.Location))
                    {
                        isInExpandArea = true;
                    }
                    // A double-click on a file row runs CompareAction if it is enabled and returns
                    // without base handling; folder rows fall through to the base class.
                    if (!isInExpandArea && !(node.Tag as CompareItem).IsFolder())
                    {
                        CompareAction compareAction = this.GetActionService().GetAction<CompareAction>();
                        if (compareAction.Enabled)
                        {
                            compareAction.Execute();
                        }
                        return;
                    }
                }
            }

            base.OnMouseDoubleClick(e);
        }

        /// <summary>
        /// Overridden. Take focus on mouse up event
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Taking focus on mouse up means keys such as Enter act on this view right after a
            // click.
            this.Focus();

            base.OnMouseUp(e);
        }

        /// <summary>
        /// Overridden. Process keyboard keys pressing over nodes on the comparison tree.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Enter on a focused file row runs CompareAction when enabled and is consumed; on a
            // folder, or with no focused node, the base class handles the key.
            if (e.KeyCode == Keys.Enter && this.FocusedNode != null && !(this.FocusedNode.Tag as CompareItem).IsFolder())
            {
                CompareAction compareAction = this.GetActionService().GetAction<CompareAction>();
                if (compareAction.Enabled)
                {
                    compareAction.Execute();
                }
                return;
            }

            base.OnKeyDown(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // The borders are drawn after base painting so they lie on top, one along the top edge
            // and one along the bottom edge, each spanning the full width.
            base.OnPaint(e);

            DrawHelper.SafeDrawLine(e.Graphics, grayBorderPen, 0, 0, this.Width, 0);
            DrawHelper.SafeDrawLine(e.Graphics, grayBorderPen, 0, this.Height, this.Width, this.Height);
        }

        /// <summary>
        /// Handles necessary stuff before show context menu.
        /// </summary>
        /// <param name="type">Context menu location type.</param>
        /// <param name="contextMenuObject">Object for which context menu will be shown.</param>
        /// <param name="location">Location of context menu.</param>
        protected override void OnShowContextMenu(ContextMenuLocationType type, object contextMenuObject, Point location)
        {
            // A node or focused-node location gets the file action menu; any other location gets
            // the column and filter menu.
            List<ContextMenuItemInfo> menuItems = new List<ContextMenuItemInfo>();

            if (type == ContextMenuLocationType.Node || type == ContextMenuLocationType.FocusedNode)
            {
                this.SetupContextMenuItemsForNodes(menuItems);
            }
            else
            {
                this.SetupContextMenuItemsForOther(menuItems);
            }

            ContextMenuInfo contextMenuInfo = new ContextMenuInfo(FolderCompareIconsProvider.GetPackageImage(), menuItems);

            // Falls back to a new ContextMenuService when the container has none registered; the
            // shortcut provider is optional and stays null if missing.
            IContextMenuService service = null;
            if (this.serviceProvider.CanResolve(typeof(IContextMenuService)))
            {
                service = this.serviceProvider.Resolve<IContextMenuService>();
            }
            else
            {
                service = new ContextMenuService(this.serviceProvider);
            }

            IShortcutProvider shortcutProvider = null;
            if (this.serviceProvider.CanResolve(typeof(IShortcutProvider)))
            {
                shortcutProvider = this.serviceProvider.Resolve<IShortcutProvider>();
            }

            service.ShowContextMenu(this, contextMenuInfo, location.X, location.Y, shortcutProvider);
        }

        /// <summary>
        /// Cleanup any resources being used.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Unsubscribes from the color provider, the font event and the shared palette, and
            // ends any inline edit, before base disposal.
            if (disposing)
            {
                this.SubscribeColorProvider(false);
                this.FontChanged -= this.UpdateColumnsWidth;

                this.inplaceEditService.Dispose();

                FolderComparePalette.Instance.Changed -= FolderComparePalette_Changed;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// True only when this view is the control's active tree.
        /// </summary>
        public bool IsFocusVisible()
        {
            return this.GetControl().ActiveTreeView == this;
        }

        /// <summary>
        /// Draws the focus on a node only when this view is active, the node is focused, and the
        /// item is on one side while its result exists only on the other: a source item with
        /// OnlyInTarget or a target item with OnlyInSource.
        /// </summary>
        public override bool IsFocusVisible(Node node)
        {
            var nodeData = node.Tag as CompareItem;
            if (nodeData == null)
            {
                return false;
            }

            var state = nodeData.GetResult().State;

            return this.IsFocusVisible() && this.IsFocusedNode(node) &&
                ((nodeData.IsSource() && state == ComparisonState.OnlyInTarget) ||
                (!nodeData.IsSource() && state == ComparisonState.OnlyInSource));
        }

        /// <summary>
        /// A root result (Parent null) has no node, because UpdateNodes adds only its children;
        /// otherwise the matching node's four cells and icon are refreshed in place, and nothing
        /// happens if no node matches.
        /// </summary>
        public void UpdateNode(FolderComparerResult result, bool isSource)
        {
            if (result.Parent != null)
            {
                Node node = this.FindNodeByResultInDepth(result);
                if (node != null)
                {
                    this.UpdateNodeText(node);
                    this.UpdateNodeImage(node);
                    this.UpdateNodeLength(node);
                    this.UpdateNodeModifiedDate(node);
                }
            }
        }

        /// <summary>
        /// Raised before any rebuild of the node tree; the inline rename controller listens to it
        /// to cancel an open edit.
        /// </summary>
        public event EventHandler NodesUpdating;

        /// <summary>
        /// Rebuilds the whole tree: the root result's children become the top-level nodes, each
        /// with its subtree, and the first top-level node gets focus (null when nothing was added).
        /// EndUpdate sits in finally so a failed build never leaves the collection in update mode.
        /// </summary>
        public void UpdateNodes(FolderComparerResult rootElement, bool isSource)
        {
            if (this.NodesUpdating != null)
            {
                this.NodesUpdating(this, EventArgs.Empty);
            }

            this.Nodes.BeginUpdate();

            try
            {
                this.Nodes.Clear();

                if (rootElement != null)
                {
                    foreach (FolderComparerResult innerElement in rootElement)
                    {
                        this.CreateTreeNodeRecursivelyAdd(innerElement, isSource, this.Nodes);
                    }
                }

                this.FocusedNode = this.Nodes.Count > 0 ? this.Nodes[0] : null;
            }
            finally
            {
                this.Nodes.EndUpdate();
            }
        }

        /// <summary>
        /// Replaces the subtree of oldElement with one built from newElement at the same spot: the
        /// old node's owner collection and previous sibling are noted before removal, so the new
        /// node is inserted right after that sibling. Nothing changes if oldElement has no node,
        /// and no node is inserted if the new result is hidden as identical.
        /// </summary>
        public void UpdateNodes(FolderComparerResult oldElement, FolderComparerResult newElement, bool isSource)
        {
            if (this.NodesUpdating != null)
            {
                this.NodesUpdating(this, EventArgs.Empty);
            }

            Node node;

            this.Nodes.BeginUpdate();

            node = this.FindNodeByResultInDepth(oldElement);
            if (node != null)
            {
                Node prevSibling = node.PrevSibling;
                NodeCollection parent = node.Owner;

                node.RemoveFromParent();
                this.CreateTreeNodeRecursivelyInsert(newElement, isSource, parent, prevSibling);
            }

            this.Nodes.EndUpdate();
        }

        /// <summary>
        /// Update node's filename column.
        /// </summary>
        /// <param name="node"></param>
        public void UpdateNodeText(Node node)
        {
            if (node == null)
            {
                return;
            }

            CompareItem data = node.Tag as CompareItem;
            if (data == null)
            {
                return;
            }

            // Shows the name of this side's node, or an empty cell when the result has nothing on
            // this side.
            node["Name"] = (data.GetNode() != null) ? data.GetNode().Name : string.Empty;
        }

        /// <summary>
        /// Update node's image.
        /// </summary>
        /// <param name="node"></param>
        public void UpdateNodeImage(Node node)
        {
            if (node == null)
            {
                return;
            }

            // The icon index is derived from the whole tree node, so it can reflect both the side
            // and the comparison state.
            node.ImageId = FolderCompareIconsProvider.GetImageIndexByComparerResult(node);
        }

        /// <summary>
        /// Update node's length column.
        /// </summary>
        /// <param name="node"></param>
        public void UpdateNodeLength(Node node)
        {
            if (node == null)
            {
                return;
            }

            CompareItem data = node.Tag as CompareItem;
            if (data == null)
            {
                return;
            }

            // Only file nodes get a size; folders and absent items leave the cell as it is. A
            // length of -1 produces an empty cell.
            if (data.GetNode() is IFileNode)
            {
                IFileNode fileInfo = data.GetNode() as IFileNode;
                if (fileInfo.Length == -1)
                {
                    node["Length"] = string.Empty;
                    return;
                }

                node["Length"] = this.FormatSize(fileInfo.Length);
            }
        }

        /// <summary>
        /// Update node's last write time column.
        /// </summary>
        /// <param name="node"></param>
        public void UpdateNodeModifiedDate(Node node)
        {
            if (node == null)
            {
                return;
            }

            CompareItem data = node.Tag as CompareItem;
            if (data == null)
            {
                return;
            }

            if (data.GetNode() != null)
            {
                // DateTime.MinValue counts as no date and gives an empty cell; any other value is
                // converted to local time and formatted with the general pattern.
                if (data.GetNode().ModifiedDate == DateTime.MinValue)
                {
                    node["LastWriteTime"] = string.Empty;
                    return;
                }

                node["LastWriteTime"] = this.FormatDateTime(data.GetNode().ModifiedDate.ToLocalTime());
            }
        }

        /// <summary>
        /// Expands folders whose result is not Identical, down to the given depth, where 0 means
        /// unlimited. For example, level 1 expands only differing top-level folders, while level 2
        /// also expands differing folders one level below them. Nodes are only ever expanded here,
        /// never collapsed.
        /// </summary>
        public void ExpandNonIdenticalNodes(int level)
        {
            this.Nodes.BeginUpdate();

            if (level == 0)
            {
                level = int.MaxValue;
            }

            this.ExpandNodesHierarchy(this.Nodes, level);

            this.Nodes.EndUpdate();
        }

        public event EventHandler SmartCollapsing;

        /// <summary>
        /// Toggles between two states. If every differing folder that has children is already
        /// expanded, everything is collapsed. Otherwise the tree is set so that exactly the
        /// differing folders are open. Repeated calls therefore alternate between the two.
        /// SmartCollapsing is raised first so an open edit can be cancelled.
        /// </summary>
        public void SmartCollapse()
        {
            if (this.SmartCollapsing != null)
            {
                this.SmartCollapsing(this, EventArgs.Empty);
            }

            this.Nodes.BeginUpdate();

            if (this.IsNotCollapsibleHierarchy(this.Nodes))
            {
                this.CollapseAll();
            }
            else
            {
                this.CollapseIdenticalHierarchy(this.Nodes);
            }

            this.Nodes.EndUpdate();
        }

        /// <summary>
        /// Collapses every top-level node together with its descendants.
        /// </summary>
        public void CollapseAll()
        {
            this.Nodes.BeginUpdate();

            foreach (Node node in this.Nodes)
            {
                node.CollapseAll();
            }

            this.Nodes.EndUpdate();
        }

        /// <summary>
        /// Expands every top-level node together with its descendants.
        /// </summary>
        public void ExpandAll()
        {
            this.Nodes.BeginUpdate();

            foreach (Node node in this.Nodes)
            {
                node.ExpandAll();
            }

            this.Nodes.EndUpdate();
        }

        /// <summary>
        /// Appends by inserting after the collection's current last node.
        /// </summary>
        private Node CreateTreeNodeRecursivelyAdd(FolderComparerResult result, bool isSource, NodeCollection treeNodes)
        {
            return this.CreateTreeNodeRecursivelyInsert(result, isSource, treeNodes, treeNodes.LastNode);
        }

        private Node CreateTreeNodeRecursivelyInsert(FolderComparerResult result, bool isSource, NodeCollection treeNodes, Node insertAfterNode)
        {
            // When identical files are hidden, an Identical result is skipped along with its whole
            // subtree and null is returned.
            if (GetControl().Options.IsHideIdenticalFiles && result.State == ComparisonState.Identical)
            {
                return null;
            }

            // The CompareItem tag records both the result and the side, and every cell update and
            // lookup reads it.
            Node node = new Node();
            node.Tag = new CompareItem(result, isSource);

            // The node is placed in the tree before its children are built, so they are appended
            // under it in result order.
            treeNodes.InsertAfter(node, insertAfterNode);

            foreach (FolderComparerResult innerElement in result)
            {
                this.CreateTreeNodeRecursivelyInsert(innerElement, isSource, node.Nodes, node.Nodes.LastNode);
            }

            // New subtrees always start collapsed; expansion is applied afterwards by
            // ExpandNonIdenticalNodes, SmartCollapse or context restore.
            node.Expanded = false;

            this.UpdateNodeText(node);
            this.UpdateNodeImage(node);
            this.UpdateNodeLength(node);
            this.UpdateNodeModifiedDate(node);

            return node;
        }

        /// <summary>
        /// The level counts down by one per depth and recursion stops at 0; starting at
        /// int.MaxValue effectively never stops.
        /// </summary>
        private void ExpandNodesHierarchy(NodeCollection treeNodes, int level)
        {
            if (level == 0)
            {
                return;
            }

            foreach (Node treeNode in treeNodes)
            {
                CompareItem data = treeNode.Tag as CompareItem;
                if (data != null && data.IsFolder() && data.GetResult().State != ComparisonState.Identical)
                {
                    treeNode.Expanded = true;
                }
                this.ExpandNodesHierarchy(treeNode.Nodes, level - 1);
            }
        }

        private void CollapseIdenticalHierarchy(NodeCollection treeNodes)
        {
            foreach (Node treeNode in treeNodes)
            {
                CompareItem data = treeNode.Tag as CompareItem;
                // Sets expansion on every node: true only for folders whose state is Modified,
                // OnlyInSource or OnlyInTarget, and false for everything else, including identical
                // folders and files.
                treeNode.Expanded = (data != null && data.IsFolder() &&
                    (data.GetResult().State == ComparisonState.Modified ||
                     data.GetResult().State == ComparisonState.OnlyInSource ||
                     data.GetResult().State == ComparisonState.OnlyInTarget));

                this.CollapseIdenticalHierarchy(treeNode.Nodes);
            }
        }

        /// <summary>
        /// Returns false as soon as a depth-first search finds a collapsed folder that has children
        /// and a differing state, even one inside a collapsed parent; true means there is nothing
        /// left to open.
        /// </summary>
        private bool IsNotCollapsibleHierarchy(NodeCollection treeNodes)
        {
            foreach (Node treeNode in treeNodes)
            {
                CompareItem data = treeNode.Tag as CompareItem;
                if (data != null && data.IsFolder() && treeNode.HasChildren && !treeNode.Expanded)
                {
                    if (data.GetResult().State == ComparisonState.Modified ||
                        data.GetResult().State == ComparisonState.OnlyInSource ||
                        data.GetResult().State == ComparisonState.OnlyInTarget)
                    {
                        return false;
                    }
                }

                if (!this.IsNotCollapsibleHierarchy(treeNode.Nodes))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The custom "FS" format is interpreted by FileSizeFormatProvider; this same method
        /// produces both the cell text and the width sample.
        /// </summary>
        private string FormatSize(decimal size)
        {
            FileSizeFormatProvider provider = new FileSizeFormatProvider();

            return string.Format(provider, "{0:FS}", size);
        }

        private string FormatDateTime(DateTime dateTime)
        {
            // "G" is the current culture's general date and long time pattern, so the text and the
            // measured column width follow the culture.
            return string.Format("{0:G}", dateTime);
        }

        /// <summary>
        /// Walks from the node up to the root and prepends a backslash and name at each level;
        /// levels with no path node or an empty name add nothing. For example, a node "b" under a
        /// node "a" gives "\a\b".
        /// </summary>
        protected override string GetAbsoluteNodePath(Node node)
        {
            StringBuilder buf = new StringBuilder();
            Node n = node;

            do
            {
                CompareItem data = n.Tag as CompareItem;
                string name = (data.GetPathNode() != null) ? data.GetPathNode().Name : string.Empty;
                if (!string.IsNullOrEmpty(name))
                {
                    buf.Insert(0, name);
                    buf.Insert(0, @"\");
                }
            }
            while ((n = n.Parent) != null);

            return buf.ToString();
        }

        /// <summary>
        /// Records scroll position, selected and expanded node paths, and the base node's expansion
        /// for the subtree under result; a root result covers the whole tree. If a non-root result
        /// has no node, a null collection is passed on to SaveCurrentContextState.
        /// </summary>
        public void SaveContext(FolderComparerResult result)
        {
            if (result == null || this.currentContexts.ContainsKey(result))
            {
                return;
            }

            var context = CurrentContext.Empty;
            context.Options = CurrentContext.SaveOptionsEnum.ScrollPosition |
                CurrentContext.SaveOptionsEnum.SelectedNodesPath |
                CurrentContext.SaveOptionsEnum.ExpandedNodesPath | CurrentContext.SaveOptionsEnum.IsExpandedBaseNode;

            NodeCollection collection = null;
            if (result.Parent == null)
            {
                collection = this.Nodes;
            }
            else
            {
                var node = this.FindNodeByResultInDepth(result);
                if (node != null)
                {
                    collection = node.Nodes;
                }
            }

            this.SaveCurrentContextState(collection, ref context);

            this.currentContexts.Add(result, context);
        }

        /// <summary>
        /// Applies the state saved under oldResult to the current tree, then gives newResult's node
        /// the saved base expansion, since after a replace the node belongs to the new result. The
        /// entry is removed, so each saved state is restored at most once; newResult is read only
        /// when an entry exists.
        /// </summary>
        public void RestoreContext(FolderComparerResult oldResult, FolderComparerResult newResult)
        {
            if (oldResult != null && this.currentContexts.ContainsKey(oldResult))
            {
                CurrentContext context = this.currentContexts[oldResult];

                this.Nodes.BeginUpdate();

                this.RestoreContextState(context);

                // Restore expansion state of base node.
                if (newResult.Parent != null)
                {
                    Node node = this.FindNodeByResultInDepth(newResult);
                    if (node != null)
                    {
                        node.Expanded = context.IsExpandedBaseNode;
                    }
                }

                this.Nodes.EndUpdate();

                currentContexts.Remove(oldResult);
            }
        }

        /// <summary>
        /// Drops every saved state, so a later SaveContext for any result records again.
        /// </summary>
        public void ClearContext()
        {
            this.currentContexts.Clear();
        }

        /// <summary>
        /// Searches the whole tree from the top-level nodes.
        /// </summary>
        public Node FindNodeByResultInDepth(FolderComparerResult result)
        {
            return this.FindNodeByResultInDepth(this.Nodes, result);
        }

        /// <summary>
        /// Depth-first pre-order search that matches results by reference identity, not by
        /// equality, and returns the first match or null. A null result throws
        /// ArgumentNullException, with DefaultErrors.STParamCantNull passed as its argument.
        /// </summary>
        public Node FindNodeByResultInDepth(NodeCollection treeNodeCollection, FolderComparerResult result)
        {
            if (result == null)
            {
                throw new ArgumentNullException(DefaultErrors.STParamCantNull);
            }

            foreach (Node treeNode in treeNodeCollection)
            {
                if (ReferenceEquals((treeNode.Tag as CompareItem).GetResult(), result))
                {
                    return treeNode;
                }

                Node foundNodeInDepth = this.FindNodeByResultInDepth(treeNode.Nodes, result);
                if (foundNodeInDepth != null)
                {
                    return foundNodeInDepth;
                }
            }

            return null;
        }

        /// <summary>
        /// The handler's return value tells the rename controller whether the rename was taken;
        /// true stops the node from being reselected after the edit.
        /// </summary>
        public delegate bool RenameEventHandler(CompareNode nodeToRename, bool isSource, string newName);

        /// <summary>
        /// Starts an inline rename on the node of result for the given side; see
        /// InlineRenameController.BeginEdit for when nothing happens.
        /// </summary>
        public void EditNode(FolderComparerResult result, bool isSource, RenameEventHandler renameEventHandler)
        {
            inplaceEditService.BeginEdit(result, isSource, renameEventHandler);
        }

        /// <summary>
        /// Palette changes need only a repaint; the cell painter reads the palette while drawing.
        /// </summary>
        private void FolderComparePalette_Changed(object sender, EventArgs e)
        {
            this.Invalidate();
        }

        private void UpdateColumnsWidth(object sender, EventArgs e)
        {
            this.RecalculateColumnsWidth();
        }

        /// <summary>
        /// Widths are set by formatting a fixed sample date and a fixed sample size, measuring them
        /// in each column's font and adding one pixel, so they follow both font and culture.
        /// </summary>
        private void RecalculateColumnsWidth()
        {
            DateTime dateTime = new DateTime(2222, 12, 22, 22, 22, 22);
            this.lastWriteTimeColumn.Width = TextRenderer.MeasureText(this.FormatDateTime(dateTime), this.lastWriteTimeColumn.Font).Width + 1;

            decimal lengthTest = 1073731338.24m;
            this.lengthColumn.Width = TextRenderer.MeasureText(this.FormatSize(lengthTest), this.lengthColumn.Font).Width + 1;
        }

        /// <summary>
        /// Shows no items when neither folder is set. The comparison-dependent items appear only
        /// when the control reports selected items.
        /// </summary>
        private void SetupContextMenuItemsForNodes(List<ContextMenuItemInfo> menuItems)
        {
            if (string.IsNullOrEmpty(this.GetControl().SourceFolder) && string.IsNullOrEmpty(this.GetControl().TargetFolder))
            {
                return;
            }

            // Check whether there are selected items.
            bool isComparisonValid = (this.GetControl().GetSelectedItems().Count > 0);

            // File-system access and selection come from this view's own side.
            IFileSystemAccess provider = this.isSourceTree ? this.GetControl().GetLeftTree() : this.GetControl().GetRightTree();
            List<CompareItem> selectedFCNodes = this.isSourceTree ? this.GetControl().GetLeftSelectedItems() : this.GetControl().GetRightSelectedItems();

            List<string> paths = new List<string>(); // Contains path to selected node.
            // The Explorer shell item is offered only when this side has a selection and every
            // selected item has a real node (not a WaitNode) that the provider reports as
            // available; the first failure cancels it.
            bool isExplorerContextMenuItemValid = selectedFCNodes.Count > 0;
            foreach (CompareItem nodeData in selectedFCNodes)
            {
                if (nodeData.GetNode() != null && !(nodeData.GetNode() is WaitNode))
                {
                    CompareNode compareNode = nodeData.GetNode();
                    if (provider.IsNodeAvailable(compareNode))
                    {
                        paths.Add(provider.GetDisplayName(NodePath.FromNode(compareNode)));
                    }
                    else
                    {
                        isExplorerContextMenuItemValid = false;
                        break;
                    }
                }
                else
                {
                    isExplorerContextMenuItemValid = false;
                    break;
                }
            }
            if (isExplorerContextMenuItemValid)
            {
                menuItems.Add(new ExplorerContextMenuItemInfo(paths));
            }

            if (isComparisonValid)
            {
                menuItems.Add(this.GetMenuItemInfo(this.GetActionService().GetAction<CompareAction>()));
                menuItems.Add(new SeparatorContextMenuItemInfo());
            }

            // Copy and merge point toward the opposite side: the source tree offers right-hand
            // actions and the target tree left-hand ones.
            menuItems.Add((this.isSourceTree) ? this.GetMenuItemInfo(this.GetActionService().GetAction<CopyToRightAction>()) : this.GetMenuItemInfo(this.GetActionService().GetAction<CopyToLeftAction>()));
            menuItems.Add(this.GetMenuItemInfo(this.GetActionService().GetAction<CopyToFolderAction>()));
            menuItems.Add((this.isSourceTree) ? this.GetMenuItemInfo(this.GetActionService().GetAction<MergeAllToRightAction>()) : this.GetMenuItemInfo(this.GetActionService().GetAction<MergeAllToLeftAction>()));
            menuItems.Add(new SeparatorContextMenuItemInfo());

            menuItems.Add(this.GetMenuItemInfo(this.GetActionService().GetAction<SelectAddedAction>()));
            menuItems.Add(this.GetMenuItemInfo(this.GetActionService().GetAction<SelectRemovedAction>()));
            menuItems.Add(this.GetMenuItemInfo(this.GetActionService().GetAction<SelectModifiedAction>()));
            menuItems.Add(this.GetMenuItemInfo(this.GetActionService().GetAction<InvertSelectionAction>()));
            menuItems.Add(this.GetMenuItemInfo(this.GetActionService().GetAction<SelectAllAction>()));
            menuItems.Add(new SeparatorContextMenuItemInfo());

            menuItems.Add(this.GetMenuItemInfo(this.GetActionService().GetAction<CopyPathAction>()));
            menuItems.Add(this.GetMenuItemInfo(this.GetActionService().GetAction<OpenInExplorerAction>()));
            if (isComparisonValid)
            {
                menuItems.Add(this.GetMenuItemInfo(this.GetActionService().GetAction<RenameAction>()));
                menuItems.Add(this.GetMenuItemInfo(this.GetActionService().GetAction<DeleteAction>()));
            }
            menuItems.Add(this.GetMenuItemInfo(this.GetActionService().GetAction<CreateFolderAction>()));
            menuItems.Add(new SeparatorContextMenuItemInfo());

            menuItems.Add(this.GetMenuItemInfo(this.GetActionService().GetAction<RefreshAction>()));
            if (isComparisonValid)
            {
                menuItems.Add(this.GetMenuItemInfo(this.GetActionService().GetAction<RefreshSelectedAction>()));
            }
            menuItems.Add(new SeparatorContextMenuItemInfo());

            menuItems.Add(this.GetMenuItemInfo(this.GetActionService().GetAction<ShowOptionsAction>()));
        }

        /// <summary>
        /// The Name entry is shown checked but cannot be toggled; the size, date and hide-identical
        /// entries flip their option flags on the control's Options.
        /// </summary>
        private void SetupContextMenuItemsForOther(List<ContextMenuItemInfo> menuItems)
        {
            menuItems.Add(new CustomActionContextMenuItemInfo(Res.STCompareColumnName, false, true, null));
            menuItems.Add(new CustomActionContextMenuItemInfo(Res.STCompareColumnLength, true, this.GetControl().Options.IsShowSizeColumn,
                () => { this.GetControl().Options.IsShowSizeColumn = !this.GetControl().Options.IsShowSizeColumn; }));
            menuItems.Add(new CustomActionContextMenuItemInfo(Res.STCompareColumnLastWriteTime, true, this.GetControl().Options.IsShowModifiedDateColumn,
                () => { this.GetControl().Options.IsShowModifiedDateColumn = !this.GetControl().Options.IsShowModifiedDateColumn; }));
            menuItems.Add(new SeparatorContextMenuItemInfo());
            menuItems.Add(new CustomActionContextMenuItemInfo(Res.HideIdenticalFiles, true, this.GetControl().Options.IsHideIdenticalFiles, this.ToggleIsHideIdenticalFiles));
        }

        /// <summary>
        /// The caption stays empty for actions that are not ICaptionProvider; the icon index
        /// depends on both the action and the side.
        /// </summary>
        private ContextMenuItemInfo GetMenuItemInfo(Devart.IoC.IAction action)
        {
            if (action == null)
            {
                return null;
            }

            string caption = string.Empty;
            if (action is ICaptionProvider)
            {
                caption = (action as ICaptionProvider).Caption;
            }

            int imageIndex = FolderCompareIconsProvider.GetImageIndexByFolderCompareAction(action, this.isSourceTree);
            return new ActionContextMenuItemInfo(caption, imageIndex, action);
        }

        /// <summary>
        /// Does nothing when no ColorProvider is registered; unsubscribing resolves it again, so it
        /// works only if the container returns the same instance.
        /// </summary>
        private void SubscribeColorProvider(bool subscribe)
        {
            if (this.serviceProvider.CanResolve(typeof(ColorProvider)))
            {
                ColorProvider palette = this.serviceProvider.Resolve<ColorProvider>();
                if (subscribe)
                {
                    palette.Changed += this.ColorProvider_Changed;
                }
                else
                {
                    palette.Changed -= this.ColorProvider_Changed;
                }
            }
        }

        /// <summary>
        /// Without a ColorProvider the defaults from SetupView remain. Otherwise view, border,
        /// grid, header and per-column colors all come from the palette, hidden columns included,
        /// and the view repaints.
        /// </summary>
        private void UpdateColors()
        {
            if (this.serviceProvider.CanResolve(typeof(ColorProvider)))
            {
                ColorProvider palette = this.serviceProvider.Resolve<ColorProvider>();

                this.BackColor = palette.GetColor(ColorIndex.Background);
                this.ForeColor = palette.GetColor(ColorIndex.Text);

                this.grayBorderPen = palette.GetPen(ColorIndex.Border);
                TreeListPainter.GridLinePen = palette.GetPen(ColorIndex.GridLine);
                TreeListPainter.HeaderLinePen = palette.GetPen(ColorIndex.HeaderLine);

                foreach (TreeListColumn column in this.Columns)
                {
                    column.CellFormat.BackColor = palette.GetColor(ColorIndex.CellBackground);
                    column.CellFormat.ForeColor = palette.GetColor(ColorIndex.CellText);
                    column.HeaderFormat.BackColor = palette.GetColor(ColorIndex.HeaderBackground);
                    column.HeaderFormat.ForeColor = palette.GetColor(ColorIndex.HeaderText);
                }

                this.Invalidate();
            }
        }

        private void ColorProvider_Changed(object sender, EventArgs e)
        {
            this.UpdateColors();
        }

        /// <summary>
        /// Flips the option only; any rebuild that follows is left to whatever watches the options.
        /// </summary>
        private void ToggleIsHideIdenticalFiles()
        {
            this.GetControl().Options.IsHideIdenticalFiles = !this.GetControl().Options.IsHideIdenticalFiles;
        }

        /// <summary>
        /// Renames a node of the tree in place by means of an inline edit box.
        /// </summary>
        private sealed class InlineRenameController : IDisposable
        {
            /// <summary>
            /// Pixel allowance for the expander glyph left of the icon when placing the edit box.
            /// </summary>
            private const int ExpanderWidth = 15;

            private readonly FCTreeListView treeView;
            /// <summary>
            /// Node being edited; set in BeginEdit and cleared once the edit box reports its
            /// result.
            /// </summary>
            private Node editedNode;
            /// <summary>
            /// Callback that performs the rename; cleared together with the edited node.
            /// </summary>
            private RenameEventHandler renameHandler;

            public InlineRenameController(FCTreeListView treeView)
            {
                this.treeView = treeView;
            }

            /// <summary>
            /// Looked up through the control on every call rather than kept.
            /// </summary>
            private InlineEditBoxService GetEditBoxService()
            {
                return this.treeView.GetControl().GetService(typeof(InlineEditBoxService)) as InlineEditBoxService;
            }

            /// <summary>
            /// Nothing happens if the result has no node on the requested side, the tree has no
            /// node for it, or no bounds can be computed.
            /// </summary>
            public void BeginEdit(FolderComparerResult result, bool isSource, RenameEventHandler renameEventHandler)
            {
                if (isSource && result.SourceNode == null)
                {
                    return;
                }
                if (!isSource && result.TargetNode == null)
                {
                    return;
                }

                this.editedNode = this.treeView.FindNodeByResultInDepth(result);
                if (this.editedNode == null)
                {
                    return;
                }

                Rectangle editorBounds = this.GetEditorBounds(this.editedNode);
                if (editorBounds == Rectangle.Empty)
                {
                    return;
                }

                // Horizontal scrolling is reset so the computed bounds line up with the drawn row.
                // The node is taken out of the selection so its highlight does not show around the
                // box, and Refresh repaints before the box appears.
                this.treeView.HScroll.Value = 0;
                if (this.treeView.NodesSelection.Contains(this.editedNode))
                {
                    this.treeView.NodesSelection.Remove(this.editedNode);
                }
                this.treeView.Refresh();

                this.renameHandler = renameEventHandler;
                string currentName = (this.editedNode.Tag as CompareItem).GetNode().Name;
                // The edit starts with this side's current name, and OnEditBoxApply receives the
                // outcome.
                this.GetEditBoxService().StartEdit(this.treeView, editorBounds, currentName, this.OnEditBoxApply);
                // Tree events are watched only while the edit is open; OnEditBoxApply unsubscribes
                // them.
                this.SubscribeTreeEvents();
            }

            /// <summary>
            /// Takes the node's row rectangle, adjusted for vertical scrolling, narrows it to the
            /// base column, and then moves it right past the left margin, the indent plus 5, the
            /// expander and the icon. Finally it is grown by 1 pixel up, 2 in height and 1 in
            /// width. Example: column at X 0 and 300 wide, margin 2, indent 20, icon 16 gives X = 2
            /// + 25 + 15 + 16 = 58 and width 300 - 58 + 1 = 243.
            /// </summary>
            private Rectangle GetEditorBounds(Node node)
            {
                if (node == null)
                {
                    return Rectangle.Empty;
                }

                int visibleIndex = NodeCollection.GetVisibleNodeIndex(node);
                // The visible index counts from the top of the tree, so the vertical scroll value
                // is subtracted to get the on-screen row.
                Rectangle bounds = this.treeView.CalcRowRecangle(visibleIndex - this.treeView.VScrollValue);

                Rectangle columnBounds = this.treeView.Columns.BaseColumn.CalculatedRect;
                bounds.X = columnBounds.X;
                bounds.Width = columnBounds.Width;

                int leftMargin = this.treeView.ColumnsOptions.LeftMargin;
                bounds.X += leftMargin;
                bounds.Width -= leftMargin;

                int indent = this.treeView.GetIndentSize(node) + 5;
                bounds.X += indent;
                bounds.Width -= indent;

                bounds.X += ExpanderWidth;
                bounds.Width -= ExpanderWidth;

                Image nodeImage = this.treeView.GetNodeBitmap(node);
                if (nodeImage != null)
                {
                    bounds.X += nodeImage.Width;
                    bounds.Width -= nodeImage.Width;
                }

                bounds.Y -= 1;
                bounds.Height += 2;
                bounds.Width += 1;

                return bounds;
            }

            /// <summary>
            /// The handler is called only when the edit was applied with changed text; the node is
            /// put back in the selection unless the handler returned true. Subscriptions and edit
            /// state are cleared in every case.
            /// </summary>
            private void OnEditBoxApply(object sender, InlineEditBoxService.EditBoxApplyEventArgs e)
            {
                bool reselectNode = true;
                if (e.IsApply && e.IsTextChanged && this.renameHandler != null)
                {
                    CompareItem item = this.editedNode.Tag as CompareItem;
                    reselectNode = !this.renameHandler(item.GetNode(), item.IsSource(), e.EditorControl.Text);
                }

                if (reselectNode)
                {
                    this.treeView.NodesSelection.Add(this.editedNode);
                }

                this.UnsubscribeTreeEvents();
                this.editedNode = null;
                this.renameHandler = null;
            }

            private void SubscribeTreeEvents()
            {
                this.treeView.ColumnsSizesChanged += this.TreeView_ColumnsSizesChanged;
                this.treeView.SmartCollapsing += this.TreeView_SmartCollapsing;
                this.treeView.NodesUpdating += this.TreeView_NodesUpdating;
            }

            private void UnsubscribeTreeEvents()
            {
                this.treeView.ColumnsSizesChanged -= this.TreeView_ColumnsSizesChanged;
                this.treeView.SmartCollapsing -= this.TreeView_SmartCollapsing;
                this.treeView.NodesUpdating -= this.TreeView_NodesUpdating;
            }

            /// <summary>
            /// A rebuild replaces the nodes, so the edited node would no longer be in the tree.
            /// </summary>
            private void TreeView_NodesUpdating(object sender, EventArgs e)
            {
                this.GetEditBoxService().CancelEdit();
            }

            /// <summary>
            /// Collapsing can hide the edited row, so the edit is cancelled.
            /// </summary>
            private void TreeView_SmartCollapsing(object sender, EventArgs e)
            {
                this.GetEditBoxService().CancelEdit();
            }

            /// <summary>
            /// Column size changes move the name cell, so the box is repositioned to the new
            /// bounds; empty bounds leave it as it is.
            /// </summary>
            private void TreeView_ColumnsSizesChanged(object sender, EventArgs e)
            {
                Rectangle editorBounds = this.GetEditorBounds(this.editedNode);
                if (editorBounds != Rectangle.Empty)
                {
                    this.GetEditBoxService().ResizeEdit(editorBounds);
                }
            }

            /// <summary>
            /// Closes an edit that is still open so no edit box outlives the view.
            /// </summary>
            public void Dispose()
            {
                if (this.GetEditBoxService().IsInEditing)
                {
                    this.GetEditBoxService().CancelEdit();
                }
            }
        }
    }
}
