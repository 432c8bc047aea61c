/*
 * Runs a named-pipe server and client in one process, both driven by one adapter that writes a
 * command as an int code and a string and treats code 0 as the ping. The first test sends a
 * command and lets the server's handler answer with the text length. It then checks the reply, the
 * ping, and the timeout result once the server is stopped. The second test starts two servers of
 * different listener types and checks that listing by type returns only the matching identifiers.
 * Servers are started before the client polls for their pipes and stopped in finally, so a failed
 * assert leaves no listener running.
 */
using System;
using System.IO;
using System.Threading;
using Devart.Common;
using Devart.Common.Ipc;
using Devart.CodeCompare.Ipc;
using Xunit;

namespace Devart.Tests.Common
{
    /// <summary>
    /// xUnit runs the tests of one collection one at a time, so these never overlap the other Ipc
    /// tests.
    /// </summary>
    [Collection("Ipc")]
    public class PipeTests
    {
        public struct TextCommand { public int Code; public string Text; }

        /// <summary>
        /// Gives the adapter a concrete AppCloseListenerBase to return from GetAppCloseListener.
        /// </summary>
        private class Listener : AppCloseListenerBase { }

        /// <summary>Test adapter: code 0 is the ping, results are plain ints, 1 = processed.</summary>
        private class Adapter : IIpcAdapter<TextCommand, int>
        {
            /// <summary>
            /// A new GUID per adapter makes each test's pipe prefix its own.
            /// </summary>
            private readonly string prefix = "Test" + Guid.NewGuid().ToString("N");
            private readonly AppCloseListenerBase listener = new Listener();
            public object SafeInvoke(Delegate method, params object[] args) { return method.DynamicInvoke(args); }
            /// <summary>
            /// Queues the call on the thread pool and returns without waiting for it.
            /// </summary>
            public void BeginInvoke(Delegate method, params object[] args) { ThreadPool.QueueUserWorkItem(_ => method.DynamicInvoke(args)); }
            public void SerializeCommand(Stream stream, ref TextCommand command)
            {
                var writer = new BinaryWriter(stream);
                writer.Write(command.Code);
                // A null text is written as an empty string, so it arrives as "" after
                // DeserializeCommand reads the code and text back in the same order.
                writer.Write(command.Text ?? "");
                writer.Flush();
            }
            public void DeserializeCommand(Stream stream, ref TextCommand command)
            {
                var reader = new BinaryReader(stream);
                command.Code = reader.ReadInt32();
                command.Text = reader.ReadString();
            }
            public string GetPipePrefix() { return prefix; }
            /// <summary>
            /// Results are plain ints, so both conversions pass the value through. The fixed values
            /// 1, -1 and -2 let asserts tell a processed, failed or timed-out send apart.
            /// </summary>
            public int ResultToInt(int result) { return result; }
            public int IntToResult(int value) { return value; }
            public int GetProcessedResult() { return 1; }
            public int GetFailedResult() { return -1; }
            public int GetTimeoutResult() { return -2; }
            public bool AreResultsEqual(int result1, int result2) { return result1 == result2; }
            public bool IsPingCommand(ref TextCommand command) { return command.Code == 0; }
            /// <summary>
            /// A default TextCommand has Code 0, so it satisfies IsPingCommand.
            /// </summary>
            public TextCommand GetPingCommand() { return new TextCommand(); }
            public string GetCommandName(ref TextCommand command) { return command.Code.ToString(); }
            public AppCloseListenerBase GetAppCloseListener() { return listener; }
        }

        [Fact]
        public void MessageAndReplyCrossThePipe()
        {
            var adapter = new Adapter();
            var server = new PipeServer<TextCommand, int>(adapter);
            string received = null;
            // The handler's result becomes the reply: for "hello" it sets 5, which Send returns
            // below.
            server.IpcCommandReceived += (s, e) => { received = e.Command.Text; e.Result = e.Command.Text.Length; };
            PipeIdentifier pipe = server.Start(ListenerType.Standalone);
            try
            {
                var client = new PipeClient<TextCommand, int>(adapter);
                // The server's worker thread opens the pipe a moment after Start returns.
                for (int i = 0; i < 50 && client.NamedPipeDoesNotExist(pipe.PipeName, 100); i++)
                    Thread.Sleep(100);
                Assert.Equal(5, client.Send(pipe, new TextCommand { Code = 7, Text = "hello" }, 5000, false));
                Assert.Equal("hello", received);
                Assert.True(client.IsAlive(pipe));
            }
            finally
            {
                server.Stop();
            }
            // With the server stopped, the send gets no answer within 500 ms and yields -2, the
            // adapter's timeout result.
            Assert.Equal(-2, new PipeClient<TextCommand, int>(adapter).Send(pipe, new TextCommand { Code = 7 }, 500, false));
        }
    
        [Fact]
        public void ListingFindsTheListenersOfTheAskedTypes()
        {
            var adapter = new Adapter();
            var standalone = new PipeServer<TextCommand, int>(adapter);
            var commandLine = new PipeServer<TextCommand, int>(adapter);
            PipeIdentifier standaloneId = standalone.Start(ListenerType.Standalone);
            PipeIdentifier commandLineId = commandLine.Start(ListenerType.CommandLine);
            try
            {
                var client = new PipeClient<TextCommand, int>(adapter);
                for (int i = 0; i < 50 && (client.NamedPipeDoesNotExist(standaloneId.PipeName, 100) || client.NamedPipeDoesNotExist(commandLineId.PipeName, 100)); i++)
                    Thread.Sleep(100);
                // Standalone and VisualStudio are asked for; only the standalone server matches,
                // so the CommandLine one is left out.
                Assert.Equal(new[] { standaloneId }, client.GetPipeIdentifiers(ListenerType.Standalone, ListenerType.VisualStudio));
                // With null as the filter, both servers are listed.
                Assert.Equal(2, client.GetPipeIdentifiers(null).Count);
                // Parse with "Other" as its first argument does not accept this pipe name and
                // returns null.
                Assert.Null(PipeIdentifier.Parse("Other", standaloneId.PipeName));
            }
            finally
            {
                standalone.Stop();
                commandLine.Stop();
            }
        }
    }
}
