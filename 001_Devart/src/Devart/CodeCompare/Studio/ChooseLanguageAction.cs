using System;
using System.Linq;
using Devart.IoC;
using Devart.Shell;
using Devart.Shell.TextCompare;

namespace Devart.CodeCompare.Studio
{
	/// <summary>
	/// Represents the action of setting a specific language to the selected text documents.</summary>
	public class ChooseLanguageAction : IAction
	{
		private readonly Devart.FileCompare.FileCompareControl fileCompare;

		/// <summary>
		/// Null or empty means no fixed language, so IAction.Execute falls back to its first
		/// argument.
		/// </summary>
		private string language;

		/// <summary>
		/// Initializes a new instance of the <see cref="ChooseLanguageAction"/> class.</summary>
		/// <param name="compareControl">A text compare control which documents to change (can't be null).</param>
		public ChooseLanguageAction (Devart.FileCompare.FileCompareControl compareControl)
		{
			this.fileCompare = compareControl;
		}

		/// <summary>
		/// Gets a list of the available languages.</summary>
		public string[] LanguageList
		{
			get
			{
				return LanguageRegistry.GetLanguageNames();
			}
		}

		/// <summary>
		/// Gets or sets a language that will be set if the action is executed.</summary>
		public virtual string Language
		{
			get
			{
				return language;
			}
			set
			{
				language = value;
			}
		}

		/// <summary>
		/// Gets the index of the selected language from the built-in language list.</summary>
		/// <value>Returns -1 in the next cases: documents have the different languages; or some document isn't ISyntaxEditor instance from IDF; or the language is not in the language list.</value>
		public int CurrentLanguageIndex
		{
			get
			{
				// Unknown marks "nothing seen yet"; with no visible units it stays Unknown and the
				// index lookup decides the result.
				LanguageTypes currentLanguage = LanguageTypes.Unknown;

				foreach (CompareUnit compareUnit in fileCompare.UnitsContainer.VisibleUnits)
				{
					if (compareUnit.Editor is ISyntaxEditor)
					{
						LanguageTypes language = ((ISyntaxEditor)compareUnit.Editor).LanguageType;
						// A first editor reporting Unknown is indistinguishable from none seen, so
						// a later differing language is not treated as a mismatch.
						if (currentLanguage != LanguageTypes.Unknown && currentLanguage != language)
							return -1;

						currentLanguage = language;
					}
					else
						return -1;
				}

				// If the resolved name is not in LanguageList, IndexOf gives -1, the same value as
				// a mismatch.
				return Array.IndexOf<string>(this.LanguageList, LanguageRegistry.GetLanguageName(currentLanguage));
			}
		}

		/// <summary>
		/// Sets a specified language to the selected documents if is not set yet.</summary>
		/// <param name="languageName">A new language name (one of the LanguageList).</param>
		public bool Execute(string languageName)
		{
			LanguageTypes lang = LanguageRegistry.ParseLanguage(languageName);
			// The extension is looked up before the language check, so it is computed even for an
			// unknown name.
			string extension = LanguageRegistry.GetDefaultExtension(languageName);
			// An unrecognised name changes nothing but Execute still returns true.
			if (lang != LanguageTypes.Unknown)
			{
				foreach (Devart.FileCompare.FileCompareUnit compareUnit in fileCompare.UnitsContainer)
				{
					ISyntaxEditor documentEditor = compareUnit.Editor as ISyntaxEditor;
					if (documentEditor != null)
					{
						if (documentEditor.LanguageType != lang)
						{
							// The extension is set before LanguageType, only on editors whose
							// language actually differs.
							compareUnit.SetExtension(extension, false);
							documentEditor.LanguageType = lang;
						}
					}
				}
				// Recompare runs once after all units are updated, even when no editor changed.
				fileCompare.RecompareTexts();
			}

			return true;
		}

		/// <summary>
		/// Returns true if selected document(-s) supports(-t) languages.</summary>
		public bool Enabled
		{
			get
			{
				foreach (CompareUnit documentWindow in fileCompare.UnitsContainer)
				{
					if (documentWindow.Editor is ISyntaxEditor)
						return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Gets a text that describes what action does. Used in action list to minimalize the amount of code.</summary>
		public string Description
		{
			get
			{
				return Resources.Action_ChangeLanguage_Description;
			}
		}

		bool IAction.Execute(params object[] args)
		{
			// Derived actions fix Language, so their arguments are ignored; otherwise args must
			// hold at least one non-null element.
			if (!string.IsNullOrEmpty(Language))
				return Execute(Language);

			return Execute(args[0].ToString());
		}

	}
}
