// Stand-in for the shell framework's text comparison (Devart.Shell.TextCompare), written from its
// callers (the engine and control are beside this file). UnitIndex names the panes of a
// comparison: First..Third are 1..3 (the code makes them from a zero-based index plus one),
// Common (the base pane) is 4; Left/Middle/Right and the ...Index names are the same panes.
namespace Devart.Shell.TextCompare
{
  public enum UnitIndex
  {
    None = 0,
    First = 1,
    Second = 2,
    Third = 3,
    Common = 4,
    Left = First,
    Middle = Second,
    Right = Third,
    FirstIndex = First,
    SecondIndex = Second,
    ThirdIndex = Third
  }
}
