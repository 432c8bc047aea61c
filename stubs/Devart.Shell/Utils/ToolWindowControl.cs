// Stand-in for the shell framework's tool window base (Devart.Shell.Utils) and help keyword table,
// written from their callers: the control a module makes for a tool window, with its help keyword
// and F1 handling, and the table that maps help keywords to topics of the help file.
using System.Collections;
using System.Windows.Forms;

namespace Devart.Shell.Utils
{
  public class ToolWindowControl : UserControl, IToolWindowControl, IHelpContextProvider
  {
    public string HelpKeyword { get; set; }

    /// <summary>The help context the shell asks when F1 is pressed in the window.</summary>
    public virtual IHelpContext HelpContext
    {
      get { return null; }
    }

    /// <summary>When true, F1 in the window shows the topic of HelpKeyword.</summary>
    protected virtual bool HandleF1Help
    {
      get { return false; }
    }

    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      if (keyData == Keys.F1 && HandleF1Help)
      {
        IHelpContext context = HelpContext;
        ServiceManager.Help.ShowHelpFromF1Keyword(context != null ? context.HelpKeyword : HelpKeyword);
        return true;
      }
      return base.ProcessCmdKey(ref msg, keyData);
    }
  }

  /// <summary>Help keywords and the topic ids of the help file they stand for.</summary>
  public static class CommonHelpKeywords
  {
    private static readonly Hashtable keywords = new Hashtable();

    public static void AddKeywordTable(Hashtable table)
    {
      lock (keywords)
        foreach (DictionaryEntry entry in table)
          keywords[entry.Key] = entry.Value;
    }

    /// <summary>The topic id of the keyword, or -1.</summary>
    public static int GetTopic(string keyword)
    {
      if (keyword == null)
        return -1;
      lock (keywords)
        return keywords.ContainsKey(keyword) ? (int)keywords[keyword] : -1;
    }
  }
}
