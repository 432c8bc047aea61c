// Stand-in for the shell framework's host helpers (Devart, Devart.Shell.Utils, Devart.Shell.Compare),
// written from their callers in the Visual Studio package: the localized message texts it asks for
// by key, the end of the shell's error reporting when the host closes, and the static close
// listener of the host's main window.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Devart.Common;

namespace Devart
{
  public static class Localizer
  {
    private static readonly Dictionary<string, string> texts = new Dictionary<string, string>
    {
      { "RemoveFileDuplicationConstraint1", "A file cannot be compared with itself." },
      { "VisualStudioFmt_SaveVSSolutionFile", "Save the solution file {0} before comparing it." },
      { "DirtyFiles", "The document{1} {0} modified. Save the changes?" },
    };

    /// <summary>The text of the key; an unknown key is its own text.</summary>
    public static string GetString(string key)
    {
      string text;
      return texts.TryGetValue(key, out text) ? text : key;
    }
  }
}

namespace Devart.Shell.Utils
{
  public static class UnhandledExceptionHelper
  {
    private static bool terminated;

    /// <summary>Once the host closes, errors are only traced, no longer shown.</summary>
    public static bool Terminated
    {
      get { return terminated; }
    }

    public static void Terminate()
    {
      terminated = true;
    }
  }
}

namespace Devart.Shell.Compare
{
  /// <summary>
  /// The closing and the end of the host's main window, for the code that must confirm or clean up.
  /// The window is hooked when the first handler is added.
  /// </summary>
  public static class AppCloseListener
  {
    private static Form mainWindow;
    private static CancelEventHandler mainWindowClose;
    private static EventHandler mainWindowDestroy;

    public static event CancelEventHandler MainWindowClose
    {
      add { mainWindowClose += value; Hook(); }
      remove { mainWindowClose -= value; }
    }

    public static event EventHandler MainWindowDestroy
    {
      add { mainWindowDestroy += value; Hook(); }
      remove { mainWindowDestroy -= value; }
    }

    public static bool IsMainWindowDestroyed
    {
      get { return AppCloseListenerBase.IsMainWindowDestroyed; }
    }

    private static void Hook()
    {
      if (mainWindow != null)
        return;
      mainWindow = Control.FromHandle(AppCloseListenerBase.MainWindowHandle) as Form;
      if (mainWindow == null)
        return;
      mainWindow.FormClosing += delegate(object sender, FormClosingEventArgs e)
      {
        var handler = mainWindowClose;
        if (handler != null)
          handler(sender, e);
      };
      mainWindow.HandleDestroyed += delegate(object sender, EventArgs e)
      {
        var handler = mainWindowDestroy;
        if (handler != null && !mainWindow.RecreatingHandle)
          handler(sender, e);
      };
    }
  }
}
