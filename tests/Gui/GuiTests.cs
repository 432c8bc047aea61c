using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Devart.CodeCompare;
using Devart.CodeCompare.Ipc;
using Devart.CodeCompare.Studio;
using Devart.Shell;
using Devart.Shell.Compare;
using Devart.Shell.Studio;
using Devart.Shell.Utils;
using Xunit;

namespace Devart.Tests.Gui
{
    [Collection("Ipc")]
    public class GuiTests
    {
        /// <summary>
        /// The shell with the program's modules, found beside the tests as beside the program.
        /// </summary>
        private sealed class TestShell : StudioShell
        {
            public bool Invoked;
            public string OpenedDocument;

            public TestShell() : base(new StudioInitParameters(CodeCompareUtils.CreateProductInfo()))
            {
                // As the program starts it.
                InitParameters.Features.CheckTrialOnFirstDocumentActivation = false;
            }

            protected override void OnFirstIdle()
            {
                // The comparison module's "new file comparison" command, added by CodeCompareUI.SetupUI.
                ICommand command = ServiceManager.Commands.FindCommand("Compare:", new Guid(1148281089, 0, 0, new byte[8]).ToString());
                Invoked = command != null && ServiceManager.Commands.InvokeCommand(command, null);
                IDocument document = ServiceManager.Documents.ActiveDocument;
                OpenedDocument = document == null ? null : document.GetType().Name;
                if (document != null)
                    ServiceManager.Documents.CloseDocument(document, SaveOptions.NoSave);
                ((Form)ServiceManager.GetService<IMainForm>()).Close();
            }
        }

        [Fact]
        public void CommandRegisteredBySetupUIReachesItsHandlerThroughTheShell()
        {
            GlobalServices.OptionsStorage.GetOptions<CodeCompareOptions>().StandaloneClosingBehavior = ClosingBehavior.Close;
            TestShell shell = new TestShell();
            using (shell)
                shell.Start();
            Assert.True(shell.Invoked);
            Assert.Equal("FileCompareDocument", shell.OpenedDocument);
        }

        [Fact]
        public void SecondStartForwardsToTheFirstAndExits()
        {
            string gui = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CompareC.exe");
            using (Process first = Process.Start("mono", "\"" + gui + "\""))
            {
                try
                {
                    // The first start listens once its main window is up.
                    for (int i = 0; i < 100 && !IPCService.GetActiveListeners().Any(p => p.ProcessId == first.Id); i++)
                        Thread.Sleep(200);
                    Assert.Contains(IPCService.GetActiveListeners(), p => p.ProcessId == first.Id && p.ListenerType == ListenerType.CodeCompareGUI);

                    using (Process second = Process.Start("mono", "\"" + gui + "\""))
                    {
                        Assert.True(second.WaitForExit(30000));
                        Assert.Equal(0, second.ExitCode);
                    }
                    Assert.False(first.HasExited);
                }
                finally
                {
                    first.Kill();
                }
            }
        }
    }
}
