// Stand-in for the shell framework's CompareOptions (Devart.Shell.Compare), written from its callers:
// the colours of the difference blocks that the colours page edits, ColorsObserver pushes into the
// palettes and the shell's editors read.
using System.Drawing;

namespace Devart.Shell.Compare
{
  /// <summary>
  /// Holds four block colours seeded from DefaultColors; a setter calls OnOptionChanged only on a
  /// real change, and AssignInternal copies the four from another CompareOptions through those
  /// setters.
  /// </summary>
  public class CompareOptions : CompareOptionsBase
  {
    private Color modifiedColor = DefaultColors.DefaultModifiedBlockColor;
    private Color missingColor = DefaultColors.DefaultMissingBlockColor;
    private Color newColor = DefaultColors.DefaultNewBlockColor;
    private Color movedColor = DefaultColors.DefaultMovedBlockColor;

    public Color ModifiedColor
    {
      get { return modifiedColor; }
      set
      {
        if (modifiedColor != value)
        {
          modifiedColor = value;
          OnOptionChanged();
        }
      }
    }

    public Color MissingColor
    {
      get { return missingColor; }
      set
      {
        if (missingColor != value)
        {
          missingColor = value;
          OnOptionChanged();
        }
      }
    }

    public Color NewColor
    {
      get { return newColor; }
      set
      {
        if (newColor != value)
        {
          newColor = value;
          OnOptionChanged();
        }
      }
    }

    public Color MovedColor
    {
      get { return movedColor; }
      set
      {
        if (movedColor != value)
        {
          movedColor = value;
          OnOptionChanged();
        }
      }
    }

    protected override void AssignInternal(CompareOptionsBase other)
    {
      base.AssignInternal(other);
      CompareOptions options = other as CompareOptions;
      if (options != null)
      {
        ModifiedColor = options.ModifiedColor;
        MissingColor = options.MissingColor;
        NewColor = options.NewColor;
        MovedColor = options.MovedColor;
      }
    }
  }
}
