namespace Devart.CodeCompare.Studio
{
	/// <summary>
	/// Represents the action of setting a language to Pascal if it is not currently selected.</summary>
	public class ChoosePascalLanguageAction : ChooseSpecificLanguageBaseAction
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ChoosePascalLanguageAction"/> class.</summary>
		/// <param name="compareControl">A text compare control which documents to change (can't be null).</param>
		public ChoosePascalLanguageAction(Devart.FileCompare.FileCompareControl compareControl) : base(compareControl)
		{
		}

		/// <summary>
		/// Gets a language that will be set if the action is executed.</summary>
		public override string Language
		{
			get
			{
				return Resources.Languages_Pascal;
			}
		}
	}
}
