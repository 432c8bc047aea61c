// Stand-in for the shell framework's control helpers (Devart.Shell.Controls), written from their
// callers: the toolbar paint style that matches the shell's visual style.
using DevExpress.XtraBars;

namespace Devart.Shell.Controls
{
  public static class ControlsHelper
  {
    /// <summary>
    /// Dark styles paint bars flat on dark, the others in the Office look.
    /// </summary>
    public static string GetDevExpressStyle(VisualStyle style)
    {
      return style == VisualStyle.Vs2010_Dark || style == VisualStyle.Vs2010_Black ? "Flat" : "Office2003";
    }

    public static void SetupDevExpressStyle(BarAndDockingController controller, VisualStyle style)
    {
      controller.PaintStyleName = GetDevExpressStyle(style);
    }
  }
}
