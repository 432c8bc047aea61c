namespace Devart.CodeCompare.Studio
{
	/// <summary>
	/// Represents the action of setting a language to HTML if it is not currently selected.</summary>
	public class ChooseHTMLLanguageAction : ChooseSpecificLanguageBaseAction
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ChooseHTMLLanguageAction"/> class.</summary>
		/// <param name="compareControl">A text compare control which documents to change (can't be null).</param>
		public ChooseHTMLLanguageAction(Devart.FileCompare.FileCompareControl compareControl) : base(compareControl)
		{
		}

		/// <summary>
		/// Gets a language that will be set if the action is executed.</summary>
		public override string Language
		{
			get
			{
				// The returned name is compared by string equality against the entries of
				// LanguageList in Latched, so it has to match a registry name exactly.
				return Resources.Languages_HTML;
			}
		}
	}
}
