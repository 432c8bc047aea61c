/*
 * Supplies a lazily created shared comparer that runs CodeCompare.exe from the install directory
 * read from the 64-bit HKLM registry view.
 */
#region Using Directives

using System;
using System.IO;
using Devart.Common;
using Devart.Shell.Compare;

#endregion

namespace Devart.FolderCompare
{
  public class CodeCompareFileComparer : CommandLineFileComparer
  {
    private static CodeCompareFileComparer comparer;
    protected CodeCompareFileComparer(string binaryPath, string argsFormat)
      : base(binaryPath, argsFormat)
    {
    }

    public static CodeCompareFileComparer Comparer
    {
      get
      {
        if (comparer == null)
        {
          string cmdFile = Path.Combine("Contents", "Apps", "CodeCompare.exe");
          string installPath = String.Empty;
          installPath = RegistryHelper.GetHKLM64StringValue(@"Software\Devart\Code Compare", "InstallDir");
          // Compare fills {0} with the source path, {1} with the target path, {2} with the source
          // title and {3} with the target title, so /title2 receives the source title.
          comparer = new CodeCompareFileComparer(Path.Combine(installPath, cmdFile), @"/title2 {2} /title1 {3} {0} {1}");
        }
        return comparer;
      }
    }
  }
}
