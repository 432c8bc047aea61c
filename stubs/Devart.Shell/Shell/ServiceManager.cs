// Stand-in for the shell framework's service locator (Devart.Shell), written from its callers: the
// shell's own services by type, services the modules serve by GUID (a service type's GUID asked of
// each module), and the shell's error reporting.
using System;
using Devart.Shell.Interfaces;
using System.Diagnostics;
using System.Windows.Forms;
using Devart.Shell.CommonRes;
using Devart.Shell.Studio;

namespace Devart.Shell
{
  public static class ServiceManager
  {
    private static StudioShell shell;

    internal static void SetShell(StudioShell value)
    {
      shell = value;
    }

    /// <summary>The running shell, or null before it starts and after it is disposed.</summary>
    public static IShell Shell
    {
      get { return shell; }
    }

    /// <summary>
    /// The shell's service of that type; else the first module that serves the type's GUID; else
    /// null (also when no shell runs).
    /// </summary>
    public static object GetService(Type serviceType)
    {
      StudioShell current = shell;
      return current != null ? current.GetService(serviceType) : null;
    }

    public static T GetService<T>() where T : class
    {
      return GetService(typeof(T)) as T;
    }

    /// <summary>As GetService, but a module failing to answer gives null instead of its exception.</summary>
    public static T TryGetService<T>() where T : class
    {
      try
      {
        return GetService<T>();
      }
      catch (Exception e)
      {
        TraceException(e);
        return null;
      }
    }

    public static bool IsServiceLoaded(Type serviceType)
    {
      try
      {
        return GetService(serviceType) != null;
      }
      catch (Exception e)
      {
        TraceException(e);
        return false;
      }
    }

    public static IDocumentService Documents
    {
      get { return GetService<IDocumentService>(); }
    }

    public static IWindowService Windows
    {
      get { return GetService<IWindowService>(); }
    }

    public static ICommandService Commands
    {
      get { return GetService<ICommandService>(); }
    }

    public static ICommandBarService CommandBars
    {
      get { return GetService<ICommandBarService>(); }
    }

    public static IUIContextsService UIContexts
    {
      get { return GetService<IUIContextsService>(); }
    }

    public static IOptionService Options
    {
      get { return GetService<IOptionService>(); }
    }

    public static IMessageBoxService Messages
    {
      get { return GetService<IMessageBoxService>(); }
    }

    public static IHelpService Help
    {
      get { return GetService<IHelpService>(); }
    }

    public static IImageService Images
    {
      get { return GetService<IImageService>(); }
    }

    public static IShortcutManager Shortcuts
    {
      get { return GetService<IShortcutManager>(); }
    }

    public static IStatusBarService StatusBar
    {
      get { return GetService<IStatusBarService>(); }
    }

    public static IVisualStyleService VisualStyle
    {
      get { return GetService<IVisualStyleService>(); }
    }

    /// <summary>Makes the editors of the code editor documents.</summary>
    public static ITextEditorService TextEditors
    {
      get { return GetService<ITextEditorService>(); }
    }

    /// <summary>Null: this stand-in has no error list.</summary>
    public static IErrorListService ErrorList
    {
      get { return GetService<IErrorListService>(); }
    }

    /// <summary>
    /// Tells the user about the error: nothing for a cancelled operation, the message alone for a
    /// MessageException, else the error with its type.
    /// </summary>
    public static void HandleException(object sender, Exception exception)
    {
      if (exception == null)
        return;
      if (exception is System.Reflection.TargetInvocationException && exception.InnerException != null)
        exception = exception.InnerException;
      // An operation the user or the program stopped is no error (a worker thread is aborted when
      // its work is started again).
      if (exception is OperationAbortedException || exception is System.Threading.ThreadAbortException)
        return;
      TraceException(exception);
      if (Devart.Shell.Utils.UnhandledExceptionHelper.Terminated)
        return;
      string caption = shell != null ? shell.InitParameters.ApplicationName : Application.ProductName;
      string text = exception is MessageException ? exception.Message : exception.GetType().Name + ": " + exception.Message;
      IWin32Window owner = null;
      IWindowService windows = shell != null ? shell.WindowService : null;
      if (windows != null)
        owner = windows.DialogOwner;
      if (owner != null)
        MessageBox.Show(owner, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
      else
        MessageBox.Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
    }

    /// <summary>HandleException on the main window's thread, from any thread.</summary>
    public static void HandleExceptionThreadSafe(object sender, Exception exception)
    {
      Form mainForm = shell != null ? shell.MainForm : null;
      if (mainForm != null && !mainForm.IsDisposed && mainForm.IsHandleCreated && mainForm.InvokeRequired)
        mainForm.BeginInvoke(new MethodInvoker(delegate { HandleException(sender, exception); }));
      else
        HandleException(sender, exception);
    }

    public static void TraceException(Exception exception)
    {
      Trace.WriteLine(exception.ToString(), ShellRes.ErrorCaption);
      Console.Error.WriteLine(ShellRes.ErrorCaption + ": " + exception);
    }
  }
}
