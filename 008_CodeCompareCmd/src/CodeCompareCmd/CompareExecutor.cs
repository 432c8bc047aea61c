/*
 * Turns command-line arguments into left, right and optional ancestor items and sends them to a
 * compare handler over IPC as one folder or file comparison command. ParseArgument fills the three
 * item fields. ValidateParameters requires every given path to be a folder, or every one to be a
 * file, and sets inputIsFolder, which IsNeedToProcessComparison and Perform read, so it has to run
 * before them. IsNeedToProcessComparison can ask the user about byte-identical files and may
 * change a registry option. Perform maps the IPC result to an exit code.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Devart.Common;
using Devart.CodeCompare;
using Devart.Shell.Compare;
using Devart.CodeCompare.Ipc;

namespace CodeCompareCmd
{
  /// <summary>
  /// Compare executor.
  /// </summary>
  public class CompareExecutor : Executor
  {
    /// <summary>
    /// Set by the silent switch and passed into both the folder and the file IpcCommand.
    /// </summary>
    private bool silent = false;
    /// <summary>
    /// Written only by ValidateParameters; in Perform it chooses between the folder and the file
    /// command, and it turns off the identical-file check for folders.
    /// </summary>
    private bool inputIsFolder = false;
    /// <summary>
    /// Left, right and ancestor items, following the switch names in ParseArgument; each stays
    /// equal to ComparedItemInfo.Empty until a switch or a positional path fills it, and later
    /// steps use that equality to tell that a slot is unused.
    /// </summary>
    private ComparedItemInfo item1 = ComparedItemInfo.Empty;
    private ComparedItemInfo item2 = ComparedItemInfo.Empty;
    private ComparedItemInfo item3 = ComparedItemInfo.Empty;

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="CompareExecutor"/> class.
    /// </summary>
    public CompareExecutor()
      : base()
    {
      // No other actions
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets help (with usage command line syntax).
    /// </summary>
    protected override string Help
    {
      get
      {
        return StringPool.Strings[586712941];
      }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Parses command line argument.
    /// </summary>
    /// <param name="parameter">Paramter part of the argument.</param>
    /// <param name="value">Value part of the argument.</param>
    /// <param name="isHandled">Indicates whether argument is handled.</param>
    /// <returns>
    /// True if no error occured, otherwise - false.
    /// </returns>
    protected override bool ParseArgument(string parameter, string value, ref bool isHandled)
    {
      isHandled = false;

      // The base parser looks at the argument first; a failure there stops parsing, and an
      // argument it claimed is not examined here.
      if (!base.ParseArgument(parameter, value, ref isHandled))
      {
        return false;
      }

      if (isHandled)
      {
        return true;
      }

      // A non-empty parameter is a named switch; a value with no parameter is treated further down
      // as a file path.
      if (!string.IsNullOrEmpty(parameter))
      {
        switch (parameter)
        {
          case "/leftfiletitle":
          case "-leftfiletitle":
            item1.Title = value;
            break;
          case "/rightfiletitle":
          case "-rightfiletitle":
            item2.Title = value;
            break;
          case "/ancestorfiletitle":
          case "-ancestorfiletitle":
            item3.Title = value;
            break;
          case "/leftfilerevision":
          case "-leftfilerevision":
            item1.Revision = value;
            break;
          case "/rightfilerevision":
          case "-rightfilerevision":
            item2.Revision = value;
            break;
          case "/ancestorfilerevision":
          case "-ancestorfilerevision":
            item3.Revision = value;
            break;
          case "/leftrepositoryfilename":
          case "-leftrepositoryfilename":
            item1.RepositoryFilePath = value;
            break;
          case "/rightrepositoryfilename":
          case "-rightrepositoryfilename":
            item2.RepositoryFilePath = value;
            break;
          case "/ancestorrepositoryfilename":
          case "-ancestorrepositoryfilename":
            item3.RepositoryFilePath = value;
            break;
          case "/silent":
          case "-silent":
            silent = true;
            break;
          // Unknown switches end up here and are still reported as handled, so they raise no
          // error.
          default:
            break;
        }
        isHandled = true;
        return true;
      }

      // Positional paths are made absolute against the current directory; an empty value is kept
      // as an empty string.
      string filePath = string.IsNullOrEmpty(value) ? string.Empty : Path.GetFullPath(value);
      // Paths fill the first slot still equal to Empty: for "a.txt b.txt c.txt", a.txt becomes
      // left, b.txt right and c.txt ancestor; a fourth path is dropped but still counts as
      // handled.
      if (item1 == ComparedItemInfo.Empty)
      {
        item1.FileName = filePath;
        item1.Type = ComparedItemType.File;
      }
      else if (item2 == ComparedItemInfo.Empty)
      {
        item2.FileName = filePath;
        item2.Type = ComparedItemType.File;
      }
      else if (item3 == ComparedItemInfo.Empty)
      {
        item3.FileName = filePath;
        item3.Type = ComparedItemType.File;
      }

      isHandled = true;
      return true;
    }

    /// <summary>
    /// Validate parameters and provide consistency checks.
    /// </summary>
    /// <returns>True - if nothing wrong, otherwise - false.</returns>
    protected override bool ValidateParameters()
    {
      // Nothing means start on empty screen.
      if ((item1 == ComparedItemInfo.Empty) && (item2 == ComparedItemInfo.Empty) && (item3 == ComparedItemInfo.Empty))
      {
        return true;
      }

      bool item1Folder = Directory.Exists(item1.FileName);
      bool item2Folder = Directory.Exists(item2.FileName);
      bool item3Folder = Directory.Exists(item3.FileName);

      // Only slots that are in use and have a path are checked, so an item given only a title or
      // revision cannot cause a mismatch.
      List<bool> isFolderFlags = new List<bool>();
      if ((item1 != ComparedItemInfo.Empty) && (!string.IsNullOrEmpty(item1.FileName)))
      {
        isFolderFlags.Add(item1Folder);
      }
      if ((item2 != ComparedItemInfo.Empty) && (!string.IsNullOrEmpty(item2.FileName)))
      {
        isFolderFlags.Add(item2Folder);
      }
      if ((item3 != ComparedItemInfo.Empty) && (!string.IsNullOrEmpty(item3.FileName)))
      {
        isFolderFlags.Add(item3Folder);
      }

      // Comparing each flag with the one before it is enough to require all flags to be equal: for
      // folder, folder, file the check at i = 2 fails and the error is shown.
      for (int i = 1; i < isFolderFlags.Count; i++)
      {
        if (isFolderFlags[i] != isFolderFlags[i - 1])
        {
          ShowError(string.Format(StringPool.Strings[586712152], new object[0]));
          return false;
        }
      }

      // When no item has a path, the input counts as files.
      inputIsFolder = (isFolderFlags.Count > 0) ? isFolderFlags[0] : false;
      return true;
    }

    /// <summary>
    /// Determines whether comparison should be processed or not.
    /// </summary>
    /// <returns>True if it is necessary to compare, or false otherwise.</returns>
    protected override bool IsNeedToProcessComparison()
    {
      // The byte check runs only for files, and only while the BinaryQuickComparison registry
      // option is on.
      if (this.UseBinaryQuickComparisonBeforeOpen && (!inputIsFolder))
      {
        if (item1.FileName == item2.FileName)
        {
          // Drop the second item if first and second input files are equal.
          item2 = ComparedItemInfo.Empty;
        }

        // After the right item is dropped, only the ancestor is left to compare with; with no
        // ancestor, fewer than two items remain and no dialog appears.
        ComparedItemInfo[] items = new ComparedItemInfo[] { item1, item2, item3 };
        if (this.CheckIdenticalFilesExist(items))
        {
          string message = StringPool.Strings[586712091];
          foreach (ComparedItemInfo item in items)
          {
            if (item != ComparedItemInfo.Empty)
            {
              message += (StringPool.Strings[586712308] + item.FileName);
            }
          }
          message += StringPool.Strings[586712271];
          DialogResult result = CustomMessageBox.Show(message, Application.ProductName + StringPool.Strings[586712248], CustomMessageBoxButtons.YesNoOKCancel, StringPool.Strings[586712195], null, StringPool.Strings[586712220], ChmHelpProvider.IdenticalFilesDialog, CustomMessageBoxButtons.OK, MessageBoxIcon.Asterisk);
          // Yes goes ahead with the comparison and Cancel stops it; OK turns the quick comparison
          // option off and then goes ahead, and any other result also reaches the final return
          // true.
          if (result == DialogResult.Yes) return true;
          else if (result == DialogResult.Cancel) return false;
          else if (result == DialogResult.OK) this.UpdateUseBinaryQuickComparison(false);
        }
      }

      return true;
    }

    /// <summary>
    /// Gets current compare handler.
    /// </summary>
    /// <returns>Pipe identifier of the handler.</returns>
    protected override PipeIdentifier GetCompareHandler()
    {
      bool isBlocked = this.BlockedCaller;
      return this.FindHandler(isBlocked, item1, item2, item3);
    }

    /// <summary>
    /// Perform actions according to command line and registry settings.
    /// </summary>
    /// <returns>
    /// Exit code.
    /// </returns>
    protected override int Perform()
    {
      PipeIdentifier listener = null;
      // A listener pipe is created only when the base class asks for one; its identifier travels
      // inside the command, and whether it exists decides later if this process keeps running.
      if (this.NeedToCreateListener)
      {
        listener = this.InitializeListener();
      }

      IpcResult sendResult;
      if (inputIsFolder)
      {
        sendResult = SendIpcFolderComparisonCommand(listener);
      }
      else
      {
        sendResult = SendIpcFileComparisonCommand(listener);
      }

      // A timeout gets its own message and the error exit code.
      if (sendResult == IpcResult.Timeout)
      {
        this.ShowTimeoutError(false);
        return ExitCodeError;
      }
      switch (sendResult)
      {
        case IpcResult.Processed:
          if (listener != null)
          {
            // Application.Run with no form runs a message loop on this thread, so the process
            // stays alive for the listener until Application.Exit or ExitThread is called.
            Application.Run();
          }
          return ExitCodeNormal;
        // A failure with an exception returns the error code without the generic IPC error dialog
        // that other results get.
        case IpcResult.FailedWithException:
          break;
        default:
          this.ShowIpcError();
          break;
      }
      return ExitCodeError;
    }
    
    /// <summary>
    /// Sends file comparison command.
    /// </summary>
    /// <param name="command">The command to send.</param>
    /// <returns>Result of processing.</returns>
    protected virtual IpcResult SendFileComparisonCommand(IpcCommand command)
    {
      // Sends the finished command to the handler stored in CompareHandler; a derived class can
      // override this to deliver it differently.
      return IPCService.Send(this.CompareHandler, command, 20000, true);
    }

    /// <summary>
    /// Sends folder comparison command.
    /// </summary>
    /// <param name="command">The command to send.</param>
    /// <returns>Result of processing.</returns>
    protected virtual IpcResult SendFolderComparisonCommand(IpcCommand command)
    {
      return IPCService.Send(this.CompareHandler, command, 20000, true);
    }

    private IpcResult SendIpcFolderComparisonCommand(PipeIdentifier listener)
    {
      // The folder command carries only the left and right items; an ancestor is not sent.
      IpcCommand command = new IpcCommand(IpcCommandType.FolderCompare, listener, this.silent);
      command.SourceControl = this.SourceControl;
      command.Items[0] = item1;
      command.Items[1] = item2;

      return this.SendFolderComparisonCommand(command);
    }

    private IpcResult SendIpcFileComparisonCommand(PipeIdentifier listener)
    {
      // The locals are the items that get prepared and sent; the fields are read again in the
      // finally block to compare file names with them.
      ComparedItemInfo item1 = this.item1;
      ComparedItemInfo item2 = this.item2;
      ComparedItemInfo item3 = this.item3;
      PipeIdentifier compareHandler = this.CompareHandler;

      // The returned flags say which of the three files should be copied to a temporary file.
      IpcResult fileSupport = this.CheckFileSupport(compareHandler, item1, item2, item3);

      if (item1 != ComparedItemInfo.Empty)
      {
        // Each item in use goes through the same steps in this order: language extension, optional
        // temporary copy, extension check, temp-file flag.
        this.ObtainLanguageExtension(ref item1, this.SourceControl);
        if ((fileSupport & IpcResult.File1ShouldBeCopied) != 0)
          this.CopyToTempFile(ref item1);
        this.ValidateFileExtension(ref item1);
        this.ObtainIsTempFile(ref item1);
      }

      if (item2 != ComparedItemInfo.Empty)
      {
        this.ObtainLanguageExtension(ref item2, this.SourceControl);
        if ((fileSupport & IpcResult.File2ShouldBeCopied) != 0)
          this.CopyToTempFile(ref item2);
        this.ValidateFileExtension(ref item2);
        this.ObtainIsTempFile(ref item2);
      }

      if (item3 != ComparedItemInfo.Empty)
      {
        this.ObtainLanguageExtension(ref item3, this.SourceControl);
        if ((fileSupport & IpcResult.File3ShouldBeCopied) != 0)
          this.CopyToTempFile(ref item3);
        this.ValidateFileExtension(ref item3);
        this.ObtainIsTempFile(ref item3);
      }

      IpcResult result;
      try
      {
        // An unused left or right slot is still typed as File, so the command holds two file
        // slots; an unused ancestor stays Empty.
        if (item1 == ComparedItemInfo.Empty)
        {
          item1.Type = ComparedItemType.File;
        }
        if (item2 == ComparedItemInfo.Empty)
        {
          item2.Type = ComparedItemType.File;
        }

        IpcCommand command = new IpcCommand(IpcCommandType.FileCompare, listener, this.silent);
        command.SourceControl = this.SourceControl;
        command.Items[0] = item1;
        command.Items[1] = item2;
        command.Items[2] = item3;
        // A third item switches the command to the single-panel layout.
        if (item3 != ComparedItemInfo.Empty)
        {
          command.Layout = ComparisonLayout.SinglePanel;
        }

        result = this.SendFileComparisonCommand(command);
      }
      finally
      {
        // Runs even when sending throws: if an item's path changed and nothing now exists at its
        // command-line path, the file is moved back there. For a left path a.txt that now reads as
        // another name, with no a.txt on disk, that file is moved back to a.txt.
        if ((item1.FileName != this.item1.FileName) && (!File.Exists(this.item1.FileName)))
        {
          File.Move(item1.FileName, this.item1.FileName);
        }
        if ((item2.FileName != this.item2.FileName) && (!File.Exists(this.item2.FileName)))
        {
          File.Move(item2.FileName, this.item2.FileName);
        }
        if ((item3.FileName != this.item3.FileName) && (!File.Exists(this.item3.FileName)))
        {
          File.Move(item3.FileName, this.item3.FileName);
        }
      }

      return result;
    }

    private bool UseBinaryQuickComparisonBeforeOpen
    {
      get
      {
        // The key is opened read-only; a missing key means false, while a missing value under an
        // existing key defaults to true.
        using (RegistryKey key = Registry.CurrentUser.OpenSubKey(ShellOptionsRegPath, false))
        {
          if (key != null)
          {
            object value = key.GetValue("BinaryQuickComparison", true);
            // The stored value is parsed from its string form, so it has to read True or False, in
            // any letter case.
            if (bool.Parse(value.ToString()))
            {
              return true;
            }
          }
        }
        return false;
      }
    }

    private void UpdateUseBinaryQuickComparison(bool useBinaryQuickComparison)
    {
      // Nothing is written or broadcast when the setting already has the wanted value.
      if (this.UseBinaryQuickComparisonBeforeOpen != useBinaryQuickComparison)
      {
        using (RegistryKey key = Registry.CurrentUser.OpenSubKey(ShellOptionsRegPath, true))
        {
          if (key != null)
          {
            key.SetValue("BinaryQuickComparison", useBinaryQuickComparison);
          }
        }
        // Every active listener is told about the change through a
        // UseBinaryQuickComparisonBeforeOpen command; the send results are ignored.
        foreach (PipeIdentifier handler in IPCService.GetActiveListeners())
        {
          IPCService.Send(handler, new IpcCommand(IpcCommandType.UseBinaryQuickComparisonBeforeOpen), 5000);
        }
      }
    }

    private bool CheckIdenticalFilesExist(ComparedItemInfo[] items)
    {
      List<ComparedItemInfo> itemsWithFileName = new List<ComparedItemInfo>();
      foreach (ComparedItemInfo item in items)
      {
        // Unused slots are skipped, so a dropped right item leaves left and ancestor to be
        // compared.
        if (item != ComparedItemInfo.Empty) itemsWithFileName.Add(item);
      }

      // Each item is compared with the one before it, and the first difference returns false; for
      // A, B, C the result is true only if A equals B and B equals C.
      for (int i = 1; i < itemsWithFileName.Count; i++)
      {
        if (!FilesAreEqual(itemsWithFileName[i - 1].FileName, itemsWithFileName[i].FileName))
        {
          return false;
        }
      }
      // A single item never counts as identical files.
      return itemsWithFileName.Count > 1;
    }

    private bool FilesAreEqual(string file1, string file2)
    {
      // Any failure to open or read either file, such as a missing or empty path, makes the files
      // count as different.
      try
      {
        using (FileStream stream1 = new FileStream(file1, FileMode.Open, FileAccess.Read))
        {
          using (FileStream stream2 = new FileStream(file2, FileMode.Open, FileAccess.Read))
          {
            return StreamCompareHelper.Compare(stream1, stream2);
          }
        }
      }
      catch { }
      return false;
    }

    #endregion
  }
}
