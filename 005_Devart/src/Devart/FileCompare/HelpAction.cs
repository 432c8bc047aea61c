/*
 * Base for help actions that lazily look up and cache a help file path from subclasses and show
 * CHM help when executed.
 */
using Devart.IoC;
using Devart.Shell.Compare;
using System;
using System.IO;
using System.Windows.Forms;

namespace Devart.FileCompare
{
  public abstract class HelpAction : IAction
  {
    private string helpFilePath;
    protected string HelpFilePath
    {
      get
      {
        // A failed or empty lookup is not cached, so every later access tries GetHelpFilePath
        // again.
        if (string.IsNullOrEmpty(helpFilePath))
        {
          try
          {
            helpFilePath = GetHelpFilePath();
          }
          catch (Exception ex)
          {
            Tracer.WriteException(ex);
          }
        }
        return helpFilePath;
      }
    }
    public virtual bool Enabled
    {
      get
      {
        // The action is enabled only while the resolved path points at an existing file.
        return File.Exists(HelpFilePath);
      }
    }
    public virtual string Description
    {
      get
      {
        return "Display the file comparison help file.";
      }
    }
    protected abstract string GetHelpFilePath();
    public bool Execute(params object[] args)
    {
      bool result = false;
      try
      {
        // An int first argument is passed to ShowHelp as a help context; any other argument opens
        // the default help. Any exception is traced and reported as false.
        if (args.Length > 0 && args[0] is int)
        {
          ChmHelpProvider.ShowHelp(null, (int)args[0]);
        }
        else
        {
          ChmHelpProvider.ShowHelp();
        }
        result = true;
      }
      catch (Exception ex)
      {
        Tracer.WriteException(ex);
      }
      return result;
    }
  }
}
