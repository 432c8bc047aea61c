/*
 * Sets a picture box's marker icon and tooltip text for one kind of compared fragment. The icons
 * come from a static image strip of 16x16 frames, loaded once from an embedded resource when the
 * class is first used.
 */
using Devart.Shell.Compare;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Devart.FileCompare
{
  public static class MarkingHelper
  {
    private static readonly ImageStrip markingStrip = new ImageStrip(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.FileCompare.Resources.LineMarkers.png"), 16, 16);
    public static void UpdateMarker(HintablePictureBox pictureBox, ComparedItemType itemType)
    {
      Image image = null;
      string hint = string.Empty;
      string hintTitle = string.Empty;
      // Strip frames map by index: 0 changed format, 1 added, 2 deleted, 3 changed. Any other item
      // type leaves the image null and both hints empty.
      switch (itemType)
      {
        case ComparedItemType.ChangedFormat:
          image = markingStrip[0];
          hintTitle = "The format of the modified fragment differs from the original.";
          hint = FileCompare.Resources.Strings.ChangedFormatHint;
          break;
        case ComparedItemType.Added:
          image = markingStrip[1];
          hintTitle = "Fragment was added.";
          hint = FileCompare.Resources.Strings.AddedHint;
          break;
        case ComparedItemType.Deleted:
          image = markingStrip[2];
          hintTitle = "Fragment was deleted.";
          hint = FileCompare.Resources.Strings.DeletedHint;
          break;
        case ComparedItemType.Changed:
          image = markingStrip[3];
          hintTitle = "Fragment was modified.";
          hint = FileCompare.Resources.Strings.ChangedHint;
          break;
        default:
          break;
      }
      pictureBox.HintTitle = hintTitle;
      pictureBox.Hint = hint;
      // A box with no marker is hidden. Title and hint are still reset, so stale text from an
      // earlier fragment never remains.
      pictureBox.Visible = !(image == null);
      pictureBox.Image = image;
    }
  }
}
