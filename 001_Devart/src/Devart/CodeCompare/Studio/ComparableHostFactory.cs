/*
 * Creates the comparable host for one compared file. A blank file name is replaced by a numbered
 * "[Empty n]" name, and the file gets a language extension from the options when none is set. The
 * method then opens a shell document for the file, with duplicate monikers allowed only for that
 * call. It links the document to the parent document taken from the service provider and wraps it
 * in a ComparableHost.
 */
using System;
using System.IO;
using System.Windows.Forms;

using Devart.Shell;
using Devart.Shell.Compare;
using Devart.Shell.Utils;

using Devart.IoC;

using Devart.CodeCompare.Studio;

namespace Devart.CodeCompare.Studio
{
	public class ComparableHostFactory : Devart.FileCompare.IComparableHostFactory
	{
		/// <summary>
		/// Static, so numbering is shared by all factories: the first blank file becomes "[Empty
		/// 1]" and the next "[Empty 2]".
		/// </summary>
		private static int counter = 0;

		#region IDiffHostFactory Members

		public Devart.Shell.TextCompare.IComparableHost CreateHost( System.IServiceProvider serviceProvider, Devart.FileCompare.FileCompareUnit compareUnit )
		{		
			bool emptyFileMode = false;
			Devart.FileCompare.ComparedFile comparedFile = compareUnit.ComparedFile;
			
			// A name that is empty or only whitespace switches to empty-file mode.
			if ( String.IsNullOrEmpty( comparedFile.File.Trim() ) )
			{
				emptyFileMode = true;
				if ( String.IsNullOrEmpty( comparedFile.LanguageExt ) )
				{
					// The DefaultLanguage option chooses the extension; ".txt" is used when the
					// group isn't a FileCompareOptionGroup.
					FileCompareOptionGroup group = ServiceManager.Options.GetOptionGroup(StudioEditorOptionGroup.GroupID) as FileCompareOptionGroup;
					if ( group != null )
						comparedFile.LanguageExt = LanguageRegistry.GetDefaultExtension( (string)group.GetValue( "DefaultLanguage" ) );
					else
						comparedFile.LanguageExt = ".txt";
				}
				counter ++;
				comparedFile.File = string.Format( "[Empty {0}]", counter );
				if ( string.IsNullOrEmpty( comparedFile.Title ) )
				{
					comparedFile.Title = comparedFile.File;
				}
			}

			// The flag is on only while the document is created, and finally turns it off again
			// even if creation throws.
			ServiceManager.GetService<IShell>().InitParameters.Features.EnableDuplicateMonikers = true;
			IDocument document;
			Devart.Shell.TextCompare.IComparableHost host;
			try
			{
				// Trailing backslashes are dropped, so "C:\dir\" becomes "C:\dir".
				document = ServiceManager.Documents.CreateDocument( comparedFile.File.TrimEnd( new char[] { '\\' } ), StudioConsts.DiffDockingName, Guid.Empty, emptyFileMode, null, null, null, false );
				if ( document is IDependedDocument )
				{
					((IDependedDocument)document).ParentDocument = (IDocument)serviceProvider.GetService( typeof( IDocument ) );
				}
				host = new ComparableHost( document, compareUnit);
			}
			finally
			{
				ServiceManager.GetService<IShell>().InitParameters.Features.EnableDuplicateMonikers = false;
			}

			return host;
		}

		#endregion
	}
}
