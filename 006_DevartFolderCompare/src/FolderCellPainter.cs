/*
 * Picks the text and background colors for cells of the folder comparison tree and decides where
 * expand buttons appear. Each node's CompareItem result is read, and FolderComparePalette.Instance
 * supplies the colors. UpdateColors first works out a comparison state and a date state, then sets
 * the background from highlighting, the focus column and selection.
 */
using Devart.FolderCompare;
using Devart.Shell.Compare.TreeViewEx;
using System.Drawing;
internal sealed class FolderCellPainter : CellPainter
{
    #region Fields
    /// <summary>
    /// Supplies the Options read in UpdateColors; set once by the constructor.
    /// </summary>
    private readonly FolderCompareControl folderControl;
    #endregion

    #region Constructors
    public FolderCellPainter(FCTreeListView treeView, FolderCompareControl control)
        : base(treeView)
    {
        this.folderControl = control;
    }
    #endregion

    #region Overrides
    public override void UpdateColors(Node node, TreeListColumn c, bool isHighlighted, ref TextFormatting colors)
    {
        // These defaults stay when the node is null, has no CompareItem tag or has no result, so
        // such cells get the Unknown colors.
        ComparisonState state = ComparisonState.Unknown;
        FolderComparePalette.DateTimeState dateTimeState = FolderComparePalette.DateTimeState.Normal;
        CompareItem tag = node == null ? null : node.Tag as CompareItem;
        if (tag != null && tag.GetResult() != null)
        {
            bool isFolder = tag.GetResult().IsFolder;
            state = tag.GetResult().State;
            // With HighlightModifiedWhenCollapsed on, an expanded modified folder is colored as
            // identical, so only collapsed folders show the modified color.
            if (isFolder && state == ComparisonState.Modified && node.Expanded &&
                this.folderControl.Options.HighlightModifiedWhenCollapsed)
                state = ComparisonState.Identical;
            // Date marking applies only to files in one column, only when both sides exist and
            // only to modified or identical pairs; a newer source date gives Changed, an older or
            // equal one keeps Normal.
            if (!isFolder && c != null && c.Fieldname == StringResolver.LookupString(755386043) &&
                tag.GetSourceNode() != null && tag.GetTargetNode() != null)
            {
                if (tag.GetResult().State == ComparisonState.Modified ||
                    tag.GetResult().State == ComparisonState.Identical)
                {
                    if (tag.GetSourceNode().ModifiedDate > tag.GetTargetNode().ModifiedDate)
                        dateTimeState = FolderComparePalette.DateTimeState.Changed;
                }
            }
        }
        colors.ForeColor = FolderComparePalette.Instance.GetForegroundColor(state, dateTimeState, false);
        if (isHighlighted)
            colors.BackColor = FolderComparePalette.Instance.GetBackgroundColor(state, false);
        else
        {
            // When not highlighted, only the selected node in the focus column gets focus colors,
            // and its foreground ignores the date state; every other cell is transparent.
            bool focusVisible = c.Fieldname == StringResolver.LookupString(755385987) && this.m_owner.IsSelectedNode(node);
            if (focusVisible)
            {
                colors.BackColor = FolderComparePalette.Instance.GetBackgroundColor(state, true);
                colors.ForeColor = FolderComparePalette.Instance.GetForegroundColor(state, FolderComparePalette.DateTimeState.Normal, true);
            }
            else
                colors.BackColor = Color.Transparent;
        }
    }

    protected override bool IsFocusVisible(TreeListColumn c)
    {
        // Both the column match and the tree's own focus state must hold.
        return c.Fieldname == StringResolver.LookupString(755385987) && ((FCTreeListView)this.m_owner).IsFocusVisible();
    }

    /// <summary>
    /// An expander is hidden for items with no result. It is also hidden for items that exist only
    /// on the side IsSource() does not select, since that side has no children to show.
    /// </summary>
    public override bool IsExpandButtonVisible(Node recordNode)
    {
        CompareItem item = (recordNode == null) ? null : (recordNode.Tag as CompareItem);
        if (item == null || item.GetResult() == null)
            return false;

        if (item.IsSource())
            return item.GetResult().State != ComparisonState.OnlyInTarget;
        else
            return item.GetResult().State != ComparisonState.OnlyInSource;
    }
    #endregion
}
