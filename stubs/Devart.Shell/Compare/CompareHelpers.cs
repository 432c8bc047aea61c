// Stand-in for small helpers of the shell framework's comparison side (Devart.Shell.Compare,
// Devart.Shell.TextCompare), written from their callers: trace output, cancellation of a running
// comparison, splitting text into lines, an image strip cut into equal images, the plain texts
// of the comparison actions, and a combo-box item for an enum value. UsageTracker stands in for the
// framework's usage telemetry: a no-op here (it sends nothing; it writes a trace line).
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Collections.Generic;

namespace Devart.Shell.Compare
{
  public static class Tracer
  {
    public static void WriteLine(string message)
    {
      Trace.WriteLine(message);
    }

    public static void WriteException(Exception exception)
    {
      if (exception != null)
        Trace.WriteLine(exception.ToString());
    }
  }

  /// <summary>
  /// Cancellation of the comparison running on a thread: Cancel marks it, and the comparison's own
  /// CheckCancel calls on that thread then throw OperationCanceledException.
  /// </summary>
  public static class ThreadCanceler
  {
    private static readonly Dictionary<int, bool> cancelled = new Dictionary<int, bool>();

    public static void Cancel(System.Threading.Thread thread)
    {
      lock (cancelled)
        cancelled[thread.ManagedThreadId] = true;
    }

    public static void Reset()
    {
      lock (cancelled)
        cancelled.Remove(System.Threading.Thread.CurrentThread.ManagedThreadId);
    }

    public static void CheckCancel()
    {
      bool value;
      lock (cancelled)
        cancelled.TryGetValue(System.Threading.Thread.CurrentThread.ManagedThreadId, out value);
      if (value)
        throw new OperationCanceledException();
    }
  }

  /// <summary>Images of equal size cut from one strip image, left to right; a missing strip gives blank images.</summary>
  public class ImageStrip
  {
    private readonly Image[] images;

    public ImageStrip(Stream stream, int width, int height)
    {
      if (stream == null)
      {
        images = new Image[0];
        return;
      }
      using (Bitmap strip = new Bitmap(stream))
      {
        int count = Math.Max(1, strip.Width / width);
        images = new Image[count];
        for (int i = 0; i < count; i++)
        {
          Bitmap image = new Bitmap(width, height);
          using (Graphics g = Graphics.FromImage(image))
            g.DrawImage(strip, new Rectangle(0, 0, width, height), new Rectangle(i * width, 0, width, Math.Min(height, strip.Height)), GraphicsUnit.Pixel);
          images[i] = image;
        }
      }
      imageWidth = width;
      imageHeight = height;
    }

    private readonly int imageWidth = 16;
    private readonly int imageHeight = 16;

    public int Count
    {
      get { return images.Length; }
    }

    public Image this[int index]
    {
      get
      {
        if (index >= 0 && index < images.Length)
          return images[index];
        return new Bitmap(imageWidth, imageHeight);
      }
    }
  }

  /// <summary>The plain texts of the comparison actions and the Difference Explorer.</summary>
  public static class TextStrings
  {
    public const string COL_ITEM = "Item";
    public const string REFRESHFILE = "Refresh";
    public const string STRUCTURE_COMPARISON = "Structure comparison";
    public const string USE_ORIGINAL = "Use base file";
    public const string OPTION_HOWITWORKSONE = "How it works";
    public const string STRUCTURENAVIGATIONCONTROL_HELPLINK = "Help";
    public const string STRUCTURENAVIGATIONCONTROL_LABEL = "The Difference Explorer shows the members of the compared code. {0}{1}{2}";
  }

  /// <summary>An enum value in a list control: equal to another wrapper of the same value, shown as the value's name.</summary>
  public class EnumWrapper<T> : IEquatable<EnumWrapper<T>> where T : struct
  {
    public EnumWrapper(T value)
    {
      Value = value;
    }

    public T Value { get; private set; }

    public bool Equals(EnumWrapper<T> other)
    {
      return other != null && Value.Equals(other.Value);
    }

    public override bool Equals(object obj)
    {
      return Equals(obj as EnumWrapper<T>);
    }

    public override int GetHashCode()
    {
      return Value.GetHashCode();
    }

    public override string ToString()
    {
      return Value.ToString();
    }
  }

  /// <summary>
  /// Usage telemetry of the shell framework. This build sends nothing anywhere: a no-op stand-in,
  /// the tracking calls only write a trace line.
  /// </summary>
  public static class UsageTracker
  {
    public static void TrackStructureComparison()
    {
      Trace.WriteLine("UsageTracker: structure comparison");
    }
  }
}

namespace Devart.Shell.TextCompare
{
  public static class StringSplitHelper
  {
    /// <summary>The lines of a text, split at "\r\n", "\n" or "\r"; a text ending in a line break ends with an empty line.</summary>
    public static string[] GetLines(string text)
    {
      if (string.IsNullOrEmpty(text))
        return new string[] { string.Empty };
      List<string> lines = new List<string>();
      int start = 0;
      for (int i = 0; i < text.Length; i++)
      {
        char c = text[i];
        if (c == '\r' || c == '\n')
        {
          lines.Add(text.Substring(start, i - start));
          if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
            i++;
          start = i + 1;
        }
      }
      lines.Add(text.Substring(start));
      return lines.ToArray();
    }
  }
}
