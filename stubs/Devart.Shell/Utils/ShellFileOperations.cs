// Stand-in for the shell framework's file operations (Devart.Shell.Utils), written from their
// caller (006 folder comparison, deleting an item through the shell): the file or folder is
// deleted, a folder with its contents; no dialog is shown.
using System;
using System.IO;

namespace Devart.Shell.Utils
{
  public static class ShellFileOperations
  {
    [Flags]
    public enum FileOperationFlags
    {
      /// <summary>No progress, confirmation or error dialogs.</summary>
      FOF_NO_UI = 0x0614
    }

    /// <summary>False when the item could not be deleted (or is not there).</summary>
    public static bool DeleteFile(string path, FileOperationFlags flags)
    {
      try
      {
        if (Directory.Exists(path))
          Directory.Delete(path, true);
        else if (File.Exists(path))
          File.Delete(path);
        else
          return false;
        return true;
      }
      catch (IOException)
      {
        return false;
      }
      catch (UnauthorizedAccessException)
      {
        return false;
      }
    }
  }
}
