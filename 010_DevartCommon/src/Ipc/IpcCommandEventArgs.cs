/*
 * Event arguments carrying an incoming IPC command, which is read-only, plus a Result the handler
 * writes back.
 */
namespace Devart.Common.Ipc {
  public delegate void IpcCommandEventHandler<TCommand, TResult>(object sender, IpcCommandEventArgs<TCommand, TResult> e) where TCommand : struct where TResult : struct;
}

namespace Devart.Common.Ipc {
  public class IpcCommandEventArgs<TCommand, TResult> : System.EventArgs where TCommand : struct where TResult : struct {
    public readonly TCommand Command;
    /// <summary>
    /// Stays default(TResult) unless a handler assigns it.
    /// </summary>
    public TResult Result;

    public IpcCommandEventArgs(TCommand command) {
      Command = command;
    }
  }
}
