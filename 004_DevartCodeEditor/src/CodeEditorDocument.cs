/*
 * Holds the text of one file opened in the code editor, loads and saves it with its detected
 * encoding and line ends, and reports modified state to its window and to an optional parent
 * document. Text lives in textBuffer while no editor control exists; after CreateView builds one,
 * GetText and SetText go to the control instead. Load and CreateView set the loading flag around
 * their text assignment, so OnTextChanged does not report those writes as edits. The handlers the
 * constructor adds to the window and document services are removed again in Dispose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Runtime;
using System.Text;
using System.Threading;
using Devart.Shell;
using Devart.Shell.Compare;
using Devart.Shell.Utils;

namespace Devart.CodeEditor
{
	#region CodeEditorDocument

	/// <summary>
	/// Implements CodeEditorDocument.
	/// </summary>
	public class CodeEditorDocument: Document, IDependedDocument, ILoadingNotifier, IPersistFileFormat, IStatusBarUser, ISupportEncoding
	{
		#region Private Fields

		/// <summary>
		/// The single editor control; it is null when no view has been created and after Dispose,
		/// which is why most members check it before use.
		/// </summary>
		CodeEditor editor;
		/// <summary>
		/// True only while Load or CreateView assigns text, so the TextChanged handler skips the
		/// modified notification for those writes.
		/// </summary>
		bool loading;
		/// <summary>
		/// Holds the text while no editor exists; once the editor is created, the editor's Text is
		/// read and written instead.
		/// </summary>
		string textBuffer;
		/// <summary>
		/// May be null; the Encoding property then returns Encoding.Default.
		/// </summary>
		Encoding encoding;
		/// <summary>
		/// Line end written on save; it starts as CRLF and Load replaces it with the one detected
		/// in the file.
		/// </summary>
		string currentEOL;
		IDocument parentDocument;
		bool disposed;
		/// <summary>
		/// Backing delegates for the Closed and Loading events, updated lock-free by their
		/// accessors.
		/// </summary>
		EventHandler closed;
		EventHandler loadingEventHandler;

		#endregion  // Private Fields

		#region Constructor

		public CodeEditorDocument(string fileName, Encoding encoding, IHierarchy hierarchy, INode item, string primaryView) : base(hierarchy, item, primaryView)
		{
			// Line ends default to CRLF until Load detects the file's own.
			SetEncoding(encoding, "\r\n");
			FileName = fileName;
			this.Name = Path.GetFileName(fileName);
			views.Add(new DocumentView(primaryView, GlossaryRes.Code, CodeEditorConsts.CodeEditor, string.Empty, -1));
			// CreateView builds the editor control here if the new primary view has no control
			// yet.
			CreateView(views[primaryView]);
			// Both service subscriptions are undone in Dispose; as long as they stay, the services
			// keep a reference to this document.
			ServiceManager.Windows.WindowActivated += new WindowEventHandler(OnWindowActivated);
			ServiceManager.Documents.DocumentSaving += new DocumentSavingEventHandler(OnDocumentSaving);
		}

		#endregion // Constructor

		#region Destructor

		#region Dispose

		protected override void Dispose(bool disposing)
		{
			// The disposed flag makes second and later calls do nothing.
			if (!disposed)
			{
				disposed = true;
				if (disposing)
				{
					// A new delegate for the same instance method compares equal, so this removes
					// the handler added in the constructor.
					ServiceManager.Windows.WindowActivated -= new WindowEventHandler(OnWindowActivated);
					ServiceManager.Documents.DocumentSaving -= new DocumentSavingEventHandler(OnDocumentSaving);
					if (editor != null)
					{
						editor.TextChanged -= new TextChangedEventHandler(OnTextChanged);
						editor.CaretPositionChanged -= new EventHandler(OnCaretPositionChanged);

						// The field is cleared before the control is disposed, so members that
						// check editor for null fall back to their defaults instead of reaching a
						// control that is being torn down.
						CodeEditor tempEditor = editor;
						editor = null;

						tempEditor.Dispose();
					}
					parentDocument = null;
				}
				base.Dispose(disposing);
			}
		}

		#endregion // Dispose

		#endregion // Destructor

		#region Public Properties

		#region Closed

		public event EventHandler Closed
		{
			add
			{
				EventHandler oldHandler, originalHandler;
				// Lock-free add: combine with the current delegate and store the result only if no
				// other thread changed the field in between, otherwise retry with the newer value.
				do
				{
					originalHandler = closed;
					EventHandler newHandler = (EventHandler)Delegate.Combine(originalHandler, value);
					oldHandler = Interlocked.CompareExchange(ref closed, newHandler, originalHandler);
				} while (oldHandler != originalHandler);
			}
			remove
			{
				EventHandler oldHandler, originalHandler;
				// The same retry loop for removal; removing a handler that was never added leaves
				// the delegate unchanged.
				do
				{
					originalHandler = closed;
					EventHandler newHandler = (EventHandler)Delegate.Remove(originalHandler, value);
					oldHandler = Interlocked.CompareExchange(ref closed, newHandler, originalHandler);
				} while (oldHandler != originalHandler);
			}
		}

		#endregion  // Closed

		#region Modified

		/// <summary>
		/// Gets whether the document is modified.
		/// </summary>
		public override bool Modified
		{
			get
			{
				// The document counts as modified if either the base state or the editor's own
				// flag says so.
				bool result = base.Modified;
				if (!result && editor != null)
				{
					result = editor.Modified;
				}
				return result;
			}
		}

		#endregion  // Modified

		#region FileName

		/// <summary>
		/// Gets or sets the document file name.
		/// </summary>
		public override string FileName
		{
			get { return base.FileName; }
			set { base.FileName = value; }
		}
		
		#endregion  // FileName

		#region Moniker

		public override string Moniker
		{
			get { return base.Moniker; }
		}

		#endregion  // Moniker

		#region UndoManager

		public override object UndoManager
		{
			get
			{
				// Undo history belongs to the editor control whenever one exists.
				if (editor != null)
				{
					return editor.UndoManager;
				}
				return base.UndoManager;
			}
		}

		#endregion  // UndoManager

		#region CurrentEOL

		/// <summary>
		/// Gets or sets current end line char type.
		/// </summary>
		public string CurrentEOL
		{
			get { return currentEOL; }
			set
			{
				// Changing the line end keeps the current encoding.
				if (currentEOL != value)
					SetEncoding(Encoding, value);
			}
		}

		#endregion  // CurrentEOL

		#region Internal Methods

		#region SetEncoding

		/// <summary>
		/// Sets document encoding and end line char type.
		/// </summary>
		/// <param name="newEncoding">New document text encoding.</param>
		/// <param name="newEOL">New end line char type.</param>
		private void SetEncoding(Encoding newEncoding, string newEOL)
		{
			encoding = newEncoding;
			currentEOL = newEOL;
		}

		#endregion  // SetEncoding

		#region GetText

		/// <summary>
		/// Gets the document text.
		/// </summary>
		/// <returns>Document text.</returns>
		private string GetText()
		{
			if (editor != null)
			{
				return editor.Text;
			}
			else
			{
				return textBuffer;
			}
		}

		#endregion  // GetText

		#region SetText

		/// <summary>
		/// Sets the document text.
		/// </summary>
		/// <param name="value">New document text.</param>
		private void SetText(string value)
		{
			if (editor != null)
			{
				editor.Text = value;
			}
			else
			{
				textBuffer = value;
			}
		}

		#endregion  // SetText

		#endregion  // Internal Methods

		#endregion	// Presentation Methods

		#region Public Methods

		#region MapLogicalView
		/// <summary>
		/// Maps a logical view to a physical view. 
		/// </summary>
		/// <param name="viewName"> The logical view name.</param>
		/// <returns>A physical view name.</returns>
		public override string MapLogicalView(string viewName)
		{
			// Matching ignores case and returns the constant itself, so any casing of the editor
			// view name maps to CodeEditorConsts.CodeEditor; null, empty and other names map to an
			// empty string.
			if (string.IsNullOrEmpty(viewName))
			{
				return string.Empty;
			}
			if (viewName.Equals(CodeEditorConsts.CodeEditor, StringComparison.OrdinalIgnoreCase))
			{
				return CodeEditorConsts.CodeEditor;
			}
			return string.Empty;
		}

		#endregion // MapLogicalView

		#region Load

		/// <summary>
		/// Loads a documennt from a file.
		/// </summary>
		/// <param name="fileName">The name of file to load a document from.</param>
		public override void Load(string fileName)
		{
			FileName = fileName;
			this.Name = Path.GetFileName(fileName);
			try
			{
				// The megabytes to reserve are four times the file size in MB, rounded down, plus
				// one: a 3 MB file gives 3*4+1 = 13, and an empty file gives 1.
				long length = FileUtils.GetFileLength(fileName);
				if (length > 0)
					length = length * 4 / (1024 * 1024) + 1;
				else
					length = 1;

				// Throws InsufficientMemoryException before reading if that much memory is not
				// likely to be available, which the catch below turns into a file-too-large
				// message. Mono has no MemoryFailPoint, so the check is made on Windows only.
				using (MemoryFailPoint memoryFailPoint = Environment.OSVersion.Platform == PlatformID.Win32NT ? new MemoryFailPoint((int)length) : null)
				{
					using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
					{
						Encoding encoding;
						// The encoding detected from the stream is stored together with the line
						// end found in the decoded text.
						string text = StreamCompareHelper.ReadText(stream, out encoding);
						SetEncoding(encoding, EncodingUtils.GetNewLine(text, true));
						// If the check rejects the text, the load stops before any text is
						// assigned.
						if (!CanOpenText(text))
							throw new OperationAbortedException();

						// Loading handlers run before the text is assigned, and the flag keeps
						// that assignment from marking the document modified.
						loading = true;
						if (loadingEventHandler != null)
						{
							loadingEventHandler(this, EventArgs.Empty);
						}
						SetText(text);
						loading = false;
						isNew = false;
						// Read-only follows the file's attribute at load time.
						ReadOnly = (File.Exists(fileName) && (File.GetAttributes(fileName) & FileAttributes.ReadOnly) != 0);
						SetModified(false);
					}
				}
			}
			catch (InsufficientMemoryException)
			{
				throw new MessageException(string.Format(CultureInfo.InvariantCulture, ErrorsRes.FileSizeTooLarge, fileName));
			}
			catch (OutOfMemoryException)
			{
				throw new MessageException(string.Format(CultureInfo.InvariantCulture, ErrorsRes.FileSizeTooLarge, fileName));
			}
		}

		#endregion  // Load

		#region Save

		/// <summary>
		/// Saves a document to a file.
		/// </summary>
		/// <param name="fileName">The name of file to save a document to.</param>
		public override void Save(string fileName, int formatIndex, bool saveCopy)
		{
			// An empty name falls back to the document's current FileName.
			if (string.IsNullOrEmpty(fileName))
			{
				if (FileName != null)
				{
					fileName = FileName;
				}
				else
				{
					fileName = string.Empty;
				}
			}

			string str = GetText();
			// Single-byte encodings can't hold every character, so the text is round-tripped in
			// 10000-character chunks; a 25000-character text is checked as 10000, 10000 and 5000.
			// The first chunk that doesn't come back equal switches the document to UTF-8 for this
			// save and later ones.
			if (this.Encoding.IsSingleByte)
			{
				for (int i = 0; i < str.Length; i += 10000)
				{
					string s = str.Substring(i, Math.Min(10000, str.Length - i));
					byte[] chars = Encoding.GetBytes(s);
					if (Encoding.GetString(chars) != s)
					{
						Encoding = UTF8Encoding.UTF8;
						break;
					}
				}
			}
			// The writer is created after that check so it uses the final encoding, and it
			// replaces any existing file.
			StreamWriter writer = new StreamWriter(fileName, false, Encoding);

			try
			{
				// Only CRLF pairs are converted: with CurrentEOL set to LF, "a\r\nb" is written as
				// "a\nb".
				if (this.CurrentEOL != "\r\n")
				{
					str = str.Replace("\r\n", this.CurrentEOL);
				}
				writer.Write(str);
				writer.Flush();
			}
			finally
			{
				writer.Close();
			}
			// Saving a copy leaves the document's name and state as they were.
			if (saveCopy)
				return;

			isNew = false;
			// A save under a new name moves FileName and name to it; the window is told directly
			// only while the document is unmodified, and SetModified below then clears the
			// modified state in either case.
			if (fileName != FileName)
			{
				FileName = fileName;
				this.name = Path.GetFileName(fileName);
				if (!Modified)
				{
					if (Window != null)
					{
						Window.OnDocumentStateChanged();
					}
				}
			}
			SetModified(false);
		}

		#endregion  // Save

		#region OpenView

		/// <summary>
		/// Opens a specified view of the document.
		/// </summary>
		/// <param name="view">The view to open.</param>
		public override void OpenView(IDocumentView view)
		{
			// A view without a control gets one first, and CreateView also makes the view visible.
			if (view.Control == null)
			{
				CreateView(view);
			}
			base.OpenView(view);
		}

		#endregion  // OpenView

		#region OnClose

		/// <summary>
		/// Performs actions on document closing.
		/// </summary>
		public override void OnClose()
		{
			base.OnClose();
			// Errors keyed by this document's moniker are cleared only when the error list service
			// is already loaded, so closing does not load it.
			if (ServiceManager.IsServiceLoaded(typeof(IErrorListService)))
			{
				ServiceManager.ErrorList.RemoveErrors(Moniker);
			}
			// Closed handlers run after the base close and the error cleanup.
			if (closed != null)
			{
				closed(this, EventArgs.Empty);
			}
		}

		#endregion // OnClose

		#region SetModified

		/// <summary>
		/// Sets the document Modified property value.
		/// </summary>
		/// <param name="modified">The new value.</param>
		public override void SetModified(bool modified)
		{
			// The editor's flag is set as well, because Modified also reads it; clearing only the
			// base flag would leave the document reported as modified.
			if (editor != null)
			{
				editor.Modified = modified;
			}
			base.SetModified(modified);
			// Only the parent's window is notified here, and only when this document has a window
			// of its own.
			if (this.Window != null)
			{
				if (ParentDocument != null)
					ParentDocument.Window.OnDocumentStateChanged();
			}
		}

		#endregion // SetModified

		#region GetFormatList

		/// <summary>
		/// Retrieves a list of formats supported by a document.
		/// </summary>
		/// <param name="formatList">The list of formats supported.</param>
		/// <param name="currentFormatIndex">Index of a format that corresponds to a current file extension.</param>
		public override void GetFormatList(IList formatList, ref int currentFormatIndex)
		{
			formatList.Clear();
			string docExt = string.Empty;
			string filter;
			// Builds "*" plus the lowercased extension, so "Query.SQL" gives "*.sql"; a name with
			// no dot leaves docExt empty and no match is tried.
			int lastIndex = FileName.LastIndexOf('.');
			if (lastIndex != -1)
			{
				docExt = "*" + FileName.Substring(lastIndex).ToLower();
			}
			List<string> extList = new List<string>(BrowseControl.FileExtensions);
			// Each insert goes two places before the end of the grown list, so the three entries
			// keep their order just ahead of the last two: [A,B,C,D] becomes
			// [A,B,Program,FormatCSource,FormatDelphi,C,D].
			extList.Insert(extList.Count - 2, ResManager.GetString("Program"));
			extList.Insert(extList.Count - 2, ResManager.GetString("FormatCSource"));
			extList.Insert(extList.Count - 2, ResManager.GetString("FormatDelphi"));
			foreach (string s in extList)
			{
				formatList.Add(s);
			}
			if (!string.IsNullOrEmpty(docExt))
			{
				for (int i = 0; i < extList.Count; i++)
				{
					filter = extList[i];
					// A filter is read as the text after its last '|', lowercased and split on
					// ';', so "Files|*.sql;*.txt" gives "*.sql" and "*.txt"; the first filter that
					// lists docExt wins.
					int pipPosition = filter.LastIndexOf('|');
					string filterExt = filter.Substring(pipPosition + 1, filter.Length - pipPosition - 1).ToLower();
					if (Array.IndexOf(filterExt.Split(';'), docExt) >= 0)
					{
						currentFormatIndex = i;
						break;
					}
				}
			}
			// If nothing matched and the caller passed -1, the last format is chosen.
			if (currentFormatIndex == -1)
				currentFormatIndex = formatList.Count - 1;
		}

		#endregion // GetFormatList

		#endregion  // Public Methods

		#region Methods

		#region CreateView

		/// <summary>
		/// Creates a view.
		/// </summary>
		/// <param name="view">A document view to create a control for.</param>
		private void CreateView(IDocumentView view)
		{
			if (view.Control == null)
			{
				// Only one editor is kept; creating a view replaces the field with a new control. The
				// text is taken before, while it is still in textBuffer.
				string text = GetText();
				editor = new CodeEditor((ISyntaxEditor)ServiceManager.TextEditors.CreateEditor(TextEditorType.Synex));
				editor.SetProperty("EOLVisible", false);
				editor.TextChanged += new TextChangedEventHandler(OnTextChanged);
				editor.CaretPositionChanged += new EventHandler(OnCaretPositionChanged);
				((DocumentView)view).Control = editor;
				editor.Document = this;
				// The loading flag keeps the assignment of the earlier text from counting as an
				// edit.
				loading = true;
				editor.Text = text;
				loading = false;
			}
			view.Visible = true;
		}

		#endregion  // CreateView

		#region NotifyModified

		private void NotifyModified()
		{
			if (Window != null)
			{
				Window.OnDocumentStateChanged();
				// The parent document's window is refreshed as well, so its state follows changes
				// in this dependent document.
				if (ParentDocument != null)
					ParentDocument.Window.OnDocumentStateChanged();
			}
		}

		#endregion  // NotifyModified

		#region OnTextChanged

		private void OnTextChanged(ITextEditor sender, TextChangedEventArgs e)
		{
			if (!loading)
			{
				NotifyModified();
			}
		}

		#endregion  // OnTextChanged

		#region OnCaretPositionChanged

		private void OnCaretPositionChanged(object sender, EventArgs e)
		{
			SetInfo();
		}

		#endregion  // OnCaretPositionChanged

		#region OnWindowActivated

		private void OnWindowActivated(IWindow window)
		{
			// When this document's own window is activated, activation passes to the parent
			// document's window if there is one.
			if (ParentDocument != null && window == Window && ParentDocument.Window != null)
			{
				ServiceManager.Windows.ActiveWindow = ParentDocument.Window;
			}
		}

		#endregion  // OnWindowActivated

		#region OnDocumentSaving

		private void OnDocumentSaving(IDocument document, ref SaveOptions saveOptions, ref string saveFileName, ref bool saveCopy)
		{
			// While this document is new, the name passed to a save is set to null; the document
			// argument is not compared with this.
			if (IsNew)
			{
				saveFileName = null;
			}
		}

		#endregion  // OnDocumentSaving

		#endregion  // Methods

		#region ISupportEncoding

		public virtual Encoding Encoding
		{
			get
			{
				if (encoding == null)
				{
					// Falls back to the system default encoding when none was set.
					return Encoding.Default;
				}
				return encoding;
			}
			set
			{
				// Changing the encoding keeps the current line end.
				if (encoding != value)
					SetEncoding(value, CurrentEOL);
			}
		}

		#endregion // ISupportEncoding

		#region IDependedDocument

		public IDocument ParentDocument
		{
			get { return parentDocument; }
			set { parentDocument = value; }
		}

		#endregion // IDependedDocument

		#region IStatusBarUser

		public bool UseStatusBar
		{
			get
			{
				// This requires an editor; unlike SetInfo, it does not check for null.
				return editor.UseStatusBar;
			}
			set
			{
				editor.UseStatusBar = value;
			}
		}

		public void SetInfo()
		{
			if (editor != null)
				editor.SetInfo();
		}

		#endregion // IStatusBarUser

		#region ILoadingNotifier

		public event EventHandler Loading
		{
			add
			{
				EventHandler oldHandler, originalHandler;
				do
				{
					originalHandler = loadingEventHandler;
					EventHandler newHandler = (EventHandler)Delegate.Combine(originalHandler, value);
					oldHandler = Interlocked.CompareExchange(ref loadingEventHandler, newHandler, originalHandler);
				} while (oldHandler != originalHandler);
			}
			remove
			{
				EventHandler oldHandler, originalHandler;
				do
				{
					originalHandler = loadingEventHandler;
					EventHandler newHandler = (EventHandler)Delegate.Remove(originalHandler, value);
					oldHandler = Interlocked.CompareExchange(ref loadingEventHandler, newHandler, originalHandler);
				} while (oldHandler != originalHandler);
			}
		}

		#endregion // ILoadingNotifier
	}
	#endregion  // CodeEditorDocument
}
