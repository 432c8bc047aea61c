// Stand-in for the shell framework's comparison-side contracts (Devart.Shell.Compare), written from
// their callers: the message service a host registers for the comparison controls, the error and
// status reporting of a comparison, and the shortcut text of an action.
using System;
using System.Windows.Forms;

namespace Devart.Shell.Compare
{
  /// <summary>
  /// Messages of the comparison controls; ShowPromptYesNoCancel answers a DialogResult value.
  /// </summary>
  public interface IMessageService
  {
    void ShowMessage(string message);
    void ShowMessage(string message, string caption);
    void ShowMessage(string message, MessageBoxIcon icon);
    void ShowMessage(string message, string caption, MessageBoxIcon icon);
    bool ShowPromptYesNo(string message);
    bool ShowPromptYesNo(string message, string caption);
    int ShowPromptYesNoCancel(string message);
    int ShowPromptYesNoCancel(string message, string caption);
    bool ShowPromptOkCancel(string message, string caption);
  }

  public class OperationFailedEventArgs : EventArgs
  {
    public OperationFailedEventArgs(Exception exception)
    {
      Exception = exception;
    }

    public Exception Exception { get; private set; }

    /// <summary>Set by the handler that reported the failure.</summary>
    public bool Handled { get; set; }
  }

  public delegate void OperationFailedEventHandler(object sender, OperationFailedEventArgs e);

  /// <summary>Reports a failed operation of a comparison to the user.</summary>
  public interface IOperationFailedProvider
  {
    void ShowError(OperationFailedEventArgs e);
    void ShowError(Exception exception);
  }

  /// <summary>The status text and busy state of a comparison, for the status bar.</summary>
  public interface IStatusProvider
  {
    string Status { get; }
    bool InProgress { get; }
    event EventHandler StatusChanged;
  }

  /// <summary>The shortcut text of the command bound to an action type, or empty.</summary>
  public interface IShortcutProvider
  {
    string GetShortcut(Type actionType);
  }
}
