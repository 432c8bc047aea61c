/*
 * Routes exceptions to handlers that the host installs in static delegate properties.
 * HandleException(caller, ex) reports each distinct combination of caller, message and exception
 * type once per process, then passes it to HandleException(ex). That method invokes the installed
 * handler or rethrows when none is set, and the instance ShowError methods feed the same path.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using Devart.Shell.Compare;
using Microsoft.VisualStudio;
using System.Collections.Generic;
using Devart.Shell.Utils;
using Microsoft.VisualStudio.Shell.Interop;

namespace Devart.CodeCompare.Vs
{
  public class VsOperationFailedProvider : IOperationFailedProvider
  {

    private static ExceptionHandler exceptionHandlerDelegate;
    private static ExceptionHandler traceExceptionDelegate;

    public static ExceptionHandler HandleExceptionDelegate
    {
      get { return exceptionHandlerDelegate; }
      set { exceptionHandlerDelegate = value; }
    }

    public static ExceptionHandler TraceExceptionDelegate
    {
      get { return traceExceptionDelegate; }
      set { traceExceptionDelegate = value; }
    }

    public static void TraceException(object sender, Exception exception)
    {
      if (traceExceptionDelegate != null)
        traceExceptionDelegate(sender, exception);
    }

    /// <summary>
    /// Grows with every new failure and is never cleared; List.Contains compares entries through
    /// FailureKey's IEquatable implementation.
    /// </summary>
    private static List<FailureKey> exceptions = new List<FailureKey>();

    public static void HandleException(string caller, Exception ex)
    {
      FailureKey pair = new FailureKey(caller, ex);
      if (exceptions.Contains(pair))
        return;
      exceptions.Add(pair);
      HandleException(ex);
    }

    public static void HandleException(Exception ex)
    {
      // Without an installed handler the exception is rethrown to the caller.
      if (exceptionHandlerDelegate != null)
        SafeInvoker.Invoke(exceptionHandlerDelegate, null, ex);
      else
        throw ex;
    }

    public void ShowError(OperationFailedEventArgs args)
    {
      ShowError(args.Exception);
      // Handled is set only if ShowError returns; when no handler is installed, the rethrow leaves
      // it unset.
      args.Handled = true;
    }

    public void ShowError(Exception ex)
    {
      HandleException(ex);
    }
    /// <summary>
    /// Equality key for deduplication; a null caller or message counts as empty, so null and empty
    /// produce the same report key.
    /// </summary>
    sealed class FailureKey : IEquatable<FailureKey>
    {
      readonly string caller;
      readonly string message;
      readonly Type type;

      public FailureKey(string caller, Exception exception)
      {
        this.caller = caller ?? string.Empty;
        this.message = exception.Message ?? string.Empty;
        this.type = exception.GetType();
      }

      public override int GetHashCode()
      {
        return this.caller.GetHashCode() ^ this.message.GetHashCode() ^ this.type.GetHashCode();
      }

      public bool Equals(FailureKey other)
      {
        return this.caller == other.caller && this.message == other.message && this.type == other.type;
      }
    }

  }
}
