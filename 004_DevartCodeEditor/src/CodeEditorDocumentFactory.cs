using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Devart.Shell;

namespace Devart.CodeEditor
{
	#region CodeEditorDocumentFactory

	/// <summary>
	/// Provides method for creating CodeEditorDocument.
	/// </summary>
	[Guid("39910D52-B84C-47a1-BAC0-A7147A536A4F")]
	public sealed class CodeEditorDocumentFactory : IDocumentFactory
	{
		#region Constructor

		public CodeEditorDocumentFactory()
		{
		}

		#endregion // Constructor

		#region Public Methods

		#region CreateDocument

		/// <summary>
		/// Creates a document.
		/// </summary>
		/// <param name="moniker">The document name.</param>
		/// <param name="view">A view to create.</param>
		/// <param name="createNew">Whether to create a new document.</param>
		/// <returns>The created document.</returns>
		public IDocument CreateDocument(string moniker, ref string view, bool createNew, Encoding encoding, IHierarchy hierarchy, INode item)
		{
			return CreateDocument(moniker, ref view, createNew, encoding, hierarchy, item, false);
		}
		/// <summary>
		/// Creates a document.
		/// </summary>
		/// <param name="moniker">The document name.</param>
		/// <param name="view">A view to create.</param>
		/// <param name="createNew">Whether to create a new document.</param>
		/// <param name="isModal">Whether document will be opened in modal window</param>
		/// <returns>The created document.</returns>
		public IDocument CreateDocument(string moniker, ref string view, bool createNew, Encoding encoding, IHierarchy hierarchy, INode item, bool isModal)
		{
			// Opening an existing document requires the file; null is returned, not an exception,
			// when it is missing.
			if (!createNew && !File.Exists(moniker))
				return null;
			IDocument document = null;
			// An empty view name falls back to the code editor view, and the chosen name is passed
			// back to the caller.
			if (string.IsNullOrEmpty(view))
			{
				view = CodeEditorConsts.CodeEditor;
			}
			document = new CodeEditorDocument(moniker, encoding, hierarchy, item, view);
			if (!createNew && (document as IPersistFileFormat) != null)
			{
				// A failed load disposes the half-built document, which unsubscribes its shell
				// events, before the exception is rethrown.
				try
				{
					document.Load(moniker);
				}
				catch
				{
					IDisposable disposable = document as IDisposable;
					if (disposable != null)
					{
						disposable.Dispose();
					}
					throw;
				}
			}
			return document;
		}

		#endregion  // CreateDocument

		#region IsDocumentViewSupported

		/// <summary>
		/// Checks if a view is supported for a document.
		/// </summary>
		/// <param name="moniker">The document name.</param>
		/// <param name="view">The view name.</param>
		/// <returns>True if the view is supported, false otherwise.</returns>
		public bool IsDocumentViewSupported(string moniker, string view)
		{
			// Only the code editor view is supported, whatever the file.
			return (view == CodeEditorConsts.CodeEditor);
		}

		#endregion  // IsDocumentViewSupported

		#endregion  // Public Methods
	}
	#endregion  // CodeEditorDocumentFactory
}
