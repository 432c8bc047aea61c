// Stand-in for the shell framework's update-check state (Devart.Shell), written from its
// callers: whether a check for updates is running, so that a second one is not started.
using System;
using System.Threading;

namespace Devart.Shell
{
  public static class UpdateHelper
  {
    private static int running;

    public static bool CheckUpdatesStarted
    {
      get { return running > 0; }
    }

    internal static void Check(Action check)
    {
      Interlocked.Increment(ref running);
      try
      {
        check();
      }
      finally
      {
        Interlocked.Decrement(ref running);
      }
    }
  }

  /// <summary>
  /// An inline editor is a text box editing in place inside a list or tree, such as a rename; it
  /// has the keyboard while it is the focused control of the active window.
  /// </summary>
  public static class InlineEditorAccount
  {
    private static bool reportedActive;

    /// <summary>Also true while a view reports an inline editor of its own (set).</summary>
    public static bool IsInlineEditorActive
    {
      set { reportedActive = value; }
      get
      {
        if (reportedActive)
          return true;
        System.Windows.Forms.Control control = System.Windows.Forms.Form.ActiveForm;
        while (control is System.Windows.Forms.ContainerControl && ((System.Windows.Forms.ContainerControl)control).ActiveControl != null)
          control = ((System.Windows.Forms.ContainerControl)control).ActiveControl;
        return control is System.Windows.Forms.TextBoxBase && control.Parent != null &&
          (control.Parent is System.Windows.Forms.TreeView || control.Parent is System.Windows.Forms.ListView || control.Parent is System.Windows.Forms.DataGridView);
      }
    }
  }
}
