using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using CodeCompareCmd;
using Devart.CodeCompare.Ipc;
using Devart.Shell.Compare;
using Xunit;

namespace Devart.Tests.Cmd
{
    [Collection("Ipc")]
    public class CmdTests
    {
        /// <summary>
        /// Runs the command line in this process; each message box it shows is read and closed.
        /// </summary>
        private static int Run(List<string> messages, params string[] args)
        {
            var timer = new Timer { Interval = 100 };
            timer.Tick += delegate
            {
                foreach (Form form in new List<Form>(System.Linq.Enumerable.Cast<Form>(Application.OpenForms)))
                {
                    FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    messages.Add(text != null ? (string)text.GetValue(form) : form.Text);
                    form.Close();
                }
            };
            timer.Start();
            try
            {
                return new CompareExecutor().Execute(args);
            }
            finally
            {
                timer.Dispose();
            }
        }

        [Fact]
        public void ArgumentsGiveTheirExitCodesAndMessages()
        {
            var messages = new List<string>();
            Assert.Equal(1, Run(messages, "/H"));
            Assert.Equal(new[] { StringPool.Strings[586712941] }, messages);

            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "a.txt");
            File.WriteAllText(file, "a");
            messages.Clear();
            Assert.Equal(1, Run(messages, file, folder));
            Assert.Equal(new[] { StringPool.Strings[586712152] }, messages);

            // Two files and no running or installed program to compare them (the program is looked
            // for in the current folder when no install location is registered).
            string other = Path.Combine(folder, "b.txt");
            File.WriteAllText(other, "b");
            messages.Clear();
            string current = Environment.CurrentDirectory;
            Environment.CurrentDirectory = folder;
            try
            {
                Assert.Equal(2, Run(messages, "-b", file, other));
            }
            finally
            {
                Environment.CurrentDirectory = current;
            }
            Assert.Equal(new[] { "Needed processing environment is not installed" }, messages);
        }

        private sealed class LanguageProbe : CompareExecutor
        {
            public string Extension(string fileName, string title, string sourceControl)
            {
                ComparedItemInfo item = new ComparedItemInfo { FileName = fileName, Title = title };
                ObtainLanguageExtension(ref item, sourceControl);
                return item.LangExt;
            }
        }

        [Fact]
        public void SourceControlNamesGiveBackTheLanguageExtension()
        {
            var probe = new LanguageProbe();
            Assert.Equal(".cs", probe.Extension("/tmp/p4tmp", "Main.CS,#3", "PERFORCE"));
            Assert.Equal(".cs", probe.Extension("/tmp/Main.cs.scc.r12", null, "SVN"));
            Assert.Equal(".r1x", probe.Extension("/tmp/Main.cs.r1x", null, "SVN"));
            Assert.Equal(".cs", probe.Extension("/tmp/Main.cs.c2", null, "MDASTFS"));
            Assert.Equal(string.Empty, probe.Extension("/tmp/Main.cs", "Main.cs", null));
        }

        [Fact]
        public void CommandReachesListenerWithItemsAndReplyComesBack()
        {
            SafeInvoker.SetCurrentThreadAsMain();
            PipeIdentifier listener = IPCService.InitializeListener(ListenerType.Standalone);
            IpcCommand received = default(IpcCommand);
            EventHandler<IpcCommandEventArgs> handler = (s, e) => { received = e.Command; e.Result = IpcResult.Processed; };
            IPCService.IpcCommandReceived += handler;
            try
            {
                IpcCommand command = new IpcCommand(IpcCommandType.FileCompare, listener, false);
                command.Items[0].FileName = "/tmp/left.cs";
                command.Items[1].FileName = "/tmp/right.cs";
                command.Items[1].Type = ComparedItemType.File;
                command.Layout = ComparisonLayout.SinglePanel;
                // The listener's worker opens its pipe a moment after the start.
                for (int i = 0; i < 50 && !PipeClient.IsAlive(listener); i++)
                    System.Threading.Thread.Sleep(100);
                // The listener answers on this (main) thread, so the send runs on another one.
                Task<IpcResult> send = Task.Run(() => IPCService.Send(listener, command, 20000));
                while (!send.IsCompleted)
                    Application.DoEvents();

                Assert.Equal(IpcResult.Processed, send.Result);
                Assert.Equal(IpcCommandType.CompareFiles, received.CommandType);
                Assert.Equal("/tmp/right.cs", received.Items[1].FileName);
                Assert.Equal(ComparedItemType.File, received.Items[1].Type);
                Assert.Equal(ComparisonLayout.SinglePanel, received.Layout);
                Assert.Equal(listener, received.ReplyTo);
            }
            finally
            {
                IPCService.IpcCommandReceived -= handler;
                IPCService.FinalizeListener();
                // As the shell does when its loop ends, so later tests' windows get no work posted here.
                typeof(SafeInvoker).GetMethod("ReleaseMainThread", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            }
        }
    }
}
