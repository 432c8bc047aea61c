/*
 * Two actions switch the text comparison to line or word granularity through
 * SymbolComparisonAction. Each reports itself latched when the control already uses its own mode.
 */
namespace Devart.FileCompare
{
  using Devart.CodeCompare;
  using Devart.IoC;
  using Devart.Shell;
  using Devart.Shell.Compare;
  using Devart.Shell.TextCompare;

  public class FileComparisonByLineAction : SymbolComparisonAction
  {
    public FileComparisonByLineAction(TextCompareControl compareControl)
      : base(compareControl, SymbolComparisonType.Line)
    {
    }

    protected override bool IsLatched
    {
      get { return this.CompereControl.SymbolComparison == SymbolComparisonType.Line; }
    }

    public override bool Execute(params object[] args)
    {
      var trialChecker = GlobalServices.ServiceProvider.Resolve<ITrialChecker>();
      // Calls CheckTrial with true, unlike FileCompareOptions. A false result returns false
      // without running the base action.
      if (!trialChecker.CheckTrial(true))
        return false;

      return base.Execute(args);
    }
  }

  public class FileComparisonByWordAction : SymbolComparisonAction
  {
    public FileComparisonByWordAction(TextCompareControl compareControl)
      : base(compareControl, SymbolComparisonType.Word)
    {
    }

    protected override bool IsLatched
    {
      get { return this.CompereControl.SymbolComparison == SymbolComparisonType.Word; }
    }

    public override bool Execute(params object[] args)
    {
      var trialChecker = GlobalServices.ServiceProvider.Resolve<ITrialChecker>();
      // Same gate as the line action: the word mode is applied only when CheckTrial(true)
      // succeeds.
      if (!trialChecker.CheckTrial(true))
        return false;

      return base.Execute(args);
    }
  }
}
