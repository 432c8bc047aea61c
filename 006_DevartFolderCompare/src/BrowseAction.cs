/*
 * Lets the user point either side of the comparison at a folder. Execute unpacks a side flag and a
 * path. BrowseFolder validates and applies the path through TryBrowse, re-applies the other side
 * if its browse path changed, and then activates the chosen side. A failed validation shows an
 * error through IMessageService and leaves the control untouched.
 */
#region Using Directives

using System;
using System.Windows.Forms;
using Devart.IoC;
using Devart.Common;
using Devart.Shell.Compare;

#endregion

namespace Devart.FolderCompare
{
  public class BrowseAction : IAction
  {
    private readonly IocServiceProvider serviceProvider;
    private readonly FolderCompareControl compareControl;

    public BrowseAction(IocServiceProvider serviceProvider, FolderCompareControl compareControl)
    {
      this.serviceProvider = serviceProvider;
      this.compareControl = compareControl;
    }

    /// <summary>
    /// Null or empty paths pass unchanged. The checks run in order and each failure overwrites
    /// msgText, so only the last failing check's message is shown. On success folderPath becomes
    /// the full path of its canonical form.
    /// </summary>
    protected virtual bool OnValidateFolderChoosed(bool isSource, ref string folderPath)
    {
      if (!String.IsNullOrEmpty(folderPath))
      {
        string msgText = String.Empty;
        string convertedFolderPath = String.Empty;
        try
        {
          PathHelper.SetCanonicalFolderPath(ref folderPath);
          convertedFolderPath = System.IO.Path.GetFullPath(folderPath);
        }
        catch (ArgumentException)
        {
          msgText = String.Format("\"{0}\" contains invalid symbols!", folderPath);
        }
        catch(System.NotSupportedException)
        {
          msgText = String.Format("\"{0}\" contains invalid symbols!", folderPath);
        }
        if (System.IO.File.Exists(folderPath))
        {
          msgText = String.Format("\"{0}\" is a file path!", folderPath);
        }
        if ((isSource && PathHelper.PathsAreEqual(folderPath, this.compareControl.TargetFolder)) || 
          (!isSource && PathHelper.PathsAreEqual(folderPath, this.compareControl.SourceFolder)))
        {
          msgText = String.Format("Can not compare \"{0}\" with itself!", folderPath);
        }
        if (!String.IsNullOrEmpty(msgText))
        {
          serviceProvider.Resolve<IMessageService>().ShowMessage(msgText, MessageBoxIcon.Error);
          return false;
        }
        folderPath = convertedFolderPath;
      }
      return true;
    }

    private bool BrowseFolder(bool isSource, string preselectedFolder)
    {
      bool res = false;
      res = TryBrowse(isSource, preselectedFolder);
      // Only the first browse decides the result. The other side is re-applied from its current
      // path only when IsBrowseChanged reports that it changed.
      if (compareControl.IsBrowseChanged(!isSource))
      {
        TryBrowse(!isSource, compareControl.GetCurrentPath(!isSource));
      }
      compareControl.SetActiveSide(isSource);
      return res;
    }

    private bool TryBrowse(bool isSource, string preselectedFolder)
    {
      bool res = false;
      if (OnValidateFolderChoosed(isSource, ref preselectedFolder))
      {
        res = compareControl.SetFolder(isSource, preselectedFolder);
        // On success the path is recorded for that side; on failure only the side's title is
        // refreshed.
        if (res)
        {
          compareControl.SetBrowsePath(isSource, preselectedFolder);
        }
        else
        {
          compareControl.RefreshBrowseTitle(isSource);
        }
      }
      return res;
    }

    public bool Enabled
    {
      get { return true; }
    }

    public string Description
    {
      get { return "Browse"; }
    }

    public bool Execute(params object[] args)
    {
      // Expects exactly a bool side flag (true for source) and a string path. Any other argument
      // count returns false, and wrong argument types throw on the cast.
      if (args.Length == 2)
      {
        return BrowseFolder((bool)args[0], (string)args[1]);
      }
      return false;
    }
  }
}
