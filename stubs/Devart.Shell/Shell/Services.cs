// Stand-in for the shell framework's smaller services (Devart.Shell), written from their callers:
// message boxes, help by keyword, the image list of the commands, the status bar, visual styles,
// shortcut tables, the error list contract, the language kinds of its editors, and the two
// exceptions the shell treats apart.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.Shell
{

  /// <summary>What a window offers the help: its keyword.</summary>
  public interface IHelpContext
  {
    string HelpKeyword { get; }
  }

  public interface IHelpContextProvider
  {
    IHelpContext HelpContext { get; }
  }




  public enum VisualStyle
  {
    Office2007Blue,
    Office2007Silver,
    Office2007Black,
    Office2010Blue,
    Vs2010_Blue,
    Vs2010_Black,
    Vs2010_Dark,
    Vs2012_Light
  }

  public interface IVisualStyleService
  {
    VisualStyle Style { get; set; }

    event EventHandler StyleChanged;

    /// <summary>Raised when the system's colours or theme change.</summary>
    event EventHandler SystemThemeChanged;
  }

  public interface IShortcutContext
  {
    string Name { get; }
  }

  public interface IShortcutTableEntry
  {
    string CommandName { get; }
    string CommandGroup { get; }
    /// <summary>A Keys value; SecondKey is Keys.None unless the shortcut is a chord of two.</summary>
    int FirstKey { get; }
    int SecondKey { get; }
  }

  public interface IShortcutTable
  {
    string Context { get; }
    IList<IShortcutTableEntry> Entries { get; }
    IShortcutTableEntry FindEntry(ICommand command);
  }

  public interface IShortcutTableCollection
  {
    /// <summary>The table of that context, or null.</summary>
    IShortcutTable this[string context] { get; }
  }

  public interface IShortcutScheme
  {
    string Name { get; }
    IShortcutTableCollection ShortcutTables { get; }
  }

  public interface IShortcutManager
  {
    IShortcutScheme ActiveScheme { get; }

    /// <summary>The context of the active command target, or null when it names none.</summary>
    IShortcutContext ActiveContext { get; }
  }

  /// <summary>
  /// The error list of the shell. This stand-in has no error list window and serves none.
  /// </summary>
  public interface IErrorListService
  {
    void RemoveErrors(string moniker);
  }

  /// <summary>
  /// The languages of the shell's editors. Several callers name one language two ways; those names
  /// are the same value.
  /// </summary>
  public enum LanguageTypes
  {
    None = 0,
    Neutral = None,
    Unknown = None,
    Text,
    CSharp,
    Cs = CSharp,
    CPlusPlus,
    Cpp = CPlusPlus,
    Basic,
    Vbscript,
    BasicScript = Vbscript,
    JavaScript,
    Javascript = JavaScript,
    Java,
    Css,
    Html,
    Xml,
    XmlSchema,
    Xsl,
    Xaml,
    Php,
    Python,
    Ruby,
    Lua,
    Fsharp,
    Sql,
    Tsql,
    Pascal
  }

  /// <summary>
  /// Thrown to stop an operation the user cancelled; the shell reports nothing for it.
  /// </summary>
  public class OperationAbortedException : Exception
  {
    public OperationAbortedException()
      : base("The operation was cancelled.")
    {
    }

    public OperationAbortedException(string message)
      : base(message)
    {
    }
  }

  /// <summary>
  /// An error whose message is all the user needs; the shell shows only the message.
  /// </summary>
  public class MessageException : Exception
  {
    public MessageException(string message)
      : base(message)
    {
    }

    public MessageException(string message, Exception innerException)
      : base(message, innerException)
    {
    }
  }
}
