/// <summary>
/// Called on each rebuild of the Difference Explorer tree (SNTreeListView.UpdateTree). The class is
/// defined nowhere in the sources and what its worker did is not known, so here it is the plainest
/// form that compiles: it starts nothing.
/// </summary>
internal static class StartupHelper
{
  public static void StartWorkerOnce()
  {
    // Purpose unknown: no worker is started, nothing is checked or sent.
  }
}
