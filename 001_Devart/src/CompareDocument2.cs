/*
 * Document for a folder comparison. The source and target paths are read from the
 * FolderCompareControl held in the document's own services, and the view is a DocumentSearchView
 * built on those same services. ConfigureCommandRegistry binds each folder action type to a
 * command id and group in the ActionRegistry, so the shell's command routing reaches those
 * actions. Three commands are bound to IAction with a status handler that keeps them disabled.
 * GetFormatList puts the folder comparison filter at the head of the format list and makes it the
 * default.
 */
using Devart.Shell;
using Devart.Shell.Compare;
using Devart.FolderCompare;
using Devart.Shell.Studio;
using Devart.IoC;
using LanguageRes = Devart.CodeCompare.Studio.CodeCompareSR;

internal sealed class CompareDocument2 : CompareDocument
{
    /// <summary>
    /// The fifth base argument is the same resource string that ShortcutContext returns, so both
    /// read the same value.
    /// </summary>
    public CompareDocument2(string source, IHierarchy parent, INode node, string templateName)
        : base(source, parent, node, templateName, ShellStrings.GetResourceStringE())
    {
        ServiceManager.GetService(typeof(IFolderCompareService));
    }

    /// <summary>
    /// Fixed image id, the same for every instance.
    /// </summary>
    public override int ImageId
    {
        get { return 10013; }
    }

    /// <summary>
    /// The control is resolved on each call, so the result reflects its current folder.
    /// GetComparisonByFolder pairs this method with GetTargetPath to find a comparison that is
    /// already open.
    /// </summary>
    public string GetSourcePath()
    {
        return GetServices().Resolve<FolderCompareControl>().SourceFolder;
    }

    public string GetTargetPath()
    {
        return GetServices().Resolve<FolderCompareControl>().TargetFolder;
    }

    public override string ShortcutContext
    {
        get { return ShellStrings.GetResourceStringE(); }
    }

    protected override string HelpKeyword
    {
        get { return HelpKeywords.SyntaxHelpKey; }
    }

    /// <summary>
    /// The view shares this document's services, which is also where FolderCompareControl is
    /// resolved.
    /// </summary>
    protected override DocumentViewControlBase CreateViewControl()
    {
        return new DocumentSearchView(GetServices());
    }

    /// <summary>
    /// Every id and group pair must be distinct, because ActionRegistry.Register throws on a
    /// repeat. Most actions go in the group from GetResourceStringC. Each call wires the registry's
    /// default execute and status handlers, which resolve the action only when the command fires.
    /// </summary>
    protected override void ConfigureCommandRegistry(ActionRegistry container)
    {
        container.Register(typeof(CopyToLeftAction), ResourceStrings.LoadString(1148273394), ShellStrings.GetResourceStringC());
        container.Register(typeof(CopyToRightAction), ResourceStrings.LoadString(1148273381), ShellStrings.GetResourceStringC());
        container.Register(typeof(MergeAllToLeftAction), ResourceStrings.LoadString(1148273303), ShellStrings.GetResourceStringC());
        container.Register(typeof(MergeAllToRightAction), ResourceStrings.LoadString(1148273291), ShellStrings.GetResourceStringC());
        container.Register(typeof(SelectAddedAction), ResourceStrings.LoadString(1148276222), ShellStrings.GetResourceStringC());
        container.Register(typeof(SelectRemovedAction), ResourceStrings.LoadString(1148276112), ShellStrings.GetResourceStringC());
        container.Register(typeof(SelectModifiedAction), ResourceStrings.LoadString(1148276100), ShellStrings.GetResourceStringC());
        container.Register(typeof(InvertSelectionAction), ResourceStrings.LoadString(1148276155), ShellStrings.GetResourceStringC());
        // Swap uses the group from GetResourceStringA, unlike its neighbours; RefreshAction below
        // does the same.
        container.Register(typeof(SwapAction), ResourceStrings.LoadString(1148273831), ShellStrings.GetResourceStringA());
        container.Register(typeof(CopyPathAction), ResourceStrings.LoadString(1148273483), ShellStrings.GetResourceStringC());
        container.Register(typeof(DeleteAction), ResourceStrings.LoadString(1148273528), ShellStrings.GetResourceStringC());
        container.Register(typeof(OpenInExplorerAction), ResourceStrings.LoadString(1148273511), ShellStrings.GetResourceStringC());
        container.Register(typeof(SelectAllAction), ResourceStrings.LoadString(1148276049), ShellStrings.GetResourceStringC());
        container.Register(typeof(RefreshSelectedAction), ResourceStrings.LoadString(1148273434), ShellStrings.GetResourceStringC());
        container.Register(typeof(RefreshAction), ResourceStrings.LoadString(1148273842), ShellStrings.GetResourceStringA());
        container.Register(typeof(RenameAction), ResourceStrings.LoadString(1148273456), ShellStrings.GetResourceStringC());
        container.Register(typeof(CreateFolderAction), ResourceStrings.LoadString(1148273471), ShellStrings.GetResourceStringC());
        container.Register(typeof(ActivateFirstAction), ResourceStrings.LoadString(1148274587), ShellStrings.GetResourceStringC());
        container.Register(typeof(ActivateSecondAction), ResourceStrings.LoadString(1148274575), ShellStrings.GetResourceStringC());
        container.Register(typeof(ActivateFirstPathAction), ResourceStrings.LoadString(1148274518), ShellStrings.GetResourceStringC());
        container.Register(typeof(ActivateSecondPathAction), ResourceStrings.LoadString(1148274510), ShellStrings.GetResourceStringC());
        container.Register(typeof(ExpandAllAction), ResourceStrings.LoadString(1148273360), ShellStrings.GetResourceStringC());
        container.Register(typeof(CollapseAllAction), ResourceStrings.LoadString(1148273344), ShellStrings.GetResourceStringC());
        container.Register(typeof(NavigateToNextAction), ResourceStrings.LoadString(1148273342), ShellStrings.GetResourceStringC());
        container.Register(typeof(NavigateToPreviousAction), ResourceStrings.LoadString(1148273237), ShellStrings.GetResourceStringC());
        container.Register(typeof(HideIdenticalFilesAction), ResourceStrings.LoadString(1148273228), ShellStrings.GetResourceStringC());
        container.Register(typeof(ShowDateColumnAction), ResourceStrings.LoadString(1148276180), ShellStrings.GetResourceStringC());
        container.Register(typeof(ShowSizeColumnAction), ResourceStrings.LoadString(1148273185), ShellStrings.GetResourceStringC());
        container.Register(typeof(CopyToFolderAction), ResourceStrings.LoadString(1148273164), ShellStrings.GetResourceStringC());
        container.Register(typeof(ShowNameColumnAction), ResourceStrings.LoadString(1148276171), ShellStrings.GetResourceStringC());
        // These three share one group and the IAction type. DisableCommand replaces the status
        // handler, while execution still goes to the registry's default handler.
        container.Register(typeof(IAction), ResourceStrings.LoadString(1148275724), ResourceStrings.LoadString(1148281068), new CommandHandler(DisableCommand));
        container.Register(typeof(IAction), ResourceStrings.LoadString(1148275269), ResourceStrings.LoadString(1148281068), new CommandHandler(DisableCommand));
        container.Register(typeof(IAction), ResourceStrings.LoadString(1148275312), ResourceStrings.LoadString(1148281068), new CommandHandler(DisableCommand));
        container.Register(typeof(OpenFirstFolderAction), ResourceStrings.LoadString(1148276033), ShellStrings.GetResourceStringC());
        container.Register(typeof(OpenSecondFolderAction), ResourceStrings.LoadString(1148276087), ShellStrings.GetResourceStringC());
    }
	
	/// <summary>
	/// Inserting at index 0 shifts the existing entries down by one, and defaultIndex 0 preselects
	/// the folder filter. For example, a list [x, y] becomes [filter, x, y] with index 0 selected.
	/// </summary>
	public override void GetFormatList(System.Collections.IList list, ref int defaultIndex)
	{
        list.Insert(0, LanguageRes.FolderCompareFileFilter);
        defaultIndex = 0;
	}

    /// <summary>
    /// Always disables the command and sets status to Executed, whatever the argument.
    /// </summary>
    private void DisableCommand(ICommand command, ref CommandStatus status, object arg)
    {
        command.Enabled = false;
        status = CommandStatus.Executed;
    }
}
