/*
 * Declares COM interop types for Visual Studio shell services that the managed interop assemblies
 * do not expose here: a GUID enumerator, an extended UI shell interface for themed file dialogs,
 * colors, key binding scopes and window theming, and a color-type enum. It also declares a managed
 * factory contract that wraps an editor window frame into an ITextEditorEx.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Forms;
using Microsoft.VisualStudio.ComponentModelHost;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using OLE = Microsoft.VisualStudio.OLE.Interop;

namespace Devart.CodeCompare.Vs
{
    /// <summary>
    /// The Guid is the interface ID that runtime casts use in QueryInterface, and ComImport methods
    /// must stay in vtable order, so reordering members here would call the wrong slots.
    /// </summary>
    [Guid("BEC804F7-F5DE-4F3E-8EBB-DAB26649F33F")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComImport]
    public interface IVsEnumGuids
    {
        /// <summary>
        /// PreserveSig returns the raw HRESULT, so a partial fetch such as S_FALSE comes back as a
        /// value instead of an exception; pceltFetched gives how many entries of rgelt were filled.
        /// </summary>
        [PreserveSig]
        int Next(
            [ComAliasName("OLE.ULONG"), In] uint celt,
            [ComAliasName("OLE.GUID"), Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] Guid[] rgelt,
            [ComAliasName("OLE.ULONG"), Out] out uint pceltFetched);

        [PreserveSig]
        int Skip([ComAliasName("OLE.ULONG"), In] uint celt);

        /// <summary>
        /// Without PreserveSig, a failing HRESULT from Reset or Clone is raised as an exception.
        /// </summary>
        void Reset();

        void Clone([Out, MarshalAs(UnmanagedType.Interface)] out IVsEnumGuids ppEnum);
    }

    public interface IVsTextEditorFactory
    {
        Devart.Shell.ITextEditorEx WrapTextEditor(System.IServiceProvider serviceProvider, IVsWindowFrame editorFrame);
    }

    [Guid("2B70EA30-51F2-48BB-ABA8-051946A37283")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComImport()]
    public interface IVsUIShell5
    {
        void GetOpenFileNameViaDlgEx2(
            [ComAliasName("VsShell.VSOPENFILENAMEW"), In, Out, MarshalAs(UnmanagedType.LPArray)] 
            VSOPENFILENAMEW[] openFileName,
            [ComAliasName("OLE.LPCOLESTR"), In, MarshalAs(UnmanagedType.LPWStr)] 
            string HelpTopic,
            [ComAliasName("OLE.LPCOLESTR"), In, MarshalAs(UnmanagedType.LPWStr)]
            string openButtonLabel);

        /// <summary>
        /// colorType takes a __THEMEDCOLORTYPE value cast to uint, and the result is a packed
        /// VS_RGBA color.
        /// </summary>
        [return: ComAliasName("Microsoft.VisualStudio.Shell.Interop.VS_RGBA")]
        uint GetThemedColor(
            [ComAliasName("OLE.REFGUID"), In] ref Guid colorCategory,
            [ComAliasName("OLE.LPCOLESTR"), In, MarshalAs(UnmanagedType.LPWStr)]
            string colorName,
            [ComAliasName("Microsoft.VisualStudio.Shell.Interop.THEMEDCOLORTYPE"), In] uint colorType);

        [return: MarshalAs(UnmanagedType.BStr)]
        string GetKeyBindingScope([ComAliasName("OLE.REFGUID"), In] ref Guid keyBindingScope);

        [return: MarshalAs(UnmanagedType.Interface)]
        IVsEnumGuids EnumKeyBindingScopes();

        bool ThemeWindow([In] IntPtr hwnd);
    }

    /// <summary>
    /// Members carry implicit values, so TCT_Background is 0 and TCT_Foreground is 1.
    /// </summary>
    public enum __THEMEDCOLORTYPE
    {
        TCT_Background,
        TCT_Foreground,
    }
}
