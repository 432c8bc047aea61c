// Stand-in for the shell framework's base controls (Devart.Shell.Compare), written from their
// callers: the user controls and controls of the comparison views, which keep the size and font
// their code gives them instead of scaling with the window's font.
using System.Windows.Forms;

namespace Devart.Shell.Compare
{
  public class FixedUserControl : UserControl
  {
    public FixedUserControl()
    {
      AutoScaleMode = AutoScaleMode.None;
    }
  }

  /// <summary>
  /// A container control (an editor wrapper) that repaints whole on resize and draws without
  /// flicker.
  /// </summary>
  public class FixedControl : Control
  {
    public FixedControl()
    {
      SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
    }
  }
}
