using System;
using System.IO;
using System.Text;
using Devart.Shell;

/// <summary>
/// A base document factory that creates documents for a single file extension.</summary>
internal abstract class DocumentFactoryBase : IDocumentFactory
{
	/// <summary>
	/// Returns the lower-case file extension (without a dot) that the factory supports.</summary>
	protected abstract string SupportedExtension();

	/// <summary>
	/// Whether the name is one the factory's comparison put its arguments under; such a name opens
	/// here whatever its extension (the extension and the name come from different resource strings).</summary>
	protected abstract bool IsComparisonMoniker(string fileName);

	/// <summary>
	/// Creates a document for the specified file.</summary>
	protected abstract IDocument CreateDocumentCore(string fileName, IHierarchy hierarchy, INode node, string caption);

	public IDocument CreateDocument(string fileName, ref string caption, bool isNew, Encoding encoding, IHierarchy hierarchy, INode node, bool forceOpen)
	{
		IDocument document;
		// A name that is not a file document keeps an empty extension and so never matches a
		// supported one.
		string extension = string.Empty;
		if (ServiceManager.Documents.IsFileDocument(fileName))
			extension = Path.GetExtension(fileName).TrimStart('.').ToLower();

		document = null;
		try
		{
			// Returning null tells the caller this factory does not handle the file; encoding and
			// forceOpen are not used here.
			if (extension != SupportedExtension() && !IsComparisonMoniker(fileName))
				return null;

			if (string.IsNullOrEmpty(caption))
				caption = Devart.CodeCompare.Studio.Resources.DefaultDocumentCaption;
			document = CreateDocumentCore(fileName, hierarchy, node, caption);
			// New documents are created without loading the file.
			if (!isNew)
				document.Load(fileName);
		}
		catch
		{
			// If Load fails the partly created document is disposed before the exception is
			// rethrown, so the caller never gets a half-loaded one.
			IDisposable disposable = document as IDisposable;
			if (disposable != null)
				disposable.Dispose();
			throw;
		}
		return document;
	}

	public IDocument CreateDocument(string fileName, ref string caption, bool isNew, Encoding encoding, IHierarchy hierarchy, INode node)
	{
		return CreateDocument(fileName, ref caption, isNew, encoding, hierarchy, node, false);
	}

	public bool IsDocumentViewSupported(string fileName, string viewName)
	{
		return false;
	}
}
