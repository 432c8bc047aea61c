namespace Devart.CodeCompare.Studio
{
	/// <summary>
	/// Represents the action of setting a language to JScript if it is not currently selected.</summary>
	public class ChooseJavaScriptLanguageAction : ChooseSpecificLanguageBaseAction
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ChooseJavaScriptLanguageAction"/> class.</summary>
		/// <param name="compareControl">A text compare control which documents to change (can't be null).</param>
		public ChooseJavaScriptLanguageAction(Devart.FileCompare.FileCompareControl compareControl) : base(compareControl)
		{
		}

		/// <summary>
		/// Gets a language that will be set if the action is executed.</summary>
		public override string Language
		{
			get
			{
				// The returned name is compared by string equality against the entries of
				// LanguageList in Latched, so it has to match a registry name exactly, JScript
				// included.
				return Resources.Languages_JScript;
			}
		}
	}
}
