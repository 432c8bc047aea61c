// Stand-in for the shell framework's stream helper (Devart.Shell.Compare), written from its
// callers: byte comparison of two streams, encoding detection by byte order mark, text reading.
using System.IO;
using System.Text;

namespace Devart.Shell.Compare
{
  public static class StreamCompareHelper
  {
    private const int BufferSize = 65536;

    /// <summary>
    /// True when both streams hold the same bytes from their current positions to the end.
    /// </summary>
    public static bool Compare(Stream stream1, Stream stream2)
    {
      if (stream1.CanSeek && stream2.CanSeek && stream1.Length - stream1.Position != stream2.Length - stream2.Position)
        return false;
      byte[] buffer1 = new byte[BufferSize];
      byte[] buffer2 = new byte[BufferSize];
      while (true)
      {
        int count1 = ReadBlock(stream1, buffer1);
        int count2 = ReadBlock(stream2, buffer2);
        if (count1 != count2)
          return false;
        if (count1 == 0)
          return true;
        for (int i = 0; i < count1; i++)
          if (buffer1[i] != buffer2[i])
            return false;
      }
    }

    /// <summary>
    /// Reads the byte order mark at the start of the stream: the encoding it names and its
    /// length, or the default encoding (one that writes no mark) and 0 without one. The stream is
    /// left after the mark.
    /// </summary>
    public static void GetEncoding(Stream stream, out Encoding encoding, out int skip)
    {
      stream.Position = 0;
      byte[] bom = new byte[4];
      int count = ReadBlock(stream, bom);
      // Mono's default encoding is UTF-8 with a mark; a file read without one is written back without.
      encoding = Encoding.Default is UTF8Encoding ? new UTF8Encoding(false) : Encoding.Default;
      skip = 0;
      if (count >= 4 && bom[0] == 0xFF && bom[1] == 0xFE && bom[2] == 0 && bom[3] == 0)
      {
        encoding = Encoding.UTF32;
        skip = 4;
      }
      else if (count >= 4 && bom[0] == 0 && bom[1] == 0 && bom[2] == 0xFE && bom[3] == 0xFF)
      {
        encoding = new UTF32Encoding(true, true);
        skip = 4;
      }
      else if (count >= 3 && bom[0] == 0xEF && bom[1] == 0xBB && bom[2] == 0xBF)
      {
        encoding = Encoding.UTF8;
        skip = 3;
      }
      else if (count >= 2 && bom[0] == 0xFF && bom[1] == 0xFE)
      {
        encoding = Encoding.Unicode;
        skip = 2;
      }
      else if (count >= 2 && bom[0] == 0xFE && bom[1] == 0xFF)
      {
        encoding = Encoding.BigEndianUnicode;
        skip = 2;
      }
      stream.Position = skip;
    }

    public static string ReadText(Stream stream, out Encoding encoding)
    {
      return ReadText(stream, -1, out encoding);
    }

    /// <summary>
    /// Reads the whole text, or at most maxLength characters when maxLength is not negative.
    /// </summary>
    public static string ReadText(Stream stream, int maxLength, out Encoding encoding)
    {
      int skip;
      GetEncoding(stream, out encoding, out skip);
      using (StreamReader reader = new StreamReader(stream, encoding, false, BufferSize, true))
      {
        if (maxLength < 0)
          return reader.ReadToEnd();
        char[] buffer = new char[maxLength];
        int count = reader.ReadBlock(buffer, 0, maxLength);
        return new string(buffer, 0, count);
      }
    }

    private static int ReadBlock(Stream stream, byte[] buffer)
    {
      int total = 0;
      int read;
      while (total < buffer.Length && (read = stream.Read(buffer, total, buffer.Length - total)) > 0)
        total += read;
      return total;
    }
  }
}
