/*
 * Guesses whether a file holds XML from the first non-blank characters of its text, regardless of
 * its name.
 */
using System;
using System.IO;
using System.Security;
using System.Windows.Forms;
using Devart.Common;
using Devart.Shell.Compare;
using System.Text;

namespace Devart.FileCompare
{
    public static class XmlChecker
    {
        public static bool IsContentXmlFile(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return false;
            }
            if (!File.Exists(fileName))
            {
                return false;
            }
            string preview = null;
            try
            {
                // FileShare.None makes the open fail while another process has the file open; that
                // and access errors are swallowed, leaving preview null and the result false.
                using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    Encoding encoding = null;
                    preview = StreamCompareHelper.ReadText(stream, 4096, out encoding);
                }
            }
            catch (SecurityException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
            catch (IOException)
            {
            }

            if (preview != null)
            {
                preview = preview.TrimStart();
                // Needs at least three characters after trimming. "<?xml" or "<!--" pass on the
                // second character; "<root>" passes because it contains '>', while "<ab" and "<a"
                // fail.
                if (preview.Length > 2)
                {
                    if (preview[0] == '<')
                    {
                        if (preview[1] == '!' || preview[1] == '?')
                        {
                            return true;
                        }
                        if (preview.IndexOf('>') >= 0)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }
}
