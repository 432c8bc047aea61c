using Devart.IoC;
using Devart.Shell;
using Devart.Shell.TextCompare;

namespace Devart.CodeCompare.Studio
{
	/// <summary>
	/// This is a basic class for the specific language actions (e.g., HTML, CSS, SQL, etc.).</summary>
	public class ChooseSpecificLanguageBaseAction : ChooseLanguageAction, ILatchedAction
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ChooseSpecificLanguageBaseAction"/> class.</summary>
		/// <param name="compareControl">A text compare control which documents to change (can't be null).</param>
		public ChooseSpecificLanguageBaseAction (Devart.FileCompare.FileCompareControl compareControl) : base(compareControl)
		{
		}

		/// <summary>
		/// Gets true if the button should looks latched (pressed).
		/// <value>Returns true if only the selected document(-s) have(-s) the same language as the action (derived class) supports.</value></summary>
		public bool Latched
		{
			get 
			{
				int index = CurrentLanguageIndex;
				// Both a mismatch across documents and an unlisted language give -1, and the check
				// keeps LanguageList from being indexed with it.
				return index != -1 && LanguageList[index] == Language;
			}
		}
	}
}
