using Devart.Shell;

namespace Devart.CodeEditor
{
	/// <summary>
	/// Names of the code editor's view, command group, commands and bars; the parent bars are the
	/// shell's own.
	/// </summary>
	static class CodeEditorConsts
	{
		public const string CodeEditor = MenuManager.Identifiers.CodeEditorBar;
		public const string CodeEditorTarget = "Devart.CodeEditor";
		public const string CommandBarItem = MenuManager.Identifiers.EditMenu;
		public const string EditCodeCompletionBar = "EditCodeCompletion";
		public const string EditCommentCode = "EditCommentCode";
		public const string EditUncommentCode = "EditUncommentCode";
		public const string EditCommonMenu = MenuManager.Identifiers.EditMenu;
		public const string EditorContextMenu = ContextMenuManager.Identifiers.EditorContextMenu;
		public const string GotoDefinition = "GotoDefinition";
	}

	/// <summary>
	/// The category the code editor's commands are listed under.
	/// </summary>
	static class CodeEditorGlyphs
	{
		public const string CommentCode = "Code Editor";
	}
}
