/*
 * Entry point: runs CompareExecutor on the arguments and returns its result as the process exit
 * code.
 */
using System;

namespace CodeCompareCmd
{
  internal static class Program
  {
    [STAThread]
    private static int Main(string[] args)
    {
      return new CompareExecutor().Execute(args);
    }
  }
}
