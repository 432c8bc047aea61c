/*
 * Thin wrapper over System.Diagnostics.Trace whose static constructor configures tracing once,
 * from the TracingTraceSwitch switch, before any member runs. WriteLine and WriteException are
 * marked Conditional("TRACE"), so calls to them are dropped from callers built without that
 * symbol.
 */
using System;
using System.Diagnostics;

namespace Devart.Common
{
    public static class TraceHelper
    {
        private static TraceSwitch _traceSwitch;

        [Conditional("TRACE")]
        public static void WriteLine(string message)
        {
            System.Diagnostics.Trace.WriteLine(message);
        }

        static TraceHelper()
        {
            // When the switch level is Off, every Trace listener in the process is cleared, which
            // silences all Trace calls and not just this class's. Otherwise AutoFlush makes each
            // write reach the listeners immediately. Any exception here is swallowed.
            try
            {
                _traceSwitch = new TraceSwitch("TracingTraceSwitch", "ADO.NET Entity Framework Trace Switch");
                if (_traceSwitch.Level == TraceLevel.Off)
                    System.Diagnostics.Trace.Listeners.Clear();
                else
                    System.Diagnostics.Trace.AutoFlush = true;
            }
            catch
            {
            }
        }

        [Conditional("TRACE")]
        public static void WriteException(Exception e)
        {
            // Writes only when the switch level includes errors.
            if (!_traceSwitch.TraceError)
                return;

            if (e == null)
            {
                System.Diagnostics.Trace.WriteLine("TraceException: Exception is NULL.");
                return;
            }

            // Walks the InnerException chain, and each exception adds four indent levels, so
            // nested exceptions appear progressively deeper. The saved level is restored at the
            // end.
            int indentLevel = System.Diagnostics.Trace.IndentLevel;
            while (e != null)
            {
                System.Diagnostics.Trace.WriteLine("(Exception):");
                System.Diagnostics.Trace.Indent();
                System.Diagnostics.Trace.WriteLine("Type: " + e.GetType().ToString());
                System.Diagnostics.Trace.WriteLine("Message: " + e.Message);
                System.Diagnostics.Trace.WriteLine("Source: " + e.Source);
                System.Diagnostics.Trace.WriteLine("Stack: ");
                System.Diagnostics.Trace.Indent();
                if (e.StackTrace != null)
                {
                    foreach (string Line in e.StackTrace.Split('\n'))
                        System.Diagnostics.Trace.WriteLine(Line.TrimStart());
                }
                System.Diagnostics.Trace.Indent();
                System.Diagnostics.Trace.Indent();
                e = e.InnerException;
            }

            System.Diagnostics.Trace.IndentLevel = indentLevel;
        }

        public static void Close()
        {
            System.Diagnostics.Trace.Close();
        }
    }
}
