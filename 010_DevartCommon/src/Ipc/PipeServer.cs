/*
 * Listener side of the pipe protocol: background threads, each owning one pipe instance, accept a
 * connection, read one command, answer with a four-byte result and loop. Before serving a
 * connection, a worker starts another thread if no other worker is idle, so an instance keeps
 * waiting while requests are handled. Ping commands are answered directly; others pass through the
 * adapter's SafeInvoke to OnCommand, which raises IpcCommandReceived and returns the Result the
 * handlers set. Stop sets the shutdown flag and wakes waiting workers by connecting to them,
 * because WaitForConnection blocks until a client connects.
 */
namespace Devart.Common.Ipc {
  using Devart.CodeCompare.Ipc;
  using System;
  using System.Collections.Generic;
  using System.IO.Pipes;
  using System.Security.AccessControl;
  using System.Security.Principal;
  using System.Threading;

  public class PipeServer<TCommand, TResult> where TCommand : struct where TResult : struct {
    private readonly IIpcAdapter<TCommand, TResult> ipcAdapter;
    /// <summary>
    /// Starts as true, so the server is inactive until Start. It is volatile because workers poll
    /// it while Stop sets it from another thread.
    /// </summary>
    private volatile bool shutdown = true;

    private PipeIdentifier pipeIdentifier;
    /// <summary>
    /// Counts workers that are between connections. StartPipeWorker starts a thread only when this
    /// is zero, and Stop sends one wake-up connection per counted worker.
    /// </summary>
    private volatile int idleWorkerCount;
    private List<Thread> threads = new List<Thread>();
    private object threadSync = new object();
    private IpcCommandEventHandler<TCommand, TResult> ipcCommandReceived;

    public PipeServer(IIpcAdapter<TCommand, TResult> ipcAdapter) {
      this.ipcAdapter = ipcAdapter;
    }

    public event IpcCommandEventHandler<TCommand, TResult> IpcCommandReceived {
      add { IpcCommandEventHandler<TCommand, TResult> temp;
        do { temp = ipcCommandReceived; } while (Interlocked.CompareExchange(ref ipcCommandReceived, (IpcCommandEventHandler<TCommand, TResult>)Delegate.Combine(temp, value), temp) != temp); }
      remove { IpcCommandEventHandler<TCommand, TResult> temp;
        do { temp = ipcCommandReceived; } while (Interlocked.CompareExchange(ref ipcCommandReceived, (IpcCommandEventHandler<TCommand, TResult>)Delegate.Remove(temp, value), temp) != temp); }
    }

    public bool IsActive {
      get { return !shutdown; }
    }

    public PipeIdentifier PipeIdentifier {
      get { return pipeIdentifier; }
    }

    public void PipeWorker() {
      // A worker counts as idle from its start, before its pipe is created.
      ++idleWorkerCount;
      try {
        PipeSecurity pipeSecurity = new PipeSecurity();
        // On Windows, Builtin Users get read/write and create-instance rights, and creator owner
        // and local system get full control. AddPipeSecurityRule skips a rule whose SID cannot be
        // resolved.
        AddPipeSecurityRule(pipeSecurity, WellKnownSidType.BuiltinUsersSid, PipeAccessRights.ReadData | PipeAccessRights.WriteData |
          PipeAccessRights.ReadAttributes | PipeAccessRights.WriteAttributes | PipeAccessRights.ReadExtendedAttributes |
          PipeAccessRights.WriteExtendedAttributes | PipeAccessRights.CreateNewInstance | PipeAccessRights.ReadPermissions);
        AddPipeSecurityRule(pipeSecurity, WellKnownSidType.CreatorOwnerSid, PipeAccessRights.FullControl);
        AddPipeSecurityRule(pipeSecurity, WellKnownSidType.LocalSystemSid, PipeAccessRights.FullControl);
        while (!shutdown) {
          try {
            // Pipe access rules exist on Windows only; elsewhere the pipe is made without them.
            using (NamedPipeServerStream pipeServer = Environment.OSVersion.Platform != PlatformID.Win32NT
              ? new NamedPipeServerStream(pipeIdentifier.PipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.None, 0, 0)
              : new NamedPipeServerStream(pipeIdentifier.PipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances,
              PipeTransmissionMode.Byte, PipeOptions.None, 0, 0, pipeSecurity, System.IO.HandleInheritability.None, PipeAccessRights.ChangePermissions)) {
              TraceHelper.WriteLine("Server - wait request pipe: " + pipeIdentifier);
              pipeServer.WaitForConnection();
              // After Stop, the wake-up connection lands here and the worker leaves without
              // serving it.
              if (shutdown)
                break;

              // Leaving the idle count before StartPipeWorker makes the count zero when this was
              // the only waiting worker, so a replacement thread starts and new clients still find
              // a listening instance.
              --idleWorkerCount;
              try {
                StartPipeWorker();
                TraceHelper.WriteLine("Server - request pipe read");
                TCommand command = new TCommand();
                ipcAdapter.DeserializeCommand(pipeServer, ref command);
                TraceHelper.WriteLine("Server - command readed " + ipcAdapter.GetCommandName(ref command));

                TResult result;
                if (ipcAdapter.IsPingCommand(ref command)) { // for any listener
                  result = ipcAdapter.GetProcessedResult();
                }
                else {
                  // SafeInvoke returns object, hence the cast; its return value becomes the reply.
                  result = (TResult)ipcAdapter.SafeInvoke(new Func<TCommand, TResult>(OnCommand), command);
                }

                // Sends the result's integer form as four bytes, the layout PipeClient.Send reads.
                pipeServer.Write(BitConverter.GetBytes(ipcAdapter.ResultToInt(result)), 0, 4);
                TraceHelper.WriteLine("Server - pipe answer sended " + result);
              }
              finally {
                ++idleWorkerCount;
              }
            }
          }
          catch {
          }
        }
      }
      finally {
        // Exceptions inside the loop are swallowed and the loop goes on; this decrement runs when
        // the thread leaves, normally after shutdown.
        --idleWorkerCount;
      }
    }

    public PipeIdentifier Start(ListenerType listenerType) {
      // The identifier is created once and reused across Stop and Start, so a restarted server
      // keeps the same pipe name and listener type.
      if (pipeIdentifier == null) {
        pipeIdentifier = PipeIdentifier.Create(ipcAdapter.GetPipePrefix(), listenerType);
      }
      if (!IsActive) {
        TraceHelper.WriteLine("Server - starting listener " + pipeIdentifier);
        shutdown = false;
        StartPipeWorker();
      }
      return pipeIdentifier;
    }

    public void Stop() {
      if (IsActive) {
        TraceHelper.WriteLine("Server - stop listener" + pipeIdentifier);
        shutdown = true;
        int activeThreads;
        lock (threadSync) {
          threads.Clear();
          activeThreads = idleWorkerCount;
          while (activeThreads-- > 0) {
            // Each connection releases one worker blocked in WaitForConnection. The 200 ms Connect
            // limit keeps Stop from hanging when fewer workers are waiting than were counted.
            using (NamedPipeClientStream pipeClient = new NamedPipeClientStream(".", pipeIdentifier.PipeName, PipeDirection.InOut, PipeOptions.None)) {
              try {
                pipeClient.Connect(200);
              }
              catch {
              }
            }
          }
        }
      }
    }

    private void AddPipeSecurityRule(PipeSecurity pipeSecurity, WellKnownSidType wellKnownSidType, PipeAccessRights pipeAccessRights) {
      try {
        pipeSecurity.AddAccessRule(new PipeAccessRule(new SecurityIdentifier(wellKnownSidType, null), pipeAccessRights,
          System.Security.AccessControl.AccessControlType.Allow));
      }
      catch {
      }
    }

    private void StartPipeWorker() {
      lock (threadSync) {
        // The lock serializes this check with other callers and with Stop.
        if (idleWorkerCount == 0) {
          Thread pipeThread = new Thread(new ThreadStart(PipeWorker));
          pipeThread.Name = "Pipe thread";
          pipeThread.IsBackground = true;
          threads.Add(pipeThread);
          pipeThread.Start();
        }
      }
    }

    private TResult OnCommand(TCommand command) {
      if (ipcCommandReceived != null) {
        IpcCommandEventArgs<TCommand, TResult> ev = new IpcCommandEventArgs<TCommand, TResult>(command);
        ipcCommandReceived(null, ev);
        // Result is whatever the handlers left in the event args.
        return ev.Result;
      }
      // Without subscribers the client gets the failed result.
      return ipcAdapter.GetFailedResult();
    }
  }
}
