using Devart.Shell;

namespace Devart.CodeEditor
{
	/// <summary>
	/// Names of the code editor's view, command group, commands and bars; the parent bars, the
	/// group and the commands are the shell's own editor commands, which CodeEditor handles.
	/// </summary>
	static class CodeEditorConsts
	{
		public const string CodeEditor = MenuManager.Identifiers.CodeEditorBar;
		public const string CodeEditorTarget = MenuManager.Identifiers.StandardCommandGroup;
		public const string CommandBarItem = MenuManager.Identifiers.EditMenu;
		public const string EditCodeCompletionBar = "EditCodeCompletion";
		public const string EditCommentCode = ContextMenuManager.Identifiers.CommentSelection;
		public const string EditUncommentCode = ContextMenuManager.Identifiers.UncommentSelection;
		public const string EditCommonMenu = MenuManager.Identifiers.EditMenu;
		public const string EditorContextMenu = ContextMenuManager.Identifiers.EditorContextMenu;
		public const string GotoDefinition = ContextMenuManager.Identifiers.GoToDefinition;
	}

	/// <summary>
	/// The category the code editor's commands are listed under.
	/// </summary>
	static class CodeEditorGlyphs
	{
		public const string CommentCode = "Code Editor";
	}
}
