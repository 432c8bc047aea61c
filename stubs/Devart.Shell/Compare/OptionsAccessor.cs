// Stand-in for the shell framework's OptionsAccessor (Devart.Shell.Compare), written from its caller
// (007 CodeCompareUtils.CloseComparisons): the names the closing prompt keeps its answer under.
namespace Devart.Shell.Compare
{
  public static class OptionsAccessor
  {
    public const string OptionsKey = "Options";
    public const string CloseApplication2 = "CloseApplication2";
  }
}
