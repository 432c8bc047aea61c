// Stand-in for the shell framework's comparison service contracts (Devart.Shell.Compare), written
// from their callers: the services a host registers to open comparisons, and the close callback.
// The program finds the two services with ServiceManager.GetService<T>(), which asks the modules
// for the interface's GUID; its module answers the GUIDs GuidRegistry.ResourceGuid and PageGuid,
// hidden strings 1148279237 and 1148279278. The interfaces carry the values those lookups give in
// this build (the placeholder made from the id, see the GUIDE), so that the two still meet.
using System;
using System.Runtime.InteropServices;

namespace Devart.Shell.Compare
{
  public delegate void CodeCompareCloseHandler(object sender, CodeCompareCloseEventArgs e);

  /// <summary>
  /// FileName is the result file of a merge, or null when the comparison closed without one.
  /// </summary>
  public class CodeCompareCloseEventArgs : EventArgs
  {
    public readonly string FileName;

    public CodeCompareCloseEventArgs()
    {
    }

    public CodeCompareCloseEventArgs(string fileName)
    {
      FileName = fileName;
    }
  }

  [Guid("447159c5-0000-0000-0000-000000000000")]
  public interface IFileCompareService
  {
    bool Compare(CodeCompareCloseHandler closeHandler, string sourceControl, ComparisonLayout comparisonLayout, params ComparedItemInfo[] items);
  }

  [Guid("447159ee-0000-0000-0000-000000000000")]
  public interface IFolderCompareService
  {
    bool Compare(CodeCompareCloseHandler closeHandler, string folder1, string folder2);

    /// <summary>Opens the options dialog at the named page.</summary>
    void ShowOptionDialog(string navigateTo);
  }
}
