/*
 * Checks that a palette registered with the colours observer takes its block colours from the
 * stored compare options and follows a change made on the colours page. The palette keeps four
 * block colours and counts completed update batches. The test registers it, loads an edited clone
 * of the stored options into the page, then has the page write back into the stored object. The
 * asserts show both the stored options and the palette carrying the new colours, with exactly one
 * update batch on the palette.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Devart.CodeCompare;
using Devart.Shell.Compare;
using Xunit;

namespace Devart.Tests.Shared
{
    /// <summary>
    /// Tests of one collection run one at a time, so the shared global options aren't changed under
    /// this test.
    /// </summary>
    [Collection("GlobalServices")]
    public class ColorsObserverTests
    {
        /// <summary>A palette like the program's: it keeps the block colours and counts its updates.</summary>
        private class BlockPalette : IDiffPalette
        {
            /// <summary>
            /// Only these four keys are kept: GetColor returns Color.Empty for any other, and
            /// SetColor ignores it.
            /// </summary>
            private readonly Dictionary<DiffPaletteColors, Color> colors = new Dictionary<DiffPaletteColors, Color>
            {
                { DiffPaletteColors.ModifiedBlock, Color.Empty },
                { DiffPaletteColors.NewBlock, Color.Empty },
                { DiffPaletteColors.MissingBlock, Color.Empty },
                { DiffPaletteColors.MovedBlock, Color.Empty }
            };
            /// <summary>
            /// Nesting depth of BeginUpdate calls; only the EndUpdate that brings it back to 0
            /// counts a change and raises Changed.
            /// </summary>
            private int updating;
            public int ChangedCount;

            public event EventHandler Changed;
            public void BeginUpdate() { updating++; }
            public void EndUpdate()
            {
                if (--updating == 0)
                {
                    ChangedCount++;
                    if (Changed != null)
                        Changed(this, EventArgs.Empty);
                }
            }
            public Color GetColor(DiffPaletteColors color) { return colors.ContainsKey(color) ? colors[color] : Color.Empty; }
            public void SetColor(DiffPaletteColors color, Color value)
            {
                if (colors.ContainsKey(color))
                    colors[color] = value;
            }
        }

        [Fact]
        public void AColourChangedOnTheColoursPageReachesARegisteredPalette()
        {
            CompareOptions stored = GlobalServices.OptionsStorage.GetOptions<CompareOptions>();
            var observer = new ColorsObserver();
            var palette = new BlockPalette();
            observer.RegisterDiffPalette(palette);
            Assert.Equal(stored.ModifiedColor, palette.GetColor(DiffPaletteColors.ModifiedBlock));
            Assert.Equal(stored.MovedColor, palette.GetColor(DiffPaletteColors.MovedBlock));

            // The options page edits a copy and hands it back, as OptionsPageColors does.
            using (var page = new ColorsPageControl())
            {
                page.SetOptions(stored);
                CompareOptions edited = (CompareOptions)stored.Clone();
                edited.ModifiedColor = Color.FromArgb(90, 10, 20, 30);
                edited.NewColor = Color.FromArgb(90, 40, 50, 60);
                page.SetOptions(edited);
                int before = palette.ChangedCount;
                // The page writes its values into the stored object; the count is taken just
                // before so only this step is measured.
                page.GetOptions(stored);

                Assert.Equal(Color.FromArgb(90, 10, 20, 30), stored.ModifiedColor);
                Assert.Equal(Color.FromArgb(90, 10, 20, 30), palette.GetColor(DiffPaletteColors.ModifiedBlock));
                Assert.Equal(Color.FromArgb(90, 40, 50, 60), palette.GetColor(DiffPaletteColors.NewBlock));
                // ChangedCount rises only when an update closes, so two colours arriving with a
                // rise of one means they came in a single closed update.
                Assert.Equal(before + 1, palette.ChangedCount);
            }
        }
    }
}
