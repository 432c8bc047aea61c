using Devart.IoC;
using Devart.Shell.Compare;

namespace Devart.FileCompare
{
  /// <summary>
  /// Toggle command for finding similar lines among the changed ones; Latched mirrors
  /// FindSimilarLines. Like the options page, switching it on needs the trial check to pass.
  /// </summary>
  public class SimilarLinesDetectionAction : IAction, ILatchedAction
  {
    private readonly FileCompareControl compareControl;

    public SimilarLinesDetectionAction(FileCompareControl compareControl)
    {
      this.compareControl = compareControl;
    }

    protected FileCompareControl CompareControl { get { return compareControl; } }

    public bool Enabled
    {
      get { return true; }
    }

    public bool Latched
    {
      get { return CompareControl.Options.FindSimilarLines; }
    }

    public string Description
    {
      get { return "Detect similar lines when comparing"; }
    }

    public bool Execute(params object[] args)
    {
      if (!CompareControl.Options.FindSimilarLines && !CompareControl.GetService<ITrialChecker>().CheckTrial(true))
      {
        return false;
      }
      // Writes straight to the control's live options.
      CompareControl.Options.FindSimilarLines = !CompareControl.Options.FindSimilarLines;
      return true;
    }
  }
}
