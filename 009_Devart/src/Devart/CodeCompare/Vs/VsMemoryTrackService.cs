/*
 * Memory tracking service for the Visual Studio host that inherits all behaviour from
 * MemoryTrackService except the per-symbol memory estimate.
 */
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Editor;
using Microsoft.VisualStudio.ComponentModelHost;
using Devart.IoC;
using Devart.FileCompare;

namespace Devart.CodeCompare.Vs
{
  public class VsMemoryTrackService: MemoryTrackService
  {
    public VsMemoryTrackService(IocServiceProvider serviceProvider) : base(serviceProvider) { }

    /// <summary>
    /// Returns a fixed 22 for every symbol, whatever fileSize is.
    /// </summary>
    protected override long GetOneSymbolMemoryNeeds(long fileSize)
    {
      return 22;
    }
  }
}
