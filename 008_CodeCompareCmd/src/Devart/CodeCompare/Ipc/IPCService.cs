/*
 * Puts a static API over the generic pipe service of Devart.Common.Ipc, typed to this program's
 * IpcCommand and IpcResult. A single private Service instance is created when IPCService is first
 * used. It relays the base class's received-command events to IPCService's public static events.
 * The Adapter supplies the base with marshalling to the UI thread, serialization, the pipe prefix,
 * result conversions and ping commands. IpcHelper is the consumer side: it posts received commands
 * back into this process. When a command names a reply pipe, IpcHelper sends FinishWait there once
 * the opened comparison closes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Devart.Common;
using Devart.Common.Ipc;
using Devart.Shell.Compare;

namespace Devart.CodeCompare.Ipc
{
  /// <summary>
  /// Carries one received command to the IpcCommandReceived handlers. A handler answers through
  /// Result, which is copied back to the pipe service after the handlers return.
  /// </summary>
  public class IpcCommandEventArgs : EventArgs
  {
    public readonly IpcCommand Command;
    public IpcResult Result;

    public IpcCommandEventArgs(IpcCommand command)
    {
      Command = command;
    }
  }

  /// <summary>
  /// A distinct type, so that commands this process posts to itself reach SelfCallCommandReceived
  /// and not the event for commands from other processes.
  /// </summary>
  public class SelfCallCommandEventArgs : IpcCommandEventArgs
  {
    public SelfCallCommandEventArgs(IpcCommand command)
      : base(command)
    {
    }
  }

  /// <summary>
  /// The program's IPC endpoint: one listener per process and a client, on the pipe engine of
  /// Devart.Common.Ipc. Commands from other copies are raised on the main thread.
  /// </summary>
  public static class IPCService
  {
    /// <summary>
    /// Every static member delegates to this one instance, so all callers share one listener and
    /// one client.
    /// </summary>
    private static readonly Service service = new Service();

    public static event EventHandler<IpcCommandEventArgs> IpcCommandReceived;
    public static event EventHandler<SelfCallCommandEventArgs> SelfCallCommandReceived;

    public static PipeIdentifier Listener
    {
      get { return service.Listener; }
    }

    public static PipeIdentifier InitializeListener(ListenerType listenerType)
    {
      return service.InitializeListener(listenerType);
    }

    public static void FinalizeListener()
    {
      service.FinalizeListener();
    }

    /// <summary>
    /// Listeners of the standalone GUI and of Visual Studio whose process still has a main window.
    /// </summary>
    public static List<PipeIdentifier> GetActiveListeners()
    {
      return service.GetActiveListeners();
    }

    public static IpcResult Send(PipeIdentifier pipeIdentifier, IpcCommand command, int timeOut)
    {
      return service.Send(pipeIdentifier, command, timeOut);
    }

    public static IpcResult Send(PipeIdentifier pipeIdentifier, IpcCommand command, int timeOut, bool allowSetForeground)
    {
      return service.Send(pipeIdentifier, command, timeOut, allowSetForeground);
    }

    /// <summary>
    /// Hands the command to this process's own SelfCallCommandReceived, later, on the main thread.
    /// </summary>
    public static void PostSelfCallMessage(IpcCommand command)
    {
      service.PostSelfCallMessage(command);
    }

    internal static bool IsAlive(PipeIdentifier pipeIdentifier)
    {
      // Reaches the base class's client, which outside code sees only through the PipeClient class
      // below.
      return service.PipeClient.IsAlive(pipeIdentifier);
    }

    private class Service : IPCServiceBase<IpcCommand, IpcResult>
    {
      public Service()
        : base(new Adapter())
      {
        // Inside this nested class these names resolve to the base class's events, as the
        // handlers' parameter type shows. Each event of the pipe service is therefore relayed to
        // the outer static event of the same name.
        IpcCommandReceived += OnIpcCommandReceived;
        SelfCallCommandReceived += OnSelfCallCommandReceived;
      }

      /// <summary>
      /// With no handler a command fails, as the pipe server answers it without one.
      /// </summary>
      private static void OnIpcCommandReceived(object sender, IpcCommandEventArgs<IpcCommand, IpcResult> e)
      {
        // Copying the event to a local before the null test means a handler removed on another
        // thread cannot leave a null delegate between the test and the call.
        EventHandler<IpcCommandEventArgs> handler = IPCService.IpcCommandReceived;
        IpcCommandEventArgs args = new IpcCommandEventArgs(e.Command);
        args.Result = IpcResult.Failed;
        if (handler != null)
        {
          // Preset to Ok so that a handler which leaves Result alone reports success. Any handler
          // may overwrite it, and with several subscribers the last write wins.
          args.Result = IpcResult.Ok;
          handler(sender, args);
        }
        e.Result = args.Result;
      }

      private static void OnSelfCallCommandReceived(object sender, IpcCommandEventArgs<IpcCommand, IpcResult> e)
      {
        EventHandler<SelfCallCommandEventArgs> handler = IPCService.SelfCallCommandReceived;
        // A self-call has no result to send back, so with no subscriber the command is simply
        // dropped.
        if (handler != null)
          handler(sender, new SelfCallCommandEventArgs(e.Command));
      }
    }

    private class Adapter : IIpcAdapter<IpcCommand, IpcResult>
    {
      public object SafeInvoke(Delegate method, params object[] args)
      {
        return SafeInvoker.Invoke(method, args);
      }

      public void BeginInvoke(Delegate method, params object[] args)
      {
        SafeInvoker.BeginInvoke(method, args);
      }

      /// <summary>
      /// Both serializer hooks delegate to IpcCommand's own binary format. The command is a struct,
      /// so deserialization gets it by ref and fills the caller's value in place.
      /// </summary>
      public void SerializeCommand(Stream stream, ref IpcCommand command)
      {
        command.Write(new BinaryWriter(stream));
      }

      public void DeserializeCommand(Stream stream, ref IpcCommand command)
      {
        command.Read(new BinaryReader(stream));
      }

      public string GetPipePrefix()
      {
        return Const.PipePrefix;
      }

      /// <summary>
      /// Results cross the pipe as plain ints. IntToResult casts any int, including one that
      /// matches no named IpcResult member.
      /// </summary>
      public int ResultToInt(IpcResult result)
      {
        return (int)result;
      }

      public IpcResult IntToResult(int value)
      {
        return (IpcResult)value;
      }

      public IpcResult GetProcessedResult()
      {
        return IpcResult.Processed;
      }

      public IpcResult GetFailedResult()
      {
        return IpcResult.Failed;
      }

      public IpcResult GetTimeoutResult()
      {
        return IpcResult.Timeout;
      }

      public bool AreResultsEqual(IpcResult result1, IpcResult result2)
      {
        return result1 == result2;
      }

      /// <summary>
      /// These let the base service build and recognise pings. A ping is just a command of type
      /// Ping, with every other field at the constructor's defaults.
      /// </summary>
      public bool IsPingCommand(ref IpcCommand command)
      {
        return command.CommandType == IpcCommandType.Ping;
      }

      public IpcCommand GetPingCommand()
      {
        return new IpcCommand(IpcCommandType.Ping);
      }

      public string GetCommandName(ref IpcCommand command)
      {
        return command.CommandType.ToString();
      }

      public AppCloseListenerBase GetAppCloseListener()
      {
        return AppCloseListener.Instance;
      }
    }
  }

  public static class PipeClient
  {
    /// <summary>
    /// True when the listener answers a ping within a second.
    /// </summary>
    public static bool IsAlive(PipeIdentifier pipeIdentifier)
    {
      return IPCService.IsAlive(pipeIdentifier);
    }
  }

  /// <summary>
  /// Runs received commands in this process, on the services that open comparisons.
  /// </summary>
  public static class IpcHelper
  {
    public static void ProcessCommand(IpcCommand command)
    {
      IPCService.PostSelfCallMessage(command);
    }

    public static void CompareFiles(IpcCommand command, IFileCompareService service)
    {
      // Every item slot is passed through as it is, together with the command's source-control
      // name and layout.
      service.Compare(CreateCloseHandler(command), command.SourceControl, command.Layout, command.Items);
    }

    public static void CompareFolders(IpcCommand command, IFolderCompareService service)
    {
      // The first two item slots hold the two folders; any further slots are ignored.
      service.Compare(CreateCloseHandler(command), command.Items[0].FileName, command.Items[1].FileName);
    }

    /// <summary>
    /// A caller that waits gets FinishWait, with the result file of a merge, when the comparison
    /// closes.
    /// </summary>
    private static CodeCompareCloseHandler CreateCloseHandler(IpcCommand command)
    {
      PipeIdentifier replyTo = command.ReplyTo;
      // Without a reply pipe nobody waits, so the comparison gets no close handler.
      if (replyTo == null)
        return null;
      // The closure captures replyTo, so the reply goes to the pipe named when the comparison
      // opened, however long it stays open.
      return delegate(object sender, CodeCompareCloseEventArgs e)
      {
        IpcCommand finishWait = new IpcCommand(IpcCommandType.FinishWait);
        // The new command's Items array has four empty slots, and only the first carries the
        // closed comparison's file name.
        finishWait.Items[0].FileName = e.FileName;
        // Waits at most 5000 ms for the other side; the returned result is not checked.
        IPCService.Send(replyTo, finishWait, 5000);
      };
    }
  }
}
