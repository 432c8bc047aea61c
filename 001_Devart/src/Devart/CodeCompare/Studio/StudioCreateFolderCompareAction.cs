/*
 * Opens a new folder comparison document. Execute takes its arguments, stores them in
 * ComparedArgsMap under a fresh unique moniker, then creates the document with that moniker and
 * shows it in a document window.
 */
using System;
using Devart.FolderCompare;
using Devart.Shell;
using Devart.IoC;

namespace Devart.CodeCompare.Studio
{
	public class StudioCreateFolderCompareAction: IAction
	{
		public StudioCreateFolderCompareAction()
		{

		}

		#region IAction Members

		public virtual bool Enabled
		{
			get { return true; }
		}

		/// <summary>
		/// Shared by all instances and advanced through the ref argument, so each folder comparison
		/// gets its own moniker.
		/// </summary>
		static int counter = 1;
		public String Description
		{
			get { return ResourceStrings.LoadString(1148277282); }
		}

		public bool Execute(params object[] args)
		{
			ComparedArgs comparedArgs;

			// Only a single ComparedArgs is used; no arguments, two arguments or a different type
			// all fall back to ComparedArgs.Empty.
			if (args.Length == 1 && args[0] is ComparedArgs)
			{
				comparedArgs = args[0] as ComparedArgs;
			}
			else
			{
				comparedArgs = ComparedArgs.Empty;
			}

			string moniker = UniqueNameGenerator.MakeUniqueName(CodeCompareSR.FolderCompareMoniker, ref counter, ResourceStrings.LoadString(1148280287));

			// Stored before the document is created and keyed by the same moniker the document
			// receives.
			ComparedArgsMap.Instance.Add(moniker, comparedArgs);

			IDocument document = ServiceManager.Documents.CreateDocument(moniker, ResourceStrings.LoadString(1148276233), Guid.Empty, true, null, null, null, false);
			ServiceManager.Windows.CreateDocumentWindow(document);
			return true;
		}

		#endregion
	}
}
