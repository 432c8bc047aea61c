// Stand-in for the shell framework's ITrialChecker (Devart.Shell.Compare), written from its callers:
// the hosts register 007's LicenseTrialChecker under it, the gated features of 001, 005, 009 ask it.
namespace Devart.Shell.Compare
{
  /// <summary>
  /// Gates the features of the full product: true while they may be used. With showErrors the user
  /// is told why not.
  /// </summary>
  public interface ITrialChecker
  {
    bool CheckTrial(bool showErrors);
  }
}
