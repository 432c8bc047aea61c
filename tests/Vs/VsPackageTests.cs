using System;
using System.IO;
using Devart.FolderCompare;
using Devart.IoC;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Xunit;
using VsPkg = Devart.CodeCompare.Vs;

namespace Devart.Tests.Vs
{
    public class VsPackageTests
    {
        private const int NotSupported = unchecked((int)0x80040100);

        /// <summary>
        /// The package's command table answers a command id by the state of the action registered
        /// for it; a command of no action, or a filter that passes, is not supported.
        /// </summary>
        [Fact]
        public void CommandTableDispatchesCommandIdsToTheirActions()
        {
            var table = new CodeCompareCommandTable(null);
            var actions = new ActionService(new IocServiceProvider());
            actions.RegisterAction<VsPkg.VsCreateFileCompareAction>();
            actions.RegisterAction<VsPkg.VsHelpAction>();
            Guid group = Guids.SecondaryGuid;

            OLECMD[] cmd = { new OLECMD { cmdID = 256 } };
            Assert.Equal(VSConstants.S_OK, table.QueryCommandStatus(actions, ref group, 1, cmd, IntPtr.Zero));
            Assert.Equal((uint)(OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED), cmd[0].cmdf);

            // Help is there, but disabled while the package has no help file beside it.
            cmd[0] = new OLECMD { cmdID = 289 };
            Assert.Equal(VSConstants.S_OK, table.QueryCommandStatus(actions, ref group, 1, cmd, IntPtr.Zero));
            Assert.Equal((uint)OLECMDF.OLECMDF_SUPPORTED, cmd[0].cmdf);

            cmd[0] = new OLECMD { cmdID = 999 };
            Assert.Equal(NotSupported, table.QueryCommandStatus(actions, ref group, 1, cmd, IntPtr.Zero));

            // The close filter takes the shell's command only while Alt is held.
            Guid std97 = typeof(VSConstants.VSStd97CmdID).GUID;
            Assert.Equal(NotSupported, table.ExecuteCommand(actions, ref std97, 229, 0, IntPtr.Zero, IntPtr.Zero));
        }

        /// <summary>
        /// A folder comparison handed to the folder compare service (as from IPC) queues its
        /// arguments under the moniker of a new .fdiff document, which the folder editor opens.
        /// </summary>
        [Fact]
        public void FolderCompareServiceQueuesTheComparisonForItsDocument()
        {
            string left = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "vsfc-left")).FullName;
            string right = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "vsfc-right")).FullName;
            var provider = new IocServiceProvider();
            provider.Add(typeof(IActionService), new ActionService(provider));
            provider.Resolve<IActionService>().RegisterAction<VsPkg.VsCreateFolderCompareAction>();
            VsPkg.VsDocumentUtils.Initialize(provider);
            Exception opening = null;
            VsPkg.VsOperationFailedProvider.HandleExceptionDelegate = (sender, ex) => opening = ex;
            try
            {
                ComparedArgsMap.Instance.Clear();
                // Outside Visual Studio there is no shell to open the document in.
                Assert.False(new VsPkg.VsFolderCompareService(provider).Compare(null, left, right));
                Assert.NotNull(opening);
                Assert.Single(ComparedArgsMap.Instance);
                foreach (var entry in ComparedArgsMap.Instance)
                {
                    Assert.Equal(".fdiff", Path.GetExtension(entry.Key));
                    Assert.Equal(new ComparedFolder(left).Path, entry.Value.SourceComparedFolder.Path);
                    Assert.Equal(new ComparedFolder(right).Path, entry.Value.TargetComparedFolder.Path);
                }
            }
            finally
            {
                VsPkg.VsOperationFailedProvider.HandleExceptionDelegate = null;
                ComparedArgsMap.Instance.Clear();
            }
        }
    }
}
