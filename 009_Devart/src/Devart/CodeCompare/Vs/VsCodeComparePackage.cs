/*
 * Integrates file and folder comparison into Visual Studio. A family of actions switches the
 * syntax highlighting of the compared documents by reading each editor's language service through
 * VsLanguageServiceUtils and giving units a new extension; fixed-language subclasses add checked
 * and visible states for menu items. The package class fills the shared IocServiceProvider in a
 * set order during Initialize, offers the compare services to the host, and routes host commands
 * through CommandDispatcher once it can be resolved. Closing the host's main window first gives
 * open comparisons a chance to close, and can cancel the close.
 */
using System;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;
using Devart.CodeCompare;
using System.Windows.Forms;
using Devart.Shell.Utils;
using System.Windows.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using System.IO;
using IServiceProvider = System.IServiceProvider;
using EnvDTE;
using System.Runtime.Versioning;
using System.Windows.Threading;
using System.Windows;
using System.Reflection;
using Microsoft.VisualStudio.Shell.Settings;
using Microsoft.VisualStudio.Text.Editor;
using System.Windows.Media;
using Devart.FileCompare;
using Devart.IoC;
using Devart.Common;

namespace Devart.CodeCompare.Vs
{
  #region Actions
  /// <summary>
  /// Switches every compare unit backed by a Visual Studio editor to one language by giving it that
  /// language's file extension; a non-null Language overrides the command argument.
  /// </summary>
  public class VsChooseExtensionAction : IAction
  {
    #region Private fields
    private readonly FileCompareControl fileCompareControl;
    /// <summary>
    /// Holds the preset language name, not an action; while it is null or empty, the IAction entry
    /// point takes the name from the command arguments.
    /// </summary>
    private string action;
    #endregion

    #region Constructors
    public VsChooseExtensionAction(FileCompareControl compareControl)
    { 
      fileCompareControl = compareControl;
    }
    #endregion

    #region Public properties 

    #region LanguageList
    /// <summary>
    /// Names offered to the user; a fixed-language subclass is visible only if its name appears
    /// here.
    /// </summary>
    public string[] LanguageList
    {
      get
      {
        return VsLanguageServiceUtils.SupportedUserLanguageNames;
      }
    }
    #endregion
    
    #region Language
    public virtual string Language
    {
      get { return action; }
      set { action = value; }
    }
    #endregion

    #region CurrentLanguage
    /// <summary>
    /// Returns the language shared by all visible units. It returns an empty string when two units
    /// differ, when any unit has no language name, or when any visible unit is not a Visual Studio
    /// editor, and null when there are no visible units. Example: C# and C# gives "C#"; C# and XML
    /// gives "".
    /// </summary>
    public string CurrentLanguage
    {
      get
      {
        string currentLanguageName = null;
        // Assumes the control is a TextCompareControl; any other FileCompareControl makes this
        // cast throw.
        foreach (Devart.Shell.TextCompare.CompareUnit unit in ((TextCompareControl)fileCompareControl).UnitsContainer.VisibleUnits)
        {
          if (unit.Editor is VsEditorAdapter)
          {
            Guid guid = VsLanguageServiceUtils.GetLanguageServiceGuidByEditor(unit.Editor as VsEditorAdapter);
            string current = VsLanguageServiceUtils.GetLanguageServiceName(guid);
            // && binds tighter than ||, so this reads (differs from an earlier unit) or (this unit
            // has no name).
            if (currentLanguageName != null && currentLanguageName != current || String.IsNullOrEmpty(current))
              return String.Empty;
            currentLanguageName = current;
          }
          else
            return String.Empty;
        }
        return currentLanguageName;
      }
    }
    #endregion

    #region Enabled
    /// <summary>
    /// True as soon as one visible unit uses a Visual Studio editor, so the command is available
    /// even when other units use another editor.
    /// </summary>
    public bool Enabled
    {
      get
      {
        foreach (Devart.Shell.TextCompare.CompareUnit unit in ((TextCompareControl)fileCompareControl).UnitsContainer.VisibleUnits)
        {
          if (unit.Editor is VsEditorAdapter)
            return true;
        }
        return false;
      }
    }
    #endregion

    #region Description
    public string Description
    {
      get { return "Set the syntax highlighting for the documents being compared"; }
    }
    #endregion
    #endregion

    #region Bool Execute(object[])
    /// <summary>
    /// A preset Language wins over the arguments; otherwise args[0] must exist and be non-null, or
    /// this throws.
    /// </summary>
    bool IAction.Execute(object[] args)
    {
      if (!string.IsNullOrEmpty(Language))
        return Execute(Language);
      return Execute(args[0].ToString());
    }
    #endregion

    #region Execute
    /// <summary>
    /// Walks all units, not only the visible ones that CurrentLanguage reads. Units already in the
    /// target language are skipped, and the first unit whose SetExtension returns false stops the
    /// loop, leaving later units unchanged; the result is true either way.
    /// </summary>
    public bool Execute(string languageName)
    {
      string goodExtension = VsLanguageServiceUtils.GetLanguageServiceExtension(languageName);
      foreach (Devart.Shell.TextCompare.CompareUnit unit in ((TextCompareControl)fileCompareControl).UnitsContainer)
      {
        VsEditorAdapter editor = unit.Editor as VsEditorAdapter;
        if (editor != null)
        {
          Guid languageServiceID = VsLanguageServiceUtils.GetLanguageServiceGuidByEditor(editor);
          string unitLanguageName = VsLanguageServiceUtils.GetLanguageServiceName(languageServiceID);

          // Comparing language names rather than extensions means a unit already showing the
          // language keeps its current extension.
          if (unitLanguageName != languageName)
            if (!((FileCompareUnit)unit).SetExtension(goodExtension, true))
              break;
        }
      }
      return true;
    }
    #endregion
  }

  /// <summary>
  /// Base for the menu actions bound to one language: each subclass returns a constant from
  /// Language, so the IAction entry point always runs Execute with that constant and ignores the
  /// arguments.
  /// </summary>
  public class VsChooseSpecificExtensionBaseAction : VsChooseExtensionAction, IAction, ILatchedAction, IVisibleAction
  {
    #region Constructors
    public VsChooseSpecificExtensionBaseAction(FileCompareControl compareControl)
      : base(compareControl)
    { 
    }
    #endregion

    #region ILatchedAction Members
    /// <summary>
    /// Checked only when every visible unit already shows this language; a mixed or unknown state
    /// yields "" or null, which never matches a language name.
    /// </summary>
    public bool Latched
    {
      get
      {
        return CurrentLanguage == Language;
      }
    }
    #endregion

    #region IVisibleAction Members
    public bool Visible
    {
      get
      {
        // Array.IndexOf uses default string equality, so the subclass name must match a supported
        // name exactly, case included.
        return Array.IndexOf(VsLanguageServiceUtils.SupportedUserLanguageNames, Language) >= 0;
      }
    }
    #endregion
  }

  /// <summary>
  /// Each class from here to the end of the Actions region differs only in the language name it
  /// returns.
  /// </summary>
  public class VsChooseVBExtensionAction : VsChooseSpecificExtensionBaseAction
  {
    #region Constructors
    public VsChooseVBExtensionAction(FileCompareControl compareControl)
      : base(compareControl)
    {
    }
    #endregion

    #region Public properties 

    #region Language
    public override string Language
    {
      get
      {
        return "Visual Basic";
      }
    }
    #endregion
    #endregion
  }

  public class VsChooseCSExtensionAction : VsChooseSpecificExtensionBaseAction
  {
    #region Constructors
    public VsChooseCSExtensionAction(FileCompareControl compareControl)
      : base(compareControl)
    {
    }
    #endregion

    #region Public properties 

    #region Language
    public override string Language
    {
      get
      {
        return "C#";
      }
    }
    #endregion
    #endregion
  }

  public class VsChooseCppExtensionAction : VsChooseSpecificExtensionBaseAction
  {
    #region Constructors
    public VsChooseCppExtensionAction(FileCompareControl compareControl)
      : base(compareControl)
    {
    }
    #endregion

    #region Public properties 

    #region Language
    public override string Language
    {
      get
      {
        return "C/C++";
      }
    }
    #endregion
    #endregion
  }

  public class VsChoosePascalExtensionAction : VsChooseSpecificExtensionBaseAction
  {
    #region Constructors
    public VsChoosePascalExtensionAction(FileCompareControl compareControl)
      : base(compareControl)
    {
    }
    #endregion

    #region Public properties 

    #region Language
    public override string Language
    {
      get
      {
        return "Pascal";
      }
    }
    #endregion
    #endregion
  }

  public class VsChooseHTMLExtensionAction : VsChooseSpecificExtensionBaseAction
  {
    #region Constructors
    public VsChooseHTMLExtensionAction(FileCompareControl compareControl)
      : base(compareControl)
    {
    }
    #endregion

    #region Public properties 

    #region Language
    public override string Language
    {
      get
      {
        return "HTML";
      }
    }
    #endregion
    #endregion
  }

  public class VsChooseXMLExtensionAction : VsChooseSpecificExtensionBaseAction
  {
    #region Constructors
    public VsChooseXMLExtensionAction(FileCompareControl compareControl)
      : base(compareControl)
    {
    }
    #endregion

    #region Public properties 

    #region Language
    public override string Language
    {
      get
      {
        return "XML";
      }
    }
    #endregion
    #endregion
  }

  public class VsChooseSQLExtensionAction : VsChooseSpecificExtensionBaseAction
  {
    #region Constructors
    public VsChooseSQLExtensionAction(FileCompareControl compareControl)
      : base(compareControl)
    {
    }
    #endregion

    #region Public properties 

    #region Language
    public override string Language
    {
      get
      {
        return "SQL";
      }
    }
    #endregion
    #endregion
  }

  public class VsChooseTextExtensionAction : VsChooseSpecificExtensionBaseAction
  {
    #region Constructors
    public VsChooseTextExtensionAction(FileCompareControl compareControl)
      : base(compareControl)
    {
    }
    #endregion

    #region Public properties 

    #region Language
    public override string Language
    {
      get
      {
        return "Plain Text";
      }
    }
    #endregion
    #endregion
  }

  public class VsChoosePythonExtensionAction : VsChooseSpecificExtensionBaseAction
  {
    #region Constructors
    public VsChoosePythonExtensionAction(FileCompareControl compareControl)
      : base(compareControl)
    {
    }
    #endregion

    #region Public properties 

    #region Language
    public override string Language
    {
      get
      {
        return "Python";
      }
    }
    #endregion
    #endregion
  }

  public class VsChoosePHPExtensionAction : VsChooseSpecificExtensionBaseAction
  {
    #region Constructors
    public VsChoosePHPExtensionAction(FileCompareControl compareControl)
      : base(compareControl)
    {
    }
    #endregion

    #region Public properties 

    #region Language
    public override string Language
    {
      get
      {
        return "PHP";
      }
    }
    #endregion
    #endregion
  }

  public class VsChooseAssemblerExtensionAction : VsChooseSpecificExtensionBaseAction
  {
    #region Constructors
    public VsChooseAssemblerExtensionAction(FileCompareControl compareControl)
      : base(compareControl)
    {
    }
    #endregion

    #region Public properties 

    #region Language
    public override string Language
    {
      get
      {
        return "Assembler";
      }
    }
    #endregion
    #endregion
  }
  #endregion Actions

  // The attributes register the .cdiff and .fdiff editor extensions, option pages, menus, key
  // binding tables, the two proffered services and the structure navigator tool window with the
  // host.
  [Guid("7B2BD8EF-571C-47dc-87D2-6CC966FC1346")]
  [PackageRegistration(UseManagedResourcesOnly = true)]
  [ProvideEditorExtensionAttribute("E86560B4-C5D1-47f5-8150-D38496CDD676", ".cdiff", 50, NameResourceID = 105)]
  [ProvideOptionPage(typeof(OptionsPageFile), "Code Compare", "File", 101, 125, false)]
  [ProvideOptionPage(typeof(OptionsPageFolderComparison), "Code Compare\\Folder", "Comparison", 122, 128, false)]
  [ProvideOptionPage(typeof(OptionsPageFolderFilter), "Code Compare\\Folder", "Filter", 122, 127, false)]
  [ProvideOptionPage(typeof(OptionsPageFolderMisc), "Code Compare\\Folder", "Misc", 122, 129, false)]
  [ProvideOptionPage(typeof(OptionsPageColors), "Code Compare", "Colors", 101, 117, false)]
  [ProvideOptionPage(typeof(OptionsPageGeneral), "Code Compare", "General", 101, 107, false)]
  [ProvideMenuResource("Menus.ctmenu.10", 1)]
  [ProvideKeyBindingTable("0E6699AC-F74F-4411-B2E1-31E435F158B3", 124, AllowNavKeyBinding = true)]
  [ProvideService("5BF640E5-5242-4467-A078-68DFFE63F4A7", ServiceName = "Devart Code Compare Service")]
  [ProvideEditorLogicalView("EFBFAC61-3FEA-4ef7-A858-700DA43B65C6", "{7651A703-06E5-11D1-8EBD-00A0C90F26EA}")]
  [ProvideToolWindowVisibility("D58D3D87-862E-47e9-9B82-D4C6F9186D92", "2B7BC426-6E8F-46f4-A50A-E579BAE56658")]
  [ProvideEditorLogicalView("E86560B4-C5D1-47f5-8150-D38496CDD676", "{7651A703-06E5-11D1-8EBD-00A0C90F26EA}")]
  [ProvideKeyBindingTable("2B7BC426-6E8F-46f4-A50A-E579BAE56658", 133, AllowNavKeyBinding = true)]
  [ProvideEditorExtensionAttribute("EFBFAC61-3FEA-4ef7-A858-700DA43B65C6", ".fdiff", 50, NameResourceID = 108)]
  [ProvideService("CFC519F7-265A-47d0-815C-ACFD9155E4F5", ServiceName = "Devart Folder Compare Service")]
  [ProvideToolWindow(typeof(VsStructureNavigatorPane), Style = VsDockStyle.Tabbed, Window = "3ae79031-e1bc-11d0-8f78-00a0c9110057", Orientation = ToolWindowOrientation.Right)]
  public sealed class VsCodeComparePackage : Package, IOleCommandTarget, IVsInstalledProduct, IVsPackage
  {
    #region Constructors
    // Marks the constructing thread as main for SafeInvoker, whose BeginInvoke this package uses
    // later, and makes this package the parent of the shared service provider.
    public VsCodeComparePackage()
    {
      SafeInvoker.SetCurrentThreadAsMain();
      ServiceProvider.SetParent(this);

      // Hooked in the constructor so the handler is in place before Initialize loads the package's
      // other types.
      AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(ResolveAssembly);

      string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
      appDataPath = Path.Combine(appDataPath, Constants.LOCATION_IN_APP_DATA);
      // The path history store lives under the user's application data folder.
      PathHistoryStore.InitalizeStore(appDataPath);
    }
    #endregion

    // The services, actions and editors of the package, the common services they resolve first;
    // then the close confirmation of the host's main window.
    protected override void Initialize()
    {
      // The base class is set up first so host services such as IProfferService can be resolved by
      // the steps below.
      base.Initialize();
      // Registered before the rest because ConfirmCloseComparisons resolves SelectionMonitor to
      // find the current frame.
      ServiceProvider.Add(typeof(SelectionMonitor), new SelectionMonitor(ServiceProvider));
      // Must precede InitializeServices, which registers the color provider with ColorsObserver
      // only when it can resolve one; in the reverse order that registration would be skipped.
      InitializeCommon();
      InitializeServices();
      // Runs after InitializeServices because it resolves IActionService, which that method
      // registers.
      InitializeActions();
      RegisterEditorFactory(new VsFileCompareEditorFactory(ServiceProvider));
      RegisterEditorFactory(new VsFolderCompareEditorFactory(ServiceProvider));
      // Both handlers are removed again in AppCloseListener_MainWindowDestroy.
      Devart.Shell.Compare.AppCloseListener.MainWindowClose += new System.ComponentModel.CancelEventHandler(AppCloseListener_MainWindowClose);
      Devart.Shell.Compare.AppCloseListener.MainWindowDestroy += new EventHandler(AppCloseListener_MainWindowDestroy);
    }

    #region ServiceProvider
    // Wraps the global provider, so every caller shares one container; Dispose disposes it.
    public IocServiceProvider ServiceProvider
    {
      get { return GlobalServices.ServiceProvider; }
    }
    #endregion

    // Forwards to the non-public GetPropertyPage of Package through reflection. The arguments
    // travel in an array so the possibly changed Guid can be copied back into the ref parameter
    // after the call.
    int IVsPackage.GetPropertyPage(ref Guid rguidPage, VSPROPSHEETPAGE[] ppage)
    {
      try
      {
        object[] parameters = new object[2];
        parameters[0] = rguidPage;
        parameters[1] = ppage;
        MethodInfo method = typeof(Package).GetMethod("GetPropertyPage", BindingFlags.Instance|BindingFlags.NonPublic);
        int result = (int)method.Invoke(this, parameters);
        rguidPage = (Guid)parameters[0];
        return result;
      }
      catch (Exception ex)
      {
        // The failure is reported with the page Guid and then rethrown to the host.
        VsOperationFailedProvider.HandleException("Exception occurred while VsPackage::GetPropertyPage method with parameter rguidPage = " + rguidPage, ex);
        throw ex;
      }
    }

    // The isDisposed guard turns repeated calls into no-ops. Tooltips are removed before the base
    // package is disposed, the shared service provider after it, and the unhandled exception
    // helper is stopped last.
    protected override void Dispose(bool disposing)
    {
      if (isDisposed)
        return;
      isDisposed = true;

      PromotionTooltips.RemoveAllTooltips();

      base.Dispose(disposing);
      ServiceProvider.Dispose();
      UnhandledExceptionHelper.Terminate();
    }

    // Returns true to cancel closing. While inVsTrackProjDocuments is set it returns false at
    // once, and it only acts when the current frame is a file compare pane, a folder compare pane
    // or a compare child frame; any other frame lets the close go ahead.
    internal bool ConfirmCloseComparisons()
    {
      if (inVsTrackProjDocuments)
        return false;

      bool cancel = false;

      IVsWindowFrame frame = ServiceProvider.Resolve<SelectionMonitor>().GetCurrentFrame();
      if (frame != null && (VsDocumentUtils.IsCodeCompareWindowPane(frame) ||
        VsDocumentUtils.IsFolderCompareWindowPane(frame) || VsDocumentUtils.IsCodeCompareChildFrame(frame)))
      {
        const bool isCheckCodeCompareWindow = true;
        // The delegate is built once and cached in a static field, so later calls reuse it.
        if (codeCompareWindowCloser == null)
          codeCompareWindowCloser = new CodeCompareUtils.CloseInvoker(InternalCloseDocumentCodeCompareWindows);

        // CloseComparisons reports whether the comparisons closed, so its negation is the cancel
        // flag; the message is formatted with the hive name.
        cancel = !CodeCompareUtils.CloseComparisons(ServiceProvider, String.Format(Resources.CommonUIStrings.UnsavedDataInCodeCompareWindowsMessageFormat, SettingsKeys.HiveName),
              isCheckCodeCompareWindow, codeCompareWindowCloser);

        if (cancel)
          return true;
      }
      return false;
    }

    // Publishes the compare services to the host and registers the managed services that later
    // steps and commands resolve.
    private void InitializeServices()
    {
      // One color provider instance serves both as the ColorProvider service and as the observer's
      // registered provider.
      VsColorProvider colorProvider = new VsColorProvider(this);
      ServiceProvider.Add(typeof(ColorProvider), colorProvider);
      if (ServiceProvider.CanResolve(typeof(ColorsObserver)))
        ServiceProvider.Resolve<ColorsObserver>().RegisterColorProvider(colorProvider);

      VsDocumentUtils.Initialize(ServiceProvider);

      IProfferService service = ServiceProvider.Resolve<IProfferService>();

      Tracer.WriteLine("VsCodeComparePackage::InitializeServices");

      uint servCookie = 0;

      // Proffer File Compare Service
      Guid fileCompareSID = typeof(VsFileCompareService).GUID;
      // The package itself is offered as the provider of the native service; a failing HRESULT
      // throws and stops Initialize, and the cookie is not kept.
      ErrorHandler.ThrowOnFailure(service.ProfferService(ref fileCompareSID, this, out servCookie));

      // Proffer Folder Compare Service
      servCookie = 0;
      Guid folderCompareSID = typeof(VsFolderCompareService).GUID;
      ErrorHandler.ThrowOnFailure(service.ProfferService(ref folderCompareSID, this, out servCookie));

      // the same stuff for managed services
      ServiceProvider.AddService(typeof(VsFileCompareService), new VsFileCompareService(ServiceProvider), true);

      VsFolderCompareService folderCompareService = new VsFolderCompareService(ServiceProvider);
      ServiceProvider.AddService(typeof(VsFolderCompareService), folderCompareService, true);
      // The same instance is registered under two keys, so both lookups return one shared folder
      // compare service.
      ServiceProvider.AddService(typeof(IFolderCompareService), folderCompareService, true);

      ServiceProvider.Add(typeof(VsCodeComparePackage), this);

      // From here on, implementation types rather than instances are registered.
      ServiceProvider.Add(typeof(IActionService), typeof(ActionService));

      ServiceProvider.Add(typeof(IComparableHostFactory), typeof(ComparableHostFactory));
      ServiceProvider.Add(typeof(IVsTextEditorFactory), typeof(CompareTextEditorFactory));
      ServiceProvider.Add(typeof(CommandDispatcher), typeof(CodeCompareCommandTable));
      ServiceProvider.Add(typeof(IContextMenuService), typeof(ContextMenuService));
      ServiceProvider.Add(typeof(IShortcutProvider), typeof(CommandShortcutProvider));
      ServiceProvider.Add(typeof(IFileObserver), typeof(VsFileObserver));
      ServiceProvider.Add(typeof(IMessageService), typeof(VsMessageService));
      ServiceProvider.Add(typeof(IOperationFailedProvider), typeof(VsOperationFailedProvider));
      ServiceProvider.Add(typeof(IStudioFilesHelper), typeof(VsStudioFilesHelper));
      ServiceProvider.Add(typeof(MemoryTrackService), typeof(VsMemoryTrackService));
      // The trial checker type is chosen at run time by CodeCompareUtils.
      ServiceProvider.Add(typeof(Devart.Shell.Compare.ITrialChecker), CodeCompareUtils.GetTrialCheckerType());
    }

    // Simple actions are registered by type; those needing constructor arguments, such as the
    // options action that takes this package, are registered as ready-made instances.
    private void InitializeActions()
    {
      var actionService = ServiceProvider.Resolve<IActionService>();
      actionService.RegisterAction<VsCreateFileCompareAction>();
      actionService.RegisterAction<VsCreateFromExistingAction>();
      actionService.RegisterAction<VsCreateFolderCompareAction>();
      actionService.RegisterAction<VsCreateFromThisDocumentAction>();
      actionService.RegisterAction<VsHelpAction>();
      actionService.RegisterAction<VsCheckForUpdatesAction>();
      actionService.RegisterAction<VsAboutAction>();
      actionService.RegisterAction(typeof(FeedbackAction), new FeedbackAction());
      actionService.RegisterAction(typeof(GoProAction), new GoProAction());
      actionService.RegisterAction(typeof(VsOptionsAction), new VsOptionsAction(this));
      actionService.RegisterAction(typeof(VsShowDiffExplorerAction), new VsShowDiffExplorerAction(ServiceProvider));
      actionService.RegisterAction<SNHideIdenticalMembersAction>();
      actionService.RegisterAction<SNSortByTypeAndAlphabeticalAction>();
    }

    // Registers the frame coordinator and a colors observer with four diff palettes before the
    // services that depend on them.
    void InitializeCommon()
    {
      ServiceProvider.Add(typeof(CompareFrameCoordinator), new CompareFrameCoordinator(ServiceProvider));
      
      // init color observer
      ColorsObserver colorsObserver = new ColorsObserver();
      colorsObserver.RegisterDiffPalette(GdiPlusDiffPalette.Instance);
      colorsObserver.RegisterDiffPalette(MapDiffPalette.Instance);
      colorsObserver.RegisterDiffPalette(StructureNavigationPalette.Instance);
      colorsObserver.RegisterDiffPalette(WpfDiffPalette.Instance);
      ServiceProvider.Add(typeof(ColorsObserver), colorsObserver);
    }

    private void AppCloseListener_MainWindowClose(object sender, System.ComponentModel.CancelEventArgs e)
    {
      // Cancels the host's close when ConfirmCloseComparisons asks for it.
      e.Cancel = ConfirmCloseComparisons();
    }

    private void AppCloseListener_MainWindowDestroy(object sender, EventArgs e)
    {
      // A new delegate with the same target and method compares equal, so these lines remove the
      // handlers added in Initialize.
      Devart.Shell.Compare.AppCloseListener.MainWindowDestroy -= new EventHandler(AppCloseListener_MainWindowDestroy);
      Devart.Shell.Compare.AppCloseListener.MainWindowClose -= new System.ComponentModel.CancelEventHandler(AppCloseListener_MainWindowClose);
    }

    // Sets the flag and clears it on a later dispatcher pass, so ConfirmCloseComparisons calls
    // made in between return false without prompting.
    private void internalVsShellPackage_AvailabilityChanged(object sender, EventArgs args)
    {
      inVsTrackProjDocuments = true;
      SafeInvoker.BeginInvoke(
        new MethodInvoker(delegate
        {
          inVsTrackProjDocuments = false;
        }));
    }
    
    // Does nothing when locked is already true. Otherwise it saves all open document views and
    // sets locked when saving fails; the views are closed only when nothing is locked.
    private void CloseDocumentViews(ref bool locked)
    {
      if (!locked)
      {
        if (VsDocumentUtils.HasOpenDocumentView())
        {
          locked = !VsDocumentUtils.SaveAllDocuments(true);
        }
        if (!locked)
          VsDocumentUtils.CloseOpenDocumentViews();
      }
    }

    // Handles only names containing "AddAsPrimaryVisibleOpen.v11". The part after the first comma
    // is dropped, v11 becomes v12, and the file is looked up under the InstallDir value of the
    // 11.0 registry key. Example: "Foo.AddAsPrimaryVisibleOpen.v11, Version=…" becomes
    // Foo.AddAsPrimaryVisibleOpen.v12.dll. Any other name, a missing file or a failed load yields
    // null, so the runtime carries on with its normal resolution.
    private static Assembly ResolveAssembly(object sender, ResolveEventArgs args)
    {
      string assemblyName = args.Name;
      bool found = assemblyName.Contains("AddAsPrimaryVisibleOpen.v11");
      if (found)
      {
        int firstComma = assemblyName.IndexOf(',');
        if (firstComma > 0)
        {
          assemblyName = assemblyName.Substring(0, firstComma);
        }

        assemblyName = assemblyName.Replace(".v11", ".v12");
        
        string pathVSCommon = RegistryHelper.GetHKLM64StringValue(@"SOFTWARE\Microsoft\VisualStudio\11.0", "InstallDir");
        
        string pathAndName = Path.Combine(pathVSCommon, assemblyName + ".dll");
        try
        {
          if (pathAndName != null && System.IO.File.Exists(pathAndName))
          {
            return Assembly.LoadFrom(pathAndName);
          }
          
        }
        catch
        {
        }
      }
      return null;
    }

    // Routes host commands to the CommandDispatcher together with the action service. A locked
    // package, an unregistered dispatcher or a reported exception all return
    // OLECMDERR_E_NOTSUPPORTED, so the host may offer the command to other targets.
    public int Exec(ref Guid guidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
    {
      if (!isPackageLocked)
      {
        try
        {
          if (this.ServiceProvider.CanResolve(typeof(CommandDispatcher)))
          {
            return ServiceProvider.Resolve<CommandDispatcher>().ExecuteCommand(this.ServiceProvider.Resolve<IActionService>(), ref guidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut);
          }
        }
        catch (Exception e)
        {
          VsOperationFailedProvider.HandleException(e);
        }
      }
      return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;
    }

    // Follows the same rules as Exec, for command status queries.
    public int QueryStatus(ref Guid guidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText)
    {
      if (!isPackageLocked)
      {
        try
        {
          if (this.ServiceProvider.CanResolve(typeof(CommandDispatcher)))
          {
            return ServiceProvider.Resolve<CommandDispatcher>().QueryCommandStatus(ServiceProvider.Resolve<IActionService>(), ref guidCmdGroup, cCmds, prgCmds, pCmdText);
          }
        }
        catch (Exception e)
        {
          VsOperationFailedProvider.HandleException(e);
        }
      }
      return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;
    }

    // The splash bitmap and the About box icon use the same resource id.
    public int IdBmpSplash(out uint pIdBmp)
    {
      pIdBmp = 400;
      return VSConstants.S_OK;
    }

    public int IdIcoLogoForAboutbox(out uint pIdIco)
    {
      pIdIco = 400;
      return VSConstants.S_OK;
    }

    public int OfficialName(out string pbstrName)
    {
      Devart.Shell.IProductInfo productInfoService = GlobalServices.ProductInfo;
      pbstrName = productInfoService.GetString(Devart.Shell.ProductInfoString.ProductName);
      return VSConstants.S_OK;
    }

    // The low 16 bits of the status are the license count shown in the description. Example:
    // status 0x00030005 gives 5.
    public int ProductDetails(out string pbstrProductDetails)
    {
      Devart.Shell.ILaysenseInfo productInfoService = (Devart.Shell.ILaysenseInfo)GlobalServices.ProductInfo;
      int laysenseStatus = productInfoService.LaysenseStatus;
      int mask = 0xffff;
      int licCount = laysenseStatus & mask;
      pbstrProductDetails = string.Format(System.Globalization.CultureInfo.CurrentCulture,
        Resources.CodeCompareSR.PackageDescription, licCount);
      return VSConstants.S_OK;
    }

    public int ProductID(out string pbstrPID)
    {
      Devart.Shell.IProductInfo productInfo = GlobalServices.ProductInfo;
      string version = CodeCompareUtils.GetFullVersionStr(productInfo);
      // The product id is the full version string followed by the build type text.
      pbstrPID = version + MiscUtils.BuildTypeToString(productInfo.BuildType, true);
      return VSConstants.S_OK;
    }

    // Closes the document views only after all documents are saved, and returns whether it closed
    // them. It is static so the static cached delegate does not hold a package instance.
    private static bool InternalCloseDocumentCodeCompareWindows()
    {
      if (VsDocumentUtils.SaveAllDocuments(false))
      {
        VsDocumentUtils.CloseOpenDocumentViews();
        return true;
      }
      return false;
    }

    private bool isDisposed;
    // While true, Exec and QueryStatus answer every command as not supported.
    private bool isPackageLocked;
    // Set by the availability handler until the next dispatcher pass; ConfirmCloseComparisons
    // returns false while it is set.
    private bool inVsTrackProjDocuments;
    private SolutionEvents solutionEvents;
    // Static, so one delegate is shared by every package instance.
    private static CodeCompareUtils.CloseInvoker codeCompareWindowCloser;
  }
}
