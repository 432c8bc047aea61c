/*
 * Provides one shared colour scheme for the folder tree. Background colours come from a
 * three-entry palette keyed by DiffPaletteColors, and foreground colours come from system colours
 * loaded by UpdateColors. Palette edits go through SetColor, and a nesting counter makes the
 * Changed event fire once, when the outermost update ends.
 */
using System;
using System.Collections.Generic;
using Devart.Shell.Compare;
using System.Drawing;

namespace Devart.FolderCompare
{
	public class FolderComparePalette : IDiffPalette, IDiffPaletteEx
	{
		/// <summary>
		/// The constructor is private, so Instance is the only object and every caller shares its
		/// colours.
		/// </summary>
		private FolderComparePalette()
		{
		}
		
		public static readonly FolderComparePalette Instance = new FolderComparePalette();
		
		private readonly Dictionary<DiffPaletteColors, Color> colors
			= new Dictionary<DiffPaletteColors, Color>
				{
					{DiffPaletteColors.ModifiedBlock, DefaultColors.DefaultModifiedBlockColor},
					{DiffPaletteColors.NewBlock, DefaultColors.DefaultNewBlockColor},
					{DiffPaletteColors.MissingBlock, DefaultColors.DefaultMissingBlockColor},
				};
		private readonly Color identicalWhenSelectedTransparentColor = Color.FromArgb(30, Color.Gray);

		private int updating;
		private bool isChanged;

		private void OnChanged()
		{
			if (Changed != null)
				Changed(this, System.EventArgs.Empty);
		}
		
		private Color normal;
		private Color identical;
		private Color changed;
		private Color foregroundChanged;
		private Color foregroundSelected;

		public void UpdateColors(ColorProvider colorProvider)
		{
			// Until UpdateColors runs, these five fields hold default(Color), which is
			// Color.Empty. Loading them does not raise Changed.
			normal = colorProvider.GetColor(ColorIndex.ControlText);
			identical = colorProvider.GetColor(ColorIndex.GrayText);
			this.changed = colorProvider.GetColor(ColorIndex.WindowText);
			foregroundSelected = colorProvider.GetColor(ColorIndex.HighlightText);
			foregroundChanged = colorProvider.GetColor(ColorIndex.ComboBoxText);
		}

		public Color GetBackgroundColor(ComparisonState state, bool isSelected)
		{
			// A selected row gets the colour read from ComboBoxText, whatever its state.
			if (isSelected)
				return foregroundChanged;

			Color? result = null;
			switch (state)
			{
				case ComparisonState.Modified: result = ((IDiffPalette)this).GetColor(DiffPaletteColors.ModifiedBlock); break;
				case ComparisonState.OnlyInSource: result = ((IDiffPalette)this).GetColor(DiffPaletteColors.MissingBlock); break;
				case ComparisonState.OnlyInTarget: result = ((IDiffPalette)this).GetColor(DiffPaletteColors.NewBlock); break;
			}

			// Identical, and any state not listed above, leaves result null and gets Transparent.
			return result == null ? Color.Transparent : result.Value;
		}

		public enum DateTimeState
		{
			Normal,
			Changed,
		}

		public Color GetForegroundColor(ComparisonState state, DateTimeState dateTimeState, bool isSelected)
		{
			// The order of precedence is: selected, then Identical, then a changed date, and
			// otherwise the normal colour.
			if(isSelected)
				return foregroundSelected;

			if (state == ComparisonState.Identical)
				return identical;

			return dateTimeState == DateTimeState.Changed ? changed : normal;
		}

		#region IDiffPalette Members

		void IDiffPalette.BeginUpdate()
		{
			updating++;
		}

		void IDiffPalette.EndUpdate()
		{
			// Example: a lone SetColor moves updating from 0 to 1 and back to 0, and raises
			// Changed if the colour differed. Inside an outer BeginUpdate it moves from 1 to 2 and
			// back to 1, so the event waits for the outer EndUpdate and fires once for all
			// changes.
			updating--;
			if (updating == 0 && isChanged)
			{
				isChanged = false;
				OnChanged();
			}
		}

		Color IDiffPalette.GetColor(DiffPaletteColors e)
		{
			if (colors.ContainsKey(e))
				return colors[e];
			return Color.Empty;
		}

		void IDiffPalette.SetColor(DiffPaletteColors e, Color value)
		{
			((IDiffPalette)this).BeginUpdate();

			// Keys other than the three seeded entries are ignored. Setting the current colour is
			// ignored too, so neither case marks the palette changed.
			if (colors.ContainsKey(e) && colors[e] != value)
			{
				isChanged = true;
				colors[e] = value;
			}

			((IDiffPalette)this).EndUpdate();
		}

		public event EventHandler Changed;

		#endregion
	}
}
