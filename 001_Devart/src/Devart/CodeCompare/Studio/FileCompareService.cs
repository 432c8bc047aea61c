/*
 * Opens a file comparison in the studio on request. It shows the studio and collects the file
 * names of all items whose type isn't Unknown. If a comparison window already holds those files,
 * that window is activated. Otherwise it runs the create-file-compare action with the same items
 * turned into ComparedFile objects.
 */
using System;

using Devart.Shell;
using Devart.Shell.Compare;

using Devart.FileCompare;

using Devart.IoC;

namespace Devart.CodeCompare.Studio
{
	public class FileCompareService : IFileCompareService
	{
		private readonly IocServiceProvider serviceProvider;

		public FileCompareService( IocServiceProvider serviceProvider )
		{
			this.serviceProvider = serviceProvider;
		}

		#region IFileCompareService Members
		/// <summary>
		/// Returns true once a window is activated or the action runs; any exception goes to the
		/// shell's handler and the result is false.
		/// </summary>
		public bool  Compare( CodeCompareCloseHandler closeHandler, string sourceControl, ComparisonLayout comparisonLayout, params ComparedItemInfo[] items )
		{
			try
			{
				IpcStudioModule.ShowStudio();
				IActionService actionService = serviceProvider.Resolve<IActionService>();
				System.Collections.Generic.List<string> files = new System.Collections.Generic.List<string>();
				// Example: items [Text "a", Unknown "b"] give the lookup list ["a"]; the second
				// loop skips the same Unknown items.
				for ( int i = 0; i < items.Length; i ++ )
				{
					if ( items[ i ].Type != ComparedItemType.Unknown )
					{
						files.Add( items[ i ].FileName );
					}
				}

				FileCompareDocument fileComparison = ComparisonWindows.GetComparisonByFile( files.ToArray() );
				if ( fileComparison != null && fileComparison.Window != null )
					fileComparison.Window.Activate();
				else
				{
					System.Collections.Generic.List<ComparedFile> comparedFiles = new System.Collections.Generic.List<ComparedFile>();
					for ( int i = 0; i < items.Length; i ++ )
					{
						if ( items[ i ].Type != ComparedItemType.Unknown )
						{
							comparedFiles.Add( items[ i ].ConvertToComparedFile() );
						}
					}

					actionService.GetAction<StudioCreateFileCompareAction>().Execute( new ComparedArgs( closeHandler, sourceControl, comparisonLayout, comparedFiles.ToArray() ) );
				}

				return true;
			}
			catch (Exception ex)
			{
				ServiceManager.HandleException( this, ex );
			}
			return false;
		}
		#endregion
	}
}
