// Stand-in for the shell framework's diff palette contracts (Devart.Shell.Compare), written from
// their callers: the palettes of 005, 006 and the shell take colours from ColorsObserver
// (007), which sets Modified, Missing, Inserted and Moved from the options; the palettes keep
// them under their block names, which are the same colours.
using System;
using System.Drawing;

namespace Devart.Shell.Compare
{
  public enum DiffPaletteColors
  {
    Normal,
    Modified,
    Missing,
    Inserted,
    Moved,
    UncorrespondingBack,
    UncorrespondingFore,
    ModifiedBlock = Modified,
    ChangedBlock = Modified,
    MissingBlock = Missing,
    NewBlock = Inserted,
    MovedBlock = Moved
  }

  /// <summary>
  /// SetColor calls between BeginUpdate and EndUpdate raise Changed once, at the outer EndUpdate.
  /// </summary>
  public interface IDiffPalette
  {
    event EventHandler Changed;

    void BeginUpdate();

    void EndUpdate();

    Color GetColor(DiffPaletteColors color);

    void SetColor(DiffPaletteColors color, Color value);
  }

  /// <summary>
  /// A palette that reads further colours from the colour provider itself.
  /// </summary>
  public interface IDiffPaletteEx
  {
    void UpdateColors(ColorProvider colorProvider);
  }
}
