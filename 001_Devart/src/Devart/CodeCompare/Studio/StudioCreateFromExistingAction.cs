/*
 * Starts a file comparison from the active saved document. The action is enabled only when that
 * document is an IDependedDocument and is not new. The first side is the document's file; the
 * second is left empty but gets the same extension, so "a.cs" gives ".cs".
 */
using System;
using Devart.Shell;
using Devart.FileCompare;

namespace Devart.CodeCompare.Studio
{
	public class StudioCreateFromExistingAction : StudioCreateFileCompareAction
	{
		public StudioCreateFromExistingAction()
		{ }

		public override bool Enabled
		{
			get
			{
				return ServiceManager.Documents.ActiveDocument is IDependedDocument &&
					!ServiceManager.Documents.ActiveDocument.IsNew;
			}
		}

		protected override ComparedArgs CreateDefaultArgs()
		{
			ComparedFile file1;
			ComparedFile file2;

			file1 = new ComparedFile();
			file2 = new ComparedFile();
			file1.File = ServiceManager.Documents.ActiveDocument.Moniker;
			file2.LanguageExt = System.IO.Path.GetExtension(file1.File);
			return new ComparedArgs(null, String.Empty, 0, new ComparedFile[] { file1, file2 });
		}
	}
}
