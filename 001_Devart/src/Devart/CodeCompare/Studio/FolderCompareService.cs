using System;
using Devart.Common;

using Devart.Shell;
using Devart.Shell.Compare;

using Devart.IoC;

namespace Devart.CodeCompare.Studio
{
	/// <summary>
	/// This class provides interface that allows to launch CodeCompare Shell and perform folder comparison.
	/// </summary>
	public class FolderCompareService : IFolderCompareService
	{
		private readonly IocServiceProvider serviceProvider;

		public FolderCompareService( IocServiceProvider serviceProvider )
		{
			this.serviceProvider = serviceProvider;
		}

		#region Compare
		/// <summary>
		/// Compares the specified folders. 
		/// </summary>
		/// <param name="folder1">One of the folders to compare.</param>
		/// <param name="folder2">The second folder to compare.</param>
		/// <returns>Determines the success of the operation.</returns>
		public bool Compare(CodeCompareCloseHandler closeHandler, string folder1, string folder2 )
		{
			try
			{
				// The shell is shown before the paths are normalised so the search for an existing
				// comparison uses the canonical form.
				IpcStudioModule.ShowStudio();
				PathHelper.SetCanonicalFolderPath(ref folder1);
				PathHelper.SetCanonicalFolderPath(ref folder2);
				IActionService actionService = serviceProvider.Resolve<IActionService>();

				CompareDocument2 folderComparison = ComparisonWindows.GetComparisonByFolder(folder1, folder2);
				// A match whose window is gone counts as missing, and a new comparison is created.
				if ( folderComparison != null && folderComparison.Window != null )
					folderComparison.Window.Activate();
				else
				    actionService.GetAction<StudioCreateFolderCompareAction>().Execute(new Devart.FolderCompare.ComparedArgs(closeHandler, folder1, folder2));

				return true;
			}
			catch (Exception ex)
			{
				ServiceManager.HandleException( this, ex );
			}
			// Reached only after an exception has been reported through the shell handler.
			return false;
		}
		#endregion

		/// <summary>
		/// Shows options dialog focusing on the specified page.
		/// </summary>
		public void ShowOptionDialog(string navigateTo)
		{
			ServiceManager.Options.EditOptions(navigateTo);
		}
	}
}
