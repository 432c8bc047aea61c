// Stand-in for the shell framework's search contracts (Devart.Shell), written from the views that
// implement them: a searchable view, its selection, and the results a search lists.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;

namespace Devart.Shell
{
  [Flags]
  public enum TextSearchOptions
  {
    None = 0,
    Whole = 1,
    MatchCase = 2,
    Reverse = 4,
    DontDisplayPath = 8
  }

  [Flags]
  public enum FindReplaceOperations
  {
    None = 0,
    Find = 1,
    Replace = 2,
    SearchAllBuffers = 4,
    KeepModifiedDocumentsOpen = 8
  }

  public enum SearchResultState
  {
    AutoUpdating,
    Stale
  }

  public interface ISearchResult
  {
    string Description { get; set; }
    string LocationInfo { get; set; }
    string MatchTextLine { get; set; }
    string Moniker { get; set; }
    string DocumentView { get; set; }
    Guid EditorFactoryId { get; set; }
    SearchResultState State { get; set; }
  }

  public interface ITargetSelection
  {
    bool IsEmpty { get; }
    Rectangle SelectionRectangle { get; }
    event EventHandler TargetSelectionChanged;
  }

  public interface ISearchable
  {
    TextSearchOptions Options { get; set; }
    FindReplaceOperations SupportedOperations { get; }
    bool FirstSearch { get; set; }
    string DocumentMoniker { get; }
    string CurrentText { get; }
    ITargetSelection TargetSelection { get; }
    bool Find(string searchViewText, TextSearchOptions searchOptions, Regex searchRegex);
    bool FindNext();
    bool FindAll(string searchViewText, TextSearchOptions searchOptions, Regex searchRegex, IList<ISearchResult> results);
    void GoToResult(ISearchResult result);
    void TrackResults(IList<ISearchResult> results);
  }
}
