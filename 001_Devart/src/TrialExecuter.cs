using Devart.CodeCompare;
using Devart.IoC;
using Devart.Shell.Compare;

/// <summary>
/// Puts the trial check in place at start, before any window or module runs: the gated features
/// resolve it from the global services.
/// </summary>
internal static class TrialExecuter
{
  public static void Initialize()
  {
    IocServiceProvider services = GlobalServices.ServiceProvider;
    if (!services.CanResolve(typeof(ITrialChecker)))
      services.Add(typeof(ITrialChecker), CodeCompareUtils.GetTrialCheckerType());
  }
}
