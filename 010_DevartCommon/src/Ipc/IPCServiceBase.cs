/*
 * Ties a pipe server and a pipe client, both built over one adapter, into a service that takes
 * commands from other processes and sends commands to them. InitializeListener starts the server
 * and forwards the commands it receives to IpcCommandReceived subscribers. It also stops the
 * server once the adapter's close listener reports that the main window was destroyed. The Send
 * overloads go through the client, and GetActiveListeners lists the pipes of other instances,
 * dropping those whose process or main window is gone. PostSelfCallMessage hands a command to the
 * adapter's BeginInvoke, which then raises SelfCallCommandReceived.
 */
namespace Devart.Common.Ipc {
  using Devart.CodeCompare.Ipc;
  using System;
  using System.Collections.Generic;
  using System.Threading;

  public abstract class IPCServiceBase<TCommand, TResult> where TCommand : struct where TResult : struct {
    internal readonly IIpcAdapter<TCommand, TResult> ipcAdapter;
    public readonly PipeServer<TCommand, TResult> PipeServer;
    public readonly PipeClient<TCommand, TResult> PipeClient;
    private IpcCommandEventHandler<TCommand, TResult> ipcCommandReceived;
    private IpcCommandEventHandler<TCommand, TResult> selfCallCommandReceived;

    public IPCServiceBase(IIpcAdapter<TCommand, TResult> ipcAdapter) {
      this.ipcAdapter = ipcAdapter;
      PipeServer = new PipeServer<TCommand, TResult>(ipcAdapter);
      PipeClient = new PipeClient<TCommand, TResult>(ipcAdapter);
    }

    public event IpcCommandEventHandler<TCommand, TResult> IpcCommandReceived {
      add { IpcCommandEventHandler<TCommand, TResult> temp;
        // Lock-free subscription: the loop re-reads the field and retries until CompareExchange
        // swaps in the combined delegate with no other thread having changed the field in between,
        // so concurrent add or remove calls never lose a handler.
        do { temp = ipcCommandReceived; } while (Interlocked.CompareExchange(ref ipcCommandReceived, (IpcCommandEventHandler<TCommand, TResult>)Delegate.Combine(temp, value), temp) != temp); }
      remove { IpcCommandEventHandler<TCommand, TResult> temp;
        do { temp = ipcCommandReceived; } while (Interlocked.CompareExchange(ref ipcCommandReceived, (IpcCommandEventHandler<TCommand, TResult>)Delegate.Remove(temp, value), temp) != temp); }
    }

    public event IpcCommandEventHandler<TCommand, TResult> SelfCallCommandReceived {
      add { IpcCommandEventHandler<TCommand, TResult> temp;
        // Uses the same compare-and-swap retry as IpcCommandReceived.
        do { temp = selfCallCommandReceived; } while (Interlocked.CompareExchange(ref selfCallCommandReceived, (IpcCommandEventHandler<TCommand, TResult>)Delegate.Combine(temp, value), temp) != temp); }
      remove { IpcCommandEventHandler<TCommand, TResult> temp;
        do { temp = selfCallCommandReceived; } while (Interlocked.CompareExchange(ref selfCallCommandReceived, (IpcCommandEventHandler<TCommand, TResult>)Delegate.Remove(temp, value), temp) != temp); }
    }

    public PipeIdentifier Listener {
      // Null while the server is not running, so a caller can tell whether this instance is
      // listening.
      get { return PipeServer.IsActive ? PipeServer.PipeIdentifier : null; }
    }

    public PipeIdentifier InitializeListener(ListenerType listenerType) {
      PipeServer.Start(listenerType);
      PipeServer.IpcCommandReceived += pipeServer_IpcCommandReceived;
      // The close listener ties the pipe's lifetime to the main window: when it raises
      // MainWindowDestroy, the handler below stops the server.
      AppCloseListenerBase appCloseListener = ipcAdapter.GetAppCloseListener();
      appCloseListener.InitializeListener();
      appCloseListener.MainWindowDestroy += appCloseListener_MainWindowDestroy;
      return PipeServer.PipeIdentifier;
    }

    public void FinalizeListener() {
      PipeServer.Stop();
    }

    public bool Send(PipeIdentifier pipeIdentifier, TCommand command, TResult expected, int timeOut) {
      // Passes allowSetForeground as true, so the target may take the foreground. Returns true
      // only when the adapter judges the reply equal to expected; timeout and failure results are
      // compared like any other result.
      return ipcAdapter.AreResultsEqual(Send(pipeIdentifier, command, timeOut, true), expected);
    }

    public TResult Send(PipeIdentifier pipeIdentifier, TCommand command, int timeOut) {
      return Send(pipeIdentifier, command, timeOut, false);
    }

    public TResult Send(PipeIdentifier pipeIdentifier, TCommand command, int timeOut, bool allowSetForeground) {
      return PipeClient.Send(pipeIdentifier, command, timeOut, allowSetForeground);
    }

    public void PostSelfCallMessage(TCommand command) {
      ipcAdapter.BeginInvoke((Action<TCommand>)RaiseSelfCallCommand, command);
    }

    public List<PipeIdentifier> GetActiveListeners() {
      // Only listeners of the default ListenerType and of VisualStudio are kept; this process's
      // own pipe is not excluded.
      List<PipeIdentifier> pipeIdentifiers = PipeClient.GetPipeIdentifiers(default(ListenerType), ListenerType.VisualStudio);
      pipeIdentifiers.RemoveAll(RemoveDeadListener);
      return pipeIdentifiers;
    }

    /// <summary>
    /// Predicate for RemoveAll: returns true (remove) for a null entry, for a process id that
    /// GetProcessById rejects by throwing, and for a process whose main window the close listener
    /// reports as not alive.
    /// </summary>
    private bool RemoveDeadListener(PipeIdentifier p) {
      if (p != null) {
        try {
          System.Diagnostics.Process proc = System.Diagnostics.Process.GetProcessById(p.ProcessId);
          if (proc != null)
            return !ipcAdapter.GetAppCloseListener().IsMainWindowAlive(proc);
        }
        catch {
        }
      }
      return true;
    }

    private void pipeServer_IpcCommandReceived(Object sender, IpcCommandEventArgs<TCommand, TResult> e) {
      try {
        // Handlers get a null sender. An exception from a handler is traced and swallowed here, so
        // the pipe server uses whatever Result the event args hold.
        if (ipcCommandReceived != null)
          ipcCommandReceived(null, e);
      }
      catch (Exception ex) {
        TraceHelper.WriteException(ex);
      }
    }

    private void RaiseSelfCallCommand(TCommand command) {
      // The event args' Result is not read after the handlers run; nothing is sent back to a
      // caller.
      if (selfCallCommandReceived != null) {
        IpcCommandEventArgs<TCommand, TResult> ev = new IpcCommandEventArgs<TCommand, TResult>(command);
        selfCallCommandReceived(null, ev);
      }
    }

    private void appCloseListener_MainWindowDestroy(Object sender, EventArgs e) {
      // Unsubscribes first, so this handler runs once for each InitializeListener call before the
      // server is stopped.
      ipcAdapter.GetAppCloseListener().MainWindowDestroy -= appCloseListener_MainWindowDestroy;
      FinalizeListener();
    }
  }
}
