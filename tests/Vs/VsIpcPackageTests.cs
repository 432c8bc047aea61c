using System;
using System.Reflection;
using Devart.CodeCompare.Ipc;
using Devart.CodeCompare.Ipc.Vs;
using Xunit;

namespace Devart.Tests.Vs
{
    [Collection("Ipc")]
    public class VsIpcPackageTests
    {
        /// <summary>
        /// Without a Visual Studio host the package counts as hidden and hooks no IPC handler.
        /// </summary>
        [Fact]
        public void PackageOutsideVisualStudioStartsNoListener()
        {
            FieldInfo handlers = typeof(IPCService).GetField("IpcCommandReceived", BindingFlags.NonPublic | BindingFlags.Static);
            object before = handlers.GetValue(null);
            var package = new VsCodeCompareIpcPackage();
            typeof(VsCodeCompareIpcPackage).GetMethod("Initialize", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(package, null);
            Assert.Same(before, handlers.GetValue(null));
            // The package's constructor made this thread the main one; the shell would release it.
            typeof(Devart.Shell.Compare.SafeInvoker).GetMethod("ReleaseMainThread", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
        }
    }
}
