/*
 * Keeps the diff tagger registered for each editor text view and writes the diff marker colour
 * into the Visual Studio Fonts and Colors settings. The first GetDiffTagger call with a non-null
 * view applies the colour. After that, UpdateColor re-applies each new colour at once; before it,
 * UpdateColor only stores the colour for later.
 */
namespace Devart.CodeCompare.Vs
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using Devart.Common;
    using EnvDTE;
    using Microsoft.VisualStudio.Text.Editor;


    public static class DiffTagManager
    {
        public const string TagName = "MarkerFormatDefinition/CodeCompareDiff";

        /// <summary>
        /// Set before the first colour application, so InitCheck attempts it at most once.
        /// </summary>
        private static bool colorThemeChanged;
        private static readonly WeakRefDictionary<ITextView, IDiffTagger> taggers = new WeakRefDictionary<ITextView, IDiffTagger>();
        private static Color markerColor = Color.FromArgb(190, 240, 255);

        public static void UpdateColor(Color markerColor)
        {
            DiffTagManager.markerColor = markerColor;
            if (DiffTagManager.colorThemeChanged)
            {
                DiffTagManager.SetColorThemeProperties();
            }
        }

        public static void RegisterDiffTagger(ITextView textView, IDiffTagger tagger)
        {
            taggers.Add(textView, tagger);
        }

        public static void UnregisterDiffTagger(ITextView textView)
        {
            taggers.Remove(textView);
        }

        public static IDiffTagger GetDiffTagger(ITextView textView)
        {
            // A null view returns before InitCheck, so it never triggers the colour write.
            if (textView == null)
            {
                return null;
            }

            InitCheck();

            return taggers.GetValue(textView);
        }

        private static void SetColorThemeProperties()
        {
            const string CategoryEnvFonts = "FontsAndColors";
            const string PageEnvFonts = "TextEditor";
            const string PropertyFontsAndColorsItems = "FontsAndColorsItems";

            const string ColorModelHyperlink = "Text Editor/Diff:RecentlyAdded";
            const string ColorModelPlainText = "Text Editor/Plain Text";

            // Reads the editor's FontsAndColorsItems through the cached property lookup; a null
            // result, from a missing DTE or a failed lookup, leaves the settings untouched.
            Property property = VsPropertyProvider.GetProperty(CategoryEnvFonts, PageEnvFonts, PropertyFontsAndColorsItems);
            if (property != null)
            {
                FontsAndColorsItems items = property.Object as FontsAndColorsItems;
                if (items != null)
                {
                    var cii = items.Item(ColorModelHyperlink);
                    if (cii != null)
                    {
                        // Falls back to the system window colour when the plain-text item is
                        // absent, so a translucent marker still has a backdrop to blend onto.
                        var refBgColor = SystemColors.Window;
                        ColorableItems ciiRef = items.Item(ColorModelPlainText);
                        if (ciiRef != null)
                        {
                            DiffTagManager.colorThemeChanged = true;
                            // Background holds a Win32 COLORREF, so FromWin32 turns it into a
                            // Color; ToWin32 below converts back and drops the alpha channel.
                            refBgColor = ColorTranslator.FromWin32((int)ciiRef.Background);
                        }

                        // Example: a marker with alpha 128 is blended onto the plain-text
                        // background, while the default colour has alpha 255 and is written
                        // unchanged.
                        var bgColor = DiffTagManager.markerColor.A < 255 ?
                            DiffTagManager.AlphaBlend(refBgColor, markerColor) :
                            DiffTagManager.markerColor;

                        cii.Background = (uint)ColorTranslator.ToWin32(bgColor);
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        private static Color AlphaBlend(Color background, Color foreground)
        {
            return Devart.Shell.Compare.ColorProvider.AlphaBlend(background, foreground);
        }

        private static void InitCheck()
        {
            if (!DiffTagManager.colorThemeChanged)
            {
                DiffTagManager.colorThemeChanged = true;
                DiffTagManager.SetColorThemeProperties();
            }
        }
    }
}
