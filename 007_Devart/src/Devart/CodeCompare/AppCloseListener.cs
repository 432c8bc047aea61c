/*
 * Returns a process's main window handle, falling back to a per-thread window search for one
 * specific process name when the base lookup yields zero. One callback, built once, records the
 * first matching window.
 */
using System;
using System.Text;
using Devart.Common;

namespace Devart.CodeCompare
{
  public class AppCloseListener : AppCloseListenerBase
  { private AppCloseListener() {}

    /// <summary>
    /// Sole instance, since the constructor is private.
    /// </summary>
    public static readonly AppCloseListener Instance = new AppCloseListener();

    protected override IntPtr GetMainWindowHandle(System.Diagnostics.Process process)
    {
      IntPtr mainWindowHandle = base.GetMainWindowHandle(process);
      if (mainWindowHandle == IntPtr.Zero && process.ProcessName.Contains("DiffDog"))
      {
        UnsafeNativeMethods.EnumWindowsCallback3 enumWindowsCallback3 = null;
        // One buffer holds the title, then the class name.
        StringBuilder sb = new StringBuilder(1024);
        foreach (System.Diagnostics.ProcessThread thread in process.Threads)
        {
          // Set by the callback, so remaining threads are skipped after a match.
          if (mainWindowHandle != IntPtr.Zero)
            break;
          int threadId = thread.Id;
          if (enumWindowsCallback3 == null)
          {
            enumWindowsCallback3 = delegate(IntPtr window, IntPtr parameter)
            {
              if (UnsafeNativeMethods.GetWindowText(window, sb, sb.Capacity - 1) > 0 &&
                sb.ToString().Contains("Devart"))
              {
                if (UnsafeNativeMethods.GetClassName(window, sb, sb.Capacity - 1) > 0 &&
                  sb.ToString().Contains("Afx"))
                {
                  mainWindowHandle = window;
                  // Returning false stops this thread's enumeration; true continues it.
                  return false;
                }
              }
              return true;
            };
          }
          UnsafeNativeMethods.EnumThreadWindows(threadId, enumWindowsCallback3, IntPtr.Zero);
        }
      }
      return mainWindowHandle;
    }
  }
}
