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
    /// <summary>
    /// A module as the program's own: its commands come from CodeCompareUI.SetupUI.
    /// </summary>
    [Guid("3C1F2B7A-6D4E-4F1A-9B2C-8E7D6A5B4C3D")]
    public sealed class ProbeModule : CommandTargetHelper, IModule
    {
        internal const string Group = "Compare:";
        internal static readonly string NewFileCompare = new Guid(1148281089, 0, 0, new byte[8]).ToString();
        internal static int Invoked;

        public void SetupUI()
        {
            ServiceManager.Commands.RegisterCommandGroup(Group, typeof(ProbeModule).GUID);
            CodeCompareUI.SetupUI();
        }

        public void Attach()
        {
            RegisterCommandHandlers(NewFileCompare, Group,
                delegate(ICommand command, ref CommandStatus status, object argument) { Invoked++; status = CommandStatus.Executed; },
                delegate(ICommand command, ref CommandStatus status, object argument) { command.Enabled = true; });
        }

        public void Detach() { }
        public IToolWindowControl CreateToolWindowControl(Guid toolWindow) { return null; }
        public object GetService(Guid serviceId) { return null; }
    }

    [Collection("Ipc")]
    public class GuiTests
    {
        private sealed class TestShell : StudioShell
        {
            public bool Invoked;

            public TestShell() : base(new StudioInitParameters(CodeCompareUtils.CreateProductInfo())) { }

            protected override void OnFirstIdle()
            {
                ICommand command = ServiceManager.Commands.FindCommand(ProbeModule.Group, ProbeModule.NewFileCompare);
                Invoked = command != null && ServiceManager.Commands.InvokeCommand(command, null);
                ((Form)ServiceManager.GetService<IMainForm>()).Close();
            }
        }

        [Fact]
        public void CommandRegisteredBySetupUIReachesItsHandlerThroughTheShell()
        {
            GlobalServices.OptionsStorage.GetOptions<CodeCompareOptions>().StandaloneClosingBehavior = ClosingBehavior.Close;
            using (var shell = new TestShell())
                shell.Start();
            Assert.Equal(1, ProbeModule.Invoked);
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
