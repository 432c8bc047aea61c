/*
 * Hosts a folder comparison as a document view and lets the shell's find features search it by
 * item name. The constructor resolves the owning IDocument, takes that document's compare
 * arguments out of ComparedArgsMap by moniker, and fills the view with a FolderCompareControl
 * built from them. Find and FindAll turn the search text and options into a Regex, stored with the
 * options. They then step through results via the control's SearchHelper, matching a result when
 * either its source or target node name matches. FindNext depends on a pattern left by an earlier
 * Find or FindAll, and the helper's IsFirstSearch flag is reset before each new search and after a
 * miss. Marking, replacing and selection members are inert.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Devart.CodeCompare;
using Devart.FolderCompare;
using Devart.IoC;
using Devart.Shell;


internal sealed class DocumentSearchView : DocumentViewControlBase, ISearchable, ITargetSelection, ITextSearchProvider
{
	/// <summary>
	/// Created in the constructor and disposed together with this view in Dispose.
	/// </summary>
	private readonly FolderCompareControl _folderControl;
	private readonly IDocument _document;
	private TextSearchOptions _options;
	private Regex _searchPattern;

	public DocumentSearchView(IocServiceProvider provider)
        : base(provider)
	{
		// Resolved once and kept, so OnDocumentActivated can recognise its own document by
		// reference.
		_document = GetServiceProvider().Resolve<IDocument>();

        var moniker = _document.Moniker;
        // The arguments are read and then removed, so each moniker's entry feeds only the first
        // view built for it.
        var args = ComparedArgsMap.Instance[moniker];
        ComparedArgsMap.Instance.Remove(moniker);
        _folderControl = new FolderCompareControl(provider, args);
        _folderControl.Dock = DockStyle.Fill;
		_folderControl.DocumentNameChanged += OnDocumentNameChanged;
		Controls.Add(_folderControl);
        // The handler is attached to a shared service event and detached in Dispose; a handler
        // still attached would keep this view reachable and keep calling into it.
        ServiceManager.Documents.DocumentActivated += OnDocumentActivated;
	}

    internal override string DocumentName
	{
		// Falls back to an empty name while the folder control is not set.
		get { return _folderControl != null ? _folderControl.DocumentName : string.Empty; }
    }

    internal override bool Modified
    {
        // Always false, so this view never reports unsaved changes.
        get { return false; }
    }

	protected override void Dispose(bool disposing)
	{
        if (disposing)
		{
            ServiceManager.Documents.DocumentActivated -= OnDocumentActivated;
			_folderControl.DocumentNameChanged -= OnDocumentNameChanged;
			_folderControl.Dispose();
		}
        base.Dispose(disposing);
	}


	private void OnDocumentNameChanged(object sender, EventArgs args)
	{
        // Copies the control's current name onto the document so the shell's document name follows
        // it.
        GetServiceProvider().Resolve<IDocument>().Name = DocumentName;
    }

    private void OnDocumentActivated(IDocument document)
    {
        // Reacts only to its own document, and only while the control is alive and has a window
        // handle.
        if (document == _document && !_folderControl.IsDisposed && _folderControl.IsHandleCreated)
        {
            // Queued with BeginInvoke, so focus is restored on the UI thread after the activation
            // handling has finished.
            BeginInvoke((MethodInvoker)(() => this._folderControl.RestoreFocus()));
        }
    }

    private Regex SearchPattern
    {
        get { return _searchPattern; }
        set { _searchPattern = value; }
    }

    /// <summary>
    /// A null node on either side is skipped, so a result present on one side only can still match
    /// on its other side.
    /// </summary>
    private SearchResult SearchNext(bool avaliableResults, bool selectAfter)
    {
		return _folderControl.SearchHelper.Find(avaliableResults, selectAfter, 
				(r) => (r.SourceNode != null && SearchPattern.IsMatch(r.SourceNode.Name)) 
					|| (r.TargetNode != null && SearchPattern.IsMatch(r.TargetNode.Name)));
    }

    /// <summary>
    /// A regex supplied by the caller is used as is; otherwise one is built from the text, anchored
    /// for whole-name matching and case-insensitive unless MatchCase is set. For example, "a.cs"
    /// with Whole becomes "^a\.cs$", where the dot matches only a literal dot.
    /// </summary>
    private void SetSearchPattern(string searchViewText, TextSearchOptions searchOptions, Regex searchRegex)
    {
        if (searchRegex == null)
        {
            // Escaping makes every character in the text literal, so input such as "*" or "("
            // cannot break or alter the pattern.
            searchViewText = Regex.Escape(searchViewText);
            if ((TextSearchOptions.Whole == (searchOptions & TextSearchOptions.Whole)))
                searchViewText = string.Format(@"^{0}$", searchViewText);
            RegexOptions regexOptions = RegexOptions.Singleline;
            // IgnoreCase is added only when the MatchCase bit is absent from the options.
            if ((TextSearchOptions.MatchCase != (searchOptions & TextSearchOptions.MatchCase)))
                regexOptions |= RegexOptions.IgnoreCase;
            searchRegex = new Regex(searchViewText, regexOptions);
        }
		
        // Options is kept because FindNext reads the Reverse bit from it, not from its own
        // arguments.
        Options = searchOptions;
        SearchPattern = searchRegex;
    }

    public int ItemCount
    {
		// The whole view counts as a single search target, and NextTarget is null, so there is
		// nothing to move on to after it.
		get { return 1; }
    }

    public ITextSearchProvider NextTarget
    {
        get { return null; }
    }

    public ITextSearchProvider SearchTarget
    {
        get { return this; }
    }

	public void SetSearchFilter(string searchFilter)
	{
		// nothing
	}

	public TextSearchOptions Options
	{
		get { return _options; }
		set { _options = value; }
	}

    public FindReplaceOperations SupportedOperations
    {
        // Only finding is offered; MarkAll, ReplaceCurrent and ReplaceAll below return 0 or false.
        get { return FindReplaceOperations.Find | FindReplaceOperations.SearchAllBuffers | FindReplaceOperations.KeepModifiedDocumentsOpen; }
    }

    public bool FirstSearch
    {
        // Reads and writes the same helper state that Find, FindNext and FindAll reset, so setting
        // it here restarts the next search too.
        get { return _folderControl.SearchHelper.State.IsFirstSearch; }
        set { _folderControl.SearchHelper.State.IsFirstSearch = value; }
    }

    public string DocumentMoniker
    {
        // This property and the two after it fall back to an empty value when no IDocument can be
        // resolved.
        get { return GetServiceProvider().CanResolve(typeof(IDocument)) ? GetServiceProvider().Resolve<IDocument>().Moniker : string.Empty; }
    }

    public string DocumentView
    {
        get { return GetServiceProvider().CanResolve(typeof(IDocument)) ? GetServiceProvider().Resolve<IDocument>().InitialView : string.Empty; }
    }

    public Guid EditorFactoryId
    {
        get { return GetServiceProvider().CanResolve(typeof(IDocument)) ? GetServiceProvider().Resolve<IDocument>().EditorFactoryId : Guid.Empty; }
    }

    public string CurrentText
    {
		get { return string.Empty; }
    }

    public ITargetSelection TargetSelection
    {
        get { return this; }
    }

    public void Release()
    {
        // nothing
    }

    /// <summary>
    /// Returns false without building a pattern when the control has no SearchHelper; otherwise the
    /// flag is reset and a single FindNext step is taken.
    /// </summary>
    public bool Find(string searchViewText, TextSearchOptions searchOptions, Regex searchRegex)
    {
		if (_folderControl.SearchHelper != null)
		{
			_folderControl.SearchHelper.State.IsFirstSearch = true;
			SetSearchPattern(searchViewText, searchOptions, searchRegex);
			return FindNext();
		}
        return false;
    }

    public bool FindNext()
    {
        // Calling FindNext before any Find or FindAll has set a pattern throws here.
        if (SearchPattern == null)
            throw new InvalidOperationException("Search pattern may not be null.");

		if (_folderControl.SearchHelper != null)
		{
			// The second argument is true only when the stored options contain Reverse.
			var findResult = SearchNext(false, ((TextSearchOptions.Reverse & Options) == TextSearchOptions.Reverse));
			if (findResult != null)
			{
				_folderControl.SearchHelper.GoTo(findResult);
				return true;
			}
			else
			{
				// After a miss the flag is reset, so the next FindNext begins again as a first
				// search.
				_folderControl.SearchHelper.State.IsFirstSearch = true;
			}
		}
		return false;
    }

    /// <summary>
    /// Collects matches by calling SearchNext with its first argument true until it returns null,
    /// wrapping each hit in a SearchResultItem. The loop ends only when the helper reports no
    /// further result.
    /// </summary>
    public bool FindAll(string searchViewText, TextSearchOptions searchOptions, Regex searchRegex, IList<ISearchResult> results)
    {
        if (_folderControl.SearchHelper != null)
        {
			_folderControl.SearchHelper.State.IsFirstSearch = true;
			SetSearchPattern(searchViewText, searchOptions, searchRegex);
            // With DontDisplayPath set, every item's Description becomes just the document name.
            bool hideParents = (TextSearchOptions.DontDisplayPath == (searchOptions & TextSearchOptions.DontDisplayPath));
            // Options was just set from searchOptions by SetSearchPattern, so this is the Reverse
            // bit of the caller's options.
            bool backward = (TextSearchOptions.Reverse == (Options & TextSearchOptions.Reverse));

            while (true)
            {
				var findResult = SearchNext(true, backward);
				if (findResult == null)
						break;

				results.Add(new SearchResultItem(GetServiceProvider(), findResult, hideParents));
            }
        }
        // Counts the whole list, so items the caller added before this call also make the result
        // true.
        return results.Count > 0;
    }

    public int MarkAll(string searchViewText, TextSearchOptions searchOptions, Regex searchRegex, bool removeCurrentMarkers)
    {
        return 0;
    }

    public bool ReplaceCurrent(string searchViewText, TextSearchOptions searchOptions, System.Text.RegularExpressions.Match match)
    {
        return false;
    }

    public int ReplaceAll(string searchViewText, string replaceViewText, TextSearchOptions searchOptions, Regex searchRegex, IList<ISearchResult> results)
    {
        return 0;
    }

    public void GoToResult(ISearchResult result)
    {
		// A result from a view whose document can no longer be resolved is marked stale and then
		// ignored below.
		if (!GetServiceProvider().CanResolve(typeof(IDocument)))
			result.State = SearchResultState.Stale;

		if (result.State == SearchResultState.Stale)
			return;

		if (_folderControl.SearchHelper != null)
		{
			var folderResult = result as SearchResultItem;
			// Only items made by this view that still carry a helper result are navigated to;
			// anything else is left alone.
			if (folderResult != null && folderResult.GetSearchResult() != null)
			{
				_folderControl.SearchHelper.GoTo(folderResult.GetSearchResult());
			}
		}	
    }

    public void TrackResults(IList<ISearchResult> results)
    {
		if (_folderControl.SearchHelper != null)
		{
			foreach (ISearchResult result in results)
			{
				var folderResult = result as SearchResultItem;
				if (folderResult != null)
				{
					// Each of this view's items is re-checked: still available becomes
					// AutoUpdating, otherwise Stale. Results of other types keep their state.
					bool valid = _folderControl.SearchHelper.CheckAvaliable(folderResult.GetSearchResult());
					result.State = valid
						? SearchResultState.AutoUpdating
						: SearchResultState.Stale;
				}
			}
		}
	}

	public void SearchIncremental(bool searchAgain, bool initialSearch)
    {
        // ignored
    }

    public bool IsEmpty
    {
        // The view never reports a selection: it is always empty with an empty rectangle.
        get { return true; }
    }

    public Rectangle SelectionRectangle
    {
        get { return Rectangle.Empty; }
    }

    public event EventHandler TargetSelectionChanged
    {
        // Both accessors discard the handler, so subscribers are never stored and the event is
        // never raised.
        add { }
        remove { }
    }

    /// <summary>
    /// Wraps one folder-compare result for the shell's results list, keeping the provider so text
    /// and document details are resolved when they are read.
    /// </summary>
    public sealed class SearchResultItem : ISearchResult
    {

        private readonly IocServiceProvider _provider;
        private readonly bool _hideParents;
        private readonly Devart.FolderCompare.SearchResult _result;
        private SearchResultState _state;

        public SearchResultItem(IocServiceProvider provider, Devart.FolderCompare.SearchResult result, bool hideParents)
        {
            _provider = provider;
            _result = result;
            _hideParents = hideParents;
        }

		public Devart.FolderCompare.SearchResult GetSearchResult()
		{
			return _result;
		}

		public string Description
        {
            get
            {
                // The control's name is resolved on every read, so the text follows later renames.
                string documentName = _provider.Resolve<FolderCompareControl>().DocumentName;
                if (_hideParents)
                {
	                return documentName;
                }
                // A document named "A", for example, gives "A(" + state + "):" + location, using
                // the wrapped result's State and Location.
                return string.Format(@"{0}({1}):{2}", documentName, _result.State, _result.Location);
            }

            // Assignments to this and the other text properties are dropped; their values come
            // only from the wrapped result and the provider.
            set { /* ignored */ }
        }

        public string LocationInfo
        {
			get { return string.Empty; }
            set { /* ignored */ }
        }

        public string MatchTextLine
        {
			get { return string.Empty; }
			set { /* ignored */ }
        }

        public string Moniker
        {
            // Only Moniker checks that IDocument can be resolved; DocumentView and EditorFactoryId
            // resolve it directly.
            get { return _provider.CanResolve(typeof(IDocument)) ? _provider.Resolve<IDocument>().Moniker : string.Empty; }
            set { /* ignored */ }
        }

        public string DocumentView
        {
            get { return _provider.Resolve<IDocument>().InitialView; }
            set { /* ignored */ }
        }

        public Guid EditorFactoryId
        {
            get { return _provider.Resolve<IDocument>().EditorFactoryId; }
            set { /* ignored */ }
        }

        public SearchResultState State
        {
            // Written by the view's GoToResult and TrackResults; GoToResult does nothing once the
            // state is Stale.
            get { return _state; }
            set { _state = value; }
        }
    }
}
