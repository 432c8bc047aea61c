using System.Drawing;
using System.Drawing.Drawing2D;
using Devart.IoC;
using Devart.Shell.Compare.TreeViewEx;

namespace Devart.FolderCompare
{
	/// <summary>
	/// The images of the comparison trees and of their context menus, drawn as plain shapes; each
	/// strip holds 16x16 images side by side.
	/// </summary>
	internal static class FolderCompareIconsProvider
	{
		private const int Size = 16;

		private const int FolderImage = 0;
		private const int FileImage = 1;

		private const int CopyToRightImage = 0;
		private const int CopyToLeftImage = 1;
		private const int MergeAllToRightImage = 2;
		private const int MergeAllToLeftImage = 3;
		private const int DeleteImage = 4;

		private static Image imageStrip;
		private static Image packageImage;

		/// <summary>
		/// Folder and file images of the tree nodes.
		/// </summary>
		public static Image GetImageStrip()
		{
			if (imageStrip == null)
			{
				Bitmap strip = new Bitmap(Size * 2, Size);
				using (Graphics g = Graphics.FromImage(strip))
				{
					g.SmoothingMode = SmoothingMode.AntiAlias;
					// Folder: a tab and a body.
					using (Brush brush = new SolidBrush(Color.FromArgb(230, 190, 80)))
					{
						g.FillRectangle(brush, 1, 3, 6, 3);
						g.FillRectangle(brush, 1, 5, 14, 9);
					}
					g.DrawRectangle(Pens.DarkGoldenrod, 1, 5, 13, 8);
					// File: a page.
					g.FillRectangle(Brushes.White, Size + 3, 1, 10, 14);
					g.DrawRectangle(Pens.Gray, Size + 3, 1, 9, 13);
					for (int y = 4; y <= 11; y += 2)
						g.DrawLine(Pens.LightGray, Size + 5, y, Size + 10, y);
				}
				imageStrip = strip;
			}
			return imageStrip;
		}

		/// <summary>
		/// Images of the context menu commands.
		/// </summary>
		public static Image GetPackageImage()
		{
			if (packageImage == null)
			{
				Bitmap strip = new Bitmap(Size * 5, Size);
				using (Graphics g = Graphics.FromImage(strip))
				{
					g.SmoothingMode = SmoothingMode.AntiAlias;
					DrawArrow(g, CopyToRightImage * Size, true, false);
					DrawArrow(g, CopyToLeftImage * Size, false, false);
					DrawArrow(g, MergeAllToRightImage * Size, true, true);
					DrawArrow(g, MergeAllToLeftImage * Size, false, true);
					using (Pen pen = new Pen(Color.Firebrick, 2))
					{
						int x = DeleteImage * Size;
						g.DrawLine(pen, x + 4, 4, x + 12, 12);
						g.DrawLine(pen, x + 12, 4, x + 4, 12);
					}
				}
				packageImage = strip;
			}
			return packageImage;
		}

		private static void DrawArrow(Graphics g, int x, bool toRight, bool twice)
		{
			using (Brush brush = new SolidBrush(Color.SteelBlue))
			{
				for (int i = 0; i < (twice ? 2 : 1); i++)
				{
					int shift = twice ? (toRight ? i * 5 - 3 : 3 - i * 5) : 0;
					Point[] points = toRight
						? new Point[] { new Point(x + 4 + shift, 3), new Point(x + 12 + shift, 8), new Point(x + 4 + shift, 13) }
						: new Point[] { new Point(x + 12 + shift, 3), new Point(x + 4 + shift, 8), new Point(x + 12 + shift, 13) };
					g.FillPolygon(brush, points);
				}
			}
		}

		/// <summary>
		/// The folder or file image of the node's item; a row missing on its side gets none.
		/// </summary>
		public static int GetImageIndexByComparerResult(Node node)
		{
			CompareItem item = node != null ? node.Tag as CompareItem : null;
			if (item == null || item.GetNode() == null)
				return -1;
			return item.IsFolder() ? FolderImage : FileImage;
		}

		/// <summary>
		/// The menu image of an action, or -1.
		/// </summary>
		public static int GetImageIndexByFolderCompareAction(IAction action, bool isSourceTree)
		{
			if (action is CopyToRightAction)
				return CopyToRightImage;
			if (action is CopyToLeftAction)
				return CopyToLeftImage;
			if (action is MergeAllToRightAction)
				return MergeAllToRightImage;
			if (action is MergeAllToLeftAction)
				return MergeAllToLeftImage;
			if (action is DeleteAction)
				return DeleteImage;
			return -1;
		}
	}
}
