/*
 * Keeps the file panes' names in step when a document is saved under a new name. Panes register
 * through Subscribe. When a save arrives for an IDependedDocument whose parent is the active
 * document, the first subscribed unit showing the old file name is told the new moniker through
 * IFileObservationClient.NameChanged.
 */
using System;
using System.Collections.Generic;
using Devart.Shell;
using Devart.FileCompare;
using Devart.IoC;

namespace Devart.CodeCompare.Studio
{
	public class StudioFileObserver: IFileObserver, IDisposable
	{
		readonly IocServiceProvider serviceProvider;
		readonly List<FileCompareUnit> units;

		public StudioFileObserver(IocServiceProvider serviceProvider)
		{
			this.serviceProvider = serviceProvider;
			units = new List<FileCompareUnit>();
			ServiceManager.Documents.DocumentSaved += new DocumentSavedEventHandler(Documents_DocumentSaved);
		}

		void Documents_DocumentSaved(IDocument document, string oldName)
		{
			IDependedDocument dep = document as IDependedDocument;
			IDocument activeDocument = null;

            // Resolves only after CanResolve confirms an IDocument is registered; otherwise
            // activeDocument stays null and the save is ignored.
            if (serviceProvider.CanResolve(typeof(IDocument)))
            {
                activeDocument = serviceProvider.Resolve<IDocument>();
            }

			if (activeDocument != null && dep != null && dep.ParentDocument == activeDocument)
			{
				FileCompareUnit unit = null;
				foreach (FileCompareUnit u in units)
				{
					// Exact string comparison, so a path that differs only in case does not match.
					if (u.ComparedFile.File == oldName)
					{
						unit = u;
						break;
					}
				}

				if (unit != null)
				{
					((IFileObservationClient)unit).NameChanged(oldName, document.Moniker);
				}
			}
		}

		#region IFileObserver Members

		public void Subscribe(FileCompareUnit unit)
		{
			// Duplicate subscriptions are ignored, so a unit appears at most once and is notified
			// once.
			if (!units.Contains(unit))
			{
				units.Add(unit);
			}
		}

		public void Unsubscribe(FileCompareUnit unit)
		{
			if (units.Contains(unit))
			{
				units.Remove(unit);
			}
		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			units.Clear();
			ServiceManager.Documents.DocumentSaved -= new DocumentSavedEventHandler(Documents_DocumentSaved);
		}

		#endregion
	}
}
