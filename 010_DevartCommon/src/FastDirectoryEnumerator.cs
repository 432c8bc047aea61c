using System.Collections.Generic;
using System.IO;

namespace Devart.Common
{
    public class FileData
    {
        public readonly string Name;
        public readonly string Path;

        public FileData(string path)
        {
            Path = path;
            Name = System.IO.Path.GetFileName(path);
        }
    }

    public static class FastDirectoryEnumerator
    {
        public static IEnumerable<FileData> GetFiles(string path, string searchPattern, SearchOption searchOption)
        {
            foreach (string file in Directory.EnumerateFiles(path, searchPattern, searchOption))
                yield return new FileData(file);
        }
    }
}
