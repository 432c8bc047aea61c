using System;
using System.Diagnostics;
using System.IO;
using Devart.FileCompare;
using Devart.IoC;
using Devart.Shell;

namespace Devart.CodeCompare.Vs
{
  /// <summary>
  /// Shows the package's help file, which lies beside the package.
  /// </summary>
  public class VsHelpAction : HelpAction
  {
    protected override string GetHelpFilePath()
    {
      return Path.ChangeExtension(typeof(VsHelpAction).Assembly.Location, ".chm");
    }
  }

  /// <summary>
  /// Shows the About box of the product.
  /// </summary>
  public class VsAboutAction : IAction
  {
    public bool Enabled
    {
      get { return true; }
    }

    public string Description
    {
      get { return "About"; }
    }

    public bool Execute(params object[] args)
    {
      AboutFormInitParameters parameters = AboutFormInitParameters.FromProductInfo(GlobalServices.ProductInfo);
      AboutForm.Show(ref parameters);
      return true;
    }
  }

  /// <summary>
  /// Opens the product's page, where its latest version is, unless a check for updates runs.
  /// </summary>
  public class VsCheckForUpdatesAction : IAction
  {
    public bool Enabled
    {
      get { return !UpdateHelper.CheckUpdatesStarted && !string.IsNullOrEmpty(GlobalServices.ProductInfo.GetString(ProductInfoString.ProductPage)); }
    }

    public string Description
    {
      get { return GlobalServices.ProductInfo.GetString(ProductInfoString.ProductPageTitle); }
    }

    public bool Execute(params object[] args)
    {
      if (!Enabled)
        return false;
      Process.Start(GlobalServices.ProductInfo.GetString(ProductInfoString.ProductPage));
      return true;
    }
  }

  /// <summary>
  /// Compares the file selected in Solution Explorer with another file.
  /// </summary>
  public class VsCreateFromThisDocumentAction : VsCreateFileCompareAction
  {
    public override bool Enabled
    {
      get { return GetSelectedFile() != null; }
    }

    protected override ComparedArgs CreateDefaultArgs()
    {
      string file = GetSelectedFile();
      if (file == null)
        return base.CreateDefaultArgs();
      ComparedFile firstFile = new ComparedFile();
      ComparedFile secondFile = new ComparedFile();
      firstFile.File = file;
      secondFile.LanguageExt = Path.GetExtension(file);
      return new ComparedArgs((Shell.Compare.CodeCompareCloseHandler)null, string.Empty, Shell.Compare.ComparisonLayout.RightToLeft,
        firstFile, secondFile);
    }

    /// <summary>The file of the one item selected in Solution Explorer, or null.</summary>
    private static string GetSelectedFile()
    {
      try
      {
        EnvDTE._DTE dte = VsDocumentUtils.DTE;
        if (dte != null && dte.SelectedItems.Count == 1)
        {
          EnvDTE.ProjectItem item = dte.SelectedItems.Item(1).ProjectItem;
          if (item != null && item.FileCount > 0 && File.Exists(item.FileNames[1]))
            return item.FileNames[1];
        }
      }
      catch (Exception ex)
      {
        Shell.Compare.Tracer.WriteException(ex);
      }
      return null;
    }
  }
}
