/*
 * Client side of the pipe protocol: connects to another process's named pipe, writes one
 * serialized command and reads back a four-byte integer that the adapter maps to a result.
 * Timeouts, missing pipes and exceptions become the adapter's timeout or failed results instead of
 * propagating; only a null identifier throws. GetPipeIdentifiers finds listeners by listing pipe
 * names that match the adapter's prefix. TimeoutReader bounds the wait for the reply by running an
 * asynchronous read on a helper thread.
 */
namespace Devart.Common.Ipc {
  using Devart.CodeCompare.Ipc;
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.IO.Pipes;
  using System.Threading;

  public class PipeClient<TCommand, TResult> where TCommand : struct where TResult : struct {
    private readonly IIpcAdapter<TCommand, TResult> ipcAdapter;

    public PipeClient(IIpcAdapter<TCommand, TResult> ipcAdapter) {
      this.ipcAdapter = ipcAdapter;
    }

    public bool IsAlive(PipeIdentifier pipeIdentifier) {
      // A listener counts as alive when it answers the ping within one second with the processed
      // result; the server answers pings itself, without raising events.
      return Send(pipeIdentifier, ipcAdapter.GetPingCommand(), 1000, false).Equals(ipcAdapter.GetProcessedResult());
    }

    public List<PipeIdentifier> GetPipeIdentifiers(params ListenerType[] listenerTypes) {
      PipeIdentifier pi;
      List<PipeIdentifier> result = new List<PipeIdentifier>();
      // Pipes show up as files under \\.\pipe\ (under Mono as sockets named CoreFxPipe_<pipe> in
      // the temp folder), so a wildcard search on the prefix finds every copy; names that do not
      // parse are skipped.
      string fileNamePrefix = Environment.OSVersion.Platform == PlatformID.Win32NT ? string.Empty : "CoreFxPipe_";
      string pipeFolder = fileNamePrefix.Length == 0 ? @"\\.\pipe\" : Path.GetTempPath();
      foreach (FileData data in FastDirectoryEnumerator.GetFiles(pipeFolder, fileNamePrefix + ipcAdapter.GetPipePrefix() + ".*", SearchOption.TopDirectoryOnly)) {
        // E.g. a name with the file prefix removed, such as "<prefix>.1.1234.<guid>", parses to
        // listener type 1 and process 1234.
        pi = PipeIdentifier.Parse(ipcAdapter.GetPipePrefix(), data.Name.Substring(fileNamePrefix.Length));
        if (pi != null) {
          // Passing null for the params array keeps every parsed identifier, while an empty array
          // keeps none.
          if (listenerTypes == null || Array.IndexOf<ListenerType>(listenerTypes, pi.ListenerType) >= 0) {
            result.Add(pi);
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Returns true when the pipe is judged absent: WaitNamedPipe fails with error 0 or
    /// file-not-found, or the call throws. In every other case the wait is tried twice, 100 ms
    /// apart, and false is returned, so the worst case is about two timeouts plus 100 ms.
    /// </summary>
    public bool NamedPipeDoesNotExist(string pipeName, int timeout) {
      const int ErrorFileNotFound = 2;
      int retryCount = 2;
      string pipePath = Path.GetFullPath(@"\\.\pipe\" + pipeName);

      while (true) {
        try {
          if (!UnsafeNativeMethods.WaitNamedPipe(pipePath, timeout)) {
            int err = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
            if (err == 0 || err == ErrorFileNotFound)
              return true;
          }
        }
        catch(Exception ex){
          TraceHelper.WriteException(ex);
          return true;
        }
        if (--retryCount == 0)
          break;
        Thread.Sleep(100);
      }
      return false;
    }

    public TResult Send(PipeIdentifier pipeIdentifier, TCommand command, int timeOut, bool allowSetForeground) {
      if (pipeIdentifier == null) {
        throw new ArgumentNullException("pipeIdentifier");
      }
      try {
        using (NamedPipeClientStream pipeClient = new NamedPipeClientStream(".", pipeIdentifier.PipeName, PipeDirection.InOut, PipeOptions.None, System.Security.Principal.TokenImpersonationLevel.Impersonation)) {
          TraceHelper.WriteLine("Client - try connect to pipe: ");
          // With a positive timeout the pipe is probed first, so a missing listener yields the
          // timeout result without waiting in Connect; a timeOut of 0 or less skips the probe.
          if ((timeOut > 0) && NamedPipeDoesNotExist(pipeIdentifier.PipeName, timeOut)) {
            return ipcAdapter.GetTimeoutResult();
          }
          
          try {
            pipeClient.Connect(timeOut);
          }
          catch {
            return ipcAdapter.GetTimeoutResult();
          }

          TraceHelper.WriteLine("Client - successfully connected");

          if (allowSetForeground) {
            // Windows only lets a process bring its window to the front under limited conditions;
            // this grants that right to the listener process.
            UnsafeNativeMethods.AllowSetForegroundWindow((UInt32)pipeIdentifier.ProcessId);
          }
          ipcAdapter.SerializeCommand(pipeClient, ref command);
          TraceHelper.WriteLine("Client - command sent " + ipcAdapter.GetCommandName(ref command));

          // The reply is a fixed four-byte integer read in this machine's byte order, matching
          // BitConverter.GetBytes on the server. When the read misses its deadline, the converted
          // value is discarded.
          Byte[] inBuffer = new Byte[4];
          bool receivedInTime = TimeoutReader.Read(pipeClient, inBuffer, 0, 4, timeOut);
          TResult result = ipcAdapter.IntToResult(BitConverter.ToInt32(inBuffer, 0));
          TraceHelper.WriteLine("Client - result received: " + result);

          if (receivedInTime) { // Message received in time
            return result;
          } else { // Message received but out of time
            return ipcAdapter.GetTimeoutResult();
          }
        }
      }
      catch {
      }
      // Reached when the pipe stream, the serialization or the reply handling throws.
      return ipcAdapter.GetFailedResult();
    }

    /// <summary>
    /// Gives a read a deadline: a helper thread starts BeginRead and waits on an event that the
    /// completion callback sets, and Read joins that helper, so the caller blocks for about timeout
    /// milliseconds at most.
    /// </summary>
    public class TimeoutReader {
      private NamedPipeClientStream pipeClient;
      private Byte[] buffer;
      private int offset;
      private int count;
      private int timeout;
      private Thread thread;
      private bool result;
      private object evtSync = new object();
      private EventWaitHandle waitEvent;
      private bool readComplete;

      private TimeoutReader() {
      }

      public static bool Read(NamedPipeClientStream pipeClient, Byte[] buffer, int offset, int count, int timeout) {
        if (timeout < 0) {
          // A negative timeout reads synchronously with no deadline, and a short read counts as
          // failure.
          return pipeClient.Read(buffer, offset, count) == count;
        } else {
          TimeoutReader instance = new TimeoutReader();
          instance.pipeClient = pipeClient;
          instance.buffer = buffer;
          instance.offset = offset;
          instance.count = count;
          instance.timeout = timeout;

          instance.thread = new Thread(instance.PipeReadThread);
          instance.thread.Start();
          instance.thread.Join();

          return instance.result;
        }
      }

      private void OnPipeRead(IAsyncResult result) {
        int bytesRead = 0;
        try {
          bytesRead = pipeClient.EndRead(result);
        }
        catch {
        }
        lock (evtSync) {
          // Only a read that returned exactly count bytes counts as complete; a failed EndRead
          // leaves bytesRead at 0.
          readComplete = bytesRead == count;
          // The lock and the null check cover a callback that arrives after PipeReadThread has
          // closed the event following a timeout.
          if (waitEvent != null) {
            waitEvent.Set();
          }
        }
        return;
      }

      private void PipeReadThread() {
        waitEvent = new EventWaitHandle(false, EventResetMode.ManualReset);
        try {
          pipeClient.BeginRead(buffer, offset, count, OnPipeRead, null);
          // False when the wait times out, BeginRead throws or fewer than count bytes arrive; the
          // pending read is left running.
          result = waitEvent.WaitOne(timeout, false) && readComplete;
        }
        catch {
        }
        lock (evtSync) {
          waitEvent.Close();
          waitEvent = null;
        }
      }
    }
  }
}
