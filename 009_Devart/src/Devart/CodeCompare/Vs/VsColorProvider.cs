/*
 * Supplies the compare views with colours read from the hosting Visual Studio instance and
 * refreshes them when the system or editor colours change. The constructor records the host's
 * major version, which picks the themed or legacy colour paths. It also subscribes to shell
 * broadcast messages and text-manager events, keeping the cookies that Dispose later uses to
 * unsubscribe. SetColors fills the colour table from shell system colours, themed colours and the
 * editor's Fonts and Colors settings. OnBroadcastMessage and OnUserPreferencesChanged call
 * UpdateColors when the Windows colour scheme changes or when the editor background no longer
 * matches the cached value.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using Devart.Shell.Compare;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using EnvDTE;

namespace Devart.CodeCompare.Vs
{
    public class VsColorProvider : ColorProvider, IVsBroadcastMessageEvents, IVsTextManagerEvents, IDisposable
    {
        #region Category ids
        private static class EditorCategoryIds
        {
            internal static readonly Guid TextEditorCategory = new Guid("{A27B4E24-A735-4d1d-B8E7-9716E1E3D8E0}"); // default text font and color
        }

        private static class ThemeCategoryIds
        {
            public static readonly Guid EnvironmentCategory = new Guid("{949093AB-D9D8-4238-84DA-E42CC1B9DF6A}");
        }

        private static class ToolsCategoryIds
        {
            public static readonly Guid ToolsCategory = new Guid("{5FDF5409-BAA3-11D1-A06C-00C04FB6618A}");
        }
        #endregion

        #region Constants
        private const uint WM_SYSCOLORCHANGE = 0x0015;
        private const uint WM_THEMECHANGED = 0x031A;
        private const uint ThemedColorBackground = 0;
        private const uint ThemedColorForeground = 1;
        private const int SelectionColorIndex = -217;
        private const int LegacySelectionColorIndex = -196;
        private const int SeparatorColorIndex = -266;
        private const int HorizontalLineColorIndex = -29;
        private const int SplitterColorIndex = -267;
        #endregion

        /// <summary>
        /// Every later service lookup goes through this provider, including the lookups Dispose
        /// makes to unsubscribe.
        /// </summary>
        private readonly System.IServiceProvider _serviceProvider;
        /// <summary>
        /// Cookie from AdviseBroadcastMessages; it stays zero if the shell service was unavailable,
        /// which tells Dispose to skip unadvising.
        /// </summary>
        private uint _cookieBroadcast;
        /// <summary>
        /// Major file version of the host executable; values above 10 enable the themed colour APIs
        /// in SetColors.
        /// </summary>
        private int _major;
        /// <summary>
        /// Cookie from the text-manager events connection point; zero means no subscription was
        /// made.
        /// </summary>
        private uint _cookieTextMgrEvent;
        /// <summary>
        /// True only while GetDocumentBackgroundColor is reading the editor settings, so
        /// OnUserPreferencesChanged returns early instead of starting a nested read.
        /// </summary>
        private bool _readingBackgroundColor;

        /// <summary>
        /// Initializes a new instance of the VsColorProvider class.
        /// </summary>
        public VsColorProvider(System.IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
            // The version is read from the main module of the current process, which is the IDE
            // hosting this code, not from this assembly.
            _major = FileVersionInfo.GetVersionInfo(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName).FileMajorPart;
            IVsShell shell = serviceProvider.GetService(typeof(SVsShell)) as IVsShell;
            if (shell != null)
                shell.AdviseBroadcastMessages(this, out _cookieBroadcast);

            // Subscribing to IVsTextManagerEvents lets OnUserPreferencesChanged notice when the
            // user edits the editor's font and colour settings.
            IConnectionPoint connectionPoint = GetTextManagerEventsConnectionPoint();
            if (connectionPoint != null)
                connectionPoint.Advise(this, out _cookieTextMgrEvent);
        }

        /// <summary>
        /// Retrieves a connection point for container events.
        /// </summary>
        private IConnectionPoint GetTextManagerEventsConnectionPoint()
        {
            // Returns null if the text manager is missing or does not expose
            // IConnectionPointContainer. Dispose calls this again, so both calls must resolve the
            // same connection point.
            IVsTextManager2 textMgr = _serviceProvider.GetService(typeof(SVsTextManager)) as IVsTextManager2;
            IConnectionPointContainer textMgrCpc = textMgr as IConnectionPointContainer;
            IConnectionPoint connectionPoint = null;
            if (textMgrCpc != null)
            {
                Guid eventKey = typeof(IVsTextManagerEvents).GUID;
                textMgrCpc.FindConnectionPoint(ref eventKey, out connectionPoint);
            }
            return connectionPoint;
        }

        /// <summary>
        /// Gets VS Color as System.Draw.Color
        /// </summary>
        private Color GetDefaultColor(IVsUIShell5 shell, Guid categoryId, string name)
        {
            int color = (int)shell.GetThemedColor(ref categoryId, name, ThemedColorForeground);
            // Unpacks the themed value with red in the low byte, then green, then blue, and alpha
            // in the high byte. For example, 0xFF3366CC gives alpha 0xFF, red 0xCC, green 0x66 and
            // blue 0x33.
            return Color.FromArgb((color >> (3 * 8)) & 0xff, color & 0xff, (color >> (1 * 8)) & 0xff, (color >> (2 * 8)) & 0xff);
        }

        /// <summary>
        /// Gets VS Color as System.Draw.Color
        /// </summary>
        private Color GetBackgroundColor(IVsUIShell5 shell, Guid categoryId, string name)
        {
            // Unpacks the bytes the same way as GetDefaultColor, but asks for the background half
            // of the themed entry.
            int color = (int)shell.GetThemedColor(ref categoryId, name, ThemedColorBackground);
            return Color.FromArgb((color >> (3 * 8)) & 0xff, color & 0xff, (color >> (1 * 8)) & 0xff, (color >> (2 * 8)) & 0xff);
        }

        /// <summary>
        /// Sets colors
        /// </summary>
        protected override void SetColors(Dictionary<ColorIndex, Color> colors)
        {
            // Stays null on hosts with major version 10 or lower, which sends the search-highlight
            // colours to the fixed fallback below.
            IVsUIShell5 shell5 = null;
            bool isVsGreaterThan2010 = _major > 10;
            IVsUIShell2 shell2010 = _serviceProvider.GetService(typeof(SVsUIShell)) as IVsUIShell2;

            if (isVsGreaterThan2010)
                shell5 = _serviceProvider.GetService(typeof(SVsUIShell)) as IVsUIShell5;

            uint color;

            // Newer hosts use a different system-colour index for selection than the legacy one.
            // Dictionary.Add throws if the table already holds a key, so each index is added only
            // once here.
            shell2010.GetVSSysColorEx(isVsGreaterThan2010 ? SelectionColorIndex : LegacySelectionColorIndex, out color);
            colors.Add(ColorIndex.Selection, ColorTranslator.FromWin32((int)color));

            shell2010.GetVSSysColorEx(SeparatorColorIndex, out color);
            colors.Add(ColorIndex.Separator, ColorTranslator.FromWin32((int)color));

            shell2010.GetVSSysColorEx(HorizontalLineColorIndex, out color);
            colors.Add(ColorIndex.HorizontalLine, ColorTranslator.FromWin32((int)color));

            shell2010.GetVSSysColorEx(SplitterColorIndex, out color);
            colors.Add(ColorIndex.Splitter, ColorTranslator.FromWin32((int)color));
            // Drop indication reuses the splitter colour, so a drag target is drawn in the same
            // colour as the splitter.
            colors.Add(ColorIndex.DropIndicationColor, ColorTranslator.FromWin32((int)color));

            colors.Add(ColorIndex.DocumentBackground, GetDocumentBackgroundColor());
            // The foreground entry copies whatever GetColor returns for Selection.
            colors.Add(ColorIndex.DocumentFore, GetColor(ColorIndex.Selection));

            if (shell5 == null)
            {
                // Without IVsUIShell5 the highlight background matches the document background and
                // the highlight foreground is a fixed RGB(51,153,255).
                colors.Add(ColorIndex.SearchHighlightBackground, GetDocumentBackgroundColor());
                colors.Add(ColorIndex.SearchHighlightFore, Color.FromArgb(51, 153, 255));
            }
            else
            {
                colors.Add(ColorIndex.SearchHighlightBackground, GetBackgroundColor(shell5, EditorCategoryIds.TextEditorCategory, StringResolver.DecodeString(-1947986402)));
                colors.Add(ColorIndex.SearchHighlightFore, GetBackgroundColor(shell5, EditorCategoryIds.TextEditorCategory, StringResolver.DecodeString(-1947986321)));
            }
        }

        /// <summary>
        /// Gets text editor's background color.
        /// </summary>
        public override Color GetDocumentBackgroundColor()
        {
            // This window colour is returned when the property, the colour collection or the named
            // item is missing, or when the read throws.
            Color clr = SystemColors.Window;
            try
            {
                // The flag is cleared in the inner finally, so it is reset even when the outer
                // catch handles an exception.
                _readingBackgroundColor = true;
                try
                {
                    Property prop = VsPropertyProvider.GetProperty(StringResolver.DecodeString(-1947986360),
                        StringResolver.DecodeString(-1947986339),
                        StringResolver.DecodeString(-1947986258));
                    if (prop != null)
                    {
                        FontsAndColorsItems fontsAndColors = prop.Object as FontsAndColorsItems;
                        if (fontsAndColors != null)
                        {
                            ColorableItems font = fontsAndColors.Item(StringResolver.DecodeString(-1947986296));
                            if (font != null)
                                clr = ColorTranslator.FromWin32((int)font.Background);
                        }
                    }
                }
                finally
                {
                    _readingBackgroundColor = false;
                }
            }
            catch (Exception ex)
            {
                // Failures are reported, not thrown, and the caller still gets the window colour.
                VsOperationFailedProvider.HandleException(
                    StringResolver.DecodeString(-1947986279), ex);
            }
            return clr;
        }

        #region IDisposable Members

        /// <summary>
        /// Unadvises.
        /// </summary>
        public void Dispose()
        {
            // Each cookie is reset to zero after unadvising, so a second Dispose does nothing.
            if (_cookieBroadcast != 0)
            {
                IVsShell shell = _serviceProvider.GetService(typeof(SVsShell)) as IVsShell;
                if (shell != null)
                    shell.UnadviseBroadcastMessages(_cookieBroadcast);
                _cookieBroadcast = 0;
            }

            if (_cookieTextMgrEvent != 0)
            {
                IConnectionPoint connectionPoint = GetTextManagerEventsConnectionPoint();
                if (connectionPoint != null)
                    connectionPoint.Unadvise(_cookieTextMgrEvent);
                _cookieTextMgrEvent = 0;
            }
        }

        #endregion

        #region IVsBroadcastMessageEvents Members

        public int OnBroadcastMessage(uint msg, IntPtr wParam, IntPtr lParam)
        {
            // Only system colour changes and theme changes trigger a refresh. Other messages are
            // ignored, and S_OK is returned in every case.
            if (msg == WM_SYSCOLORCHANGE || msg == WM_THEMECHANGED)
            {
                // This code executes when the user changes the Windows setting for the colors and appearance.
                UpdateColors();
            }
            return VSConstants.S_OK;
        }

        #endregion

        #region IVsTextManagerEvents Members

        /// <summary>
        /// The empty IVsTextManagerEvents members exist only to complete the interface; these
        /// notifications need no action here.
        /// </summary>
        public void OnRegisterMarkerType(int iMarkerType)
        {
        }

        public void OnRegisterView(IVsTextView pView)
        {
        }

        public void OnUnregisterView(IVsTextView pView)
        {
        }

        public void OnUserPreferencesChanged(
            VIEWPREFERENCES[] pViewPrefs,
            FRAMEPREFERENCES[] pFramePrefs,
            LANGPREFERENCES[] pLangPrefs,
            FONTCOLORPREFERENCES[] pColorPrefs)
        {
            // Skips events that arrive while the background is being read, to avoid reading the
            // settings from inside their own read.
            if (_readingBackgroundColor)
                return;
            Color clr = GetDocumentBackgroundColor();
            // ToArgb compares only the colour value, because Color equality also compares name and
            // kind. This way a named and an unnamed colour with the same value do not force a
            // refresh.
            if (clr.ToArgb() != GetColor(ColorIndex.DocumentBackground).ToArgb())
                UpdateColors();
        }

        #endregion
    }
}
