namespace Devart.Common.Ipc {
  /// <summary>
  /// Both TCommand and TResult must be value types.
  /// </summary>
  public delegate void IpcCommandEventHandler<TCommand, TResult>(object sender, IpcCommandEventArgs<TCommand, TResult> e) where TCommand : struct where TResult : struct;
}
