using System.Drawing;

using Devart.FileCompare;
using Devart.Shell.Compare.TreeViewEx;
using Devart.Shell.Utils;


/// <summary>
/// Class for coloring structure navigation box
/// </summary>
internal sealed class StructureCellPainter : CellPainter
{
	/// <summary>
	/// Constructs instance of the class
	/// </summary>
	/// <param name="owner">owner of the CellPainter</param>
	public StructureCellPainter(SNTreeListView owner) : base(owner)
	{
	}

	///<summary>Updates colors such as text foreground, background and other color selector for the node at the specified index</summary>
	public override void UpdateColors(Node node, TreeListColumn column, bool isOffsetColumn,ref TextFormatting format)
	{
		// Selection is looked up once so the foreground and background colours agree on the same
		// state.
		var isSelectedNode = m_owner.IsSelectedNode(node);
		format.ForeColor = StructureNavigationPalette.Instance.GetForegroundColor(node.Tag as NavigateItem, isSelectedNode);

		// Only the offset column gets a palette background; other columns stay transparent so the
		// row background shows through.
		if (!isOffsetColumn)
		{
			format.BackColor = Color.Transparent;
			return;
		}			

		format.BackColor = StructureNavigationPalette.Instance.GetBackgroundColor(node.Tag as NavigateItem, isSelectedNode);
	}
	
}
