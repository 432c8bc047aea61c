// Stand-in for the shell framework's start parameters (Devart.Shell.Studio), written from their
// callers: what a program sets before it runs the shell (names, the layout resource, which menus
// and features the shell offers, and the program's handlers for dropped files and About).
using System;
using Devart.Shell.Interfaces;
using System.Collections.Generic;
using System.Reflection;

namespace Devart.Shell.Studio
{
  public class StudioUIParameters
  {
    /// <summary>File > New File.</summary>
    public bool MenuFileNew = true;
    /// <summary>File > Open File.</summary>
    public bool Opening = true;
    /// <summary>File > Recent Files and the recent-files groups modules put on their bars.</summary>
    public bool MenuRecentFiles = true;
    /// <summary>View > Other Windows, listing the tool windows.</summary>
    public bool MenuViewOtherWindows = true;
    /// <summary>Hides View > Skins.</summary>
    public bool HideMenuSkins;
  }

  public class StudioFeatures
  {
    /// <summary>
    /// The property browser, error list and output window; this stand-in has none of them and
    /// offers them whatever these say.
    /// </summary>
    public bool PropertyBrowser = true;
    public bool ErrorList = true;
    public bool OutputWindow = true;
    /// <summary>Options the shell's own text editor pages would offer; read by editors.</summary>
    public bool AdvancedFontsColorsList = true;
    public bool AdvancedTextEditorOptions = true;
    public bool IndentSizeOption = true;
    public bool BlockIndentStyleAsDefault;
    public float DefaultFontSize = 10F;
    /// <summary>Save As starts on the format the document names as its own, not on the last one.</summary>
    public bool EnableSaveDialogFilterVSBehaviour;
    public bool OpenFilesFromFindResults = true;
    /// <summary>Whether the first document shown makes the shell check the product's trial.</summary>
    public bool CheckTrialOnFirstDocumentActivation = true;
    public bool ForceShowAtTaskBar;
    /// <summary>File > New File and File > Open File, with the two UI flags.</summary>
    public bool AllowNewFileAndOpenCommands = true;
    /// <summary>While true, CreateDocument makes a new document even when one of the moniker is open.</summary>
    public bool EnableDuplicateMonikers;
    /// <summary>Files dropped on the main window; without it each is opened as a document.</summary>
    public Action<List<string>> AppDropFilesHandler;
    /// <summary>Help > About; without it the shell shows the product name and version.</summary>
    public Action<IProductInfo> AppAboutFormHandler;
  }

  public class StudioInitParameters
  {
    private readonly IProductInfo productInfo;
    private readonly StudioUIParameters ui = new StudioUIParameters();
    private readonly StudioFeatures features = new StudioFeatures();

    public StudioInitParameters(IProductInfo productInfo)
    {
      if (productInfo == null)
        throw new ArgumentNullException("productInfo");
      this.productInfo = productInfo;
      ApplicationName = productInfo.GetString(ProductInfoString.ProductName);
      MainFormCaption = ApplicationName;
    }

    public IProductInfo ProductInfo
    {
      get { return productInfo; }
    }

    public string ApplicationName { get; set; }

    public string MainFormCaption { get; set; }

    /// <summary>
    /// The layout the shell starts from (option pages, tool windows, shortcuts): an embedded XML
    /// resource of this assembly, see ShellLayout.
    /// </summary>
    public Assembly DefaultLayoutResourceAssembly { get; set; }

    public string DefaultLayoutResourceName { get; set; }

    public StudioUIParameters UI
    {
      get { return ui; }
    }

    public StudioFeatures Features
    {
      get { return features; }
    }
  }
}
