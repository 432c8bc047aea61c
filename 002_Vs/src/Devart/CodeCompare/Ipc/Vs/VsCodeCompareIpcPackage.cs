using System;
using System.Runtime.InteropServices;

using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

using System.Drawing;
using Devart.CodeCompare.Vs;
using System.IO;
using Devart.Shell.Compare;

namespace Devart.CodeCompare.Ipc.Vs
{
  /// <summary>
  /// This is the class that implements the package exposed by this assembly.
  /// </summary>
  /// <remarks>
  /// <para>
  /// The minimum requirement for a class to be considered a valid package for Visual Studio
  /// is to implement the IVsPackage interface and register itself with the shell.
  /// This package uses the helper classes defined inside the Managed Package Framework (MPF)
  /// to do it: it derives from the Package class that provides the implementation of the
  /// IVsPackage interface and uses the registration attributes defined in the framework to
  /// register itself and its components with the shell.
  /// </para>
  /// </remarks>
  // This attribute tells the registration utility (regpkg.exe) that this class needs
  // to be registered as package.
  [PackageRegistration(UseManagedResourcesOnly = true)]
  [Guid("f166fe7b-79a2-450a-92d8-7339424328d7")]
  [ProvideAutoLoad("{ADFC4E64-0397-11D1-9F4E-00A0C911004F}")]
  [ProvideMenuResource("Menus.ctmenu", 1)]
  public sealed class VsCodeCompareIpcPackage : Package
  {
    private static VsCodeCompareIpcPackage package;

    /// <summary>
    /// Default constructor of the package.
    /// Inside this method you can place any initialization code that does not require
    /// any Visual Studio service because at this point the package object is created but
    /// not sited yet inside Visual Studio environment. The place to do all the other
    /// initialization is the Initialize method.
    /// </summary>
    public VsCodeCompareIpcPackage()
    {
      // Runs in the constructor, before any service is available, on the thread that creates the
      // package.
      Devart.Shell.Compare.SafeInvoker.SetCurrentThreadAsMain();
    }

    /// <summary>
    /// Check is PRO version
    /// </summary>
    public static bool CheckProVersion(bool validate)
    {
      // Returns false while the package is not initialized or the compare service is missing.
      if (package != null)
      {
        var vsService = package.GetService(typeof(VsFileCompareService)) as VsFileCompareService;
        if (vsService != null)
          return vsService.CheckTrial(validate);
      }

      return false;
    }

    #region Package Members

    /// <summary>
    /// Initialization of the package; this method is called right after the package is sited, so this is the place
    /// where you can put all the initialization code that rely on services provided by VisualStudio.
    /// </summary>
    protected override void Initialize()
    {
      // In hidden mode nothing is initialized, no listener starts and the static package stays
      // null.
      if (VsUtils.IsHiddenMode())
        return;

      base.Initialize();

      IPCService.InitializeListener(ListenerType.IpcListener);
      IPCService.IpcCommandReceived += (s, e) =>
      {
        // Without a main window no comparison is attempted, and the caller gets FileCompareService
        // as the answer.
        if (!AppCloseListener.HasMainWindow)
        {
          e.Result = IpcResult.FileCompareService;
          return;
        }

        try
        {
          e.Result = IpcResult.Success;

          switch (e.Command.CommandType)
          {
            case IpcCommandType.CheckOpenableDocuments:
              {
                IVsSolution2 vsSolution = GetService(typeof(SVsSolution)) as IVsSolution2;
                // Only the first four items can be reported, one flag per slot in the result
                // tables; extra items are skipped, and fewer items leave the later slots
                // unchecked.
                int minLength = Math.Min(e.Command.Items.Length, checkingFileResults.Length);
                for (int i = 0; i < minLength; ++i)
                {
                  if (!string.IsNullOrEmpty(e.Command.Items[i].FileName))
                  {
                    // The path is made absolute and lowercased before the accessibility and
                    // project checks, so relative or differently cased names reach those checks in
                    // one form.
                    string fullPath = Path.GetFullPath(e.Command.Items[i].FileName).ToLowerInvariant();
                    // A document that cannot be opened sets only its bad-file flag; the project
                    // check runs just for accessible documents.
                    if (!VsDocumentUtils.IsDocumentAccessible(vsSolution, fullPath))
                      e.Result |= checkingFileResults[i];
                    else if (IsDocumentInAProject(fullPath) == __VSDOCINPROJECT.DOCINPROJ_DocInExtFilesProject)
                      e.Result |= checkDocInProjectResults[i];
                  }
                }
              }
              break;
            case IpcCommandType.CompareFiles:
              {
                var ipcListener = GetService(typeof(VsFileCompareService)) as IFileCompareService;
                if (ipcListener != null)
                {
                  IpcHelper.ProcessCommand(e.Command);
                  // Other signals that the command was handed on for processing here rather than
                  // just checked.
                  e.Result = IpcResult.Other;
                }
                else
                {
                  // Configuration means the file compare service is not available in this
                  // instance.
                  e.Result = IpcResult.Configuration;
                }
              }
              break;
            case IpcCommandType.CompareFolders:
              {
                var ipcFolderListener = GetService(typeof(VsFolderCompareService)) as IFolderCompareService;
                if (ipcFolderListener != null)
                {
                  IpcHelper.ProcessCommand(e.Command);
                  e.Result = IpcResult.Other;
                }
                else
                {
                  e.Result = IpcResult.Configuration;
                }
              }
              break;
            default:
              e.Result = IpcResult.FileCompareService;
              break;
          }
        }
        catch (Exception exc)
        {
          VsOperationFailedProvider.HandleException(exc);
          // Any exception in a handler is reported and turned into OutOfMemory, so the event never
          // leaves the result as Success after a failure.
          e.Result = IpcResult.OutOfMemory;
        }
      };

      IPCService.SelfCallCommandReceived += new EventHandler<SelfCallCommandEventArgs>((s, e) =>
      {
        if (!AppCloseListener.HasMainWindow)
        {
          e.Result = IpcResult.FileCompareService;
          return;
        }

        try
        {
          var command = e.Command;
          switch (command.CommandType)
          {
            case IpcCommandType.CompareFiles:
              {
                // The service may be null here; CompareFiles receives whatever GetService
                // returned.
                IpcHelper.CompareFiles(e.Command, GetService(typeof(VsFileCompareService)) as IFileCompareService);
                e.Result = IpcResult.Other;
              }
              break;
            case IpcCommandType.CompareFolders:
              {
                IpcHelper.CompareFolders(e.Command, GetService(typeof(VsFolderCompareService)) as IFolderCompareService);
                e.Result = IpcResult.Other;
              }
              break;
            default:
              e.Result = IpcResult.FileCompareService;
              break;
          }
        }
        catch (Exception exc)
        {
          VsOperationFailedProvider.HandleException(exc);
          e.Result = IpcResult.OutOfMemory;
        }
      });

      package = this;
    }

    #endregion

    #region Private

    /// <summary>
    /// Accepts "r,g,b" with three integer parts or a known color name; anything else returns the
    /// default, for example "255, 0, 0" gives red and "1,2" gives the default.
    /// </summary>
    private Color StringToColor(string str, Color defaultColor)
    {
      Color color = defaultColor;
      if (!string.IsNullOrEmpty(str))
      {
        // Empty entries are dropped, so "1,,2,3" still counts as three parts.
        string[] strs = str.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        if (strs.Length == 3)
        {
          int r, g, b;
          if (Int32.TryParse(strs[0].Trim(), out r) && Int32.TryParse(strs[1].Trim(), out g) && Int32.TryParse(strs[2].Trim(), out b))
            color = Color.FromArgb(r, g, b);
        }
        else
        {
          Color tempColor = Color.FromName(str);

          if (tempColor.IsKnownColor)
            color = tempColor;
        }
      }
      return color;
    }

    /// <summary>
    /// Failure HRESULTs from the shell throw, which the IPC handler turns into an error result.
    /// </summary>
    private __VSDOCINPROJECT IsDocumentInAProject(string fileName)
    {
      IVsUIShellOpenDocument documentOpener = GetService(typeof(SVsUIShellOpenDocument)) as IVsUIShellOpenDocument;
      int inProject = 0;
      IVsUIHierarchy uiHierarchy;
      uint itemID;
      Microsoft.VisualStudio.OLE.Interop.IServiceProvider ppSP;
      Microsoft.VisualStudio.ErrorHandler.ThrowOnFailure(
        documentOpener.IsDocumentInAProject(
          fileName,
          out uiHierarchy,
          out itemID,
          out ppSP,
          out inProject)
      );
      return (__VSDOCINPROJECT) inProject;
    }


    /// <summary>
    /// The order of entries matters: index i maps to the i-th item of the command.
    /// </summary>
    private static readonly IpcResult[] checkingFileResults = new IpcResult[] { IpcResult.BadFile1, IpcResult.BadFile2, IpcResult.BadFile3, IpcResult.BadFile4 };
    private static readonly IpcResult[] checkDocInProjectResults = new IpcResult[] { IpcResult.NotInProject1, IpcResult.NotInProject2, IpcResult.NotInProject3, IpcResult.NotInProject4 };
    #endregion
  }
}
