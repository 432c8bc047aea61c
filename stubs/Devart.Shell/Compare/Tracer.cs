// Stand-in for the shell framework's trace output (Devart.Shell.Compare), written from its callers
// (006 folder comparison): messages and exceptions go to the trace listeners.
using System;
using System.Diagnostics;

namespace Devart.Shell.Compare
{
  public static class Tracer
  {
    public static void WriteLine(string message)
    {
      Trace.WriteLine(message);
    }

    public static void WriteException(Exception exception)
    {
      if (exception != null)
        Trace.WriteLine(exception.ToString());
    }
  }
}
