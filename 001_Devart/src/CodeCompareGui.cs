/*
 * Provides the user interface pieces for a file comparison document in a docking shell. These are
 * a set of GUID constants read from resource strings, a tool window that hosts the structure
 * navigator of the current comparison, a placeholder editor that reports a warning when it has no
 * document, and the comparison document itself. The tool window follows the shell's document
 * activation, view change and close events. It swaps the navigator control taken from the
 * comparison document's service container into its panel and refreshes its two toolbar buttons
 * from registered actions on every idle pass. The document registers its services, language
 * actions and command entries, and passes shell activation on to the active compare unit's editor
 * document. Its Save and DocumentClosing handler are linked through a shared failure flag.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.InteropServices;

using Devart.IoC;

using Devart.Shell;
using Devart.Shell.Utils;
using Devart.Shell.Interfaces;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;
using Devart.Shell.Controls;
using Devart.Shell.TextEditor.Interfaces;

using Devart.FileCompare;
using Devart.CodeCompare;
using Devart.CodeCompare.Studio;



/// <summary>
/// Each GUID is parsed once, on first use of the class, from a resource string. A string that does
/// not parse as a GUID makes the Guid constructor throw, and that failure surfaces as a type
/// initialization error.
/// </summary>
internal static class ComponentGuids {
  public static readonly Guid WindowTypeGuid = new Guid(ResourceStrings.LoadString(1148279227));
  public static readonly Guid DocumentTypeGuid = new Guid(ResourceStrings.LoadString(1148279110));
  public static readonly Guid ActionProviderGuid = new Guid(ResourceStrings.LoadString(1148279061));
  public static readonly Guid ComparisonHostGuid = new Guid(ResourceStrings.LoadString(1148279072));
  public static readonly Guid LanguageServiceGuid = new Guid(ResourceStrings.LoadString(1148278991));
  public static readonly Guid FileObserverGuid = new Guid(ResourceStrings.LoadString(1148278938));
  public static readonly Guid StudioFilesGuid = new Guid(ResourceStrings.LoadString(1148278953));
}

/// <summary>
/// Tool window that shows the structure navigator control of whichever comparison document is
/// current. Every change to what it shows comes from shell events that the constructor subscribes
/// to and Dispose removes.
/// </summary>
internal sealed class StructureNavigatorToolWindow : ToolWindowControl {
  /// <summary>
  /// Check-style buttons whose Down state is rewritten from the matching action's Latched flag by
  /// UpdateUI. A click therefore only runs the action, and the idle pass brings the button back in
  /// line with it.
  /// </summary>
  DevExpress.XtraBars.BarButtonItem toolBarItemHideIdenticalMembers;
  DevExpress.XtraBars.BarButtonItem toolBarItemSortByTypeAndAlphabetical;
  
  /// <summary>
  /// Last document passed to SetActiveDocument, stored before any parent substitution. Repeated
  /// calls with the same document return at once, and DocumentClosed compares the closing document
  /// against it.
  /// </summary>
  IDocument activeDocument;
  /// <summary>
  /// Navigator control currently placed in panel_description. It is null while the empty label is
  /// shown instead.
  /// </summary>
  Control ctrl;
  
  public StructureNavigatorToolWindow() {
    InitializeComponent();

    ServiceManager.VisualStyle.StyleChanged += VisualStyleService_StyleChanged;
    
    ControlsHelper.SetupDevExpressStyle(barsDockingController, ServiceManager.VisualStyle.Style);

    // Application.Idle is a static event, so the handler holds this window reachable until Dispose
    // removes it.
    Application.Idle += Application_Idle;

    ServiceManager.Windows.WindowActiveViewChanged += Windows_WindowActiveViewChanged;
    ServiceManager.Documents.DocumentActivated += Documents_DocumentActivated;
    ServiceManager.Documents.DocumentClosed += Documents_DocumentClosed;

    this.HelpKeyword = HelpKeywords.UnitHelpKey;

    // Picks up a document that was already active before the window existed, because the
    // subscribed events only report later changes.
    SetActiveDocument(ServiceManager.Documents.ActiveDocument);
  }

  /// <summary>
  /// Services are fetched with TryGetService, so any service that is no longer available during
  /// teardown simply has nothing unsubscribed from it.
  /// </summary>
  protected override void Dispose(bool disposing) {
    if (disposing) {
      IVisualStyleService visualStyle = ServiceManager.TryGetService<IVisualStyleService>();
      if (visualStyle != null)
        visualStyle.StyleChanged -= VisualStyleService_StyleChanged;
      
      Application.Idle -= Application_Idle;

      IWindowService windows = ServiceManager.TryGetService<IWindowService>();
      if (windows != null) {
        windows.WindowActiveViewChanged -= Windows_WindowActiveViewChanged;
      }

      IDocumentService documents = ServiceManager.TryGetService<IDocumentService>();
      if (documents != null) {
        documents.DocumentActivated -= Documents_DocumentActivated;
        documents.DocumentClosed -= Documents_DocumentClosed;
      }
    }
    base.Dispose(disposing);
  }

  /// <summary>
  /// No help context is supplied. F1 is still claimed through HandleF1Help, and the keyword comes
  /// from the HelpKeyword assigned in the constructor.
  /// </summary>
  public override IHelpContext HelpContext {
    get { return null; }
  }

  protected override bool HandleF1Help {
    get { return true; }
  }

  System.ComponentModel.IContainer components;
  Panel panel_description;
  protected Label EmptyLabel;
  private DevExpress.XtraBars.BarManager barManager;
  private DevExpress.XtraBars.BarDockControl barDockControlTop;
  private DevExpress.XtraBars.BarDockControl barDockControlBottom;
  private DevExpress.XtraBars.BarDockControl barDockControlLeft;
  private DevExpress.XtraBars.BarDockControl barDockControlRight;
  private DevExpress.XtraBars.Bar bar1;
  private DevExpress.XtraBars.BarAndDockingController barsDockingController;

  /// <summary>
  /// Builds the toolbar and the empty-state label. The bar manager and controller are bracketed by
  /// BeginInit/EndInit, and the panel by SuspendLayout/ResumeLayout, so their settings are applied
  /// together. Each button click resolves the action service through the IoC provider and executes
  /// its action only when that action is registered, so clicking with no comparison open does
  /// nothing. EmptyLabel starts 32 pixels from the top with the window's size at this moment minus
  /// those 32 pixels, and its four-side anchor lets it stretch with the window afterwards.
  /// </summary>
  private void InitializeComponent() {
    components = new System.ComponentModel.Container();
    this.panel_description = new System.Windows.Forms.Panel();
    this.EmptyLabel = new System.Windows.Forms.Label();
    barManager = new DevExpress.XtraBars.BarManager(components);
    bar1 = new DevExpress.XtraBars.Bar();
    barDockControlTop = new DevExpress.XtraBars.BarDockControl();
    barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
    barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
    barDockControlRight = new DevExpress.XtraBars.BarDockControl();
    this.toolBarItemHideIdenticalMembers = new DevExpress.XtraBars.BarButtonItem();
    this.toolBarItemSortByTypeAndAlphabetical = new DevExpress.XtraBars.BarButtonItem();
    barsDockingController = new DevExpress.XtraBars.BarAndDockingController(components);
    ((System.ComponentModel.ISupportInitialize)(barManager)).BeginInit();
    ((System.ComponentModel.ISupportInitialize)(this.barsDockingController)).BeginInit();
    this.panel_description.SuspendLayout();

    //
    // barManager
    // 
    this.barManager.AllowCustomization = false;
    this.barManager.AllowShowToolbarsPopup = false;
    this.barManager.AllowQuickCustomization = false;
    this.barManager.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
      this.bar1});
    this.barManager.Controller = this.barsDockingController;
    this.barManager.DockControls.Add(this.barDockControlTop);
    this.barManager.DockControls.Add(this.barDockControlBottom);
    this.barManager.DockControls.Add(this.barDockControlLeft);
    this.barManager.DockControls.Add(this.barDockControlRight);
    this.barManager.Form = this;
    this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
      this.toolBarItemHideIdenticalMembers,
      this.toolBarItemSortByTypeAndAlphabetical});
    this.barManager.MaxItemId = 1;
    this.barManager.MenuAnimationType = DevExpress.XtraBars.AnimationType.None;
    this.barManager.Images = ServiceManager.Images.ImageList;
    // 
    // bar1
    // 
    this.bar1.BarName = "Tools";
    this.bar1.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Top;
    this.bar1.DockCol = 0;
    this.bar1.DockRow = 0;
    this.bar1.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
    this.bar1.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
      new DevExpress.XtraBars.LinkPersistInfo(this.toolBarItemHideIdenticalMembers),
      new DevExpress.XtraBars.LinkPersistInfo(this.toolBarItemSortByTypeAndAlphabetical)});
    this.bar1.OptionsBar.AllowQuickCustomization = false;
    this.bar1.OptionsBar.DisableClose = true;
    this.bar1.OptionsBar.DisableCustomization = true;
    this.bar1.OptionsBar.DrawDragBorder = false;
    this.bar1.OptionsBar.UseWholeRow = true;
    this.bar1.Visible = true;
    // 
    // toolBarItemHideIdenticalMembers
    // 
    this.toolBarItemHideIdenticalMembers.Id = 0;
    this.toolBarItemHideIdenticalMembers.Name = "toolBarItemHideIdenticalMembers";
    this.toolBarItemHideIdenticalMembers.ItemClick += (e, args) => {

      IActionService actionService = ServiceManager.GetService<IocServiceProvider>().Resolve<IActionService>();
      if (actionService.HasAction(typeof(SNHideIdenticalMembersAction)))
        ((SNHideIdenticalMembersAction)actionService.GetAction(typeof(SNHideIdenticalMembersAction))).Execute();
    };
    this.toolBarItemHideIdenticalMembers.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Check;
    this.toolBarItemHideIdenticalMembers.Caption = CodeCompareSR.SNHideIdenticalMembersCmdText;
    this.toolBarItemHideIdenticalMembers.Hint = CodeCompareSR.SNHideIdenticalMembersCmdToolTip;
    this.toolBarItemHideIdenticalMembers.ImageIndex = ServiceManager.Images.GetImageIndex(10015);
    // 
    // toolBarItemSortByTypeAndAlphabetical
    // 
    this.toolBarItemSortByTypeAndAlphabetical.Id = 1;
    this.toolBarItemSortByTypeAndAlphabetical.Name = "toolBarItemSortByTypeAndAlphabetical";
    this.toolBarItemSortByTypeAndAlphabetical.ItemClick += (e, args) => {

      IActionService actionService = ServiceManager.GetService<IocServiceProvider>().Resolve<IActionService>();
      if (actionService.HasAction(typeof(SNSortByTypeAndAlphabeticalAction)))
        ((SNSortByTypeAndAlphabeticalAction)actionService.GetAction(typeof(SNSortByTypeAndAlphabeticalAction))).Execute();
    };
    this.toolBarItemSortByTypeAndAlphabetical.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Check;
    this.toolBarItemSortByTypeAndAlphabetical.Caption = CodeCompareSR.SNSortByTypeAndAlphabeticalCmdText;
    this.toolBarItemSortByTypeAndAlphabetical.Hint = CodeCompareSR.SNSortByTypeAndAlphabeticalCmdToolTip;
    this.toolBarItemSortByTypeAndAlphabetical.ImageIndex = ServiceManager.Images.GetImageIndex(10016);
    // 
    // barsDockingController
    // 
    this.barsDockingController.PaintStyleName = "Flat";
    this.barsDockingController.PropertiesBar.AllowLinkLighting = false;
    this.barsDockingController.PropertiesBar.ScaleIcons = false;
    this.barsDockingController.PaintStyleName = ControlsHelper.GetDevExpressStyle(ServiceManager.VisualStyle.Style);
    this.barsDockingController.LookAndFeel.UseDefaultLookAndFeel = false;
    this.barsDockingController.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Style3D;

    this.EmptyLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
    this.EmptyLabel.Location = new System.Drawing.Point(0, 32);
    this.EmptyLabel.Size = new System.Drawing.Size(this.Width, this.Height - 32);
    this.EmptyLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                | System.Windows.Forms.AnchorStyles.Left)
                | System.Windows.Forms.AnchorStyles.Right));
    this.EmptyLabel.AutoSize = false;
    this.EmptyLabel.Text = CodeCompareSR.EmptyStructureNavigatorToolWindow; 
    // 
    // panel_description
    // 
    this.panel_description.Dock = DockStyle.Fill;
    this.panel_description.Controls.Add(this.EmptyLabel);
    this.panel_description.Controls.Add(this.barDockControlLeft);
    this.panel_description.Controls.Add(this.barDockControlRight);
    this.panel_description.Controls.Add(this.barDockControlBottom);
    this.panel_description.Controls.Add(this.barDockControlTop);
    // 
    // ToolPanel
    // 
    this.Controls.Add(panel_description);
    ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
    ((System.ComponentModel.ISupportInitialize)(this.barsDockingController)).EndInit();
    this.panel_description.ResumeLayout(false);
  }
  
  /// <summary>
  /// Runs on each idle pass of the message loop, so button state tracks action state without the
  /// actions sending notifications.
  /// </summary>
  private void Application_Idle(object sender, EventArgs e) {
    UpdateUI();
  }

  /// <summary>
  /// Buttons are driven from the actions only when both actions are registered; if either is
  /// missing, both buttons are disabled. In that branch Down is not touched, so a pressed look can
  /// stay on a disabled button.
  /// </summary>
  void UpdateUI() {
    IActionService actionService = ServiceManager.GetService<IocServiceProvider>().Resolve<IActionService>();
    if (actionService.HasAction(typeof(SNHideIdenticalMembersAction))
     && actionService.HasAction(typeof(SNSortByTypeAndAlphabeticalAction))) {
      SNHideIdenticalMembersAction hideIdenticalUnchangedMembersAction = actionService.GetAction<SNHideIdenticalMembersAction>();
      SNSortByTypeAndAlphabeticalAction sortByTypeAndAlphabeticalAction = actionService.GetAction<SNSortByTypeAndAlphabeticalAction>();
      toolBarItemHideIdenticalMembers.Enabled = hideIdenticalUnchangedMembersAction.Enabled;
      toolBarItemHideIdenticalMembers.Down = hideIdenticalUnchangedMembersAction.Latched;
      toolBarItemSortByTypeAndAlphabetical.Enabled = sortByTypeAndAlphabeticalAction.Enabled;
      toolBarItemSortByTypeAndAlphabetical.Down = sortByTypeAndAlphabeticalAction.Latched;
    }
    else {
      toolBarItemHideIdenticalMembers.Enabled = false;
      toolBarItemSortByTypeAndAlphabetical.Enabled = false;
    }
  }

  /// <summary>
  /// Reapplies the toolbar paint style whenever the shell's visual style changes; the constructor
  /// applied it once at start.
  /// </summary>
  void VisualStyleService_StyleChanged(object sender, EventArgs e) {
    ControlsHelper.SetupDevExpressStyle(barsDockingController, ServiceManager.VisualStyle.Style);
  }

  /// <summary>
  /// The equality test uses the document as passed, before parent substitution. Example: moving
  /// from a dependent document to its parent changes activeDocument, yet both resolve to the same
  /// FileCompareDocument, so control equals ctrl and the panel is left untouched.
  /// </summary>
  void SetActiveDocument(IDocument doc) {
    if (activeDocument != doc) {
      activeDocument = doc;
      Control control = null;
      // A dependent document with a parent is replaced by that parent, so an editor document
      // activated inside a comparison still shows the comparison's navigator.
      if (doc is IDependedDocument && ((IDependedDocument)doc).ParentDocument != null)
        doc = ((IDependedDocument)doc).ParentDocument;
      // Only a FileCompareDocument whose container can resolve IStructureNavigateProvider yields a
      // control. Any other document, and null, leave control null, which clears the panel.
      FileCompareDocument ccd = doc as FileCompareDocument;
      if (ccd != null && ccd.GetServices().CanResolve(typeof(IStructureNavigateProvider)))
        control = ccd.GetServices().Resolve<IStructureNavigateProvider>().GetStructureNavigator().Control;
      // The panel is changed only when the hosted control actually differs. The old control is
      // removed before the new one is docked and added.
      if (control != ctrl) {
        if (ctrl != null)
          panel_description.Controls.Remove(ctrl);
        ctrl = control;
        if (ctrl != null) {
          ctrl.Dock = DockStyle.Fill;
          panel_description.Controls.Add(ctrl);
        }
        // The label shows exactly when nothing is hosted. UpdateUI then refreshes the buttons at
        // once instead of waiting for the next idle pass.
        EmptyLabel.Visible = ctrl == null;
        UpdateUI();
      }
    }
  }

  /// <summary>
  /// Only the window's document matters here; the old and new views are ignored.
  /// </summary>
  void Windows_WindowActiveViewChanged(IDocumentWindow window, IDocumentView oldView, IDocumentView newView) {
    SetActiveDocument(window.Document);
  }

  void Documents_DocumentActivated(IDocument document) {
    SetActiveDocument(document);
  }

  /// <summary>
  /// Closing any other document leaves the navigator in place. Closing the tracked one clears the
  /// panel and shows the empty label.
  /// </summary>
  void Documents_DocumentClosed(IDocument document) {
    if (activeDocument == document)
      SetActiveDocument(null);
  }
}

/// <summary>
/// Stub editor used as a warning source. Constructed with a null document, it reports one
/// CantOpenFileWarning; otherwise its warning list stays empty.
/// </summary>
internal sealed class WarningTextEditor : StubTextEditorBase, IWarningProvider {
  readonly IDocument doc;
  WarningCollection lst = new WarningCollection();
  
  public WarningTextEditor(IDocument doc) {
    this.doc = doc;
    if (doc == null) {
      lst.Add(new CantOpenFileWarning());
    }
  }

  #region IWarningProvider Members
  /// <summary>
  /// Returns the same collection instance on every call, so anything a caller adds is seen by later
  /// callers.
  /// </summary>
  public WarningCollection GetWarnings() {
    return lst;
  }
  #endregion
}

/// <summary>
/// Comparison document whose compare units, undo, save and activation all route through the
/// FileCompareControl resolved from its own service container.
/// </summary>
internal sealed class FileCompareDocument : CompareDocument {
  bool saveFailed = false;
  
  /// <summary>
  /// The shell events are shell-wide, so each instance receives activation and closing for every
  /// document and its handlers filter on this. If FileCompareControl cannot be resolved at this
  /// point, unit activation is never forwarded for this instance.
  /// </summary>
  public FileCompareDocument(string fileName, IHierarchy hierarchy, INode hierarchyNode, string language)
    : 
    base(fileName, hierarchy, hierarchyNode, language, ShellStrings.GetResourceStringD()) {

    ServiceManager.Documents.DocumentActivated += Documents_DocumentActivated;
    ServiceManager.Documents.DocumentClosing += Documents_DocumentClosing;

    if (FileCompareControl != null)
      FileCompareControl.ComparedUnitActivated += new EventHandler(FileCompareControl_ComparedUnitActivated);
  }

  public override int ImageId {
    get { return 10000; }
  }

  /// <summary>
  /// Prefers the undo manager of the active unit's editor document, so undo acts on the focused
  /// side. It falls back to the base manager when there is no active unit or its editor has no
  /// document.
  /// </summary>
  public override object UndoManager {
    get {
      if (ActiveCompareUnit != null && ActiveCompareUnit.Editor.Document != null)
        return ActiveCompareUnit.Editor.Document.UndoManager;
      return base.UndoManager;
    }
  }
    
  /// <summary>
  /// Collects the compared file path of each FileCompareUnit in container order. Other unit kinds
  /// are skipped, so the array can be shorter than the number of units, or empty.
  /// </summary>
  public string[] GetComparedFiles() {
    List<string> files = new List<string>();
    foreach (CompareUnit unit in UnitsContainer) {
      if (unit is FileCompareUnit)
        files.Add(((FileCompareUnit)unit).ComparedFile.File);
    }
    return files.ToArray();
  }

  protected override string HelpKeyword {
    get { return HelpKeywords.EditorHelpKey; }
  }

  /// <summary>
  /// Resolved from the service container on every access rather than cached; returns null when it
  /// is not registered. ActiveCompareUnit and UnitsContainer both go through it and return null in
  /// the same case.
  /// </summary>
  private FileCompareControl FileCompareControl {
    get {
      if (GetServices().CanResolve(typeof(FileCompareControl)))
        return GetServices().Resolve<FileCompareControl>();
      return null;
    }
  }

  private CompareUnit ActiveCompareUnit {
    get {
      if (FileCompareControl == null)
        return null;
      return FileCompareControl.ActiveUnit;
    }
  }

  private UnitsContainer UnitsContainer {
    get {
      if (FileCompareControl == null)
        return null;
      return FileCompareControl.UnitsContainer;
    }
  }

  /// <summary>
  /// The comparison filter is inserted ahead of any existing entries and selected. An entry that
  /// was at index 0 moves to index 1.
  /// </summary>
  public override void GetFormatList(System.Collections.IList formatList, ref int selectedIndex) {
    formatList.Insert(0, CodeCompareSR.FileCompareFileFilter);
    selectedIndex = 0;
  }

  /// <summary>
  /// The view receives this document's own service container, so it resolves the same control and
  /// services as the document.
  /// </summary>
  protected override DocumentViewControlBase CreateViewControl() {
    return new FileCompareDocumentView(GetServices());
  }

  /// <summary>
  /// The base registrations run first. Each following line then maps a service key to an
  /// implementation type in this document's container, alongside whatever the base added.
  /// </summary>
  protected override void RegisterServices() {
    base.RegisterServices();
    GetServices().Add(typeof(IComparableHostFactory), typeof(ComparableHostFactory));
    GetServices().Add(typeof(StudioDragDropService), typeof(StudioDragDropService));
    GetServices().Add(typeof(IFileObserver), typeof(StudioFileObserver));
    GetServices().Add(typeof(ILanguageObtainService), typeof(LanguageObtainService));
    GetServices().Add(typeof(IStudioFilesHelper), typeof(StudioFilesHelper));
  }

  /// <summary>
  /// Registers the generic language chooser and one action per language. The same thirteen types
  /// are bound to commands in ConfigureCommandRegistry.
  /// </summary>
  protected override void ConfigureActions(IActionService actionService) {
    actionService.RegisterAction<ChooseLanguageAction>();
    actionService.RegisterAction<ChooseCSharpLanguageAction>();
    actionService.RegisterAction<ChooseCppLanguageAction>();
    actionService.RegisterAction<ChooseCSSLanguageAction>();
    actionService.RegisterAction<ChooseHTMLLanguageAction>();
    actionService.RegisterAction<ChooseJavaLanguageAction>();
    actionService.RegisterAction<ChooseJavaScriptLanguageAction>();
    actionService.RegisterAction<ChoosePascalLanguageAction>();
    actionService.RegisterAction<ChoosePHPLanguageAction>();
    actionService.RegisterAction<ChooseSQLLanguageAction>();
    actionService.RegisterAction<ChooseTextLanguageAction>();
    actionService.RegisterAction<ChooseVisualBasicLanguageAction>();
    actionService.RegisterAction<ChooseXMLLanguageAction>();
  }

  /// <summary>
  /// Binds each action type to a command name loaded from resources and a group from ShellStrings,
  /// either A or B. Actions are later looked up by that name and group pair, as the language
  /// handlers below do.
  /// </summary>
  protected override void ConfigureCommandRegistry(ActionRegistry strip) {
    strip.Add(
      typeof(Devart.FileCompare.ToggleUnchangedRegionsAction), 
      ResourceStrings.LoadString(1148273822), 
      ShellStrings.GetResourceStringA());
    strip.Add(
      typeof(Devart.Shell.TextCompare.SwapLeftRightAction), 
      ResourceStrings.LoadString(1148273831), 
      ShellStrings.GetResourceStringA());
    strip.Add(
      typeof(Devart.Shell.TextCompare.SwapLeftCenterAction), 
      ResourceStrings.LoadString(1148273755), 
      ShellStrings.GetResourceStringA());
    strip.Add(
      typeof(Devart.Shell.TextCompare.SwapRightCenterAction), 
      ResourceStrings.LoadString(1148273742), 
      ShellStrings.GetResourceStringA());
    strip.Add(
      typeof(ActivateFirstAction), 
      ResourceStrings.LoadString(1148274587), 
      ShellStrings.GetResourceStringB());
    strip.Add(
      typeof(ActivateSecondAction), 
      ResourceStrings.LoadString(1148274575), 
      ShellStrings.GetResourceStringB());
    strip.Add(
      typeof(ActivateThirdAction), 
      ResourceStrings.LoadString(1148274594), 
      ShellStrings.GetResourceStringB());
    strip.Add(
      typeof(ActivateFirstPathAction), 
      ResourceStrings.LoadString(1148274518), 
      ShellStrings.GetResourceStringB());
    strip.Add(
      typeof(ActivateSecondPathAction), 
      ResourceStrings.LoadString(1148274510), 
      ShellStrings.GetResourceStringB());
    strip.Add(
      typeof(ActivateThirdPathAction), 
      ResourceStrings.LoadString(1148274537), 
      ShellStrings.GetResourceStringB());
    strip.Add(
      typeof(Devart.Shell.TextCompare.NavigateToNextAction), 
      ResourceStrings.LoadString(1148274433), 
      ShellStrings.GetResourceStringB());
    strip.Add(
      typeof(Devart.Shell.TextCompare.NavigateToPreviousAction), 
      ResourceStrings.LoadString(1148274480), 
      ShellStrings.GetResourceStringB());
    strip.Add(
      typeof(Devart.Shell.TextCompare.NavigateToNextConflictAction), 
      ResourceStrings.LoadString(1148273610), 
      ShellStrings.GetResourceStringB());
    strip.Add(
      typeof(Devart.Shell.TextCompare.NavigateToPreviousConflictAction), 
      ResourceStrings.LoadString(1148273663), 
      ShellStrings.GetResourceStringB());
    strip.Add(
      typeof(Devart.Shell.TextCompare.SynchronizeScrollbarsAction), 
      ResourceStrings.LoadString(1148274471), 
      ShellStrings.GetResourceStringB());
    strip.Add(
      typeof(Devart.FileCompare.StructureComparisonAction), 
      ResourceStrings.LoadString(1148274371), 
      ShellStrings.GetResourceStringB());
    strip.Add(
      typeof(Devart.FileCompare.IgnoreWhitespacesAction), 
      ResourceStrings.LoadString(1148273556), 
      ShellStrings.GetResourceStringB());
    strip.Add(
      typeof(Devart.FileCompare.IgnoreCommentsAction), 
      ResourceStrings.LoadString(1148273548), 
      ShellStrings.GetResourceStringB());
    strip.Add(
      typeof(Devart.FileCompare.IgnoreLineBreaksAction), 
      ResourceStrings.LoadString(1148273571), 
      ShellStrings.GetResourceStringB());
    strip.Add(
      typeof(Devart.FileCompare.IgnoreCaseAction), 
      ResourceStrings.LoadString(1148273496), 
      ShellStrings.GetResourceStringB());
    strip.Add(
      typeof(Devart.FileCompare.SimilarLinesDetectionAction), 
      ResourceStrings.LoadString(1148272735), 
      ShellStrings.GetResourceStringB());
    strip.Add(
      typeof(Devart.Shell.TextCompare.SymbolComparisonBySymbolAction), 
      ResourceStrings.LoadString(1148274429), 
      ShellStrings.GetResourceStringB());
    strip.Add(
      typeof(Devart.FileCompare.FileComparisonByWordAction), 
      ResourceStrings.LoadString(1148274363), 
      ShellStrings.GetResourceStringB());
    strip.Add(
      typeof(Devart.FileCompare.FileComparisonByLineAction), 
      ResourceStrings.LoadString(1148274333), 
      ShellStrings.GetResourceStringB());
    // The only entry given handlers. SelectedLanguage applies a chosen language, and LanguageList
    // fills the list and keeps its selection in sync.
    strip.Add(
      typeof(ChooseLanguageAction), 
      ResourceStrings.LoadString(1148274265), 
      ShellStrings.GetResourceStringB(), 
      new CommandHandler(SelectedLanguage), 
      new CommandHandler(LanguageList));
    strip.Add(
      typeof(ChooseCSharpLanguageAction), 
      ResourceStrings.LoadString(1148274252), 
      ShellStrings.GetResourceStringB());
    strip.Add(
      typeof(ChooseCppLanguageAction), 
      ResourceStrings.LoadString(1148274281), 
      ShellStrings.GetResourceStringB());
    strip.Add(
      typeof(ChooseCSSLanguageAction), 
      ResourceStrings.LoadString(1148274177), 
      ShellStrings.GetResourceStringB());
    strip.Add(
      typeof(ChooseHTMLLanguageAction), 
      ResourceStrings.LoadString(1148274233), 
      ShellStrings.GetResourceStringB());
    strip.Add(
      typeof(ChooseJavaLanguageAction), 
      ResourceStrings.LoadString(1148273104), 
      ShellStrings.GetResourceStringB());
    strip.Add(
      typeof(ChooseJavaScriptLanguageAction), 
      ResourceStrings.LoadString(1148273099), 
      ShellStrings.GetResourceStringB());
    strip.Add(
      typeof(ChoosePascalLanguageAction), 
      ResourceStrings.LoadString(1148273128), 
      ShellStrings.GetResourceStringB());
    strip.Add(
      typeof(ChoosePHPLanguageAction), 
      ResourceStrings.LoadString(1148273029), 
      ShellStrings.GetResourceStringB());
    strip.Add(
      typeof(ChooseSQLLanguageAction), 
      ResourceStrings.LoadString(1148273085), 
      ShellStrings.GetResourceStringB());
    strip.Add(
      typeof(ChooseTextLanguageAction), 
      ResourceStrings.LoadString(1148272981), 
      ShellStrings.GetResourceStringB());
    strip.Add(
      typeof(ChooseVisualBasicLanguageAction), 
      ResourceStrings.LoadString(1148272972), 
      ShellStrings.GetResourceStringB());
    strip.Add(
      typeof(ChooseXMLLanguageAction), 
      ResourceStrings.LoadString(1148273004), 
      ShellStrings.GetResourceStringB());
    strip.Add(
      typeof(Devart.Shell.TextCompare.MergeReplaceToLeftAction), 
      ResourceStrings.LoadString(1148273764), 
      ShellStrings.GetResourceStringA());
    strip.Add(
      typeof(Devart.Shell.TextCompare.MergeReplaceToRightAction), 
      ResourceStrings.LoadString(1148273688), 
      ShellStrings.GetResourceStringA());
    strip.Add(
      typeof(Devart.Shell.TextCompare.MergeReplaceAllToLeftAction), 
      ResourceStrings.LoadString(1148273679), 
      ShellStrings.GetResourceStringA());
    strip.Add(
      typeof(Devart.Shell.TextCompare.MergeReplaceAllToRightAction), 
      ResourceStrings.LoadString(1148273700), 
      ShellStrings.GetResourceStringA());
    strip.Add(
      typeof(Devart.Shell.TextCompare.MergeInsertBeforeToLeftAction), 
      ResourceStrings.LoadString(1148272900), 
      ShellStrings.GetResourceStringB());
    strip.Add(
      typeof(Devart.Shell.TextCompare.MergeInsertBeforeToRightAction), 
      ResourceStrings.LoadString(1148272959), 
      ShellStrings.GetResourceStringB());
    strip.Add(
      typeof(Devart.Shell.TextCompare.MergeInsertAfterToLeftAction), 
      ResourceStrings.LoadString(1148272857), 
      ShellStrings.GetResourceStringB());
    strip.Add(
      typeof(Devart.Shell.TextCompare.MergeInsertAfterToRightAction), 
      ResourceStrings.LoadString(1148272881), 
      ShellStrings.GetResourceStringB());
    strip.Add(
      typeof(Devart.Shell.TextCompare.MergeRemoveCurrentBlockAction), 
      ResourceStrings.LoadString(1148272872), 
      ShellStrings.GetResourceStringB());
    strip.Add(
      typeof(Devart.Shell.TextCompare.LeftCenterRightViewModeAction), 
      ResourceStrings.LoadString(1148272771), 
      ShellStrings.GetResourceStringB());
    strip.Add(
      typeof(Devart.Shell.TextCompare.CenterRightViewModeAction), 
      ResourceStrings.LoadString(1148272758), 
      ShellStrings.GetResourceStringB());
    strip.Add(
      typeof(Devart.Shell.TextCompare.LeftCenterViewModeAction), 
      ResourceStrings.LoadString(1148272656), 
      ShellStrings.GetResourceStringB());
    strip.Add(
      typeof(Devart.Shell.TextCompare.LeftRightViewModeAction), 
      ResourceStrings.LoadString(1148272651), 
      ShellStrings.GetResourceStringB());
    strip.Add(
      typeof(Devart.Shell.TextCompare.LeftRightBottomViewModeAction), 
      ResourceStrings.LoadString(1148272801), 
      ShellStrings.GetResourceStringB());
    strip.Add(
      typeof(Devart.FileCompare.UseBaseFileAction), 
      ResourceStrings.LoadString(1148272675), 
      ShellStrings.GetResourceStringB());
    strip.Add(
      typeof(Devart.Shell.TextCompare.HorizontalLayoutAction), 
      ResourceStrings.LoadString(1148273621), 
      ShellStrings.GetResourceStringB());
    strip.Add(
      typeof(StartRefreshAction), 
      ResourceStrings.LoadString(1148273842), 
      ShellStrings.GetResourceStringA());
    strip.Add(
      typeof(OpenFirstFileAction), 
      ResourceStrings.LoadString(1148274652), 
      ShellStrings.GetResourceStringA());
    strip.Add(
      typeof(OpenSecondFileAction), 
      ResourceStrings.LoadString(1148274672), 
      ShellStrings.GetResourceStringA());
    strip.Add(
      typeof(OpenThirdFileAction), 
      ResourceStrings.LoadString(1148274663), 
      ShellStrings.GetResourceStringA());
  }

  /// <summary>
  /// Saves each modified unit editor that supports saving and stops at the first editor whose Save
  /// returns false. That failure is kept in saveFailed so the closing handler can cancel the close.
  /// The flag is cleared first so an earlier failure cannot carry over into this save.
  /// </summary>
  public override void Save() {
    saveFailed = false;
    foreach (CompareUnit unit in UnitsContainer) {
      if (unit.Editor is ISavableEditor && unit.Editor.Modified)
        if (!((ISavableEditor)unit.Editor).Save(false)) {
          saveFailed = true;
          break;
        }
    }
  }

  /// <summary>
  /// The handlers are instance methods, so removing a fresh delegate matches the one added by
  /// target and method. The unit-activation handler is removed only if the control can still be
  /// resolved here.
  /// </summary>
  protected override void Dispose(bool disposing) {
    if (disposing) {
      ServiceManager.Documents.DocumentActivated -= Documents_DocumentActivated;
      ServiceManager.Documents.DocumentClosing -= Documents_DocumentClosing;

      if (FileCompareControl != null)
        FileCompareControl.ComparedUnitActivated -= new EventHandler(FileCompareControl_ComparedUnitActivated);
    }
    base.Dispose(disposing);
  }

  #region Commands Handlers
  /// <summary>
  /// The action is found by the command's name and group; if none is found, the status is
  /// NotSupported and nothing runs. Otherwise the command's Text is passed as the language to
  /// apply, and the status becomes Enabled.
  /// </summary>
  void SelectedLanguage(ICommand command, ref CommandStatus status, object info) {
    ChooseLanguageAction action = (ChooseLanguageAction)GetServices().Resolve<ActionRegistry>().
      GetAction(command.Name, command.Group);
    if (action == null) {
      status = CommandStatus.NotSupported;
      return;
    }
    action.Execute(command.Text);
    status = CommandStatus.Enabled;
  }

  /// <summary>
  /// Items are filled only while the list is empty, so it is populated once. The selected index is
  /// refreshed on every call from the action's CurrentLanguageIndex.
  /// </summary>
  void LanguageList(ICommand command, ref CommandStatus status, object info) {
    ChooseLanguageAction action = (ChooseLanguageAction)GetServices().Resolve<ActionRegistry>().
      GetAction(command.Name, command.Group);
    command.Enabled = action.Enabled;
    IListCommand listCommand = command as IListCommand;
    if (listCommand != null) {
      if (listCommand.Items.Count == 0)
        foreach (string str in action.LanguageList)
          listCommand.Items.Add(str);
      listCommand.SelectedIndex = action.CurrentLanguageIndex;
    }
    status = CommandStatus.Enabled;
  }
  #endregion //Command Handlers

  #region Document Events
  /// <summary>
  /// When the user switches units inside the control, that unit's editor document becomes the
  /// shell's active document. It is assigned only when it differs from the current one.
  /// </summary>
  void FileCompareControl_ComparedUnitActivated(object sender, EventArgs e) {
    if (ActiveCompareUnit != null) {
      IDocument document = ActiveCompareUnit.Editor.Document;
      if (document != null && ServiceManager.Documents.ActiveDocument != document) {
        ServiceManager.Documents.ActiveDocument = document;
      }
    }
  }

  /// <summary>
  /// Activation of this comparison is passed on to the active unit's editor document. The editor
  /// then gets focus unless the unit is a FileCompareUnit showing its browse control. If the
  /// assignment raises DocumentActivated again, the document != this test makes that nested call do
  /// nothing.
  /// </summary>
  void Documents_DocumentActivated(Devart.Shell.IDocument document) {
    if (ActiveCompareUnit != null && document == this) {
      IDocument unitDocument = ActiveCompareUnit.Editor.Document;
      if (ServiceManager.Documents.ActiveDocument != unitDocument && unitDocument != null) {
        ServiceManager.Documents.ActiveDocument = unitDocument;
        FileCompareUnit fcu = ActiveCompareUnit as FileCompareUnit;
        if (fcu == null || !fcu.IsActiveBrowseControl)
          ActiveCompareUnit.Editor.Activate();
      }
    }
  }

  /// <summary>
  /// The failure recorded by Save is read once here and cleared at once. This handler is subscribed
  /// to the shell-wide DocumentClosing event and acts only when this document is closing; it never
  /// clears a cancel requested by another handler.
  /// </summary>
  void Documents_DocumentClosing(IDocument document, ref bool cancel) {
    if (document != this)
      return;
    if (saveFailed)
      cancel = true;
    saveFailed = false;
  }  
  #endregion //Document Events
}
