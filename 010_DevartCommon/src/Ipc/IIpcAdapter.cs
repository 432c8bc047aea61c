/*
 * Abstraction a pipe-based IPC layer is parameterised on. It dispatches delegates, serialises
 * commands to and from streams, and maps results to and from int. It also supplies the processed,
 * failed and timeout results, the ping command, command names, the pipe prefix and an
 * AppCloseListenerBase.
 */
using System.IO;

namespace Devart.Common.Ipc {
  public interface IIpcAdapter<TCommand, TResult> {
    object SafeInvoke(System.Delegate method, params object[] args);
    void BeginInvoke(System.Delegate method, params object[] args);

    void SerializeCommand(Stream stream, ref TCommand command);
    void DeserializeCommand(Stream stream, ref TCommand command);
    string GetPipePrefix();

    int ResultToInt(TResult result);
    TResult IntToResult(int value);
    TResult GetProcessedResult();
    TResult GetFailedResult();
    TResult GetTimeoutResult();
    bool AreResultsEqual(TResult result1, TResult result2);
    
    bool IsPingCommand(ref TCommand command);
    TCommand GetPingCommand();

    string GetCommandName(ref TCommand command);

    AppCloseListenerBase GetAppCloseListener();
  }
}
