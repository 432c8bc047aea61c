// Stand-in for the shell framework's text helpers and editor texts (Devart.Shell.Utils, Devart.Shell),
// written from their callers (004's code editor document): the line ending a text uses, the
// message for a file too large to open, and the plain names of the Save As formats it adds.
using System;
using System.Collections.Generic;

namespace Devart.Shell.Utils
{
  public static class EncodingUtils
  {
    /// <summary>
    /// The first line break of the text ("\r\n", "\n" or "\r"); for a text with none, the
    /// system's line break when useDefault is set, else null.
    /// </summary>
    public static string GetNewLine(string text, bool useDefault)
    {
      if (!string.IsNullOrEmpty(text))
      {
        for (int i = 0; i < text.Length; i++)
        {
          if (text[i] == '\r')
            return i + 1 < text.Length && text[i + 1] == '\n' ? "\r\n" : "\r";
          if (text[i] == '\n')
            return "\n";
        }
      }
      return useDefault ? Environment.NewLine : null;
    }
  }
}

namespace Devart.Shell
{
  public static class ErrorsRes
  {
    /// <summary>Format: {0} the file name.</summary>
    public static string FileSizeTooLarge { get { return "The file '{0}' is too large to open."; } }
  }

  /// <summary>The shell's named texts that callers ask by name; a name it has no text for gives the name.</summary>
  public static class ResManager
  {
    private static readonly Dictionary<string, string> texts = new Dictionary<string, string>
    {
      { "Program", "Program files (*.cs;*.vb;*.cpp;*.h;*.java;*.js)|*.cs;*.vb;*.cpp;*.h;*.java;*.js" },
      { "FormatCSource", "C source files (*.c;*.h)|*.c;*.h" },
      { "FormatDelphi", "Delphi source files (*.pas;*.dpr)|*.pas;*.dpr" }
    };

    public static string GetString(string name)
    {
      string text;
      return name != null && texts.TryGetValue(name, out text) ? text : name;
    }
  }
}
