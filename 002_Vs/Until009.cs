// Until 009_Devart is built (issue 12): the four names of 009's Devart.CodeCompare.Vs that the IPC
// package's handlers use, so that 002 compiles whole before 009 does. Each is 009's member as 009's
// code writes or calls it; the two compare services are only the service keys the package asks its
// host for, since 009's package is what proffers them. When 009 builds, 002 references it and this
// file goes (the classes are 009's; this is no second copy to keep).
using System;
using System.IO;
using Devart.Shell.Compare;
using Microsoft.VisualStudio.Shell.Interop;

namespace Devart.CodeCompare.Vs
{
  public abstract class VsFileCompareService : IFileCompareService
  {
    public abstract bool Compare(CodeCompareCloseHandler closeHandler, string sourceControl, ComparisonLayout comparisonLayout, params ComparedItemInfo[] items);

    public abstract bool CheckTrial(bool validate);
  }

  public abstract class VsFolderCompareService : IFolderCompareService
  {
    public abstract bool Compare(CodeCompareCloseHandler closeHandler, string folder1, string folder2);

    public abstract void ShowOptionDialog(string navigateTo);
  }

  public static class VsDocumentUtils
  {
    /// <summary>009 VsDocumentUtils.IsDocumentAccessible: the solution file and its project files are not.</summary>
    public static bool IsDocumentAccessible(IVsSolution2 vsSolution, string moniker)
    {
      string filePath = Path.GetFullPath(moniker).ToLowerInvariant();
      string projName, solName, solutionDir;
      vsSolution.GetSolutionInfo(out solutionDir, out solName, out projName);
      if (!string.IsNullOrEmpty(solName))
      {
        if (filePath.Equals(Path.GetFullPath(solName).ToLowerInvariant()))
          return false;
        uint numberOfFiles = 0;
        vsSolution.GetProjectFilesInSolution(0, 0, null, out numberOfFiles);
        string[] files = new string[numberOfFiles];
        vsSolution.GetProjectFilesInSolution(0, numberOfFiles, files, out numberOfFiles);
        foreach (string s in files)
        {
          try
          {
            if (!string.IsNullOrEmpty(s) && filePath.Equals(Path.GetFullPath(s).ToLowerInvariant()))
              return false;
          }
          catch
          {
          }
        }
      }
      return true;
    }
  }

  public class VsOperationFailedProvider
  {
    /// <summary>009 VsOperationFailedProvider.HandleException: with no handler set, the exception goes to the caller.</summary>
    public static void HandleException(Exception ex)
    {
      throw ex;
    }
  }
}
