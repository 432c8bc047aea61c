/*
 * Single shared palette that picks background and text colours for items in the structure tree
 * from each item's comparison state. Background colours for changed, new, missing and moved blocks
 * live in a dictionary that SetColor can update; text colours come from a ColorProvider through
 * UpdateColors. Colour updates can be batched with BeginUpdate and EndUpdate, and Changed fires
 * once when the outermost batch ends with a real change.
 */
using System;
using System.Collections.Generic;
using Devart.Shell;
using Devart.Shell.Compare;
using System.Drawing;
using Devart.Common;
using Devart.CodeCompare;

namespace Devart.FileCompare
{
    public class StructureNavigationPalette : IDiffPalette, IDiffPaletteEx
    {
        /// <summary>
        /// The constructor is protected, so this static instance is what callers share.
        /// </summary>
        public static readonly StructureNavigationPalette Instance = new StructureNavigationPalette();
        private readonly Dictionary<DiffPaletteColors, System.Drawing.Color> diffColors = new Dictionary<DiffPaletteColors, System.Drawing.Color>
        {
            {DiffPaletteColors.ChangedBlock, DefaultColors.DefaultModifiedBlockColor},
            {DiffPaletteColors.NewBlock, DefaultColors.DefaultNewBlockColor},
            {DiffPaletteColors.MissingBlock, DefaultColors.DefaultMissingBlockColor},
            {DiffPaletteColors.MovedBlock, DefaultColors.DefaultMovedBlockColor}
        };
        /// <summary>
        /// Gray at alpha 30, the base for the active highlight of items that have no colour of
        /// their own.
        /// </summary>
        private readonly Color activeBlockColor = Color.FromArgb(30, Color.Gray);

        protected StructureNavigationPalette(){}
        private int updateCount = 0;
        private bool hasChanges = false;

        private Color textColor = Color.Black;
        private Color deletedTextColorInChangedLine = Color.Gray;

        /// <summary>
        /// The state picks the colour first; only when it gives none does IsMoved matter, with
        /// transparent as the last fallback. For example an Unchanged, moved item gets the moved
        /// colour, but when active it is highlighted from activeBlockColor instead. Merged
        /// colouring applies only to items that are not active.
        /// </summary>
        public System.Drawing.Color GetBackgroundColor(NavigateItem nItem, bool isActiveBlock)
        {
            Nullable<Color> color = null;
            switch (nItem.State)
            {
                case ComparisonState.Changed:
                    color = ((IDiffPalette)this).GetColor(DiffPaletteColors.ChangedBlock);
                    break;
                case ComparisonState.NewAdded:
                    color = ((IDiffPalette)this).GetColor(DiffPaletteColors.NewBlock);
                    break;
                case ComparisonState.Missing:
                    color = ((IDiffPalette)this).GetColor(DiffPaletteColors.MissingBlock);
                    break;
                default:
                    break;
            }
            if (color == null)
            {
                if (nItem.IsMoved)
                {
                    color = ((IDiffPalette)this).GetColor(DiffPaletteColors.MovedBlock);
                }
                else
                {
                    color = Color.Transparent;
                }
            }
            if (isActiveBlock)
            {
                if (color.Value == Color.Transparent
                     || (nItem.IsMoved && nItem.State == ComparisonState.Unchanged))
                {
                    color = DefaultColors.TransformToActiveBlockColor(activeBlockColor);
                }
                else
                {
                    color = DefaultColors.TransformToActiveBlockColor(color.Value);
                }
            }
            else
            if (nItem.IsMerged)
            {
                color = DefaultColors.TransformToMergedBlockColor(color.Value);
            }
            return color.Value;
        }

        public System.Drawing.Color GetForegroundColor(NavigateItem nItem, bool isActiveBlock)
        {
            // Only Deleted items get the gray text; isActiveBlock does not affect the result.
            if (nItem.State == ComparisonState.Deleted)
            {
                return deletedTextColorInChangedLine;
            }
            return textColor;
        }

        #region Update

        public event EventHandler Changed;

        private void OnChanged()
        {
            if (Changed != null)
            {
                Changed(this, EventArgs.Empty);
            }
        }

        #endregion Update

        #region IDiffPalette Members

        void IDiffPalette.BeginUpdate()
        {
            // Nesting counter; SetColor calls this pair itself, so a standalone SetColor raises
            // Changed at once while one inside an outer batch waits for the outer EndUpdate.
            updateCount++;
        }

        void IDiffPalette.EndUpdate()
        {
            updateCount--;
            if (updateCount == 0 && hasChanges)
            {
                hasChanges = false;
                OnChanged();
            }
        }

        Color IDiffPalette.GetColor(DiffPaletteColors diffPaletteColors)
        {
            if (diffColors.ContainsKey(diffPaletteColors))
            {
                return diffColors[diffPaletteColors];
            }
            // Keys outside the four preset entries yield Color.Empty.
            return Color.Empty;
        }

        void IDiffPalette.SetColor(DiffPaletteColors diffPaletteColors, Color color)
        {
            ((IDiffPalette)this).BeginUpdate();
            // Only existing keys are updated, and setting the same colour again does not count as
            // a change.
            if (diffColors.ContainsKey(diffPaletteColors)
                 && diffColors[diffPaletteColors] != color)
            {
                hasChanges = true;
                diffColors[diffPaletteColors] = color;
            }

            ((IDiffPalette)this).EndUpdate();
        }
        #endregion

        #region IDiffPaletteEx Members

        /// <summary>
        /// Text colours are replaced without raising Changed.
        /// </summary>
        void IDiffPaletteEx.UpdateColors(ColorProvider colorProvider)
        {
            this.textColor = colorProvider.GetColor(ColorIndex.EditorText);
            this.deletedTextColorInChangedLine = colorProvider.GetColor(ColorIndex.GrayText);
        }

        #endregion
    }
}
