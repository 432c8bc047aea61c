// Stand-in for the DevExpress toolbar library's shortcut (DevExpress.XtraBars.BarShortcut),
// written from its callers: one or two key chords and their display text.
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
  public class BarShortcut
  {
    private static readonly KeysConverter converter = new KeysConverter();
    private readonly Keys key1;
    private readonly Keys key2;

    public BarShortcut(Keys key1, Keys key2)
    {
      this.key1 = key1;
      this.key2 = key2;
    }

    /// <summary>
    /// "Ctrl+K" for one chord, "Ctrl+K, Ctrl+D" for two, empty for none.
    /// </summary>
    public override string ToString()
    {
      if (key1 == Keys.None)
        return string.Empty;
      string text = converter.ConvertToString(key1);
      return key2 == Keys.None ? text : text + ", " + converter.ConvertToString(key2);
    }
  }
}
