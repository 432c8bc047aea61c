/*
 * Reads thirteen help keyword strings from resources into static fields, once, in the static
 * constructor. When there is no shell or the shell is standalone, it also maps each keyword to a
 * numeric help context identifier and registers that table with CommonHelpKeywords; under any
 * other IDE type the fields are set but nothing is registered.
 */
using System.Collections;

/// <summary>
/// Holds the help keywords and registers their help context identifiers.</summary>
internal sealed class HelpKeywords
{
	public static readonly string CompareHelpKey;
	public static readonly string ContextHelpKey;
	public static readonly string EditorHelpKey;
	public static readonly string SyntaxHelpKey;
	public static readonly string UnitHelpKey;
	public static readonly string OptionsHelpKey;
	public static readonly string ShellHelpKey;
	public static readonly string FolderHelpKey;
	public static readonly string FileHelpKey;
	public static readonly string TextHelpKey;
	public static readonly string ViewHelpKey;
	public static readonly string MergeHelpKey;
	public static readonly string SettingsHelpKey;

	static HelpKeywords()
	{
		// The fields are filled before the IDE check, so every keyword is readable whatever the
		// host.
		CompareHelpKey = Devart.CodeCompare.Studio.Resources.CompareHelpKey;
		ContextHelpKey = Devart.CodeCompare.Studio.Resources.ContextHelpKey;
		EditorHelpKey = Devart.CodeCompare.Studio.Resources.EditorHelpKey;
		SyntaxHelpKey = Devart.CodeCompare.Studio.Resources.SyntaxHelpKey;
		UnitHelpKey = Devart.CodeCompare.Studio.Resources.UnitHelpKey;
		OptionsHelpKey = Devart.CodeCompare.Studio.Resources.OptionsHelpKey;
		ShellHelpKey = Devart.CodeCompare.Studio.Resources.ShellHelpKey;
		FolderHelpKey = Devart.CodeCompare.Studio.Resources.FolderHelpKey;
		FileHelpKey = Devart.CodeCompare.Studio.Resources.FileHelpKey;
		TextHelpKey = Devart.CodeCompare.Studio.Resources.TextHelpKey;
		ViewHelpKey = Devart.CodeCompare.Studio.Resources.ViewHelpKey;
		MergeHelpKey = Devart.CodeCompare.Studio.Resources.MergeHelpKey;
		SettingsHelpKey = Devart.CodeCompare.Studio.Resources.SettingsHelpKey;

		// A null Shell does not return here, so that case still registers the table as standalone.
		if (Devart.Shell.ServiceManager.Shell != null && Devart.Shell.ServiceManager.Shell.IdeType != Devart.Shell.IdeType.Standalone)
			return;

		// Hashtable.Add throws on a duplicate key, so two equal resource strings would make the
		// static constructor fail and every later use of the class throw
		// TypeInitializationException.
		Hashtable keywords = new Hashtable();
		keywords.Add(CompareHelpKey, 117);
		keywords.Add(ContextHelpKey, 15001);
		keywords.Add(EditorHelpKey, 1500);
		keywords.Add(SyntaxHelpKey, 1501);
		keywords.Add(UnitHelpKey, 1503);
		keywords.Add(OptionsHelpKey, 2800);
		keywords.Add(FolderHelpKey, 1504);
		keywords.Add(FileHelpKey, 1505);
		keywords.Add(TextHelpKey, 1508);
		keywords.Add(ViewHelpKey, 15071);
		keywords.Add(MergeHelpKey, 15072);
		keywords.Add(SettingsHelpKey, 15073);
		keywords.Add(ShellHelpKey, 1509);
		Devart.Shell.Utils.CommonHelpKeywords.AddKeywordTable(keywords);
	}
}
