/*
 * Pushes comparison and editor options into every syntax editor of one TextCompareControl. It
 * resynchronizes when the control's local options change, when either of two option groups
 * changes, and when CompareOptions changes, and it also runs once at construction.
 * SynchronizeEditorOptions sets the modified-symbol background color, outlining, and the file size
 * limits for syntax highlighting and advanced editing.
 */
using System;
using System.Drawing;
using Devart.Shell;
using Devart.Shell.TextCompare;
using Devart.Shell.Utils;
using Devart.Shell.Compare;
using Devart.IoC;
using Devart.Shell.TextCompare;


namespace Devart.CodeCompare.Studio
{
	public class StudioFileCompareOptionsSynchronizer: IDisposable
	{
		readonly TextCompareControl compareControl;

		public StudioFileCompareOptionsSynchronizer(TextCompareControl compareControl)
		{
			this.compareControl = compareControl;
			compareControl.LocalOptionsChanged += delegate(Object sender, EventArgs e)
			{
				SynchronizeOptions();
			};

			ServiceManager.Options.OptionsChanged += new OptionsChangedEventHandler(Options_OptionsChanged);
			GlobalServices.OptionsStorage.GetOptions<CompareOptions>().OptionChanged += new CompareOptionsChangeEventHandler(Default_OptionChanged);

			SynchronizeOptions();
		}

		#region Synchronization

		public void SynchronizeEditorOptions(ISyntaxEditor editor)
		{
			// EndUpdate sits in finally so the editor leaves update mode even if reading an option
			// throws.
			editor.BeginUpdate();
			try
			{
				TextCompareOptions options = compareControl.Options;
				CompareOptions editorOptions = GlobalServices.OptionsStorage.GetOptions<CompareOptions>();

				// Modified text editors precision
				Color color = editorOptions.ModifiedColor;
				ColorProvider provider = GlobalServices.ServiceProvider.TryResolve<ColorProvider>();
				// With a color provider registered, the modified color is alpha-blended over the
				// document background; without one the raw option color is used.
				if (provider != null)
					color = ColorProvider.AlphaBlend(provider.GetDocumentBackgroundColor(), color);
				editor.SymbolsPrecisionBackgroundColor = color;

				// Outlining
				editor.SetProperty(ResourceStrings.LoadString(1148280310), options.UseOutlining);

				// File max size
				FileCompareOptionGroup applicationOptions = ServiceManager.Options.GetOptionGroup(ResourceStrings.LoadString(1148282135)) as FileCompareOptionGroup;
				if (applicationOptions != null)
				{
					bool useSyntaxHighlight = (bool)applicationOptions.GetValue(ResourceStrings.LoadString(1148281798));
					int syntaxHighlightMaxSize = ParseFileSizeLimit(applicationOptions, ResourceStrings.LoadString(1148281826));
					bool useAdvancedEditorFeatures = (bool)applicationOptions.GetValue(ResourceStrings.LoadString(1148281758));
					int advancedEditorSizeMaxSize = ParseFileSizeLimit(applicationOptions, ResourceStrings.LoadString(1148281767));

					// A disabled feature gets a limit of 0 instead of its stored size; with
					// highlighting off, SyntaxHighlightMaxSize becomes 0 whatever size is chosen.
					editor.SyntaxHighlightMaxSize = useSyntaxHighlight
						? syntaxHighlightMaxSize
						: 0;

					editor.AdvancedTextEditorFeaturesMaxSize = useAdvancedEditorFeatures
						? advancedEditorSizeMaxSize
						: 0;
				}
			}
			finally
			{
				editor.EndUpdate();
			}
		}

		#endregion Synchronization

		#region Event handlers

		void Options_OptionsChanged(string optionsId)
		{
			// Only these two option groups trigger a resynchronization; changes to any other group
			// are ignored.
			if (optionsId == ResourceStrings.LoadString(1148282135)
				|| optionsId == ResourceStrings.LoadString(1148282199))
			{
				SynchronizeOptions();
			}
		}

		void Default_OptionChanged(object sender, CompareOptionsChangeEventArgs e)
		{
			SynchronizeOptions();
		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			ServiceManager.Options.OptionsChanged -= new OptionsChangedEventHandler(Options_OptionsChanged);
			GlobalServices.OptionsStorage.GetOptions<CompareOptions>().OptionChanged -= new CompareOptionsChangeEventHandler(Default_OptionChanged);
		}

		#endregion

		#region Support functions

		protected void SynchronizeOptions()
		{
			// Units whose editor is not an ISyntaxEditor are skipped.
			foreach (CompareUnit unit in compareControl.UnitsContainer)
			{
				if (unit.Editor is ISyntaxEditor)
					SynchronizeEditorOptions((ISyntaxEditor)unit.Editor);
			}
		}

		/// <summary>
		/// Uses the stored value if it parses as an int, otherwise the group's default; if that
		/// fails too, TryParse leaves result at 0.
		/// </summary>
		private int ParseFileSizeLimit(IOptionGroup optionGroup, string optionId)
		{
			int result;
			if (int.TryParse(optionGroup.GetValue(optionId).ToString(), out result))
				return result;
			int.TryParse(optionGroup.GetDefaultValue(optionId).ToString(), out result);
			return result;
		}

		#endregion
	}
}
