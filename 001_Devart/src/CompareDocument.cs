/*
 * Builds the shell-side pieces of a comparison document: resource-string and command-group
 * accessors, a shortcut lookup, the default option set, and the abstract CompareDocument.
 * CompareDocument builds an IoC container on top of the shell's global one and registers itself in
 * it. It then asks a subclass for its view control and wires status-bar updates and command
 * handlers against that container. Commands are routed between the document's own handler table
 * and the window of any other document that is active. The ShortcutProvider registered in the same
 * container turns an action type into a key-combination string through the active shortcut scheme.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraBars;
using Devart.Shell;
using System.Drawing;
using Devart.Shell.Compare;
using Devart.IoC;
using System.Collections;
using Devart.CodeCompare.Ipc;

/// <summary>
/// Static accessors for localized resource strings and two fixed command-group GUIDs; several
/// accessors return the same resource: D matches B, E matches C, and H matches A.
/// </summary>
internal static class ShellStrings
{
    private static readonly Guid guidCodeCompareGroup = new Guid("{5388FC2B-5784-411e-9AED-364ACCA52FD3}");
    private static readonly Guid guidBrowseGroup = new Guid("{8CD288E8-A058-4ea2-AAA1-ECB6265CA53E}");

    #region Messages Resources

    public static string GetResourceStringA()
    {
        return Resources.CodeCompareMonikerBase;
    }

    public static string GetResourceStringB()
    {
        return Resources.OpenDialogDescription;
    }

    public static string GetResourceStringC()
    {
        return Resources.AllFiles;
    }

    public static string GetResourceStringD()
    {
        return Resources.OpenDialogDescription;
    }

    public static string GetResourceStringE()
    {
        return Resources.AllFiles;
    }

    public static string GetResourceStringF()
    {
        return Resources.SaveChangesQuestion;
    }

    public static string GetResourceStringG()
    {
        return Resources.OpenCodeDialogDescription;
    }

    public static string GetResourceStringH()
    {
        return Resources.CodeCompareMonikerBase;
    }

    /// <summary>
    /// Both WithSuffix accessors build a moniker by appending a suffix resource to the base from
    /// GetResourceStringH, so each result starts with CodeCompareMonikerBase.
    /// </summary>
    public static string GetResourceStringWithSuffixA()
    {
        return GetResourceStringH() + Resources.SmartUnitMonikerStr;
    }

    public static string GetResourceStringWithSuffixB()
    {
        return GetResourceStringH() + Resources.LineDiffMonikerStr;
    }

    public static Guid GetPrimaryGuid()
    {
        return guidCodeCompareGroup;
    }

    public static Guid GetSecondaryGuid()
    {
        return guidBrowseGroup;
    }

    #endregion
}

#region ShortcutProvider

/// <summary>
/// Turns an action type into a shortcut string by mapping it to a command binding through the
/// ActionRegistry given at construction, then searching the active shortcut tables for that
/// command.
/// </summary>
internal sealed class ShortcutProvider : IShortcutProvider
{
    private ActionRegistry actionRegistry;

    public ShortcutProvider(ActionRegistry actionRegistry)
	{
        this.actionRegistry = actionRegistry;
	}

    public string GetShortcut(Type actionType)
    {
        // An action type with no binding has no shortcut, and the empty string is returned.
        CommandBinding commandBinding = actionRegistry.FindAction(actionType);
        if (commandBinding != null)
        {
            IList shortcutTables = GetShortcutTables();
            IShortcutTableEntry shortcutTableEntry = null;
            // Tables are searched in the order GetShortcutTables returns them, and the first table
            // holding an entry for the command wins, so a key bound in the active context
            // overrides one bound in CommandPanel. If the group and id resolve to no command, no
            // table is searched successfully and the result is empty.
            for (int i = 0; i < shortcutTables.Count; i++)
            {
                ICommand command = ServiceManager.Commands.FindCommand(commandBinding.CommandGroup, commandBinding.CommandId);
                if (command != null)
                {
                    IShortcutTableEntry entry = ((IShortcutTable)shortcutTables[i]).FindEntry(command);
                    if (entry != null)
                    {
                        shortcutTableEntry = entry;
                        break;
                    }
                }
            }
            // The entry's two key values are cast to Windows Forms Keys and formatted through
            // BarShortcut.ToString.
            if (shortcutTableEntry != null)
                return new DevExpress.XtraBars.BarShortcut((System.Windows.Forms.Keys)shortcutTableEntry.FirstKey,
                    (System.Windows.Forms.Keys)shortcutTableEntry.SecondKey).ToString();
        }
        return string.Empty;
    }

    /// <summary>
    /// Collects at most two tables, hence capacity 2: the active context's table first, then the
    /// CommandPanel table unless the active context already is CommandPanel. A missing shortcut
    /// manager or active scheme gives an empty list. Example: context "Editor" with both tables
    /// defined gives [Editor, CommandPanel]; no active context gives [CommandPanel]; context
    /// "CommandPanel" gives that table once, not twice.
    /// </summary>
    private static IList GetShortcutTables()
    {
        ArrayList shortcutTables = new ArrayList(2);
        IShortcutManager shortcutManager = ServiceManager.Shortcuts;
        if (shortcutManager == null)
            return shortcutTables;

        IShortcutScheme scheme = shortcutManager.ActiveScheme;
        if (scheme == null)
            return shortcutTables;

        IShortcutContext context = shortcutManager.ActiveContext;
        if (context != null)
        {
            IShortcutTable shortcutTable = scheme.ShortcutTables[context.Name];
            if (shortcutTable != null)
                shortcutTables.Add(shortcutTable);
        }
        if (context == null || context.Name != "CommandPanel")
        {
            IShortcutTable shortcutTable = scheme.ShortcutTables["CommandPanel"];
            if (shortcutTable != null)
                shortcutTables.Add(shortcutTable);
        }
        return shortcutTables;
    }
}

#endregion

#region FileCompareOptionGroup

/// <summary>
/// Declares the file-comparison options and their defaults when constructed; AutoBackup and
/// AutoBackupStorage are not added here, only their default values are changed.
/// </summary>
internal sealed class FileCompareOptionGroup : Devart.Shell.Studio.StudioShellOptionGroup
{
    public FileCompareOptionGroup()
    {
        AddOption("CodeCompareDefaultLanguage", LanguageRegistry.GetLanguageName(LanguageTypes.Neutral));
        AddOption("ClosingByEscBehavior", ClosingByEscBehavior.Prompt);
        AddOption("EnvironmentChoiceBehavior", EnvironmentChoiceBehavior.ShowList);
        // The folding-area default is read from the machine registry each time the group is
        // constructed rather than being a constant.
        AddOption("UseFoldingArea", this.GetDefaultValueFromRegistry());
        AddOption("ShowLineNumbers", true);
        ChangeDefaultValue("AutoBackup", true);
        ChangeDefaultValue("AutoBackupStorage", 1);
        AddOption("AutoBackupProgramFile", true);
        // 10485760 is 10 × 1024 × 1024 and 524288 is 512 × 1024; the L suffix makes these two
        // defaults long values, while the 5 × 1024 × 1024 defaults below are int.
        AddOption("AutoBackupProgramFileMaxSize", 10485760L);
        AddOption("AutoBackupProgramFolder", true);
        AddOption("AutoBackupProgramFolderMaxSize", 524288L);
        // The editor's size limits that the Text Editor page edits and the comparisons read.
        AddOption(ResourceStrings.LoadString(1148281798), true);
        AddOption(ResourceStrings.LoadString(1148281826), 5 * 1024 * 1024);
        AddOption(ResourceStrings.LoadString(1148281758), true);
        AddOption(ResourceStrings.LoadString(1148281767), 5 * 1024 * 1024);
    }

    /// <summary>
    /// Reads UseFoldingArea from the product key under HKEY_LOCAL_MACHINE, opened read-only. A
    /// missing key, a missing value (GetValue then returns the true default), or text that
    /// bool.Parse rejects all yield true. Example: a stored "False" gives false, while a stored "0"
    /// throws inside bool.Parse, is swallowed, and gives true.
    /// </summary>
    private object GetDefaultValueFromRegistry()
    {
        using (Microsoft.Win32.RegistryKey Key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(Devart.CodeCompare.ProductPaths.RegistryKey, false))
        {
            if (Key != null)
                try
                {
                    return bool.Parse(Key.GetValue("UseFoldingArea", true).ToString());
                }
                catch
                {
                }
        }
        return true;
    }
}

#endregion

#region CompareDocument

/// <summary>
/// Abstract shell document that hosts one view control supplied by a subclass and acts as its
/// command target and status-bar user. Subclasses provide the help keyword and the control, and may
/// extend RegisterServices, ConfigureActions and ConfigureCommandRegistry, which the constructor
/// calls in a fixed order.
/// </summary>
internal abstract class CompareDocument : Devart.Shell.Utils.Document, ICommandTarget, IStatusBarUser
{
    private DocumentViewControlBase control;
    private IocServiceProvider services;
    private Devart.Shell.Utils.CommandTargetHelper commandTaget;
    private IStatusProvider statusProvider;

    protected abstract string HelpKeyword { get; }
    protected abstract DocumentViewControlBase CreateViewControl();

    /// <summary>
    /// The steps are order-dependent: the container must exist before RegisterServices, and
    /// RegisterServices must run before CreateViewControl because views resolve IDocument from the
    /// container while being built, as FileCompareDocumentView does to read the Moniker. These
    /// virtual calls run before any subclass constructor body, so overrides cannot rely on fields
    /// that the subclass constructor sets.
    /// </summary>
    public CompareDocument(string composeDocumentName, IHierarchy hierarchy, INode node, string viewName, string viewDescription)
        : base(hierarchy, node, viewName)
    {
        if (FileName != composeDocumentName)
            FileName = composeDocumentName;
        IsNew = false;
        services = new IocServiceProvider(ServiceManager.GetService<IocServiceProvider>());
        commandTaget = new Devart.Shell.Utils.CommandTargetHelper();
        RegisterServices();
        Devart.Shell.Utils.DocumentView archDiffView = new Devart.Shell.Utils.DocumentView(Resources.ViewOpenTextFilesMode,
            GlossaryRes.Design, viewDescription, viewDescription, -1);
        this.control = CreateViewControl();
        archDiffView.Control = control;
        archDiffView.Visible = true;
        views.Add(archDiffView);
        // The tab name comes from the control; when the control reports none, the file name
        // without extension is used, so left.cs gives left.
        string documentName = control.DocumentName;
        if (string.IsNullOrEmpty(documentName))
            documentName = System.IO.Path.GetFileNameWithoutExtension(FileName);
        // Set document name
        name = documentName;
        // The status provider comes from this document's container and stays subscribed until
        // Dispose unsubscribes it.
        this.statusProvider = GetServices().Resolve<IStatusProvider>();
        statusProvider.StatusChanged += statusProvider_StatusChanged;

        // Unless an override replaces the registration, the ICommandTarget resolved here is this
        // document, so the help handlers land in its own handler table under the global help
        // group.
        GetServices().Resolve<ICommandTarget>().RegisterCommandHandlers(Resources.GlobalHelpCommandsGroupGUID, "D2cHelp", HelpInvokeHandler, HelpUpdateHandler);
        // The same comparison command list is registered under four groups with no invoke handler;
        // only the update handler, which applies the trial check, is attached.
        RegisterCommandHandlers(Resources.StandardCommandsGroupGUIDstring, Resources.ComparisonCommandsGroupGUIDstring, null, AvailableCheckUpdateHandler);
        RegisterCommandHandlers(Resources.MergeCommandsGroupGUIDstring, Resources.ComparisonCommandsGroupGUIDstring, null, AvailableCheckUpdateHandler);
        RegisterCommandHandlers(Resources.NavigationCommandsGroupGUIDstring, Resources.ComparisonCommandsGroupGUIDstring, null, AvailableCheckUpdateHandler);
        RegisterCommandHandlers(Resources.MergeByButtonCommandsGroupGUIDstring, Resources.ComparisonCommandsGroupGUIDstring, null, AvailableCheckUpdateHandler);
        // The subclass hooks run last, after the view control exists, and receive services
        // resolved from this document's container.
        ConfigureActions(GetServices().Resolve<IActionService>());
        ConfigureCommandRegistry(GetServices().Resolve<ActionRegistry>());
    }

    /// <summary>
    /// Loaded once from the embedded InProgress.gif and shared by every document as the status-bar
    /// animation.
    /// </summary>
    private static readonly System.Drawing.Bitmap statusAnimation = (Bitmap)Bitmap.FromStream(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("CodeCompare.GUI.Images.InProgress.gif"));

    public override bool Modified
    {
        get
        {
            // Reports false once Dispose has cleared the control; otherwise it reads the control's
            // internal Modified, not the IDocumentViewControl one.
            return control != null && control.Modified;
        }
    }

    internal IocServiceProvider GetServices()
    {
        return services;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Unsubscribing first keeps later status changes from reaching a document that is
            // being torn down.
            statusProvider.StatusChanged -= statusProvider_StatusChanged;
            IDocument document = ServiceManager.Documents.ActiveDocument;
            // The bar is reset only when no document is active, this one is, or the active one
            // depends on this one; otherwise another document owns the bar and keeps its text.
            if (document == null || document == this || document is IDependedDocument && ((IDependedDocument)document).ParentDocument == this)
            {
                // Set statusBar after all documents were closed
                UpdateStatusBar(Resources.StatusReadyText, false);
            }
            // This document's own registrations are removed before the container is disposed, and
            // the fields are cleared afterwards, so Modified reads false and GetServices returns
            // null after disposal.
            services.RemoveService(typeof(ICommandTarget));
            services.RemoveService(typeof(IDocument));
            services.Dispose();
            services = null;
            commandTaget = null;
            control = null;
        }

        base.Dispose(disposing);
    }

    protected virtual void RegisterServices()
    {
        services.AddService(typeof(IDocument), this);
        services.AddService(typeof(ICommandTarget), this);
        services.Add(typeof(ActionRegistry), typeof(ActionRegistry));
        services.Add(typeof (IShortcutProvider), typeof (ShortcutProvider));
    }

    protected virtual void ConfigureActions(IActionService actionService)
    {
    }

    protected virtual void ConfigureCommandRegistry(ActionRegistry actionRegistry)
    {
    }

    private void HelpInvokeHandler(ICommand command, ref CommandStatus status, object arguments)
    {
        // F1 help opens the topic named by the subclass's HelpKeyword.
        ServiceManager.Help.ShowHelpFromF1Keyword(HelpKeyword);
        status = CommandStatus.Handled;
    }

    /// <summary>
    /// Help is always enabled; visibility is forced only for the menu-item form of the command.
    /// </summary>
    private void HelpUpdateHandler(ICommand command, ref CommandStatus status, object arguments)
    {
        if (command.Behaviour == CommandBehaviour.MenuItem)
        {
            command.Visible = true;
        }
        command.Enabled = true;
        status = CommandStatus.Handled;
    }

    /// <summary>
    /// Disables the comparison commands when CheckTrial(false) fails but never enables them, so
    /// otherwise the command keeps whatever enabled state it already had. Returning Handled stops
    /// UpdateCommand from consulting the active document for these commands.
    /// </summary>
    private void AvailableCheckUpdateHandler(ICommand command, ref CommandStatus status, object arguments)
    {
        ITrialChecker trialChecker = Devart.CodeCompare.GlobalServices.ServiceProvider.Resolve<ITrialChecker>();
        if (!trialChecker.CheckTrial(false))
            command.Enabled = false;

        status = CommandStatus.Handled;
    }

    #region ICommandTarget Members

    /// <summary>
    /// Takes the context from the active view control of a different active document, when that
    /// document's window is a command target; otherwise the context is empty.
    /// </summary>
    public virtual string ShortcutContext
    {
        get
        {
            IDocument activeDocument = ServiceManager.Documents.ActiveDocument;
            if (activeDocument != null && activeDocument != this && activeDocument.Window is ICommandTarget)
                return ((ICommandTarget)activeDocument.Window.ActiveView.Control).ShortcutContext;
            return string.Empty;
        }
    }

    public void RegisterCommandHandlers(string group, string commandList, CommandHandler invokeHandler, CommandHandler updateHandler)
    {
        commandTaget.RegisterCommandHandlers(group, commandList, invokeHandler, updateHandler);
    }

    /// <summary>
    /// Update routing checks this document's own handlers first; if none handles the command, a
    /// different active document's window is asked, and its answer wins unless it is NotSupported.
    /// Example: own handlers report NotSupported and the active window reports Disabled, so
    /// Disabled is returned.
    /// </summary>
    public CommandStatus UpdateCommand(ICommand command, object arguments)
    {
        CommandStatus status = commandTaget.UpdateCommand(command, arguments);
        if (status == CommandStatus.Handled)
            return status;

        IDocument activeDocument = ServiceManager.Documents.ActiveDocument;
        if (activeDocument != this)
            if (activeDocument != null)
                if (activeDocument.Window is ICommandTarget)
                {
                    CommandStatus toReturnStatus = ((ICommandTarget)activeDocument.Window).UpdateCommand(command, arguments);
                    if (toReturnStatus != CommandStatus.NotSupported)
                        return toReturnStatus;
                }
        return status;
    }

    /// <summary>
    /// Invocation runs the other way round: a different active document's window gets the first
    /// chance, and only if it does not return Handled do this document's own handlers run.
    /// </summary>
    public CommandStatus InvokeCommand(ICommand command, object arguments)
    {
        IDocument activeDocument = ServiceManager.Documents.ActiveDocument;
        if (activeDocument != null && activeDocument != this && activeDocument.Window is ICommandTarget)
            if (((ICommandTarget)activeDocument.Window).InvokeCommand(command, arguments) == CommandStatus.Handled)
                return CommandStatus.Handled;

        return commandTaget.InvokeCommand(command, arguments);
    }

    #endregion

    #region IStatusBarUser Members

    /// <summary>
    /// Always claims the status bar; assignments are ignored.
    /// </summary>
    public bool UseStatusBar
    {
        get
        {
            return true;
        }
        set
        {
        }
    }

    public void SetInfo()
    {
        if (statusProvider != null)
        {
            UpdateStatusBar(statusProvider.Status, statusProvider.InProgress);
        }
    }

    /// <summary>
    /// Writes the text and shows the shared animation while inProgress is true, clearing it
    /// otherwise; nothing is written when the provider is null.
    /// </summary>
    private void UpdateStatusBar(string status, bool inProgress)
    {
        if (statusProvider != null)
        {
            ServiceManager.StatusBar.SetText(status);
            ServiceManager.StatusBar.Animation = inProgress ? statusAnimation : null;
        }
    }

    #endregion

    #region Event Handlers

    private void statusProvider_StatusChanged(object sender, EventArgs e)
    {
        // Status changes of a document that is neither active nor the parent of the active one are
        // ignored, so they do not overwrite the bar shown for the active document.
        if (ServiceManager.Documents.ActiveDocument == this ||
            (ServiceManager.Documents.ActiveDocument is IDependedDocument && ((IDependedDocument)ServiceManager.Documents.ActiveDocument).ParentDocument == this))
        {
            // Update StatusBar if the document is active
            SetInfo();
        }
    }

    #endregion
}

#endregion
