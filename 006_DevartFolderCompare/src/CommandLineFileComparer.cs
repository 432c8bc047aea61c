/*
 * Compares two files by launching an external program on its own background STA thread for each
 * request, filling the program's command line from a format string. Running threads are tracked in
 * a locked list so Dispose can abort and join them, and each thread removes itself when done.
 * ComparisonCompleted fires on the worker thread after the program exits normally.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Devart.Shell.Compare;

#endregion

namespace Devart.FolderCompare
{
  public class CommandLineFileComparer : IFileComparer, IDisposable
  {
    private string binaryPath;
    private string argsFormat;

    /// <summary>
    /// Guarded by its own lock and shared between Compare, the worker threads and Dispose.
    /// </summary>
    private List<Thread> workers;
    private EventHandler<FileComparisonCompletedEventArgs> comparisonCompleted;

    public CommandLineFileComparer(string binaryPath, string argsFormat)
    {
      this.binaryPath = binaryPath;
      this.argsFormat = argsFormat;
      this.workers = new List<Thread>();
    }

    #region IFileComparer Members

    private void OnComparisonCompleted(string leftFile, string rightFile, bool isLeftFileTemp, bool isRightFileTemp)
    {
      if (comparisonCompleted != null)
      {
        comparisonCompleted(this, new FileComparisonCompletedEventArgs(leftFile, rightFile, isLeftFileTemp, isRightFileTemp));
      }
    }

    public void Compare(string sourceFilePath, string targetFilePath, string sourceFileTitle, string targetFileTitle, bool isLeftFileTemp, bool isRightFileTemp)
    {
      // Checked on the calling thread, so a missing program throws to the caller before any thread
      // starts.
      if (!File.Exists(binaryPath))
      {
        throw new ArgumentException("Compare program cannot be found!");
      }
      Thread worker = null;
      worker = new Thread(
        delegate()
        {
          try
          {
            try
            {
              using (Process p = new Process())
              {
                p.StartInfo = new ProcessStartInfo();
                p.StartInfo.FileName = binaryPath;
                p.StartInfo.Arguments = String.Format(argsFormat, sourceFilePath, targetFilePath, sourceFileTitle, targetFileTitle);
                p.StartInfo.ErrorDialog = false;
                p.StartInfo.RedirectStandardError = true;
                p.StartInfo.RedirectStandardInput = true;
                p.StartInfo.RedirectStandardOutput = true;
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                p.StartInfo.CreateNoWindow = true;
                p.Start();
                // Starts draining stdout asynchronously. No OutputDataReceived handler is
                // attached, so its lines are discarded.
                p.BeginOutputReadLine();
                // stderr is read while the process runs, so its pipe is drained before it exits.
                string stdErr = p.StandardError.ReadToEnd();
                p.WaitForExit();
                int exitCode = p.ExitCode;
                if (!String.IsNullOrEmpty(stdErr))
                {
                  Tracer.WriteLine("FileComparer Error: " + stdErr);
                }
                // Reached only when the program ran and exited. Any exception is traced instead,
                // and then no event is raised.
                this.OnComparisonCompleted(sourceFilePath, targetFilePath, isLeftFileTemp, isRightFileTemp);
              }
            }
            catch (ThreadAbortException)
            {
              // An abort from Dispose ends the thread quietly, and the outer finally still runs.
              return;
            }
            catch (Exception ex)
            {
              Tracer.WriteLine("FileComparer Error: " + ex.Message);
            }
          }
          finally
          {
            lock (workers)
            {
              workers.Remove(worker);
            }
          }
        });
      // Added before Start so that the thread's own removal in finally can never come before its
      // addition.
      lock (workers)
      {
        workers.Add(worker);
      }
      worker.SetApartmentState(ApartmentState.STA);
      worker.Start();
    }

    public event EventHandler<FileComparisonCompletedEventArgs> ComparisonCompleted
    {
      add { comparisonCompleted += value; }
      remove { comparisonCompleted -= value; }
    }
    #endregion

    public void Dispose()
    {
      Thread[] activeWorkers;
      // The snapshot is taken under the lock, but abort and join run outside it. Each worker's
      // finally takes the same lock, so joining while holding it would deadlock.
      lock (this.workers)
      {
        activeWorkers = this.workers.ToArray();
        this.workers.Clear();
      }
      foreach (Thread worker in activeWorkers)
      {
        worker.Abort();
        worker.Join();
      }
    }
  }
}
