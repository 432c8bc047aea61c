/*
 * Registers the editor's comment, uncomment and go-to-definition commands under the editor command
 * target, and adds a popup bar for code completion. It then places these commands, along with four
 * shell completion commands, as menu items in the editor's menus and in that bar. The commands and
 * the popup bar are created before the bar controls that refer to them by ID.
 */
using System;
using Devart.Shell;

namespace Devart.CodeEditor
{
    /// <summary>
    /// Provides methods to set up UI for general editor plugin
    /// </summary>
    public static class CodeEditorUI
    {
        #region SetupUI

        /// <summary>
        /// Sets up UI for general editor plugin
        /// </summary>
        public static void SetupUI()
        {
            ICommandService commandManager = ServiceManager.Commands;
            ICommandBarService commandBarService = ServiceManager.CommandBars;

            // All three commands share the CommentCode glyph.
            commandManager.AddCommand(CodeEditorConsts.EditCommentCode, CodeEditorConsts.CodeEditorTarget, CodeEditorGlyphs.CommentCode,
                CodeEditorSR.EditCommentCodeCmdText, CodeEditorSR.EditCommentCodeCmdToolTip, 210, CommandBehaviour.ExecuteCommand);
            commandManager.AddCommand(CodeEditorConsts.EditUncommentCode, CodeEditorConsts.CodeEditorTarget, CodeEditorGlyphs.CommentCode,
                CodeEditorSR.EditUncommentCodeCmdText, CodeEditorSR.EditUncommentCodeCmdToolTip, 211, CommandBehaviour.ExecuteCommand);
            commandManager.AddCommand(CodeEditorConsts.GotoDefinition, CodeEditorConsts.CodeEditorTarget, CodeEditorGlyphs.CommentCode,
                CodeEditorSR.GotoDefinitionCmdText, CodeEditorSR.GotoDefinitionCmdToolTip, 216, CommandBehaviour.ExecuteCommand);

            // The popup bar created here is the parent for the four completion items added at the
            // end.
            commandBarService.AddCommandBar(CommandBarType.Popup, CodeEditorConsts.EditCodeCompletionBar,
                CodeEditorSR.EditCodeCompletionBar_DisplayName, CodeEditorConsts.CommandBarItem, 3040,
                true, null, null, Guid.Empty);

            // Go To Definition is placed only in the editor's context menu.
            commandBarService.AddBarControl(CommandBarControlType.MenuItem, CodeEditorConsts.GotoDefinition, CodeEditorConsts.CodeEditorTarget, CodeEditorConsts.EditorContextMenu, 510);

            // Comment and uncomment each appear twice, in the editor's own bar and in the common
            // edit menu.
            commandBarService.AddBarControl(CommandBarControlType.MenuItem, CodeEditorConsts.EditCommentCode, CodeEditorConsts.CodeEditorTarget, CodeEditorConsts.CodeEditor, 1510);
            commandBarService.AddBarControl(CommandBarControlType.MenuItem, CodeEditorConsts.EditUncommentCode, CodeEditorConsts.CodeEditorTarget, CodeEditorConsts.CodeEditor, 1520);

            commandBarService.AddBarControl(CommandBarControlType.MenuItem, CodeEditorConsts.EditCommentCode, CodeEditorConsts.CodeEditorTarget, CodeEditorConsts.EditCommonMenu, 554);
            commandBarService.AddBarControl(CommandBarControlType.MenuItem, CodeEditorConsts.EditUncommentCode, CodeEditorConsts.CodeEditorTarget, CodeEditorConsts.EditCommonMenu, 555);

            // These command IDs come from the shell's constants but are registered under this
            // module's command target.
            commandBarService.AddBarControl(CommandBarControlType.MenuItem, Composition.VSShellConsts.EditListMembersCmd, CodeEditorConsts.CodeEditorTarget, CodeEditorConsts.EditCodeCompletionBar, 510);
            commandBarService.AddBarControl(CommandBarControlType.MenuItem, Composition.VSShellConsts.EditParameterInfoCmd, CodeEditorConsts.CodeEditorTarget, CodeEditorConsts.EditCodeCompletionBar, 520);
            commandBarService.AddBarControl(CommandBarControlType.MenuItem, Composition.VSShellConsts.EditCompleteWordCmd, CodeEditorConsts.CodeEditorTarget, CodeEditorConsts.EditCodeCompletionBar, 530);
            commandBarService.AddBarControl(CommandBarControlType.MenuItem, Composition.VSShellConsts.EditQuickInfoCmd, CodeEditorConsts.CodeEditorTarget, CodeEditorConsts.EditCodeCompletionBar, 540);
        }

        #endregion // SetupUI
    }
}
