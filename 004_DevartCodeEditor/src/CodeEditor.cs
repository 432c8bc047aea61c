/*
 * Hosts an ISyntaxEditor control inside a FixedControl and exposes it through many editor,
 * clipboard, search and command interfaces, forwarding nearly every member to that inner editor.
 * The constructor docks the inner control, subscribes to its events and re-raises them with this
 * object as sender, listens for document saves and palette changes, and registers command handlers
 * for intellisense, outlining, commenting and go to definition. Several interfaces are reached by
 * casting the inner editor; some casts are checked with "is" or "as", others are direct and throw
 * when it lacks that interface. Dispose undoes the subscriptions, closes the document, disposes
 * the inner editor and raises Closed, and the isDisposed flag then makes command routing report
 * Disabled.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace Devart.CodeEditor
{
	using System;
	using System.Collections.Generic;

	using Devart.FileCompare;
	using Devart.Shell;
	using Devart.Shell.Compare;
	using Devart.Shell.LanguageService;
	using Devart.Shell.TextCompare;
	using System.Text;

	public class CodeEditor : FixedControl, ICloseNotify, ISavableEditor, IWarningProvider, IClipboardUser, ICodeEditor, ICollapsableEditor, ICommandTarget, ICustomizableTextEditor, IDocumentViewControl, IFilterCommands, IHelpContextProvider, ILoadingNotifier, IPropertyProvider, IStatusBarUser, ISyntaxEditor, ITextEditor, ITextEditorEx, ITextSearchProvider, IEncodingProvider
	{
		/// <summary>
		/// The wrapped editor, which every forwarding member depends on; it is disposed by this
		/// control's Dispose, so its lifetime ends with this wrapper.
		/// </summary>
		private ISyntaxEditor syntaxEditor;
		/// <summary>
		/// Created empty in the constructor and handed out by GetWarnings; nothing in this class
		/// adds to it.
		/// </summary>
		private WarningCollection warnings;
		/// <summary>
		/// Set after the first exception thrown by a TextPainted subscriber so that only that first
		/// one is reported to the user; it is not reset anywhere in this class.
		/// </summary>
		private bool paintingExceptionOccurred;
		/// <summary>
		/// Makes Dispose run its teardown once and makes InvokeCommand and UpdateCommand return
		/// Disabled afterwards.
		/// </summary>
		private bool isDisposed;

		public CodeEditor(ISyntaxEditor syntaxEditor)
		{
			// Must be stored before the calls below, since SubscribeToEvents and
			// RegisterCommandHandlers both go through this field.
			this.syntaxEditor = syntaxEditor;

			((Control)this.syntaxEditor).Dock = DockStyle.Fill;
			this.Controls.Add((Control)syntaxEditor);

			SubscribeToEvents();

			// These services live beyond this control, so their handlers keep it reachable until
			// Dispose removes them.
			ServiceManager.Documents.DocumentSaved += new DocumentSavedEventHandler(OnDocumentSaved);
			GdiPlusDiffPalette.Instance.Changed += new EventHandler(Palette_Changed);

			warnings = new WarningCollection();

			// RegisterCommandHandlers forwards to the inner editor, which stores the pairs; each
			// pair is an invoke callback and an update callback, and the update callbacks decide
			// whether the command is enabled.
			RegisterCommandHandlers(ContextMenuManager.Identifiers.QuickInfo, MenuManager.Identifiers.StandardCommandGroup, new CommandHandler(Invoke_QuickInfo), new CommandHandler(Update_Intellisense));
			RegisterCommandHandlers(Composition.VSShellConsts.EditListMembersCmd, MenuManager.Identifiers.StandardCommandGroup, new CommandHandler(Invoke_ListMembers), new CommandHandler(Update_Intellisense));
			RegisterCommandHandlers(ContextMenuManager.Identifiers.CompleteWord, MenuManager.Identifiers.StandardCommandGroup, new CommandHandler(Invoke_CompleteWord), new CommandHandler(Update_Intellisense));
			RegisterCommandHandlers(ContextMenuManager.Identifiers.ParameterInfo, MenuManager.Identifiers.StandardCommandGroup, new CommandHandler(Invoke_ParameterInfo), new CommandHandler(Update_Intellisense));
			// The four outlining commands share Update_Outlining, so they are enabled or disabled
			// together by CanOutlining.
			RegisterCommandHandlers(ContextMenuManager.Identifiers.CollapseToDefinitions, MenuManager.Identifiers.StandardCommandGroup, new CommandHandler(Invoke_CollapseToDefinitions), new CommandHandler(Update_Outlining));
			RegisterCommandHandlers(ContextMenuManager.Identifiers.ToggleOutlining, MenuManager.Identifiers.StandardCommandGroup, new CommandHandler(Invoke_ToggleOutlining), new CommandHandler(Update_Outlining));
			RegisterCommandHandlers(ContextMenuManager.Identifiers.ToggleAllOutlining, MenuManager.Identifiers.StandardCommandGroup, new CommandHandler(Invoke_ToggleAllOutlining), new CommandHandler(Update_Outlining));
			RegisterCommandHandlers(ContextMenuManager.Identifiers.StopOutlining, MenuManager.Identifiers.StandardCommandGroup, new CommandHandler(Invoke_StopOutlining), new CommandHandler(Update_Outlining));
			RegisterCommandHandlers(ContextMenuManager.Identifiers.CommentSelection, MenuManager.Identifiers.StandardCommandGroup, new CommandHandler(Invoke_CommentSelection), new CommandHandler(Update_CommentSelection));
			RegisterCommandHandlers(ContextMenuManager.Identifiers.UncommentSelection, MenuManager.Identifiers.StandardCommandGroup, new CommandHandler(Invoke_UncommentSelection), new CommandHandler(Update_CommentSelection));
			RegisterCommandHandlers(ContextMenuManager.Identifiers.GoToDefinition, MenuManager.Identifiers.StandardCommandGroup, new CommandHandler(Invoke_GoToDefinition), new CommandHandler(Update_GoToDefinition));
		}

		#region IDisposable
		/// <summary>
		/// Releases the unmanaged resources used by the <see cref="Devart.Shell.Compare.FixedControl">FixedControl</see> object and optionally releases the managed resources.
		/// </summary>
		/// <param name="disposing"><b>true</b> to release both managed and unmanaged resources; <b>false</b> to release only unmanaged resources.</param>
		protected override void Dispose(bool disposing)
		{
			// A second Dispose call returns here, so the document is not closed twice and Closed
			// is raised at most once.
			if (this.isDisposed)
				return;

			this.isDisposed = true;

			if (disposing)
			{
				// Removal works with a freshly built delegate because delegate equality compares
				// target and method.
				GdiPlusDiffPalette.Instance.Changed -= new EventHandler(Palette_Changed);
				ServiceManager.Documents.DocumentSaved -= new DocumentSavedEventHandler(OnDocumentSaved);
				// Unhooking the inner editor before closing the document and disposing it keeps
				// events it raises during that teardown from being re-raised by this wrapper.
				UnsubscribeFromEvents();
				ServiceManager.Documents.CloseDocument(this.Document, SaveOptions.SaveToClose);
				this.syntaxEditor.Dispose();

				// Closed is raised only on the disposing path, after the inner editor has been
				// disposed.
				if (Closed != null)
					Closed(this, EventArgs.Empty);
			}
			base.Dispose(disposing);
		}
		#endregion

		#region event handlers
		private void Palette_Changed(object sender, EventArgs e)
		{
			// Redraws immediately so the new palette colours appear without waiting for the next
			// paint.
			this.Redraw(true);
		}

		private void OnDocumentSaved(IDocument document, string oldFileName)
		{
			// The saved event comes from a shared document service, so it is filtered by reference
			// to this editor's own document.
			if (document == this.Document && Saved != null)
				Saved(this, EventArgs.Empty);
		}

		private void OnDocumentLoading(object sender, EventArgs e)
		{
			if (Loading != null)
				Loading(this, EventArgs.Empty);
		}
		#endregion

		#region private methods
		private void Invoke_CompleteWord(ICommand command, ref CommandStatus status, object arg)
		{
			((IIntellisenseProvider)syntaxEditor).CompleteWord();
		}

		private void Update_Intellisense(ICommand command, ref CommandStatus status, object arg)
		{
			// Intellisense commands need both a parsable language and keyboard focus in the inner
			// control.
			if (syntaxEditor != null)
				command.Enabled = syntaxEditor.CanParse && ((Control)syntaxEditor).Focused;
		}

		private void Invoke_ListMembers(ICommand command, ref CommandStatus status, object arg)
		{
			((IIntellisenseProvider)syntaxEditor).MemberList();
		}

		private void Invoke_ParameterInfo(ICommand command, ref CommandStatus status, object arg)
		{
			((IIntellisenseProvider)syntaxEditor).ParameterInfo();
		}

		private void Invoke_QuickInfo(ICommand command, ref CommandStatus status, object arg)
		{
			((IIntellisenseProvider)syntaxEditor).QuickInfo();
		}

		private void Update_Outlining(ICommand command, ref CommandStatus status, object arg)
		{
			if (syntaxEditor != null)
				command.Enabled = syntaxEditor.CanOutlining;
		}

		private void Invoke_CollapseToDefinitions(ICommand command, ref CommandStatus status, object arg)
		{
			// Collapse to definitions passes true and toggle outlining passes false to the same
			// ToggleOutlining call.
			syntaxEditor.ToggleOutlining(true);
		}

		private void Invoke_ToggleOutlining(ICommand command, ref CommandStatus status, object arg)
		{
			syntaxEditor.ToggleOutlining(false);
		}

		private void Invoke_ToggleAllOutlining(ICommand command, ref CommandStatus status, object arg)
		{
			// Toggle-all and stop outlining differ only in the value written to this one option.
			syntaxEditor.SetProperty(Options.OutliningSelectedRegion, false);
		}

		private void Invoke_StopOutlining(ICommand command, ref CommandStatus status, object arg)
		{
			syntaxEditor.SetProperty(Options.OutliningSelectedRegion, true);
		}

		private void Invoke_CommentSelection(ICommand command, ref CommandStatus status, object arg)
		{
			syntaxEditor.CommentCode();
		}

		/// <summary>
		/// The commenting commands modify text, so they need a writable, focused editor.
		/// </summary>
		private void Update_CommentSelection(ICommand command, ref CommandStatus status, object arg)
		{
			if (syntaxEditor != null)
				command.Enabled = !syntaxEditor.ReadOnly && ((Control)syntaxEditor).Focused;
		}

		private void Invoke_UncommentSelection(ICommand command, ref CommandStatus status, object arg)
		{
			syntaxEditor.UncommentCode();
		}

		private void Invoke_GoToDefinition(ICommand command, ref CommandStatus status, object arg)
		{
			this.syntaxEditor.GotoDefinition();
		}

		private void Update_GoToDefinition(ICommand command, ref CommandStatus status, object arg)
		{
			if (syntaxEditor != null)
				command.Enabled = syntaxEditor.CanGotoDefinition();
		}
		#endregion

		#region ICollapsableEditor Members
		public IList<ICollapsableRegion> GetCollapsableRegions()
		{
			// Starts with an empty list so callers get zero regions, not null, when the inner
			// editor cannot report regions.
			IList<ICollapsableRegion> res = new List<ICollapsableRegion>();
			if (this.syntaxEditor is ICollapsableEditor)
				res = ((ICollapsableEditor)this.syntaxEditor).GetCollapsableRegions();
			return res;
		}

		public bool IsRegionScanCompleted
		{
			get
			{
				// False when the inner editor does not support collapsable regions, so callers
				// waiting for a scan see it as not completed.
				return (this.syntaxEditor is ICollapsableEditor) && ((ICollapsableEditor)this.syntaxEditor).IsRegionScanCompleted;
			}
		}

		/// <summary>
		/// These three events are raised only by the editor_* relays, which are hooked only when
		/// the inner editor is an ICollapsableEditor.
		/// </summary>
		public event EventHandler AfterCollapseChanged;

		public event EventHandler BeforeCollapseChanged;

		public event EventHandler RegionScanCompleted;

		#endregion

		#region ISavableEditor Members
		public bool Save(bool saveAs)
		{
			// saveAs true uses the default options, which may prompt; false saves without a
			// prompt; the result is whatever the document service returns.
			return ServiceManager.Documents.SaveDocument(this.Document, saveAs ? SaveOptions.Default : SaveOptions.SaveWithoutPrompt, null);
		}

		public event EventHandler Saved;
		public event EventHandler Closed;
		#endregion

		#region IWarningProvider Members
		/// <summary>
		/// Gets the collection of warnings for a file.
		/// </summary>
		/// <returns>Warnings collection.</returns>
		public WarningCollection GetWarnings()
		{
			return this.warnings;
		}
		#endregion

		#region ITextEditor Members
		public System.Drawing.Point CaretPosition
		{
			// This property and the members down to ClientToPos pass straight through to the inner
			// editor with no extra logic.
			get { return this.syntaxEditor.CaretPosition; }
			set { this.syntaxEditor.CaretPosition = value; }
		}

		public string CurrentWord
		{
			get { return this.syntaxEditor.CurrentWord; }
		}

		public bool IsEmpty
		{
			get { return this.syntaxEditor.IsEmpty; }
		}

		public int LinesCount
		{
			get { return this.syntaxEditor.LinesCount; }
		}

		public ITextMarkerCollection Markers
		{
			get { return this.syntaxEditor.Markers; }
		}

		public bool Modified
		{
			get { return this.syntaxEditor.Modified; }
			set { this.syntaxEditor.Modified = value; }
		}

		public bool ReadOnly
		{
			get { return this.syntaxEditor.ReadOnly; }
			set { this.syntaxEditor.ReadOnly = value; }
		}

		public string SelectedText
		{
			get { return this.syntaxEditor.SelectedText; }
		}

		public System.Drawing.Rectangle Selection
		{
			get { return this.syntaxEditor.Selection; }
			set { this.syntaxEditor.Selection = value; }
		}

		public string Text
		{
			get { return this.syntaxEditor.Text; }
			set { this.syntaxEditor.Text = value; }
		}

		public int TextLength
		{
			get { return this.syntaxEditor.TextLength; }
		}

		public object UndoManager
		{
			get { return this.syntaxEditor.UndoManager; }
		}

		public bool AppendText(string text)
		{
			return this.syntaxEditor.AppendText(text);
		}

		public void FinishCompoundAction()
		{
			this.syntaxEditor.FinishCompoundAction();
		}

		public string GetLine(int lineIndex)
		{
			return this.syntaxEditor.GetLine(lineIndex);
		}

		public int GetLineLength(int lineIndex)
		{
			return this.syntaxEditor.GetLineLength(lineIndex);
		}

		public void GetScrollInfo(bool vertical, out int minimum, out int maximum, out int position, out int visibleUnits)
		{
			// Adjusts the raw values after the call: minimum and position are clamped to zero and
			// maximum becomes the highest scroll position instead of the total range.
			this.syntaxEditor.GetScrollInfo(vertical, out minimum, out maximum, out position, out visibleUnits);
			if (minimum < 0)
				minimum = 0;
			if (position < 0)
				position = 0;
			// For example maximum 100 with 20 visible units gives 80; maximum is not clamped, so
			// 10 with 25 visible units gives -15.
			maximum = maximum - visibleUnits;
		}

		public string GetSpanText(TextSpan span)
		{
			return this.syntaxEditor.GetSpanText(span);
		}

		public int LineColumnToOffset(int line, int column)
		{
			return this.syntaxEditor.LineColumnToOffset(line, column);
		}

		public System.Drawing.Point OffsetToLineColumn(int offset)
		{
			return this.syntaxEditor.OffsetToLineColumn(offset);
		}

		public bool ReplaceText(System.Drawing.Point startPos, System.Drawing.Point endPos, string text)
		{
			return this.syntaxEditor.ReplaceText(startPos, endPos, text);
		}

		public void SetScrollPosition(bool vertical, int position)
		{
			this.syntaxEditor.SetScrollPosition(vertical, position);
		}

		public void StartCompoundAction(string name)
		{
			this.syntaxEditor.StartCompoundAction(name);
		}

		public System.Drawing.Point PosToClient(int line, int column)
		{
			return this.syntaxEditor.PosToClient(line, column);
		}

		public System.Drawing.Point ClientToPos(int x, int y)
		{
			return this.syntaxEditor.ClientToPos(x, y);
		}

		public void InitializeText(string text)
		{
			// Loading text this way is not supported here; content arrives through the Text setter
			// or the Document property.
			throw new NotSupportedException();
		}

		public bool LoadFromFile(string fileName)
		{
			throw new NotSupportedException();
		}
		#endregion

		#region ITextEditorEx

		#region events

		/// <summary>
		/// Each inner event is relayed by an Internal* or editor_* method so that subscribers to
		/// this wrapper receive it.
		/// </summary>
		private void SubscribeToEvents()
		{
			this.syntaxEditor.Activated += new EventHandler(InternalActivated);
			this.syntaxEditor.CaretPositionChanged += new EventHandler(InternalCaretPositionChanged);
			this.syntaxEditor.KeyDown += new KeyEventHandler(InternalKeyDown);
			this.syntaxEditor.KeyPressed += new EventHandler(InternalKeyPressed);
			this.syntaxEditor.KeyUp += new KeyEventHandler(InternalKeyUp);
			this.syntaxEditor.MouseAction += new EventHandler<TextMouseEventArgs>(InternalMouseAction);
			this.syntaxEditor.Pasted += new EventHandler<StringEventArgs>(InternalPasted);
			this.syntaxEditor.ScrollChanged += new ScrollChangesEventHandler(InternalScrollChanged);
			this.syntaxEditor.TextChanged += new TextChangedEventHandler(InternalTextChanged);
			this.syntaxEditor.TextPainted += new PaintEventHandler(InternalTextPainted);

			// The collapse events are hooked only when the inner editor supports them; otherwise
			// the matching events on this class are never raised.
			ICollapsableEditor editor = this.syntaxEditor as ICollapsableEditor;
			if (editor != null)
			{
				editor.BeforeCollapseChanged += new EventHandler(editor_BeforeCollapseChanged);
				editor.AfterCollapseChanged += new EventHandler(editor_AfterCollapseChanged);
				editor.RegionScanCompleted += new EventHandler(editor_RegionScanCompleted);
			}
		}

		/// <summary>
		/// Mirrors SubscribeToEvents member for member; a handler added there and not removed here
		/// would stay attached to the inner editor after Dispose.
		/// </summary>
		private void UnsubscribeFromEvents()
		{
			this.syntaxEditor.Activated -= new EventHandler(InternalActivated);
			this.syntaxEditor.CaretPositionChanged -= new EventHandler(InternalCaretPositionChanged);
			this.syntaxEditor.KeyDown -= new KeyEventHandler(InternalKeyDown);
			this.syntaxEditor.KeyPressed -= new EventHandler(InternalKeyPressed);
			this.syntaxEditor.KeyUp -= new KeyEventHandler(InternalKeyUp);
			this.syntaxEditor.MouseAction -= new EventHandler<TextMouseEventArgs>(InternalMouseAction);
			this.syntaxEditor.Pasted -= new EventHandler<StringEventArgs>(InternalPasted);
			this.syntaxEditor.ScrollChanged -= new ScrollChangesEventHandler(InternalScrollChanged);
			this.syntaxEditor.TextChanged -= new TextChangedEventHandler(InternalTextChanged);
			this.syntaxEditor.TextPainted -= new PaintEventHandler(InternalTextPainted);

			ICollapsableEditor editor = this.syntaxEditor as ICollapsableEditor;
			if (editor != null)
			{
				editor.BeforeCollapseChanged -= new EventHandler(editor_BeforeCollapseChanged);
				editor.AfterCollapseChanged -= new EventHandler(editor_AfterCollapseChanged);
				editor.RegionScanCompleted -= new EventHandler(editor_RegionScanCompleted);
			}
		}

		void editor_RegionScanCompleted(object sender, EventArgs e)
		{
			if (RegionScanCompleted != null)
				RegionScanCompleted(this, e);
		}

		void editor_AfterCollapseChanged(object sender, EventArgs e)
		{
			if (AfterCollapseChanged != null)
				AfterCollapseChanged(this, e);
		}

		void editor_BeforeCollapseChanged(object sender, EventArgs e)
		{
			if (BeforeCollapseChanged != null)
				BeforeCollapseChanged(this, e);
		}

		private void InternalActivated(object sender, EventArgs e)
		{
			if (Activated != null)
				Activated(this, e);
		}

		private void InternalCaretPositionChanged(object sender, EventArgs e)
		{
			if (CaretPositionChanged != null)
				CaretPositionChanged(this, e);
		}

		private void InternalKeyDown(object sender, KeyEventArgs e)
		{
			// Raises this control's own KeyDown with this control as sender, which is also what
			// the explicit ITextEditor.KeyDown event subscribes to.
			base.OnKeyDown(e);
		}

		private void InternalKeyPressed(object sender, EventArgs e)
		{
			if (KeyPressed != null)
				KeyPressed(this, e);
		}

		private void InternalKeyUp(object sender, KeyEventArgs e)
		{
			// Same path as key down, surfacing inner key-up events through Control.KeyUp.
			base.OnKeyUp(e);
		}

		private void InternalMouseAction(object sender, TextMouseEventArgs e)
		{
			if (MouseAction != null)
				MouseAction(this, e);
		}

		private void InternalPasted(object sender, StringEventArgs e)
		{
			if (Pasted != null)
				Pasted(this, e);
		}

		private void InternalScrollChanged(ITextEditor sender, bool vertical)
		{
			// Passes the inner sender through instead of this wrapper, unlike most relays here.
			if (ScrollChanged != null)
				ScrollChanged(sender, vertical);
		}

		private void InternalTextChanged(ITextEditor sender, TextChangedEventArgs e)
		{
			// One inner change raises two events: Changed with this wrapper as sender, then
			// TextChanged with the inner sender.
			if (Changed != null)
				Changed(this, e);
			if (TextChanged != null)
				TextChanged(sender, e);
		}

		private void InternalTextPainted(object sender, PaintEventArgs e)
		{
			// Exceptions from paint subscribers are caught so that a failing subscriber does not
			// break the inner editor's painting.
			try
			{
				if (TextPainted != null)
					TextPainted(this, e);
			}
			catch (Exception ex)
			{
				// Every exception is traced, but only the first one reaches the user through
				// HandleException, since painting repeats and would report the same failure again
				// and again.
				Tracer.WriteException(ex);
				if (!paintingExceptionOccurred)
				{
					paintingExceptionOccurred = true;
					ServiceManager.HandleException(this, ex);
				}
			}
		}

		public event EventHandler KeyPressed;

		public event EventHandler<TextMouseEventArgs> MouseAction;

		public event EventHandler<StringEventArgs> Pasted;

		public event ScrollChangesEventHandler ScrollChanged;

		public event TextChangedEventHandler TextChanged;

		public event PaintEventHandler TextPainted;

		public event EventHandler CaretPositionChanged;


		/// <summary>
		/// Routes ITextEditor key subscriptions to Control.KeyUp and KeyDown, which the
		/// InternalKey* handlers raise through base.OnKeyUp and OnKeyDown.
		/// </summary>
		event KeyEventHandler ITextEditor.KeyUp
		{
			add { this.KeyUp += value; }
			remove { this.KeyUp -= value; }
		}

		event KeyEventHandler ITextEditor.KeyDown
		{
			add { this.KeyDown += value; }
			remove { this.KeyDown -= value; }
		}
		#endregion

		public void BeginUpdate()
		{
			// Pairs with EndUpdate; both are forwarded as they are, so pairing is left to the
			// caller and the inner editor.
			this.syntaxEditor.BeginUpdate();
		}

		public void EndUpdate()
		{
			this.syntaxEditor.EndUpdate();
		}

		#endregion

		#region ISyntaxEditor
		public bool CanGotoDefinition()
		{
			return this.syntaxEditor.CanGotoDefinition();
		}

		public int SyntaxHighlightMaxSize
		{
			get
			{
				return this.syntaxEditor.SyntaxHighlightMaxSize;
			}
			set
			{
				this.syntaxEditor.SyntaxHighlightMaxSize = value;
			}
		}

		public int AdvancedTextEditorFeaturesMaxSize
		{
			get
			{
				return this.syntaxEditor.AdvancedTextEditorFeaturesMaxSize;
			}
			set
			{
				this.syntaxEditor.AdvancedTextEditorFeaturesMaxSize = value;
			}
		}

		public bool CanOutlining
		{
			get { return this.syntaxEditor.CanOutlining; }
		}

		public bool CanParse
		{
			get { return this.syntaxEditor.CanParse; }
		}

		public Control DragDropTarget
		{
			get
			{
				return this.syntaxEditor.DragDropTarget;
			}
		}

		public void GotoDefinition()
		{
			this.syntaxEditor.GotoDefinition();
		}
		public LanguageTypes LanguageType
		{
			get
			{
				return this.syntaxEditor.LanguageType;
			}
			set
			{
				this.syntaxEditor.LanguageType = value;
			}
		}

		public Color SymbolsPrecisionBackgroundColor
		{
			get
			{
				return this.syntaxEditor.SymbolsPrecisionBackgroundColor;
			}
			set
			{
				this.syntaxEditor.SymbolsPrecisionBackgroundColor = value;
			}
		}

		public void CommentCode()
		{
			this.syntaxEditor.CommentCode();
		}

		public void CompleteWord()
		{
			((IIntellisenseProvider)this.syntaxEditor).CompleteWord();
		}

		public void InsertCodeSnippet(object codeSnippet)
		{
			this.syntaxEditor.InsertCodeSnippet(codeSnippet);
		}

		public void MemberList()
		{
			((IIntellisenseProvider)this.syntaxEditor).MemberList();
		}

		public void ParameterInfo()
		{
			((IIntellisenseProvider)this.syntaxEditor).ParameterInfo();
		}

		public void QuickInfo()
		{
			((IIntellisenseProvider)this.syntaxEditor).QuickInfo();
		}

		public ISource Source
		{
			get
			{
				return this.syntaxEditor.Source;
			}
			set
			{
				this.syntaxEditor.Source = value;
			}
		}

		public void ToggleOutlining(bool currentBlockOnly)
		{
			this.syntaxEditor.ToggleOutlining(currentBlockOnly);
		}

		public void UncommentCode()
		{
			this.syntaxEditor.UncommentCode();
		}
		#endregion

		#region IClipboardUser
		public bool CanCopy
		{
			get
			{
				// Each clipboard capability is false, and each clipboard action does nothing, when
				// the inner editor is not an IClipboardUser.
				return this.syntaxEditor is IClipboardUser && ((IClipboardUser)this.syntaxEditor).CanCopy;
			}
		}

		public bool CanCut
		{
			get
			{
				return this.syntaxEditor is IClipboardUser && ((IClipboardUser)this.syntaxEditor).CanCut;
			}
		}

		public bool CanPaste
		{
			get
			{
				return this.syntaxEditor is IClipboardUser && ((IClipboardUser)this.syntaxEditor).CanPaste;
			}
		}

		public void Copy()
		{
			if (this.syntaxEditor is IClipboardUser)
				((IClipboardUser)this.syntaxEditor).Copy();
		}

		public void Cut()
		{
			if (this.syntaxEditor is IClipboardUser)
				((IClipboardUser)this.syntaxEditor).Cut();
		}

		public void Paste()
		{
			if (this.syntaxEditor is IClipboardUser)
				((IClipboardUser)this.syntaxEditor).Paste();
		}

		#endregion

		#region IPropertyProvider
		public object GetProperty(string propertyName)
		{
			return this.syntaxEditor.GetProperty(propertyName);
		}

		public void SetProperty(string propertyName, object value)
		{
			this.syntaxEditor.SetProperty(propertyName, value);
		}
		public bool IsPropertySupported(string propertyName)
		{
			return this.syntaxEditor.IsPropertySupported(propertyName);
		}
		#endregion

		#region ICommandTarget
		public void RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler invoke, CommandHandler update)
		{
			// Handlers are kept by the inner editor, not here, so commands registered through the
			// wrapper are dispatched by it.
			this.syntaxEditor.RegisterCommandHandlers(commandName, commandGroup, invoke, update);
		}

		public string ShortcutContext
		{
			get { return this.syntaxEditor.ShortcutContext; }
		}

		public CommandStatus InvokeCommand(ICommand command, object instance)
		{
			// After Dispose the inner editor has been disposed, so commands are reported Disabled
			// instead of being passed on.
			if (isDisposed)
				return CommandStatus.Disabled;
			return this.syntaxEditor.InvokeCommand(command, instance);
		}

		public CommandStatus UpdateCommand(ICommand command, object instance)
		{
			if (isDisposed)
				return CommandStatus.Disabled;
			return this.syntaxEditor.UpdateCommand(command, instance);
		}
		#endregion

		#region IHelpContextProvider
		public IHelpContext HelpContext
		{
			// No help context is provided by this editor.
			get { return null; }
		}
		#endregion

		#region IStatusBarUser

		public bool UseStatusBar
		{
			// This member and the search, filter, colorizer and serialization members below cast
			// the inner editor directly and throw when it lacks the interface.
			get { return ((IStatusBarUser)this.syntaxEditor).UseStatusBar; }
			set { ((IStatusBarUser)this.syntaxEditor).UseStatusBar = value; }
		}

		public void SetInfo()
		{
			// Direct cast: the current document must be an IDependedDocument or this throws; the
			// parent document updates the status bar first, then the inner editor does.
			IDependedDocument dependedDocument = (IDependedDocument)this.Document;
			IDocument parentDocument = dependedDocument.ParentDocument;

			if (parentDocument is IStatusBarUser)
				((IStatusBarUser)parentDocument).SetInfo();
			((IStatusBarUser)this.syntaxEditor).SetInfo();
		}

		#endregion

		#region ITextSearchProvider

		public int ItemCount
		{
			get { return ((ITextSearchProvider)this.syntaxEditor).ItemCount; }
		}

		public ITextSearchProvider NextTarget
		{
			get { return ((ITextSearchProvider)this.syntaxEditor).NextTarget; }
		}

		public ITextSearchProvider SearchTarget
		{
			get { return ((ITextSearchProvider)this.syntaxEditor).SearchTarget; }
		}

		public void SetSearchFilter(string filter)
		{
			((ITextSearchProvider)this.syntaxEditor).SetSearchFilter(filter);
		}

		#endregion

		#region IFilterCommands
		public void AddCommandsFilter(ICommandTarget target)
		{
			((IFilterCommands)this.syntaxEditor).AddCommandsFilter(target);
		}

		public void RemoveCommandsFilter(ICommandTarget target)
		{
			((IFilterCommands)this.syntaxEditor).RemoveCommandsFilter(target);
		}
		#endregion

		#region ICustomizableTextEditor implementation
		public SymbolColorizerDelegate Colorizer
		{
			get { return ((ICustomizableTextEditor)this.syntaxEditor).Colorizer; }
			set { ((ICustomizableTextEditor)this.syntaxEditor).Colorizer = value; }
		}
		#endregion

		#region IDocumentViewControl Members

		public IDocument Document
		{
			get { return this.syntaxEditor.Document; }
			set
			{
				// The Loading handler is moved from the old document to the new one so that only
				// the current document's loading is reported.
				ILoadingNotifier loadingNotifier = this.syntaxEditor.Document as ILoadingNotifier;
				if (loadingNotifier != null)
					loadingNotifier.Loading -= new EventHandler(OnDocumentLoading);

				this.syntaxEditor.Document = value;

				// Reads the document back from the inner editor, not from value, so the handler is
				// attached to whatever the inner editor actually holds.
				loadingNotifier = this.syntaxEditor.Document as ILoadingNotifier;
				if (loadingNotifier != null)
					loadingNotifier.Loading += new EventHandler(OnDocumentLoading);
			}
		}

		public bool HasDataToSerialize
		{
			get { return ((IDocumentViewControl)this.syntaxEditor).HasDataToSerialize; }
		}

		public void LoadFromXml(XmlReader reader)
		{
			((IDocumentViewControl)this.syntaxEditor).LoadFromXml(reader);
		}

		public void SaveToXml(XmlWriter writer)
		{
			((IDocumentViewControl)this.syntaxEditor).SaveToXml(writer);
		}

		/// <summary>
		/// Raised by InternalTextChanged on every inner text change, before TextChanged.
		/// </summary>
		public event EventHandler Changed;

		#endregion

		#region ITextEditorEx Members

		public event EventHandler Activated;

		public void Activate()
		{
			this.syntaxEditor.Activate();
			// Raises Activated directly after forwarding Activate, with this wrapper as sender.
			InternalActivated(this, System.EventArgs.Empty);
		}

		public double GetLineHeight()
		{
			return this.syntaxEditor.GetLineHeight();
		}

		public System.Drawing.Point ClientToScreen(System.Drawing.Point p)
		{
			return this.syntaxEditor.ClientToScreen(p);
		}

		public System.Drawing.Point ScreenToClient(System.Drawing.Point p)
		{
			return this.syntaxEditor.ScreenToClient(p);
		}

		public void Redraw(bool immediately)
		{
			this.syntaxEditor.Redraw(immediately);
		}

		#endregion


		#region Other members
		public DialogResult ShowWinFormsDialog(Form dialog)
		{
			// The dialog is centred over its parent and shown modally with this control as owner.
			dialog.StartPosition = FormStartPosition.CenterParent;
			return dialog.ShowDialog(this);
		}

		public event EventHandler Loading;

		public void GetEncodingInfo(out Encoding encoding, out string eol)
		{
			// Only a CodeEditorDocument carries encoding and end-of-line data; any other document
			// yields null for both.
			CodeEditorDocument doc = this.Document as CodeEditorDocument;
			if (doc != null)
			{
				encoding = doc.Encoding;
				eol = doc.CurrentEOL;
			}
			else
			{
				encoding = null;
				eol = null;
			}
		}
		#endregion
	}
}
