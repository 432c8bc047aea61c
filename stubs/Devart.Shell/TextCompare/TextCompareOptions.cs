// Stand-in for the shell framework's text comparison options (Devart.Shell.TextCompare), written from
// their callers: what the engine ignores, the level of the inner comparison, similar-line detection
// and its quality, outlining of unchanged regions and scroll synchronization. Each setter raises
// OptionChanged (once per batch between BeginUpdate and EndUpdate).
using Devart.Shell.Compare;

namespace Devart.Shell.TextCompare
{
  /// <summary>The options of a file comparison that the file comparison part adds.</summary>
  public interface IFileCompareOptions
  {
    bool EnableStructureComparison { get; set; }
    bool PreventShowResultChoiceDialog { get; set; }
  }

  public class TextCompareOptions : CompareOptionsBase
  {
    private bool ignoreCase;
    private bool ignoreComments;
    private bool ignoreSpaces;
    private bool ignoreNewLines;
    private bool useOutlining;
    private SymbolComparisonType symbolComparison = SymbolComparisonType.Word;
    private int comparisonQuality = 3;
    private bool findSimilarLines;
    private bool useQuickSimilarFinding = true;
    private bool enableScrollSynchronization = true;
    private bool smartCollapseAfterOpening;

    public bool IgnoreCase
    {
      get { return ignoreCase; }
      set { Set(ref ignoreCase, value); }
    }

    public bool IgnoreComments
    {
      get { return ignoreComments; }
      set { Set(ref ignoreComments, value); }
    }

    public bool IgnoreSpaces
    {
      get { return ignoreSpaces; }
      set { Set(ref ignoreSpaces, value); }
    }

    /// <summary>Blank lines added or removed are not differences.</summary>
    public bool IgnoreNewLines
    {
      get { return ignoreNewLines; }
      set { Set(ref ignoreNewLines, value); }
    }

    /// <summary>Unchanged regions can be collapsed in the editors.</summary>
    public virtual bool UseOutlining
    {
      get { return useOutlining; }
      set { Set(ref useOutlining, value); }
    }

    public virtual SymbolComparisonType SymbolComparison
    {
      get { return symbolComparison; }
      set
      {
        if (symbolComparison != value)
        {
          symbolComparison = value;
          OnOptionChanged();
        }
      }
    }

    /// <summary>1 (loose) to 5 (strict): how alike members must be to be matched.</summary>
    public int ComparisonQuality
    {
      get { return comparisonQuality; }
      set
      {
        if (comparisonQuality != value)
        {
          comparisonQuality = value;
          OnOptionChanged();
        }
      }
    }

    public bool FindSimilarLines
    {
      get { return findSimilarLines; }
      set { Set(ref findSimilarLines, value); }
    }

    public bool UseQuickSimilarFinding
    {
      get { return useQuickSimilarFinding; }
      set { Set(ref useQuickSimilarFinding, value); }
    }

    public bool EnableScrollSynchronization
    {
      get { return enableScrollSynchronization; }
      set { Set(ref enableScrollSynchronization, value); }
    }

    /// <summary>Unchanged regions are collapsed when a comparison opens.</summary>
    public bool SmartCollapseAfterOpening
    {
      get { return smartCollapseAfterOpening; }
      set { Set(ref smartCollapseAfterOpening, value); }
    }

    private void Set(ref bool field, bool value)
    {
      if (field != value)
      {
        field = value;
        OnOptionChanged();
      }
    }

    /// <summary>Takes only the text comparison values of other, as one change.</summary>
    public void AssignTextCompareOptions(TextCompareOptions other)
    {
      BeginUpdate();
      try
      {
        AssignTextValues(other);
      }
      finally
      {
        EndUpdate();
      }
    }

    protected override void AssignInternal(CompareOptionsBase other)
    {
      base.AssignInternal(other);
      TextCompareOptions options = other as TextCompareOptions;
      if (options != null)
        AssignTextValues(options);
    }

    private void AssignTextValues(TextCompareOptions options)
    {
      IgnoreCase = options.IgnoreCase;
      IgnoreComments = options.IgnoreComments;
      IgnoreSpaces = options.IgnoreSpaces;
      IgnoreNewLines = options.IgnoreNewLines;
      UseOutlining = options.useOutlining;
      SymbolComparison = options.symbolComparison;
      ComparisonQuality = options.ComparisonQuality;
      FindSimilarLines = options.FindSimilarLines;
      UseQuickSimilarFinding = options.UseQuickSimilarFinding;
      EnableScrollSynchronization = options.EnableScrollSynchronization;
      SmartCollapseAfterOpening = options.SmartCollapseAfterOpening;
    }
  }
}
