// Stand-in for the shell framework's file helpers (Devart.Shell.Utils), written from their
// callers: file and folder times and file length, with DateTime.MinValue / 0 for a missing item.
using System;
using System.IO;

namespace Devart.Shell.Utils
{
  public static class FileUtils
  {
    public static DateTime GetFileLastWriteTime(string fileName)
    {
      return File.Exists(fileName) ? File.GetLastWriteTime(fileName) : DateTime.MinValue;
    }

    public static DateTime GetDirectoryLastWriteTime(string path)
    {
      return Directory.Exists(path) ? Directory.GetLastWriteTime(path) : DateTime.MinValue;
    }

    public static long GetFileLength(string fileName)
    {
      return File.Exists(fileName) ? new FileInfo(fileName).Length : 0;
    }
  }
}
