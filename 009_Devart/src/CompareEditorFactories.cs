/*
 * Editor factories that Visual Studio calls to create comparison documents. Each subclass only
 * picks the pane type, and the base class answers the factory interface. A newly made pane serves
 * as both the document view and the document data. The command UI GUID it reports is the concrete
 * factory's Guid attribute.
 */
using System;
using System.Runtime.InteropServices;
using Devart.IoC;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace Devart.CodeCompare.Vs
{
  /// <summary>
  /// Makes the document of a comparison: one pane that is both the document's view and its data.
  /// </summary>
  public abstract class CompareEditorFactory : IVsEditorFactory
  {
    /// <summary>
    /// Given to every pane this factory creates; the site passed to SetSite is not kept.
    /// </summary>
    private readonly IocServiceProvider serviceProvider;

    protected CompareEditorFactory(IocServiceProvider serviceProvider)
    {
      this.serviceProvider = serviceProvider;
    }

    internal abstract CompareDocumentPane CreatePane(IocServiceProvider serviceProvider);

    public int CreateEditorInstance(uint grfCreateDoc, string pszMkDocument, string pszPhysicalView, IVsHierarchy pvHier, uint itemid,
      IntPtr punkDocDataExisting, out IntPtr ppunkDocView, out IntPtr ppunkDocData, out string pbstrEditorCaption, out Guid pguidCmdUI, out int pgrfCDW)
    {
      // All out parameters are set first, as C# requires, so they are also defined on the early
      // error return.
      ppunkDocView = IntPtr.Zero;
      ppunkDocData = IntPtr.Zero;
      pbstrEditorCaption = string.Empty;
      // GetType().GUID reads the concrete subclass's Guid attribute, so the file and folder
      // factories each report their own command UI.
      pguidCmdUI = GetType().GUID;
      pgrfCDW = 0;
      // A comparison is no view of a document that is open already.
      if (punkDocDataExisting != IntPtr.Zero)
        return VSConstants.VS_E_INCOMPATIBLEDOCDATA;
      CompareDocumentPane pane = CreatePane(serviceProvider);
      // The same pane is returned as both view and data. Each GetIUnknownForObject call hands out
      // its own counted IUnknown reference, which the caller then owns.
      ppunkDocView = Marshal.GetIUnknownForObject(pane);
      ppunkDocData = Marshal.GetIUnknownForObject(pane);
      return VSConstants.S_OK;
    }

    public int MapLogicalView(ref Guid rguidLogicalView, out string pbstrPhysicalView)
    {
      pbstrPhysicalView = null;
      // Only the primary logical view is mapped, to a null physical view; any other logical view
      // gets E_NOTIMPL.
      return rguidLogicalView == VSConstants.LOGVIEWID_Primary ? VSConstants.S_OK : VSConstants.E_NOTIMPL;
    }

    public int SetSite(IOleServiceProvider psp)
    {
      // Accepts the site without storing it; panes use the provider given to the constructor.
      return VSConstants.S_OK;
    }

    public int Close()
    {
      // There is nothing to release, because the factory holds only that provider.
      return VSConstants.S_OK;
    }
  }

  /// <summary>The file comparison's documents (.cdiff).</summary>
  [Guid("E86560B4-C5D1-47f5-8150-D38496CDD676")]
  public sealed class VsFileCompareEditorFactory : CompareEditorFactory
  {
    public VsFileCompareEditorFactory(IocServiceProvider serviceProvider)
      : base(serviceProvider)
    {
    }

    internal override CompareDocumentPane CreatePane(IocServiceProvider serviceProvider)
    {
      // File comparisons get a ComparePane, while the folder factory below returns a
      // DocumentPathPair.
      return new ComparePane(serviceProvider);
    }
  }

  /// <summary>The folder comparison's documents (.fdiff).</summary>
  [Guid("EFBFAC61-3FEA-4ef7-A858-700DA43B65C6")]
  public sealed class VsFolderCompareEditorFactory : CompareEditorFactory
  {
    public VsFolderCompareEditorFactory(IocServiceProvider serviceProvider)
      : base(serviceProvider)
    {
    }

    internal override CompareDocumentPane CreatePane(IocServiceProvider serviceProvider)
    {
      return new DocumentPathPair(serviceProvider);
    }
  }
}
