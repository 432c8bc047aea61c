using System;
using System.Windows.Forms;
using Devart.CodeCompare.Vs;
using Devart.FolderCompare;
using Devart.IoC;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace Devart.CodeCompare
{
  /// <summary>
  /// The folder comparison as a Visual Studio document: the pane of a pair of folders, built on
  /// first siting from the arguments queued under the document's moniker. Its commands go through
  /// the folder command table, then the package's.
  /// </summary>
  internal sealed class DocumentPathPair : CompareDocumentPane, IOleCommandTarget
  {
    private const int OLECMDERR_E_NOTSUPPORTED = unchecked((int)0x80040100);

    private readonly CommandDispatcher commandTarget;
    private FolderCompareControl control;
    private IVsWindowFrame frame;

    public DocumentPathPair(IocServiceProvider serviceProvider)
      : base(serviceProvider)
    {
      commandTarget = new FolderCompareCommandTable(serviceProvider.GetService(typeof(CommandDispatcher)) as CommandDispatcher);
    }

    public override string GetCaption()
    {
      return control != null ? control.DocumentName : string.Empty;
    }

    public string GetFirstPath()
    {
      return control != null ? control.SourceFolder : null;
    }

    public string GetSecondPath()
    {
      return control != null ? control.TargetFolder : null;
    }

    public void ActivateCompare()
    {
      if (frame != null)
        frame.Show();
    }

    public override int SetSite(Microsoft.VisualStudio.OLE.Interop.IServiceProvider psp)
    {
      try
      {
        frame = new ServiceProvider(psp).GetService(typeof(IVsWindowFrame)) as IVsWindowFrame;
        VsDocumentUtils.SetDocumentViewHelper(frame, this, true);
        string moniker = VsDocumentUtils.GetDocumentMoniker(frame);
        ComparedArgs args = ComparedArgsMap.Instance[moniker];
        ComparedArgsMap.Instance.Remove(moniker);
        control = new FolderCompareControl(GetServiceProvider(), args) { Dock = DockStyle.Fill };
        Controls.Add(control);
        DisposeBackPanel();
        return VSConstants.S_OK;
      }
      catch (Exception ex)
      {
        VsOperationFailedProvider.HandleException(ex);
        return VSConstants.E_FAIL;
      }
    }

    /// <summary>A folder comparison writes its changes as it goes; the document is never dirty.</summary>
    public override int IsDocDataDirty(out int pfDirty)
    {
      pfDirty = 0;
      return VSConstants.S_OK;
    }

    public override int IsDirty(out int pfIsDirty)
    {
      pfIsDirty = 0;
      return VSConstants.S_OK;
    }

    public override int SaveDocData(VSSAVEFLAGS dwSave, out string pbstrMkDocumentNew, out int pfSaveCanceled)
    {
      pbstrMkDocumentNew = null;
      pfSaveCanceled = 0;
      return VSConstants.S_OK;
    }

    protected override string GetStatusText()
    {
      return control != null ? control.Status : base.GetStatusText();
    }

    public int Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
    {
      if (control == null)
        return OLECMDERR_E_NOTSUPPORTED;
      return commandTarget.ExecuteCommand(control.GetService(typeof(IActionService)) as IActionService, ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut);
    }

    public int QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText)
    {
      if (control == null)
        return OLECMDERR_E_NOTSUPPORTED;
      return commandTarget.QueryCommandStatus(control.GetService(typeof(IActionService)) as IActionService, ref pguidCmdGroup, cCmds, prgCmds, pCmdText);
    }
  }

  /// <summary>
  /// A comparison pane's command table: it holds no commands of its own and passes each to the
  /// package's table.
  /// </summary>
  internal sealed class DispatcherAdapter : CommandDispatcher
  {
    public DispatcherAdapter(CommandDispatcher parent)
      : base(parent)
    {
    }

    protected override void RegisterCommands()
    {
      // Every command is the parent's.
    }
  }
}
