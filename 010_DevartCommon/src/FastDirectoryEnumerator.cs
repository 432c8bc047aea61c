/*
 * Lists the file names under a folder, one FileData per file, as the directory is walked.
 */
using System.Collections.Generic;
using System.IO;

namespace Devart.Common
{
    public class FileData
    {
        public readonly string Name;

        public FileData(string path)
        {
            Name = Path.GetFileName(path);
        }
    }

    public static class FastDirectoryEnumerator
    {
        /// <summary>
        /// Being an iterator, a bad path throws only when enumeration starts, and a caller can stop
        /// early.
        /// </summary>
        public static IEnumerable<FileData> GetFiles(string path, string searchPattern, SearchOption searchOption)
        {
            foreach (string file in Directory.EnumerateFiles(path, searchPattern, searchOption))
                yield return new FileData(file);
        }
    }
}
