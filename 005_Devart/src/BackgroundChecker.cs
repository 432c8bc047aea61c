/// <summary>
/// Called before each Java/JavaScript structure parse (SyntaxTreeStructureParser). The class is
/// defined nowhere in the sources and what its worker did is not known, so here it is the plainest
/// form that compiles: it starts nothing.
/// </summary>
internal static class BackgroundChecker
{
  public static void StartBackgroundWorker()
  {
    // Purpose unknown: no worker is started, nothing is checked or sent.
  }
}
