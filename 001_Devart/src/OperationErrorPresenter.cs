/*
 * Sends failed-operation reports to the shell's thread-safe exception handler and marks the event
 * as handled.
 */
using System;

using Devart.Shell;
using Devart.Shell.Compare;

internal sealed class OperationErrorPresenter : IOperationFailedProvider
{
  #region Constructors

  public OperationErrorPresenter()
  {
  }

  #endregion

  #region Methods

  public void ShowError(OperationFailedEventArgs e)
  {
    ShowError(e.Exception);
    // Set only after the handler returns, so an exception thrown there leaves the event unhandled.
    e.Handled = true;
  }

  public void ShowError(Exception exception)
  {
    ServiceManager.HandleExceptionThreadSafe(this, exception);
  }

  #endregion
}
