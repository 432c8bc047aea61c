// Stand-in for the shell framework's MiscUtils (namespace Devart, as its callers write
// Devart.MiscUtils), written from its callers: the dialog fonts, the large-font check, the FPU reset
// after font creation, opening links, the build type text and the instances of this program.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using Devart.Common;

namespace Devart
{
  public static class MiscUtils
  {
    private static Font fontTahoma;
    private static Font fontTahomaBold;

    public static Font FontTahoma
    {
      get
      {
        if (fontTahoma == null)
          fontTahoma = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point);
        return fontTahoma;
      }
    }

    public static Font FontTahomaBold
    {
      get
      {
        if (fontTahomaBold == null)
          fontTahomaBold = new Font("Tahoma", 8.25f, FontStyle.Bold, GraphicsUnit.Point);
        return fontTahomaBold;
      }
    }

    /// <summary>
    /// True when the screen runs at more than 96 dots per inch.
    /// </summary>
    public static bool SystemHasLargeFonts
    {
      get
      {
        using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
          return graphics.DpiX > 96f;
      }
    }

    /// <summary>
    /// Font creation may leave the floating-point unit in another mode; this puts back the default
    /// environment (glibc's fesetenv with FE_DFL_ENV, which is (fenv_t*)-1).
    /// </summary>
    public static void FixFPU()
    {
      fesetenv(new IntPtr(-1));
    }

    [DllImport("libm.so.6")]
    private static extern int fesetenv(IntPtr envp);

    /// <summary>
    /// Opens the link with the program the system has for it (a browser for a web address).
    /// </summary>
    public static void OpenLinkNewWindow(string link)
    {
      ProcessStartInfo startInfo = new ProcessStartInfo(link);
      startInfo.UseShellExecute = true;
      Process.Start(startInfo);
    }

    /// <summary>
    /// The build type as shown after the version: nothing for a release. With separate the text
    /// starts with a space, to be appended to a version string.
    /// </summary>
    public static string BuildTypeToString(BuildType buildType, bool separate)
    {
      if (buildType == BuildType.Release)
        return string.Empty;
      string text = buildType == BuildType.EarlyPreview ? "Early Preview" : buildType.ToString();
      return separate ? " " + text : text;
    }

    /// <summary>
    /// The running processes of this program, this one included.
    /// </summary>
    public static IList<Process> GetCurrentProcessInstances()
    {
      return Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName);
    }
  }
}
