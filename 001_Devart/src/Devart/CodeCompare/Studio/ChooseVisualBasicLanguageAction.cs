namespace Devart.CodeCompare.Studio
{
	/// <summary>
	/// Represents the action of setting a language to Visual Basic if it is not currently selected.</summary>
	public class ChooseVisualBasicLanguageAction : ChooseSpecificLanguageBaseAction
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ChooseVisualBasicLanguageAction"/> class.</summary>
		/// <param name="compareControl">A text compare control which documents to change (can't be null).</param>
		public ChooseVisualBasicLanguageAction(Devart.FileCompare.FileCompareControl compareControl) : base(compareControl)
		{
		}

		/// <summary>
		/// Gets a language that will be set if the action is executed.</summary>
		public override string Language
		{
			get
			{
				return Resources.Languages_VisualBasic;
			}
		}
	}
}
