using System;
using System.Collections.Generic;
using Devart.FileCompare;
using Devart.IoC;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

namespace Devart.CodeCompare.Vs
{
  /// <summary>
  /// Tracks subscribed file units so that a document renamed in Visual Studio (a Save As, a rename
  /// in the project) reaches the unit showing the old file.
  /// </summary>
  public class VsFileObserver : IFileObserver, IVsRunningDocTableEvents2, IDisposable
  {
    private readonly List<FileCompareUnit> units = new List<FileCompareUnit>();
    private readonly IVsRunningDocumentTable documentTable;
    private uint cookie;

    public VsFileObserver(IocServiceProvider serviceProvider)
    {
      documentTable = serviceProvider.GetService(typeof(SVsRunningDocumentTable)) as IVsRunningDocumentTable;
      if (documentTable != null)
        documentTable.AdviseRunningDocTableEvents(this, out cookie);
    }

    /// <summary>Adding a unit twice is ignored.</summary>
    public void Subscribe(FileCompareUnit unit)
    {
      if (!units.Contains(unit))
        units.Add(unit);
    }

    public void Unsubscribe(FileCompareUnit unit)
    {
      units.Remove(unit);
    }

    /// <summary>The first unit showing the old moniker is told the new one.</summary>
    public int OnAfterAttributeChangeEx(uint docCookie, uint grfAttribs, IVsHierarchy pHierOld, uint itemidOld, string pszMkDocumentOld, IVsHierarchy pHierNew, uint itemidNew, string pszMkDocumentNew)
    {
      if ((grfAttribs & (uint)__VSRDTATTRIB.RDTA_MkDocument) != 0)
      {
        FileCompareUnit unit = units.Find(u => string.Equals(u.ComparedFile.File, pszMkDocumentOld, StringComparison.OrdinalIgnoreCase));
        if (unit != null)
          ((IFileObservationClient)unit).NameChanged(pszMkDocumentOld, pszMkDocumentNew);
      }
      return VSConstants.S_OK;
    }

    public int OnAfterFirstDocumentLock(uint docCookie, uint dwRDTLockType, uint dwReadLocksRemaining, uint dwEditLocksRemaining) { return VSConstants.S_OK; }
    public int OnBeforeLastDocumentUnlock(uint docCookie, uint dwRDTLockType, uint dwReadLocksRemaining, uint dwEditLocksRemaining) { return VSConstants.S_OK; }
    public int OnAfterSave(uint docCookie) { return VSConstants.S_OK; }
    public int OnAfterAttributeChange(uint docCookie, uint grfAttribs) { return VSConstants.S_OK; }
    public int OnBeforeDocumentWindowShow(uint docCookie, int fFirstShow, IVsWindowFrame pFrame) { return VSConstants.S_OK; }
    public int OnAfterDocumentWindowHide(uint docCookie, IVsWindowFrame pFrame) { return VSConstants.S_OK; }

    /// <summary>Forgets all units and stops listening to the document table.</summary>
    public void Dispose()
    {
      units.Clear();
      if (documentTable != null && cookie != 0)
        documentTable.UnadviseRunningDocTableEvents(cookie);
      cookie = 0;
    }
  }
}
