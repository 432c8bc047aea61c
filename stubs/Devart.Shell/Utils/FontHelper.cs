// Stand-in for the shell framework's FontHelper (Devart.Shell.Utils), written from its caller (the
// About box): a regular font of a family and point size.
using System.Drawing;

namespace Devart.Shell.Utils
{
  public static class FontHelper
  {
    public static Font CreateFont(string familyName, float size)
    {
      return new Font(familyName, size, FontStyle.Regular, GraphicsUnit.Point);
    }
  }
}
