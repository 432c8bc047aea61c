using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using Devart.CodeCompare.Ipc;
using Devart.CodeCompare.Ipc.Vs;
using Microsoft.VisualStudio.Text.Classification;
using Microsoft.VisualStudio.Utilities;
using Xunit;

namespace Devart.Tests.Vs
{
    [Collection("Ipc")]
    public class VsIpcPackageTests
    {
        /// <summary>
        /// The editor draws a diff marker in the format exported under the marker's type name.
        /// </summary>
        [Fact]
        public void DiffMarkerTypeNamesAnExportedFormat()
        {
            string markerType = new DiffTag().Type;
            var exported = typeof(DiffTag).Assembly.GetTypes()
                .Where(t => t.GetCustomAttributes<ExportAttribute>(false).Any(a => a.ContractType == typeof(EditorFormatDefinition)))
                .Select(t => t.GetCustomAttribute<NameAttribute>(false).Name);
            Assert.Contains(markerType, exported);
        }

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
        }
    }
}
