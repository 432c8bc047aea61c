// Stand-in for the shell framework's comparison service contracts (Devart.Shell.Compare), written
// from their callers: the services a host registers to open comparisons, and the close callback.
using System;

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

  public interface IFileCompareService
  {
    bool Compare(CodeCompareCloseHandler closeHandler, string sourceControl, ComparisonLayout comparisonLayout, params ComparedItemInfo[] items);
  }

  public interface IFolderCompareService
  {
    bool Compare(CodeCompareCloseHandler closeHandler, string folder1, string folder2);
  }
}
