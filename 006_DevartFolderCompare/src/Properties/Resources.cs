namespace Devart.Properties
{
	/// <summary>
	/// Plain texts of this assembly's actions and dialogs.
	/// </summary>
	internal static class Resources
	{
		/// <summary>
		/// The options page that the options command opens.
		/// </summary>
		internal static string FormOptionTitle
		{
			get { return "Folder Differences"; }
		}

		internal static string TxtReverseComparison
		{
			get { return "Swap Folders"; }
		}

		internal static string TxtShowFileSizeColumn
		{
			get { return "Show File Size Column"; }
		}

		internal static string TxtShowHideOptions
		{
			get { return "Options..."; }
		}
	}
}
