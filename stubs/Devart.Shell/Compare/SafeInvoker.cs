// Stand-in for the shell framework's thread marshalling and message helpers (Devart.Shell.Compare),
// written from their callers: work handed to the main (UI) thread, and message boxes for a
// program without a main window.
using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Devart.Shell.Compare
{
  /// <summary>
  /// Runs delegates on the thread marked as main. Until a thread is marked, or from that thread
  /// itself, the delegate runs directly. A thread that runs no message loop takes the mark only
  /// while no thread holds it.
  /// </summary>
  public static class SafeInvoker
  {
    private static Control mainThreadControl;

    public static void SetCurrentThreadAsMain()
    {
      if (mainThreadControl != null && !Application.MessageLoop)
        return;
      Control control = new Control();
      control.CreateControl();
      mainThreadControl = control;
    }

    internal static void ReleaseMainThread()
    {
      Control control = mainThreadControl;
      mainThreadControl = null;
      if (control != null)
        control.Dispose();
    }

    public static object Invoke(Delegate method, params object[] args)
    {
      return Invoke(mainThreadControl, method, args);
    }

    public static object Invoke(Control control, Delegate method, params object[] args)
    {
      if (control == null || control.IsDisposed || !control.IsHandleCreated || !control.InvokeRequired)
        return method.DynamicInvoke(args);
      return control.Invoke(method, args);
    }

    public static void BeginInvoke(Delegate method, params object[] args)
    {
      Control control = mainThreadControl;
      if (control == null || control.IsDisposed || !control.IsHandleCreated)
        System.Threading.ThreadPool.QueueUserWorkItem(state => method.DynamicInvoke(args));
      else
        control.BeginInvoke(method, args);
    }
  }

  public interface ISafeInvoker : IDisposable
  {
    void ShowMessageBox(string text);
    void ShowError(string text);
  }

  /// <summary>
  /// Plain message boxes captioned with the product name.
  /// </summary>
  public class SafeInvokerMessageBox : ISafeInvoker
  {
    public virtual void ShowMessageBox(string text)
    {
      MessageBox.Show(text, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
    }

    public virtual void ShowError(string text)
    {
      MessageBox.Show(text, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
    }

    public virtual void Dispose()
    {
    }
  }

  /// <summary>
  /// Message boxes owned by a hidden top-most form, so that they come up in front when the
  /// system asks for elevation (UAC) and the caller has no window of its own.
  /// </summary>
  public class SafeInvokerForm : SafeInvokerMessageBox
  {
    private readonly Form owner;

    public SafeInvokerForm()
    {
      owner = new Form();
      owner.TopMost = true;
      owner.ShowInTaskbar = false;
      owner.CreateControl();
    }

    /// <summary>
    /// True when the system runs programs with limited rights and prompts for elevation.
    /// </summary>
    public static bool UsePromptUAC
    {
      get
      {
        using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\System"))
          return key != null && Convert.ToInt32(key.GetValue("EnableLUA", 0)) != 0;
      }
    }

    public override void ShowMessageBox(string text)
    {
      MessageBox.Show(owner, text, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
    }

    public override void ShowError(string text)
    {
      MessageBox.Show(owner, text, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
    }

    public override void Dispose()
    {
      owner.Dispose();
    }
  }
}
