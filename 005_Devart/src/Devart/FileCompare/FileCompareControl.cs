/*
 * Hosts a side-by-side text and code comparison of two or three files or content items, and adds
 * structure-aware diffing on top of the base text comparison. The constructor records path history
 * and runs base initialization under optional memory tracking. It then attaches a write-time
 * tracker and a navigation-tree builder that both read this control's compared items, units and
 * comparer manager. CodeComparer parses both sides into code trees, links them and hands structure
 * results to the engine. The resulting StructureCompareResult feeds the structure warnings on each
 * editor and the background-built navigation tree. On dispose, changed temporary or content files
 * are offered back through the result-choice dialog or copied to their original paths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;

using Devart.IoC;
using Devart.CodeCompare;
using Devart.Common;
using Devart.Shell;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;

namespace Devart.FileCompare
{
  /// <summary>
  /// Represents the control to compare text.
  /// </summary>
  public class FileCompareControl : TextCompareControl
  {
    /// <summary>
    /// Initializes a new instance of the <c>FileCompareControl</c> class.
    /// </summary>
    /// <param name="serviceProvider">The serviceProvider for the control.</param>
    /// <param name="comparedArgs">The list of files or contents for compare.</param>
    /// <remarks>The <c>ComparedList</c> should contain at least two <see cref="Devart.Shell.Compare.ComparedItem"/> classes.</remarks>
    public FileCompareControl(IocServiceProvider serviceProvider, ComparedArgs comparedArgs)
      : this(serviceProvider, comparedArgs, new FastTextCompareEngine(), BrowseControl.Parameters.Default)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <c>FileCompareControl</c> class.
    /// </summary>
    /// <param name="serviceProvider">The serviceProvider for the control.</param>
    /// <param name="comparedArgs">The list of files or contents for compare.</param>
    /// <param name="browseControlParameters">The parameters which determine which commands will be visible on the File Browse Control.</param>
    /// <remarks>The <c>ComparedList</c> should contain at least two <see cref="Devart.Shell.Compare.ComparedItem"/> classes.</remarks>
    public FileCompareControl(IocServiceProvider serviceProvider, ComparedArgs comparedArgs, Devart.Shell.Compare.BrowseControl.Parameters browseControlParameters)
      : this(serviceProvider, comparedArgs, new FastTextCompareEngine(), browseControlParameters)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <c>FileCompareControl</c> class.
    /// </summary>
    /// <param name="serviceProvider">The serviceProvider for the control.</param>
    /// <param name="comparedArgs">The list of files or contents for compare.</param>
    /// <param name="engine">The <see cref="Devart.Shell.ITextCompareEngine"/> an instance that implements the underlying compare methods.</param>
    /// <param name="browseControlParameters">The parameters which determine which commands will be visible on the File Browse Control.</param>
    /// <remarks>The <c>ComparedList</c> should contain at least two <see cref="Devart.Shell.Compare.ComparedItem"/> classes.</remarks>
    public FileCompareControl(IocServiceProvider serviceProvider, ComparedArgs comparedArgs, ITextCompareEngine engine, Devart.Shell.Compare.BrowseControl.Parameters browseControlParameters)
      : base(serviceProvider, engine, false)
    {
      // Validate before anything else, because history registration, Initialize and the two helper
      // objects all read comparedArgs.
      if (comparedArgs == null)
      {
        throw new ArgumentNullException("comparedArgs");
      }
      this.comparedArgs = comparedArgs;
      this.browseControlParameters = browseControlParameters;

      // Slots 0..3 become unit indexes 1..4, so up to four compared items get a path-history
      // entry; indexes with no compared file are skipped.
      for (int i = 0; i < 4; i++)
      {
        UnitIndex unitIndex = (UnitIndex)(i + 1);
        ComparedFile comparedFile = comparedArgs.GetComparedFile(unitIndex);
        if (comparedFile != null)
        {
          this.RegisterFileHistory(unitIndex, comparedFile);
        }
      }

      // The memory service is optional in the container, so it is resolved only when registered;
      // the matching End call sits in the finally block so tracking is closed even if Initialize
      // throws.
      if (ServiceProvider.CanResolve(typeof(MemoryTrackService)))
      {
        ServiceProvider.Resolve<MemoryTrackService>().BeginTrackMemory();
      }

      try
      {
        Initialize();
      }
      finally
      {
        if (ServiceProvider.CanResolve(typeof(MemoryTrackService)))
        {
          ServiceProvider.Resolve<MemoryTrackService>().EndTrackMemory();
        }
      }

      // These are created after Initialize because the builder subscribes to ComparerManager and
      // builds a navigator from ServiceProvider, and the tracker snapshots write times of the
      // files as they are after initialization.
      this.navigationBuilder = new TreeNavigationBuilder(this);
      this.fileChangeTracker = new FileChangeTracker(this);
      // The checker is stored statically, so only the first control's checker is kept and the
      // view-mode handler is attached once for the whole process.
      EnsureTrialCheckerSubscribeSet(GetService<ITrialChecker>());
      // The handler is removed in Dispose(true); without that the global options object would keep
      // this control alive.
      GlobalServices.OptionsStorage.GetOptions<FileCompareOptions>().OptionChanged += this.OnGlobalOptionsChanged;
    }

    #region Trial

    /// <summary>
    /// Shared by every instance; set once by EnsureTrialCheckerSubscribeSet and read by the static
    /// view-mode handler.
    /// </summary>
    static ITrialChecker trialChecker;

    /// <summary>
    /// A static methods and constructor which subscribes in application area
    /// </summary>
    private static void EnsureTrialCheckerSubscribeSet(ITrialChecker checker)
    {
      // Once a checker is set, later calls return early, which keeps ViewModeChanger from
      // receiving duplicate handlers.
      if (trialChecker != null)
      {
        return;
      }
      trialChecker = checker;
      ViewModeAction.ViewModeChanger += new EventHandler<System.ComponentModel.CancelEventArgs>(OnViewModeChanging);
    }

    private static void OnViewModeChanging(object sender, System.ComponentModel.CancelEventArgs e)
    {
      // A failed trial check cancels the view-mode change for every control, because the handler
      // is static.
      if (!trialChecker.CheckTrial(true))
      {
        e.Cancel = true;
      }
    }

    #endregion

    #region Events

    /// <summary>
    /// Occurs when a <see cref="DocumentName"/> property changed.
    /// </summary>
    public event EventHandler DocumentNameChanged;

    #endregion

    #region Private methods

    #region Event Handlers

    private void OnGlobalOptionsChanged(object sender, CompareOptionsChangeEventArgs e)
    {
      // Only two options are copied at once; the full Assign is deferred to
      // CheckGlobalOptionsChanges, and this flag is cleared again by SynchronizeEngineOptions.
      needUpdateOptions = true;
      FileCompareOptions fileCompareOptions = GlobalServices.OptionsStorage.GetOptions<FileCompareOptions>();
      this.Options.UseOutlining = fileCompareOptions.UseOutlining;
      ((FileCompareOptions)this.Options).PreventShowResultChoiceDialog = fileCompareOptions.PreventShowResultChoiceDialog;
    }

    #endregion

    #endregion

    #region Services

    /// <summary>
    /// Provides the service that determines the language of the compared content.
    /// </summary>
    public ILanguageObtainService LanguageObtainService
    {
      // Resolved on each access rather than cached, so it returns whatever the container holds at
      // that moment.
      get { return ServiceProvider.Resolve<ILanguageObtainService>(); }
    }

    /// <summary>
    /// Provides QWParser data for the language of the content if it avialable.
    /// </summary>
    public QWParserProvider QWParserProvider
    {
      get { return ServiceProvider.Resolve<QWParserProvider>(); }
    }

    #endregion

    #region Internal methods

    /// <summary>
    /// Determines whether the current collection of comparable items contains a content item.
    /// </summary>
    /// <returns>
    /// <b>true</b> if the current collection contains a content item; otherwise, <b>false</b>.
    /// </returns>
    internal bool HasNonFileItem()
    {
      // Scans every compared item and returns on the first Content-typed one; an empty list yields
      // false.
      foreach (ComparedFile file in this.comparedArgs.ToArray())
      {
        if (file.Type == ComparedItemType.Content)
        {
          return true;
        }
      }
      return false;
    }

    internal BrowseControl.Parameters GetBrowseParameters()
    {
      return browseControlParameters;
    }

    private TreeNavigationBuilder GetNavigationBuilder()
    {
      return navigationBuilder;
    }

    /// <summary>
    /// Unit index 1 writes to history slot 0, index 2 to slot 1, and so on. Empty entries, temp
    /// files and paths that do not exist on disk are not recorded.
    /// </summary>
    internal void RegisterFileHistory(UnitIndex unitIndex, ComparedFile comparedFile)
    {
      try
      {
        if (comparedFile != ComparedFile.Empty && !comparedFile.IsTempFile && File.Exists(comparedFile.File))
        {
          PathHistoryStore.GetFiles((int)unitIndex - 1).AddHistory(comparedFile.File);
        }
      }
      catch (Exception ex)
      {
        // History is a convenience, so any failure is reported through OnOperationFailed instead
        // of aborting construction or the caller.
        OnOperationFailed(ex);
      }
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Determines whether the specified file is opened in the CodeCompare.
    /// </summary>
    /// <param name="filePath">File path.</param>
    /// <returns>
    /// <b>true</b> if specified file is opened; otherwise, <b>false</b>.
    /// </returns>
    public bool IsFileAlreadyOpened(string filePath)
    {
      // Every unit is cast to FileCompareUnit and compared with PathHelper.PathsAreEqual; the
      // first match ends the scan.
      foreach (CompareUnit unit in this.UnitsContainer)
      {
        if (PathHelper.PathsAreEqual((unit as FileCompareUnit).ComparedFile.File, filePath))
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Raises the <see cref="DocumentNameChanged"/> event.
    /// </summary>
    public void RaiseDocumentNameChanging()
    {
      // The null check skips raising when nobody is subscribed.
      if (DocumentNameChanged != null)
      {
        DocumentNameChanged(this, EventArgs.Empty);
      }
    }

    /// <summary>
    /// Checks the global options changes.
    /// </summary>
    public void CheckGlobalOptionsChanges()
    {
      // Nothing happens unless OnGlobalOptionsChanged has set the flag since the last engine
      // option sync.
      if (this.needUpdateOptions)
      {
        Options.Assign(GlobalServices.OptionsStorage.GetOptions<FileCompareOptions>());
      }
    }

    /// <summary>
    /// Activates the specified browse control.
    /// </summary>
    /// <param name="unitIndex">The unit index.</param>
    public void ActivateBrowseControl(UnitIndex unitIndex)
    {
      // Units that are not FileCompareUnit, or an empty slot, are ignored.
      FileCompareUnit unit = UnitsContainer[unitIndex] as FileCompareUnit;
      if (unit != null)
      {
        unit.ActivateBrowse();
      }
    }

    #endregion

    #region Protected properties

    /// <summary>
    /// Gets the initialize layout info.
    /// </summary>
    /// <value>The initialize layout info.</value>
    protected override LayoutInfo InitializeLayoutInfo
    {
      get
      {
        // With three or more items the layout depends on ComparisonLayout: BaseLeftTargetRight
        // shows units 1 and 2, SourceBaseTarget shows units 1 and 3, and any other layout shows
        // all three only if the trial check passes. Every remaining case falls through to the base
        // layout.
        if (this.comparedArgs.ToArray().Length > 2)
        {
          if (this.comparedArgs.ComparisonLayout == ComparisonLayout.BaseLeftTargetRight)
            return new LayoutInfo(UnitIndex.FirstIndex, UnitIndex.SecondIndex, UnitIndex.None, UnitIndex.None);
          else if (this.comparedArgs.ComparisonLayout == ComparisonLayout.SourceBaseTarget)
            return new LayoutInfo(UnitIndex.FirstIndex, UnitIndex.None, UnitIndex.ThirdIndex, UnitIndex.None);
          else if (this.GetService<ITrialChecker>().CheckTrial(false))
            return new LayoutInfo(UnitIndex.FirstIndex, UnitIndex.SecondIndex, UnitIndex.ThirdIndex, UnitIndex.None);
        }
        return base.InitializeLayoutInfo;
      }
    }

    #endregion

    #region Protected Methods

    /// <summary>
    /// Initializes the services.
    /// </summary>
    protected override void InitializeServices()
    {
      // The base services are registered first; then the control itself is added so that units and
      // parsers can resolve the FileCompareControl.
      base.InitializeServices();

      ServiceProvider.Add(typeof(FileCompareControl), this);
      // QWParserProvider is registered as a type, which the QWParserProvider property later
      // resolves through the container.
      ServiceProvider.Add(typeof(QWParserProvider), typeof(QWParserProvider));
    }

    /// <summary>
    /// Registers the actions.
    /// </summary>
    protected override void RegisterActions()
    {
      // File-specific actions are registered before the base actions, so the base set is added
      // last.
      this.ActionService.RegisterAction<BrowseAction>();
      this.ActionService.RegisterAction<StartRefreshAction>();

      this.ActionService.RegisterAction<ActivateFirstAction>();
      this.ActionService.RegisterAction<ActivateSecondAction>();
      this.ActionService.RegisterAction<ActivateThirdAction>();

      this.ActionService.RegisterAction<ActivateFirstPathAction>();
      this.ActionService.RegisterAction<ActivateSecondPathAction>();
      this.ActionService.RegisterAction<ActivateThirdPathAction>();

      this.ActionService.RegisterAction<StructureComparisonAction>();
      this.ActionService.RegisterAction<UseBaseFileAction>();

      this.ActionService.RegisterAction<HorizontalLayoutAction>();

      this.ActionService.RegisterAction<IgnoreWhitespacesAction>();
      this.ActionService.RegisterAction<IgnoreCommentsAction>();
      this.ActionService.RegisterAction<IgnoreLineBreaksAction>();
      this.ActionService.RegisterAction<IgnoreCaseAction>();
      this.ActionService.RegisterAction<SimilarLinesDetectionAction>();

      this.ActionService.RegisterAction<OpenFirstFileAction>();
      this.ActionService.RegisterAction<OpenSecondFileAction>();
      this.ActionService.RegisterAction<OpenThirdFileAction>();

      this.ActionService.RegisterAction<FileComparisonByWordAction>();
      this.ActionService.RegisterAction<FileComparisonByLineAction>();

      this.ActionService.RegisterAction<ToggleUnchangedRegionsAction>();

      base.RegisterActions();
    }

    /// <summary>
    /// Creates the unit instance.
    /// </summary>
    /// <param name="unitIndex">Index of the unit.</param>
    /// <param name="hostPanel">The host panel.</param>
    /// <returns>Compare unit.</returns>
    protected override CompareUnit CreateUnitInstance(UnitIndex unitIndex, HostPanel hostPanel)
    {
      // A unit index with no compared item still gets a unit, backed by an empty ComparedFile.
      ComparedFile comparedFile = this.comparedArgs.GetComparedFile(unitIndex);
      if (comparedFile == null)
      {
        string languageExt = string.Empty;
        // The empty unit takes the language extension of the first non-stub unit that has one. For
        // example, if the first pane holds a file with extension "cs", the blank pane also gets
        // "cs"; if no unit has an extension, it stays empty.
        foreach (CompareUnit unit in UnitsContainer)
        {
          if (!(unit.Editor is IStubTextEditor))
          {
              string unitLanguageExt = (unit as FileCompareUnit).ComparedFile.LanguageExt;
              if (!string.IsNullOrEmpty(unitLanguageExt))
              {
                  languageExt = unitLanguageExt;
                  break;
              }
          }
        }
        comparedFile = new ComparedFile();
        comparedFile.LanguageExt = languageExt;
      }
      return new FileCompareUnit(ServiceProvider, this, hostPanel, comparedFile, unitIndex);
    }

    /// <summary>
    /// Synchronizes the engine options.
    /// </summary>
    /// <param name="shouldRecompare">if set to <c>true</c> cause recompare.</param>
    protected override void SynchronizeEngineOptions(out bool shouldRecompare)
    {
      // The base sets shouldRecompare first; the checks below can only turn it on, never back off.
      base.SynchronizeEngineOptions(out shouldRecompare);

      // Clearing the flag marks the deferred global-options update as consumed.
      this.needUpdateOptions = false;

      CodeComparer rsComparer = ComparerManager.Comparer as CodeComparer;
      if (rsComparer != null)
      {
        // The threshold is the quality setting times 50. For example, quality 2 gives 100, and a
        // change from the comparer's current value forces a recompare.
        int threshold = Options.ComparisonQuality * 50;
        if (rsComparer.StructureCompareThreshold != threshold)
        {
          rsComparer.StructureCompareThreshold = threshold;
          shouldRecompare = true;
        }
      }

      bool enableStructureComparison = ((FileCompareOptions)Options).EnableStructureComparison;
      // The stored flag is compared with the option, so only a real toggle triggers a recompare.
      // Turning the option off also strips structure warnings from the editors.
      if (this.enableStructureComparison != enableStructureComparison)
      {
        this.enableStructureComparison = enableStructureComparison;
        if (!enableStructureComparison)
        {
          RemoveStructureWarningsFromUnits();
        }
        shouldRecompare = true;
      }

      ITextCompareEngineEx engineEx = this.Engine as ITextCompareEngineEx;
      // When the trial check fails, similar-line detection is switched off on the engine, and a
      // recompare is requested only if it was on.
      if (engineEx != null && (!GetService<ITrialChecker>().CheckTrial(false) && engineEx.FindSimilarLines))
      {
        engineEx.FindSimilarLines = false;
        shouldRecompare = true;
      }
    }

    /// <summary>
    /// Creates the compare worker.
    /// </summary>
    /// <returns>Text comparer.</returns>
    protected override TextComparer CreateTextComparer()
    {
      // CodeComparer supplies the structure parsing and StructureCompareResult used by
      // OnCompareCompleted and the navigation tree.
      return new CodeComparer(this);
    }

    /// <summary>
    /// Creates the options instance.
    /// </summary>
    /// <returns>Options.</returns>
    protected override TextCompareOptions CreateOptions()
    {
      // Passing true appears to request a separate options instance; the result is what Options
      // returns and what CheckGlobalOptionsChanges assigns into.
      return GlobalServices.OptionsStorage.GetOptions<FileCompareOptions>(true);
    }

    /// <summary>
    /// Called on compare completed.
    /// </summary>
    /// <param name="sourceUnit">The source unit.</param>
    /// <param name="targetUnit">The target unit.</param>
    /// <param name="compareCompletedResult">The compare completed result.</param>
    protected override void OnCompareCompleted(CompareUnit sourceUnit, CompareUnit targetUnit, CompareCompletedResult compareCompletedResult)
    {
      // Without both units there is nothing to mark, so the warnings are left unchanged.
      if (sourceUnit != null && targetUnit != null)
      {
        StructureCompareResult structureResult = compareCompletedResult as StructureCompareResult;
        // The warning is raised only when structure comparison is available and enabled, both
        // editors hold more than 10 characters, and the result is missing or maps fewer than two
        // elements. The default result from SetDefaultResults maps only the two roots, so it
        // counts as inapplicable.
        bool structureInapplicable = this.AvailableStructureComparison && this.EnableStructureComparison &&
          (structureResult == null || structureResult.GetElementMap().MappedElementCount < 2) &&
          (sourceUnit.Editor != null && sourceUnit.Editor.TextLength > 10) &&
          (targetUnit.Editor != null && targetUnit.Editor.TextLength > 10);
        UpdateStructureInapplicabilityOfUnit(sourceUnit, structureInapplicable);
        UpdateStructureInapplicabilityOfUnit(targetUnit, structureInapplicable);
      }
    }

    private void UpdateStructureInapplicabilityOfUnit(CompareUnit unit, bool structureInapplicable)
    {
      // Editors that do not provide warnings, or have no warning collection, are left alone.
      IWarningProvider provider = unit.Editor as IWarningProvider;
      if (provider != null)
      {
        WarningCollection warnings = provider.GetWarnings();
        if (warnings != null)
        {
          // A new warning instance is used as the key for Contains and Remove as well as for Add.
          InapplicableStructureWarning inapplicableWarning = new InapplicableStructureWarning();
          // A critical warning overrides the flag, so the inapplicable-structure warning is
          // removed rather than shown next to it.
          if (warnings.ContainsCritialWarning())
          {
            structureInapplicable = false;
          }
          if (structureInapplicable)
          {
            // The Contains check keeps repeated compares from stacking duplicate warnings.
            if (!warnings.Contains(inapplicableWarning))
            {
              warnings.Add(inapplicableWarning);
            }
          }
          else
          {
            warnings.Remove(inapplicableWarning);
          }
        }
      }
    }

    private void RemoveStructureWarningsFromUnits()
    {
      // Every StructureWarning subtype is removed from every unit's editor that exposes warnings.
      foreach (CompareUnit unit in UnitsContainer)
      {
        IWarningProvider warningProvider = unit.Editor as IWarningProvider;
        if (warningProvider != null)
        {
          WarningCollection warnings = warningProvider.GetWarnings();
          if (warnings != null)
          {
            warnings.RemoveAll<StructureWarning>();
          }
        }
      }
    }

    /// <summary>
    /// Releases the unmanaged resources used by the <c>CompareControl</c> and optionally releases the managed resources.
    /// </summary>
    /// <param name="disposing">
    /// <b>true</b> to release both managed and unmanaged resources; <b>false</b> to release only unmanaged resources.
    /// </param>
    protected override void Dispose(bool disposing)
    {
      // The flag makes repeated Dispose calls no-ops, so the tracker's dialog or file copies run
      // at most once.
      if (this.isDisposed)
      {
        return;
      }
      this.isDisposed = true;
      if (disposing)
      {
        // The global options outlive this control, so the handler is detached here when disposing
        // managed resources.
        GlobalServices.OptionsStorage.GetOptions<FileCompareOptions>().OptionChanged -= this.OnGlobalOptionsChanged;
      }
      // Base disposal runs before the navigation builder is disposed and before pending file
      // changes are applied.
      base.Dispose(disposing);
      if (GetNavigationBuilder() != null)
      {
        GetNavigationBuilder().Dispose();
      }
      if (this.fileChangeTracker != null)
      {
        // This runs whether or not disposing is true, and it may show the modal result-choice
        // dialog or copy files.
        this.fileChangeTracker.ApplyChanges();
      }
    }

    /// <summary>
    /// Layouts the changed.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    protected override void LayoutChanged(object sender, EventArgs e)
    {
      base.LayoutChanged(sender, e);
      // The document name is built from the visible unit order, so it is re-announced after every
      // layout change.
      RaiseDocumentNameChanging();
    }

    #endregion

    /// <summary>
    /// Gets the document name.
    /// </summary>
    /// <value>The document name.</value>
    public string DocumentName
    {
      get
      {
        List<string> names = new List<string>();
        // The walk starts at the first visible unit and follows GetNextUnit until a unit is not a
        // FileCompareUnit or there is none. A title wins over the file name, so "a.cs" and "b.cs"
        // give "a.cs - b.cs".
        FileCompareUnit unit = UnitsContainer[this.UnitsMapping.FirstVisibleUnitIndex] as FileCompareUnit;
        while (unit != null)
        {
          string name = string.Empty;
          if (string.IsNullOrEmpty(unit.ComparedFile.Title))
          {
            name = Path.GetFileName(unit.ComparedFile.File);
          }
          else
          {
            name = unit.ComparedFile.Title;
          }
          names.Add(name);
          unit = this.UnitsMapping.GetNextUnit(unit) as FileCompareUnit;
        }
        return string.Join(" - ", names.ToArray());
      }
    }

    /// <summary>
    /// Gets a value indicating whether this instance is VS.
    /// </summary>
    /// <value><c>true</c> if this instance is VS; otherwise, <c>false</c>.</value>
    public bool IsVs
    {
      get { return isVs; }
      set { isVs = value; }
    }

    /// <summary>
    /// Gets a value indicating whether this instance is VS editors.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is VS editors; otherwise, <c>false</c>.
    /// </value>
    public override bool IsVsEditors
    {
      get { return IsVs; }
    }

    /// <summary>
    /// Gets or sets a value indicating whether [enable structure comparison].
    /// </summary>
    /// <value>
    /// <c>true</c> if [enable structure comparison]; otherwise, <c>false</c>.
    /// </value>
    public bool EnableStructureComparison
    {
      get
      {
        // A failed trial check hides the stored setting and reports false.
        if (!GetService<ITrialChecker>().CheckTrial(false))
        {
          return false;
        }
        return this.enableStructureComparison;
      }
    }

    /// <summary>
    /// Gets a value indicating whether [available structure comparison].
    /// </summary>
    /// <value>
    /// <c>true</c> if [available structure comparison]; otherwise, <c>false</c>.
    /// </value>
    public bool AvailableStructureComparison
    {
      get
      {
        // The result is true only when every visible unit has a parser type other than None and
        // all types match. For example, two C# units pass, while C# with None, or C# with XML,
        // fails. With no visible units it stays true.
        bool result = true;
        CodeParserEnum parseType = CodeParserEnum.None;
        foreach (CompareUnit unit in this.UnitsContainer.VisibleUnits)
        {
          CodeParserEnum unitParseType = LanguageObtainService.GetLanguageParserType(unit as FileCompareUnit);
          if (parseType != CodeParserEnum.None &&
            parseType != unitParseType ||
            unitParseType == CodeParserEnum.None)
          {
            result = false;
            break;
          }
          parseType = unitParseType;
        }
        if (!result)
        {
          // This getter has a side effect: when structure comparison is unavailable, it strips
          // structure warnings from all units.
          RemoveStructureWarningsFromUnits();
        }
        return result;
      }
    }

    /// <summary>
    /// Gets the structure navigator.
    /// </summary>
    /// <value>The structure navigator.</value>
    public StructureNavigator StructureNavigator
    {
      get 
      {
        // The navigator is created in the builder's constructor, so this is never null once
        // construction completes.
        return GetNavigationBuilder().GetNavigator();
      }
    }

    #region Fields

    private readonly ComparedArgs comparedArgs;
    private readonly BrowseControl.Parameters browseControlParameters;
    private readonly FileChangeTracker fileChangeTracker;
    private readonly TreeNavigationBuilder navigationBuilder;
    private bool isVs;
    private bool isDisposed;
    private bool enableStructureComparison;
    private bool needUpdateOptions;

    #endregion

    #region Document Tracking

    /// <summary>
    /// Snapshots last-write times of significant items at construction and, on close, works out
    /// which ones changed and what to hand to OnCloseCompare.
    /// </summary>
    private sealed class FileChangeTracker
    {
      private readonly FileCompareControl owner;
      /// <summary>
      /// Keyed by file path, with the write time captured when tracking began.
      /// </summary>
      private readonly Dictionary<string, DateTime> documentsActualInfo;

      #region Constructors

      public FileChangeTracker(FileCompareControl owner)
      {
        this.owner = owner;
        this.documentsActualInfo = new Dictionary<string, DateTime>();
        this.InitializeDocumentsTracking();
      }

      #endregion
      public bool HasComparableFiles()
      {
        // Returns true as soon as any compared item counts as significant; returns false for an
        // empty list.
        foreach (ComparedFile file in this.GetComparedFiles().ToArray())
        {
          if (IsComparedFileSignificant(file))
          {
            return true;
          }
        }
        return false;
      }

      #region Aux Methods

      private ComparedArgs GetComparedFiles()
      {
        return this.owner.comparedArgs;
      }

      public void ApplyChanges()
      {
        // Stays null unless a changed file is chosen, and null is still passed to OnCloseCompare.
        ComparedFile chosenFile = null;

        if (this.HasComparableFiles())
        {
          List<ComparedFile> changedFiles = new List<ComparedFile>();
          foreach (ComparedFile file in this.GetComparedFiles().ToArray())
          {
            // Only significant items that still exist on disk are compared against the snapshot; a
            // different write time marks them changed.
            if (IsComparedFileSignificant(file) && File.Exists(file.File))
            {
              DateTime actualInfo = this.documentsActualInfo[file.File];
              DateTime info = this.GetFileInfo(file);
              if (actualInfo != info)
              {
                changedFiles.Add(file);
              }
            }
          }
          if (changedFiles.Count > 0)
          {
            // A single change with the "prevent dialog" option set is taken silently. Otherwise
            // the dialog lists every significant item and the changed ones.
            if (changedFiles.Count == 1 && ((FileCompareOptions)this.owner.Options).PreventShowResultChoiceDialog)
            {
              chosenFile = changedFiles[0];
            }
            else
            {
              ResultChoiceForm resultChoice = new ResultChoiceForm(this.GetOpenendFiles(), changedFiles);
              using (resultChoice)
              {
                FileCompareOptions fileCompareOptions = GlobalServices.OptionsStorage.GetOptions<FileCompareOptions>();
                resultChoice.PreventShowResultChoiceDilog = fileCompareOptions.PreventShowResultChoiceDialog;
                // The choice and the updated "prevent dialog" setting are kept only when the user
                // confirms with OK; any other result leaves chosenFile null.
                if (resultChoice.ShowDialog() == DialogResult.OK)
                {
                  chosenFile = resultChoice.ChoosedComparedFile;
                  fileCompareOptions.PreventShowResultChoiceDialog = resultChoice.PreventShowResultChoiceDilog;
                }
              }
            }
          }
        }
        else
        {
          // With no significant items, each item that has an OriginalFilePath and whose current
          // write time differs from OriginalFileDate is copied back over that original,
          // overwriting it.
          foreach (ComparedFile file in this.GetComparedFiles().ToArray())
          {
            if (!string.IsNullOrEmpty(file.OriginalFilePath) && file.OriginalFileDate != this.GetFileInfo(file))
            {
              File.Copy(file.File, file.OriginalFilePath, true);
            }
          }
        }

        // Always runs last, after the dialog or the copy-back, so the compared set is closed
        // exactly once per ApplyChanges call.
        this.GetComparedFiles().OnCloseCompare(chosenFile);
      }

      private List<ComparedFile> GetOpenendFiles()
      {
        List<ComparedFile> list = new List<ComparedFile>();
        foreach (ComparedFile file in this.GetComparedFiles().ToArray())
        {
          if (IsComparedFileSignificant(file))
          {
            list.Add(file);
          }
        }
        return list;
      }

      /// <summary>
      /// Write times are keyed by file name, so two items of one type (two revisions in temporary
      /// files) are both tracked.
      /// </summary>
      private void InitializeDocumentsTracking()
      {
        if (this.HasComparableFiles())
        {
          foreach (ComparedFile file in this.GetComparedFiles().ToArray())
          {
            if (IsComparedFileSignificant(file))
            {
              // Add throws on a duplicate key, so two significant items with the same path would
              // fail here.
              this.documentsActualInfo.Add(file.File, this.GetFileInfo(file));
            }
          }
        }
      }

      private bool IsComparedFileSignificant(ComparedFile file)
      {
        // Plain File and Undefined items are excluded; every other type, such as Content, is
        // tracked.
        return file.Type != ComparedItemType.File && file.Type != ComparedItemType.Undefined;
      }

      private DateTime GetFileInfo(ComparedFile file)
      {
        return Devart.Shell.Utils.FileUtils.GetFileLastWriteTime(file.File);
      }

      #endregion
    }

    #endregion

    /// <summary>
    /// Carries the code trees of both sides and their element map alongside the usual block
    /// results, so later stages can inspect the structure match.
    /// </summary>
    internal sealed class StructureCompareResult : CompareCompletedResult
    {
      private readonly CodeElement sourceCodeElement;
      private readonly CodeElement targetCodeElement;
      private readonly CodeElementMap codeElementMap;

      public StructureCompareResult(IComparedBlocks newSourceResults, IComparedBlocks newTargetResults, IComparedBlocks newSourceScopeLinks, IComparedBlocks newTargetScopeLinks, CodeElement sourceCodeElement, CodeElement targetCodeElement, CodeElementMap codeElementMap)
        : base(newSourceResults, newTargetResults, newSourceScopeLinks, newTargetScopeLinks)
      {
        this.sourceCodeElement = sourceCodeElement;
        this.targetCodeElement = targetCodeElement;
        this.codeElementMap = codeElementMap;
      }

      public CodeElement GetSourceRoot()
      {
        return sourceCodeElement;
      }

      public CodeElement GetTargetRoot()
      {
        return targetCodeElement;
      }

      public CodeElementMap GetElementMap()
      {
        return codeElementMap;
      }
    }

    /// <summary>
    /// Builds the structure navigation tree on a background thread whenever a compare completes or
    /// the difference-explorer options change, and handles navigation clicks from that tree.
    /// </summary>
    private sealed class TreeNavigationBuilder : IDisposable
    {
      private readonly FileCompareControl owner;
      private StructureNavigator structureNavigator;
      private Thread thread;

      public TreeNavigationBuilder(FileCompareControl owner)
      {
        this.owner = owner;
        this.structureNavigator = new StructureNavigator(owner.ServiceProvider);
        // This subscription is made once for the builder's lifetime, and each completed compare
        // triggers a rebuild.
        owner.ComparerManager.CompareCompleted += delegate(object sender, CompareCompletedEventArgs e)
        {
          RebuildTree();
        };
        StructureNavigationControl.RaiseNodeAction += new SNTreeListView.RaiseNodeActionHandler(OnRaiseNodeAction);
        DifferenceExplorerOptionsService.OptionsChanged += DifferenceExplorerOptionsServicePropertyChanged;
      }

      public StructureNavigator GetNavigator()
      {
        return structureNavigator;
      }

      private StructureNavigationControl StructureNavigationControl
      {
        get { return GetNavigator().Control as StructureNavigationControl; }
      }

      public void RebuildTree()
      {
        // While HasComparisons is true the rebuild is skipped, so the tree is built only once that
        // flag clears.
        if (owner.ComparerManager.HasComparisons)
        {
          return;
        }
        // The middle unit is the shared side: the first result pairs the first unit with it, and
        // the optional second result pairs the last unit with it. In a two-pane view lastUnit is
        // whatever GetNextUnit returns, and secondResult is null.
        CompareUnit firstUnit = owner.UnitsContainer[owner.UnitsMapping.FirstVisibleUnitIndex];
        CompareUnit middleUnit = owner.UnitsMapping.GetNextUnit(firstUnit);
        CompareUnit lastUnit = owner.UnitsMapping.GetNextUnit(middleUnit);
        StructureCompareResult firstResult = owner.ComparerManager.GetCurrentCompareCompletedResult(firstUnit, middleUnit) as StructureCompareResult;
        if (firstResult == null)
        {
          return;
        }
        StructureCompareResult secondResult = owner.ComparerManager.GetCurrentCompareCompletedResult(lastUnit, middleUnit) as StructureCompareResult;

        // Each ElementPair puts the target root first, so the tree is shaped by the middle unit's
        // elements.
        GenerateTreeView(
          new ElementPair(firstResult.GetTargetRoot(), firstResult.GetSourceRoot(), firstResult.GetElementMap()), 
          secondResult != null ? new ElementPair(secondResult.GetTargetRoot(), secondResult.GetSourceRoot(), secondResult.GetElementMap()) : null);
      }

      private void GenerateTreeView(ElementPair targetSet, ElementPair sourceSet)
      {
        // The delegate builds the whole item tree off the UI thread, optionally sorts it, and then
        // marshals the result back through OnThreadEnd.
        ThreadStart del = delegate
        {
          NavigateItem root = CreateNavigateItem(targetSet, sourceSet);
          bool hasMoved = false;
          bool hasIdentical = false;
          PopulateWithChildren(root, targetSet, sourceSet, ref hasMoved, ref hasIdentical);
          if (DifferenceExplorerOptionsService.SortByTypeAndAlphabetical)
          {
            SortTreeItems(root);
          }
          OnThreadEnd(root, hasIdentical);
        };

        // A build still running from an earlier compare is aborted, so only the newest result
        // reaches the control.
        if (thread != null)
        {
          thread.Abort();
          thread = null;
        }

        // Building needs both roots and a map in the first pair, and in the second pair when there
        // is one; otherwise the tree is cleared immediately on the calling thread.
        if (targetSet != null && targetSet.IsComplete() && (sourceSet == null || sourceSet.IsComplete()))
        {
          this.thread = new Thread(del);
          // The thread is STA, background and lowest priority, so it does not keep the process
          // alive or compete with the UI.
          thread.SetApartmentState(ApartmentState.STA);
          thread.IsBackground = true;
          thread.Priority = ThreadPriority.Lowest;
          thread.Name = "StructureNavigation";
          thread.Start();
        }
        else
        {
          ThreadCallback(null, false); //Clearing.
        }
      }

      private void OnThreadEnd(NavigateItem item, bool hasIdentical)
      {
        // UpdateTree touches the control, so the callback is posted through SafeInvoker onto the
        // owner's thread.
        SafeInvoker.Invoke(owner, new MethodInvoker(delegate() { ThreadCallback(item, hasIdentical); }));
      }

      private void ThreadCallback(NavigateItem item, bool hasIdentical)
      {
        StructureNavigationControl.UpdateTree(item, hasIdentical);
        // Clearing the field after the update means the next GenerateTreeView has nothing to
        // abort.
        thread = null;
      }

      private void PopulateWithChildren(NavigateItem item, ElementPair treeSet, ElementPair treeSet2, ref bool hasMoved, ref bool hasItentical)
      {
        // Matched children are removed from both working lists and i is decremented, so the same
        // index is read again. Children that neither pair matched stay in the list and are
        // reported as added after the loop.
        for (int i = 0; i < treeSet.GetFirstChildren().Count; i++)
        {
          ElementPair childSet = treeSet.GetMatchedPair(i);
          // The second pair is looked up at the same index, and only while its own first-children
          // list is non-empty.
          ElementPair childSet2 = treeSet2 != null && treeSet2.GetFirstChildren().Count > 0 ? treeSet2.GetMatchedPair(i) : null;
          if (childSet.GetSecondElement() != null || (childSet2 != null && childSet2.GetSecondElement() != null))
          {
            // Imports are skipped but still removed from the lists below, so they never show up as
            // added or deleted.
            if (!IsImport(childSet.GetFirstElement()))
            {
              NavigateItem navigateItem = CreateNavigateItem(childSet, childSet2);
              navigateItem.OrderNumber = GetOrderIndex(childSet.GetFirstElement());
              bool hasMoved2 = false;
              PopulateWithChildren(navigateItem, childSet, childSet2, ref hasMoved2, ref hasItentical);
              // An identical node becomes Changed when any direct child differs.
              if (navigateItem.State == ComparisonState.Identical)
              {
                navigateItem.State = GetDiffState(navigateItem);
              }
              // Moves bubble up through hasMoved2, so a parent with a moved descendant is kept
              // even when identical members are hidden.
              if (navigateItem.IsMoved || hasMoved2)
              {
                hasMoved = true;
              }

              // With HideIdenticalMembers on, a node is dropped only if it is identical, not moved
              // and has no moved descendants; hasItentical then records that something was hidden,
              // and UpdateTree receives that flag.
              if (DifferenceExplorerOptionsService.HideIdenticalMembers)
              {
                if (navigateItem.State != ComparisonState.Identical || hasMoved2 || navigateItem.IsMoved)
                {
                  item.Children.Add(navigateItem);
                }
                else
                {
                  hasItentical = true;
                }
              }
              else
              {
                item.Children.Add(navigateItem);
              }
            }
            // The lists are the pairs' private copies, so removal never changes the CodeElement
            // trees themselves.
            treeSet.GetFirstChildren().Remove(childSet.GetFirstElement());
            treeSet.GetSecondChildren().Remove(childSet.GetSecondElement());
            if (treeSet2 != null && childSet2 != null)
            {
              treeSet2.GetFirstChildren().Remove(childSet2.GetFirstElement());
              treeSet2.GetSecondChildren().Remove(childSet2.GetSecondElement());
            }
            i--;
          }
        }
        // What remains in the first list exists only in the middle unit and is shown as Added. It
        // is merged when a three-way second pair exists.
        foreach (CodeElement addedElement in treeSet.GetFirstChildren())
        {
          AppendNavigateItem(item, addedElement, ComparisonState.Added, treeSet2 != null, UnitIndex.SecondIndex, treeSet.GetFirstElement().Children);
        }
        // Unmatched children from the first unit's tree are shown as Deleted and navigate to the
        // first unit; those from the third unit navigate to the third.
        foreach (CodeElement deletedElement in treeSet.GetSecondChildren())
        {
          AppendNavigateItem(item, deletedElement, ComparisonState.Deleted, false, UnitIndex.FirstIndex, treeSet.GetSecondElement().Children);
        }
        if (treeSet2 != null)
        {
          foreach (CodeElement child in treeSet2.GetSecondChildren())
          {
            AppendNavigateItem(item, child, ComparisonState.Deleted, false, UnitIndex.ThirdIndex, treeSet2.GetSecondElement().Children);
          }
        }
      }

      private NavigateItem CreateNavigateItem(ElementPair treeSet, ElementPair treeSet2)
      {
        NavigateItem item = CreateNavigateItemCore(treeSet.GetFirstElement());
        // Paired nodes navigate to the middle unit, which is the first element of every pair.
        item.OrdinalUnitIndex = UnitIndex.SecondIndex;
        if (treeSet2 != null)
        {
          // Merging states: if one side is Identical the other side's state wins. Otherwise the
          // item is merged, and it keeps the shared state when both agree or becomes Changed. For
          // example, Added with Identical gives Added, while Added with Deleted gives a merged
          // Changed.
          ComparisonState targetResult = treeSet.GetFirstElement().ComparisonState;
          ComparisonState secondResult = treeSet2.GetFirstElement().ComparisonState;
          ComparisonState itemState = ComparisonState.None;
          bool isMerged = false;
          if (targetResult == ComparisonState.Identical)
          {
            itemState = secondResult;
          }
          else if (secondResult == ComparisonState.Identical)
          {
            itemState = targetResult;
          }
          else
          {
            isMerged = true;
            itemState = targetResult == secondResult ? targetResult : ComparisonState.Changed;
          }
          item.State = itemState;
          item.IsMerged = isMerged;
        }
        // The suffix is appended when the mapped elements carry different names in either pair.
        if (treeSet.HasDifferentNames() || (treeSet2 != null && treeSet2.HasDifferentNames()))
        {
          item.Text += " (Names differ)";
        }
        return item;
      }

      private NavigateItem CreateNavigateItemCore(CodeElement codeElement)
      {
        if (codeElement == null)
        {
          throw new ArgumentNullException("codeElement");
        }
        NavigateItem navigateItem = new NavigateItem();
        navigateItem.SetCodeElement(codeElement);
        navigateItem.IconIndex = ElementIcons.GetIconIndex(codeElement);
        navigateItem.IsMoved = codeElement.IsMoved;
        navigateItem.Text = codeElement.Description.DisplayName;
        navigateItem.StartLine = codeElement.Scope.StartLine;
        // Items start with the largest order number and no unit index; callers that need to
        // navigate or order them override both values.
        navigateItem.OrderNumber = GetOrderIndex(null);
        navigateItem.State = codeElement.ComparisonState;
        navigateItem.OrdinalUnitIndex = UnitIndex.None;
        return navigateItem;
      }

      private bool IsImport(CodeElement element)
      {
        return element.Description.Type == ElementType.Import;
      }

      private void AppendNavigateItem(NavigateItem parentItem, CodeElement codeElement, ComparisonState state, bool isMerged, UnitIndex unitIndex, IList<CodeElement> neighbours)
      {
        // An import is dropped together with its whole subtree.
        if (IsImport(codeElement))
        {
          return;
        }
        NavigateItem newItem = CreateNavigateItemCore(codeElement);
        newItem.OrdinalUnitIndex = unitIndex;
        newItem.OrderNumber = GetOrderIndex(codeElement);
        newItem.State = state;
        newItem.IsMerged = isMerged;
        // Every descendant inherits the parent's state, merge flag and unit index, since an added
        // or deleted element brings its contents with it.
        foreach (CodeElement child in codeElement.Children)
        {
          AppendNavigateItem(newItem, child, state, isMerged, unitIndex, codeElement.Children);
        }
        parentItem.Children.Add(newItem);
      }

      private ComparisonState GetDiffState(NavigateItem item)
      {
        foreach (NavigateItem chilItem in item.Children)
        {
          if (chilItem.State != ComparisonState.Identical)
          {
            return ComparisonState.Changed;
          }
        }
        return item.State;
      }

      private void SortTreeItems(NavigateItem item)
      {
        // Sorting is applied at every level, depth first, using NavigateItemComparer.
        item.Children.Sort(new NavigateItemComparer());
        foreach (NavigateItem child in item.Children)
        {
          SortTreeItems(child);
        }
      }

      private int GetOrderIndex(CodeElement element)
      {
        if (element == null)
        {
          // Elements without a position get int.MaxValue.
          return int.MaxValue;
        }
        return element.Index;
      }

      private void OnRaiseNodeAction(NavigateItem item)
      {
        //Navigate code
        if (item.OrdinalUnitIndex == UnitIndex.None)
        {
          // Items that still have UnitIndex.None have no unit to navigate to.
          throw new InvalidOperationException("Cannot navigate to this item.");
        }
        CompareUnit unit = owner.UnitsMapping.GetUnitByOrdinaryIndex(item.OrdinalUnitIndex);
        // A negative start line means no location, so the click is ignored.
        if (item.StartLine >= 0)
        {
          owner.GoTo(unit, item.StartLine, true);
        }
      }

      private void DifferenceExplorerOptionsServicePropertyChanged(object sender, EventArgs e)
      {
        RebuildTree();
      }

      #region IDisposable Members

      public void Dispose()
      {
        // The handlers attached in the constructor are removed, and a running build is aborted so
        // it cannot post into a disposed control.
        DifferenceExplorerOptionsService.OptionsChanged -= DifferenceExplorerOptionsServicePropertyChanged;
        if (thread != null)
        {
          thread.Abort();
          thread = null;
        }

        if (StructureNavigationControl != null)
        {
          StructureNavigationControl.RaiseNodeAction -= this.OnRaiseNodeAction;
          StructureNavigationControl.Dispose();
        }
      }

      #endregion

      /// <summary>
      /// Pairs an element from the middle (target) tree with its mapped element from the other
      /// tree, sharing one element map for looking up children.
      /// </summary>
      internal sealed class ElementPair
      {
        private CodeElement element; //target
        private CodeElement element2; //source
        private CodeElementMap codeElementMap;
        /// <summary>
        /// Lazily filled copies of each side's children; PopulateWithChildren removes matched
        /// entries from them as it goes.
        /// </summary>
        private List<CodeElement> children;
        private List<CodeElement> childSetList;

        public ElementPair(CodeElement element, CodeElement element2, CodeElementMap codeElementMap)
        {
          this.element = element;
          this.element2 = element2;
          this.codeElementMap = codeElementMap;
        }

        public CodeElement GetFirstElement()
        {
          return element;
        }

        public CodeElement GetSecondElement()
        {
          return element2;
        }

        public CodeElementMap GetElementMap()
        {
          return codeElementMap;
        }

        public List<CodeElement> GetFirstChildren()
        {
          if (children == null)
          {
            if (GetFirstElement() != null)
            {
              // A copy is made so that removals during tree building leave CodeElement.Children
              // intact; a null element gives an empty list.
              children = new List<CodeElement>(GetFirstElement().Children);
            }
            else
            {
              children = new List<CodeElement>();
            }
          }
          return children;
        }

        public List<CodeElement> GetSecondChildren()
        {
          if (childSetList == null)
          {
            if (GetSecondElement() != null)
            {
              childSetList = new List<CodeElement>(GetSecondElement().Children);
            }
            else
            {
              childSetList = new List<CodeElement>();
            }
          }
          return childSetList;
        }

        public bool HasDifferentNames()
        {
          // Returns false when either side is missing, so only real pairs with differing names are
          // flagged.
          return GetFirstElement() != null && GetSecondElement() != null && GetFirstElement().Description.Name != GetSecondElement().Description.Name;
        }

        public ElementPair GetMatchedPair(int index)
        {
          if (index < 0 || index >= GetFirstChildren().Count)
          {
            throw new ArgumentOutOfRangeException();
          }
          // The child's partner comes from the element map and may be null, which the caller
          // treats as unmatched.
          return new ElementPair(GetFirstChildren()[index], GetElementMap().GetMappedElement(GetFirstChildren()[index], false), GetElementMap());
        }

        public bool IsComplete()
        {
          // Both elements and the map must be present before a background build starts.
          return GetFirstElement() != null && GetSecondElement() != null && GetElementMap() != null;
        }
      }
    }

    /// <summary>
    /// Adds code-structure parsing and linking to the text comparison, and keeps the last trees and
    /// element map for CreateCompareCompletedResult.
    /// </summary>
    protected class CodeComparer : TextComparer
    {
      #region Constructors

      public CodeComparer(FileCompareControl compareControl)
        : base(compareControl)
      {
        this.compareControl = compareControl;
      }

      #endregion
      #region Properties

      /// <summary>
      /// Set by SynchronizeEngineOptions to ComparisonQuality times 50 and passed to
      /// ElementLinker.Link.
      /// </summary>
      public int StructureCompareThreshold
      {
        get { return this.structureCompareThreshold; }
        set { this.structureCompareThreshold = value; }
      }

      #endregion
      #region Fields
      private readonly FileCompareControl compareControl;
      private StructureParserProvider rsParserProvider;
      private ILexicalParser sourceLexicalParser;
      private ILexicalParser targetLexicalParser;
      private IStructureParser sourceStructureParser;
      private IStructureParser targetStructureParser;
      private CodeElement sourceCodeElement;
      private CodeElement targetCodeElement;
      private CodeElementMap codeElementMap;
      private int structureCompareThreshold;
      #endregion

      private StructureParserProvider GetParserProvider()
      {
        // Created on first use and reused for later compares.
        if (rsParserProvider == null)
        {
          rsParserProvider = new StructureParserProvider(compareControl);
        }
        return rsParserProvider;
      }

      protected override void SetDefaultResults(int sourceLineCount, int targetLineCount)
      {
        base.SetDefaultResults(sourceLineCount, targetLineCount);
        // The fallback gives each side a single root spanning all its lines and maps the two roots
        // to each other. This yields an element map with one entry, which OnCompareCompleted
        // treats as structure not applicable.
        BlockScope sourceLinks = new BlockScope(0, sourceLineCount);
        BlockScope targetLinks = new BlockScope(0, targetLineCount);
        this.sourceCodeElement = new CodeElement(null, new RootDescription(string.Empty), sourceLinks);
        this.targetCodeElement = new CodeElement(null, new RootDescription(string.Empty), targetLinks);
        Dictionary<CodeElement, CodeElement> map = new Dictionary<CodeElement, CodeElement>();
        map.Add(this.sourceCodeElement, this.targetCodeElement);
        this.codeElementMap = new CodeElementMap(map);
        this.sourceCodeElement.GetStructureResults().Add(new StructureResult(sourceLinks, targetLinks));
        this.targetCodeElement.GetStructureResults().Add(new StructureResult(targetLinks, sourceLinks));
      }

      #region Overridden methods
      protected override CompareCompletedResult CreateCompareCompletedResult(IComparedBlocks sourceResults, IComparedBlocks targetResults, IComparedBlocks sourceMoveResults, IComparedBlocks targetMoveResults)
      {
        // The trees and map captured here are whichever ones the last CompareWorker or
        // SetDefaultResults stored.
        return new StructureCompareResult(sourceResults, targetResults, sourceMoveResults, targetMoveResults, sourceCodeElement, targetCodeElement, codeElementMap);
      }

      protected override void OnPrepareCompare(CompareUnit sourceUnit, CompareUnit targetUnit)
      {
        base.OnPrepareCompare(sourceUnit, targetUnit);
        FileCompareUnit fileSourceUnit = sourceUnit as FileCompareUnit;
        FileCompareUnit fileTargetUnit = targetUnit as FileCompareUnit;

        CodeParserEnum sourceParserType = compareControl.LanguageObtainService.GetLanguageParserType(fileSourceUnit);
        CodeParserEnum targetParserType = compareControl.LanguageObtainService.GetLanguageParserType(fileTargetUnit);

        // Language-aware lexical parsing is used only when both sides share one parser type; mixed
        // languages fall back to plain text parsers on both sides.
        if (sourceParserType == targetParserType)
        {
          this.sourceLexicalParser = new CodeCompareLexicalParser(compareControl, fileSourceUnit);
          this.targetLexicalParser = new CodeCompareLexicalParser(compareControl, fileTargetUnit);
        }
        else
        {
          this.sourceLexicalParser = new TextLexicalParser();
          this.targetLexicalParser = new TextLexicalParser();
        }

        // Structure parsers are built from the base's current sourceText and targetText;
        // CompareWorker needs them, and OnReleaseCompare clears them.
        this.sourceStructureParser = GetParserProvider().GetParser(this.sourceText, fileSourceUnit);
        this.targetStructureParser = GetParserProvider().GetParser(this.targetText, fileTargetUnit);
      }
      protected override void OnReleaseCompare()
      {
        base.OnReleaseCompare();
        this.sourceStructureParser = null;
        this.targetStructureParser = null;
      }
      protected override void CompareWorker(string sourceText, string targetText, out IComparedBlocks newSourceResults, out IComparedBlocks newTargetResults, out IComparedBlocks newSourceScopeLinks, out IComparedBlocks newTargetScopeLinks)
      {
        ITextCompareEngineEx engine = compareControl.Engine as ITextCompareEngineEx;
        // Engines without the extended interface use the base comparison, and the stored trees and
        // map are left unchanged.
        if (engine == null)
        {
          base.CompareWorker(sourceText, targetText, out newSourceResults, out newTargetResults, out newSourceScopeLinks, out newTargetScopeLinks);
          return;
        }

        string[] sourceItems = StringSplitHelper.GetLines(sourceText);
        string[] targetItems = StringSplitHelper.GetLines(targetText);

        CodeElement newSourceCodeElement = this.sourceStructureParser.GetCodeTree();
        CodeElement newTargetCodeElement = this.targetStructureParser.GetCodeTree();
        // The steps run in a fixed order: link the trees using the quality threshold, mark moves,
        // build per-structure results, derive scope links, and then let the engine diff lines
        // inside each structure result.
        CodeElementMap newCodeElementMap = ElementLinker.Link(newSourceCodeElement, newTargetCodeElement, this.StructureCompareThreshold);

        ElementMover.Process(newSourceCodeElement, newCodeElementMap);
        List<StructureResult> structureResults = StructureDiffBuilder.BuildResults(newSourceCodeElement, newTargetCodeElement, sourceItems, targetItems, newCodeElementMap);
        ElementMover.CompareBlocks(newSourceCodeElement, newCodeElementMap, out newSourceScopeLinks, out newTargetScopeLinks);

        engine.CompareTexts(sourceItems, targetItems, structureResults, this.sourceLexicalParser, this.targetLexicalParser);

        // States are propagated after the engine runs, because the engine fills in the line
        // differences the element states depend on.
        StatePropagator.PropagateState(newSourceCodeElement, ComparisonState.None);
        StatePropagator.PropagateState(newTargetCodeElement, ComparisonState.None);

        ITextCompareResults newComparedResults = ConvertResultsToFlatForm(structureResults);
        ConvertResults(newComparedResults, out newSourceResults, out newTargetResults);

        // The stored trees are replaced only after every step succeeds, so an exception leaves the
        // previous trees and map for CreateCompareCompletedResult.
        this.sourceCodeElement = newSourceCodeElement;
        this.targetCodeElement = newTargetCodeElement;
        this.codeElementMap = newCodeElementMap;
      }
      #endregion
    }
  }
}
