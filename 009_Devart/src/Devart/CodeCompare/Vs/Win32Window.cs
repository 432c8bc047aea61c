/*
 * Wraps a raw window handle as an IWin32Window, for WinForms calls that expect a window object.
 */
using System;
using System.Windows.Forms;

namespace Devart.CodeCompare.Vs
{
  public class Win32Window : IWin32Window
  {
    private IntPtr windowHandle;

    public Win32Window(IntPtr windowHandle)
    {
      this.windowHandle = windowHandle;
    }

    public IntPtr Handle
    {
      get { return windowHandle; }
    }
  }
}
