// Stand-in for IWshRuntimeLibrary, the COM interop of the Windows Script Host object model
// (wshom.ocx), used to read the target of a .lnk shortcut. Outside Windows there is no such COM
// class, so under Mono this resolves nothing: creating the shell object fails as COM does for a
// class that is not registered, and callers keep the .lnk path itself.
using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary
{
  public interface IWshShortcut
  {
    string TargetPath { get; set; }
  }

  public interface WshShell
  {
    object CreateShortcut(string pathLink);
  }

  public class WshShellClass : WshShell
  {
    /// <summary>REGDB_E_CLASSNOTREG: the Windows Script Host class is not registered here.</summary>
    private const int ClassNotRegistered = unchecked((int)0x80040154);

    public WshShellClass()
    {
      throw new COMException("The Windows Script Host shell object is not available on this system.", ClassNotRegistered);
    }

    public virtual object CreateShortcut(string pathLink)
    {
      throw new COMException("The Windows Script Host shell object is not available on this system.", ClassNotRegistered);
    }
  }
}
