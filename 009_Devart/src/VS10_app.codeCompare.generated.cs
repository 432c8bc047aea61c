/*
 * Command tables that map a command group GUID and a numeric command ID to the type that handles
 * it. The folder compare table is built with a parent dispatcher. The root table has no parent and
 * keeps the package so its Alt-key filter can ask it to confirm closing comparisons. Entries are
 * added in RegisterCommands, which the CommandDispatcher base invokes.
 */
using System;
using System.Windows.Forms;
using Devart.CodeCompare.Vs;
using Devart.IoC;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;

internal sealed class FolderCompareCommandTable : CommandDispatcher
{
    public FolderCompareCommandTable(CommandDispatcher parent)
        : base(parent)
    {
    }

    protected override void RegisterCommands()
    {
        // A command is keyed by both GUID and ID, so ID 274 here and ID 274 under OctonaryGuid map
        // to different actions. The same holds for ID 304.
        RegisterCommand(Guids.SecondaryGuid, 274, typeof(Devart.FolderCompare.SwapAction));
        RegisterCommand(Guids.SecondaryGuid, 304, typeof(Devart.FolderCompare.ActivateFirstAction));
        RegisterCommand(Guids.SecondaryGuid, 305, typeof(Devart.FolderCompare.ActivateSecondAction));
        RegisterCommand(Guids.SecondaryGuid, 307, typeof(Devart.FolderCompare.ActivateFirstPathAction));
        RegisterCommand(Guids.SecondaryGuid, 308, typeof(Devart.FolderCompare.ActivateSecondPathAction));
        RegisterCommand(Guids.SecondaryGuid, 356, typeof(Devart.FolderCompare.CopyToLeftAction));
        RegisterCommand(Guids.SecondaryGuid, 357, typeof(Devart.FolderCompare.CopyToRightAction));
        RegisterCommand(Guids.SecondaryGuid, 358, typeof(Devart.FolderCompare.MergeAllToLeftAction));
        RegisterCommand(Guids.SecondaryGuid, 359, typeof(Devart.FolderCompare.MergeAllToRightAction));

        // These IDs are not registered in numeric order. Each pair is still unique within this
        // GUID, so the order of calls does not matter unless the base class requires otherwise.
        RegisterCommand(Guids.OctonaryGuid, 256, typeof(Devart.FolderCompare.CompareAction));
        RegisterCommand(Guids.OctonaryGuid, 257, typeof(Devart.FolderCompare.CopyPathAction));
        RegisterCommand(Guids.OctonaryGuid, 273, typeof(Devart.FolderCompare.CreateFolderAction));
        RegisterCommand(Guids.OctonaryGuid, 258, typeof(Devart.FolderCompare.DeleteAction));
        RegisterCommand(Guids.OctonaryGuid, 263, typeof(Devart.FolderCompare.OpenInExplorerAction));
        RegisterCommand(Guids.OctonaryGuid, 265, typeof(Devart.FolderCompare.RefreshSelectedAction));
        RegisterCommand(Guids.OctonaryGuid, 264, typeof(Devart.FolderCompare.RefreshAction));
        RegisterCommand(Guids.OctonaryGuid, 272, typeof(Devart.FolderCompare.RenameAction));
        RegisterCommand(Guids.OctonaryGuid, 275, typeof(Devart.FolderCompare.ExpandAllAction));
        RegisterCommand(Guids.OctonaryGuid, 274, typeof(Devart.FolderCompare.CollapseAllAction));
        RegisterCommand(Guids.OctonaryGuid, 259, typeof(Devart.FolderCompare.ShowDateColumnAction));
        RegisterCommand(Guids.OctonaryGuid, 260, typeof(Devart.FolderCompare.ShowSizeColumnAction));
        RegisterCommand(Guids.OctonaryGuid, 261, typeof(Devart.FolderCompare.ShowNameColumnAction));
        RegisterCommand(Guids.OctonaryGuid, 281, typeof(Devart.FolderCompare.HideIdenticalFilesAction));
        RegisterCommand(Guids.OctonaryGuid, 288, typeof(Devart.FolderCompare.HideEmptyFoldersAction));
        RegisterCommand(Guids.OctonaryGuid, 289, typeof(Devart.FolderCompare.NavigateToNextAction));
        RegisterCommand(Guids.OctonaryGuid, 290, typeof(Devart.FolderCompare.NavigateToPreviousAction));
        RegisterCommand(Guids.OctonaryGuid, 291, typeof(Devart.FolderCompare.CopyToFolderAction));
        RegisterCommand(Guids.OctonaryGuid, 292, typeof(Devart.FolderCompare.SelectAddedAction));
        RegisterCommand(Guids.OctonaryGuid, 293, typeof(Devart.FolderCompare.SelectRemovedAction));
        RegisterCommand(Guids.OctonaryGuid, 294, typeof(Devart.FolderCompare.SelectModifiedAction));
        RegisterCommand(Guids.OctonaryGuid, 295, typeof(Devart.FolderCompare.InvertSelectionAction));
        RegisterCommand(Guids.OctonaryGuid, 296, typeof(Devart.FolderCompare.SelectAllAction));
        RegisterCommand(Guids.OctonaryGuid, 297, typeof(Devart.FolderCompare.OpenFirstFolderAction));
        RegisterCommand(Guids.OctonaryGuid, 304, typeof(Devart.FolderCompare.OpenSecondFolderAction));
    }
}

internal sealed class CodeCompareCommandTable : CommandDispatcher
{
    /// <summary>
    /// Read only by AltKeyCommandFilter through the dispatcher it receives.
    /// </summary>
    private readonly VsCodeComparePackage package;

    public CodeCompareCommandTable(VsCodeComparePackage package)
        : base(null)
    {
        this.package = package;
    }

    protected override void RegisterCommands()
    {
        // A standard Visual Studio command is routed to the filter below, keyed by the GUID of the
        // VSStd97CmdID enum.
        RegisterCommand(typeof(VSConstants.VSStd97CmdID).GUID, 229, typeof(AltKeyCommandFilter));

        // Two IDs can share one action type. 256 and 260 both create a file comparison, 259 and
        // 261 a folder comparison, and 257 and 262 both map to VsCreateFromExistingAction.
        RegisterCommand(Guids.SecondaryGuid, 256, typeof(Devart.CodeCompare.Vs.VsCreateFileCompareAction));
        RegisterCommand(Guids.SecondaryGuid, 260, typeof(Devart.CodeCompare.Vs.VsCreateFileCompareAction));
        RegisterCommand(Guids.SecondaryGuid, 257, typeof(Devart.CodeCompare.Vs.VsCreateFromExistingAction));
        RegisterCommand(Guids.SecondaryGuid, 258, typeof(Devart.CodeCompare.Vs.VsCreateFromThisDocumentAction));
        RegisterCommand(Guids.SecondaryGuid, 259, typeof(Devart.CodeCompare.Vs.VsCreateFolderCompareAction));
        RegisterCommand(Guids.SecondaryGuid, 261, typeof(Devart.CodeCompare.Vs.VsCreateFolderCompareAction));
        RegisterCommand(Guids.SecondaryGuid, 262, typeof(Devart.CodeCompare.Vs.VsCreateFromExistingAction));
        RegisterCommand(Guids.SecondaryGuid, 290, typeof(Devart.CodeCompare.Vs.VsAboutAction));
        RegisterCommand(Guids.SecondaryGuid, 291, typeof(Devart.CodeCompare.FeedbackAction));
        RegisterCommand(Guids.SecondaryGuid, 293, typeof(Devart.CodeCompare.GoProAction));
        RegisterCommand(Guids.SecondaryGuid, 289, typeof(Devart.CodeCompare.Vs.VsHelpAction));
        RegisterCommand(Guids.SecondaryGuid, 292, typeof(Devart.CodeCompare.Vs.VsCheckForUpdatesAction));
        RegisterCommand(Guids.SecondaryGuid, 288, typeof(Devart.CodeCompare.Vs.VsOptionsAction));
        RegisterCommand(Guids.SecondaryGuid, 273, typeof(Devart.CodeCompare.Vs.VsShowDiffExplorerAction));
        RegisterCommand(Guids.SecondaryGuid, 336, typeof(Devart.FileCompare.SNHideIdenticalMembersAction));
        RegisterCommand(Guids.SecondaryGuid, 337, typeof(Devart.FileCompare.SNSortByTypeAndAlphabeticalAction));
    }

    private sealed class AltKeyCommandFilter : CommandDispatcher.ICommandHandler
    {
        /// <summary>
        /// The OLE command-target result meaning the command is not supported.
        /// </summary>
        private const int CommandNotSupported = unchecked((int)0x80040100);

        public AltKeyCommandFilter()
        {
        }

        /// <summary>
        /// Claims the command with S_OK only when Alt is held and the package confirms closing
        /// comparisons. In every other case it reports the command as not supported.
        /// </summary>
        public int Execute(CommandDispatcher dispatcher, IActionService service, CommandDispatcher.CommandKey key, IntPtr input, IntPtr output)
        {
            if ((Control.ModifierKeys & Keys.Alt) != 0)
            {
                // The 'as' cast leaves table null for any other dispatcher type, and that case
                // falls through to not supported.
                CodeCompareCommandTable table = dispatcher as CodeCompareCommandTable;
                if (table != null && table.package.ConfirmCloseComparisons())
                {
                    return VSConstants.S_OK;
                }
            }
            return CommandNotSupported;
        }

        public int QueryStatus(CommandDispatcher dispatcher, IActionService service, CommandDispatcher.CommandKey key, OLECMD[] commands, IntPtr text)
        {
            // Always not supported, so this filter never sets the command's enabled or visible
            // state.
            return CommandNotSupported;
        }
    }
}
