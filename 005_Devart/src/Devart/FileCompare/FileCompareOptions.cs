/*
 * Holds file-comparison settings on top of the text-compare options: two flags that raise
 * OnOptionChanged only when their value really changes, and that AssignInternal copies. Two
 * overrides depend on a trial check made once per instance. When that check returns false, symbol
 * comparison is forced to Symbol and outlining is reported as off, whatever the base settings
 * hold.
 */
namespace Devart.FileCompare
{
  using Devart.CodeCompare;
  using Devart.Shell;
  using Devart.Shell.Compare;
  using Devart.Shell.TextCompare;
  using Devart.IoC;
  using System;

  public class FileCompareOptions : TextCompareOptions, IFileCompareOptions, ICloneable
  {
    private readonly bool trialMode;
    private bool enableStructureComparison;
    private bool preventShowResultChoiceDialog;

    public FileCompareOptions()
    {
      ITrialChecker trialChecker = ((IocContainer)GlobalServices.ServiceProvider).Resolve<ITrialChecker>();
      // The result goes into a readonly field, so the SymbolComparison and UseOutlining overrides
      // never run the check again for this instance.
      this.trialMode = trialChecker.CheckTrial(false);
    }

    public bool EnableStructureComparison
    {
      get { return this.enableStructureComparison; }
      set
      {
        if (this.enableStructureComparison != value) {
          this.enableStructureComparison = value;
          this.OnOptionChanged();
        }
      }
    }

    public bool PreventShowResultChoiceDialog
    {
      get { return this.preventShowResultChoiceDialog; }
      set
      {
        if (this.preventShowResultChoiceDialog != value) {
          this.preventShowResultChoiceDialog = value;
          this.OnOptionChanged();
        }
      }
    }

    public override SymbolComparisonType SymbolComparison
    {
      get
      {
        if (!this.trialMode)
          return SymbolComparisonType.Symbol;
        return base.SymbolComparison;
      }
    }

    public override bool UseOutlining
    {
      get {
        return this.trialMode && base.UseOutlining;
      }
    }

    # region ICloneable Members

    protected override void AssignInternal(CompareOptionsBase other)
    {
      base.AssignInternal(other);

      FileCompareOptions options = other as FileCompareOptions;
      if (options != null)
      {
        // Goes through the setters, so each value that differs raises OnOptionChanged here. A
        // source that is only a CompareOptionsBase copies just the base settings.
        this.EnableStructureComparison = options.EnableStructureComparison;
        this.PreventShowResultChoiceDialog = options.PreventShowResultChoiceDialog;
      }
    }

    #endregion
  }
}
