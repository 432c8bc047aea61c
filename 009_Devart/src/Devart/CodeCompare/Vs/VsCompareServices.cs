using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Devart.Common;
using Devart.FileCompare;
using Devart.IoC;
using Devart.Shell.Compare;

namespace Devart.CodeCompare.Vs
{
  /// <summary>
  /// Opens a file comparison in Visual Studio, or brings an open one holding the same files to the
  /// front. The package proffers it under its GUID, where the IPC package finds it.
  /// </summary>
  [Guid("5BF640E5-5242-4467-A078-68DFFE63F4A7")]
  public class VsFileCompareService : IFileCompareService
  {
    private readonly IocServiceProvider serviceProvider;

    public VsFileCompareService(IocServiceProvider serviceProvider)
    {
      this.serviceProvider = serviceProvider;
    }

    /// <summary>
    /// Items of unknown type are left out. Returns false only if an exception was raised and
    /// reported.
    /// </summary>
    public bool Compare(CodeCompareCloseHandler closeHandler, string sourceControl, ComparisonLayout comparisonLayout, params ComparedItemInfo[] items)
    {
      try
      {
        List<ComparedFile> comparedFiles = new List<ComparedFile>();
        foreach (ComparedItemInfo item in items)
          if (item.Type != ComparedItemType.Unknown)
            comparedFiles.Add(item.ConvertToComparedFile());
        serviceProvider.Resolve<IActionService>().GetAction<VsCreateFileCompareAction>().Execute(
          new ComparedArgs(closeHandler, sourceControl, comparisonLayout, comparedFiles.ToArray()));
        return true;
      }
      catch (Exception ex)
      {
        VsOperationFailedProvider.HandleException(ex);
      }
      return false;
    }

    /// <summary>The trial check of the comparisons; with validate, a failed check is shown to the user.</summary>
    public bool CheckTrial(bool validate)
    {
      return serviceProvider.Resolve<ITrialChecker>().CheckTrial(validate);
    }
  }

  /// <summary>
  /// Opens a folder comparison in Visual Studio, or brings an open one of the same folders to the
  /// front.
  /// </summary>
  [Guid("CFC519F7-265A-47d0-815C-ACFD9155E4F5")]
  public class VsFolderCompareService : IFolderCompareService
  {
    private readonly IocServiceProvider serviceProvider;

    public VsFolderCompareService(IocServiceProvider serviceProvider)
    {
      this.serviceProvider = serviceProvider;
    }

    public bool Compare(CodeCompareCloseHandler closeHandler, string folder1, string folder2)
    {
      try
      {
        PathHelper.SetCanonicalFolderPath(ref folder1);
        PathHelper.SetCanonicalFolderPath(ref folder2);
        DocumentPathPair folderComparison = VsDocumentUtils.FindComparePair(folder1, folder2);
        if (folderComparison != null)
          folderComparison.ActivateCompare();
        else
          serviceProvider.Resolve<IActionService>().GetAction<VsCreateFolderCompareAction>().Execute(
            new Devart.FolderCompare.ComparedArgs(closeHandler, folder1, folder2));
        return true;
      }
      catch (Exception ex)
      {
        VsOperationFailedProvider.HandleException(ex);
      }
      return false;
    }

    /// <summary>Opens Tools > Options at the package's first page.</summary>
    public void ShowOptionDialog(string navigateTo)
    {
      serviceProvider.Resolve<IActionService>().GetAction<VsOptionsAction>().Execute();
    }
  }
}
