/*
 * Specializes the base file-compare action. Each new comparison document gets a counter-based
 * unique moniker, the files are validated before running, and the document is opened in a new
 * document window.
 */
using System;
using Devart.FileCompare;
using Devart.Shell;
using Devart.Shell.Compare;

namespace Devart.CodeCompare.Studio
{
	public class StudioCreateFileCompareAction : CreateFileCompareAction
	{
		public StudioCreateFileCompareAction()
			: base()
		{

		}

		/// <summary>
		/// Static, so all instances share one sequence; passing it by ref lets MakeUniqueName
		/// advance it.
		/// </summary>
		static int counter = 1;
		protected override String GenerateMoniker()
		{
			return UniqueNameGenerator.MakeUniqueName(CodeCompareSR.FileCompareMoniker, ref counter, ResourceStrings.LoadString(1148277303));
		}

		protected override bool CheckBeforeExecuting(ComparedArgs args)
		{
			return ComparisonWindows.ValidateFiles(args.ToArray());
		}

		protected override void InstantiateDiffDoc(String docMoniker, ComparedArgs args)
		{
			IDocument document = ServiceManager.Documents.CreateDocument(docMoniker, ResourceStrings.LoadString(1148276233), Guid.Empty, true, null, null, null, false);
			ServiceManager.Windows.CreateDocumentWindow(document);
		}
	}
}
