// Stand-in for the shell framework's help provider (Devart.Shell.Compare), written from its
// callers: topics of the compiled help file that ships beside the program, shown through the
// Windows Forms help API.
using System.IO;
using System.Windows.Forms;

namespace Devart.Shell.Compare
{
  public static class ChmHelpProvider
  {
    public const int FolderCompare = 1;
    public const int DifferenceExplorer = 2;
    public const int EnvironmentChoiceDialog = 3;
    public const int IdenticalFilesDialog = 4;
    public const int PreventAppClosingDialog = 5;
    public const int CloseWindowByESC = 6;

    private static Form helpOwner;

    public static string HelpFile
    {
      get { return Path.ChangeExtension(Application.ExecutablePath, ".chm"); }
    }

    /// <summary>
    /// Shows the topic when the help file is there; the help windows belong to one hidden owner,
    /// so that CloseHelp closes them all.
    /// </summary>
    public static void ShowHelp(Control parent, int topic)
    {
      if (!File.Exists(HelpFile))
        return;
      if (helpOwner == null || helpOwner.IsDisposed)
      {
        helpOwner = new Form();
        helpOwner.ShowInTaskbar = false;
        helpOwner.CreateControl();
      }
      Help.ShowHelp(helpOwner, HelpFile, HelpNavigator.TopicId, topic.ToString());
    }

    /// <summary>
    /// Shows the help file at its start page, when it is there.
    /// </summary>
    public static void ShowHelp()
    {
      if (!File.Exists(HelpFile))
        return;
      if (helpOwner == null || helpOwner.IsDisposed)
      {
        helpOwner = new Form();
        helpOwner.ShowInTaskbar = false;
        helpOwner.CreateControl();
      }
      Help.ShowHelp(helpOwner, HelpFile);
    }

    public static void CloseHelp()
    {
      if (helpOwner != null)
        helpOwner.Dispose();
      helpOwner = null;
    }
  }
}
