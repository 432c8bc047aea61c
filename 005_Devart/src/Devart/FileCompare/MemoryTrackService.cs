/*
 * Estimates whether enough memory is available to compare a file by trying to allocate about that
 * much. It collects names of files that fail and shows one combined warning once all nested
 * tracking has ended. BeginTrackMemory and EndTrackMemory act as a counter, so callers can wrap a
 * batch of CheckMemory calls in an outer Begin/End pair and get a single message.
 */
using Devart.IoC;
using Devart.Shell.Compare;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace Devart.FileCompare
{
  public class MemoryTrackService
  {
    private readonly IocServiceProvider serviceProvider;
    /// <summary>
    /// Failed file names gathered until the tracking counter falls back to zero.
    /// </summary>
    private List<string> wrongMemoryFileNames;
    private int trackedCount = 0;
    public MemoryTrackService(IocServiceProvider serviceProvider
    )
    {
      this.serviceProvider = serviceProvider;
      wrongMemoryFileNames = new List<string>();
      trackedCount = 0;
    }
    public void BeginTrackMemory()
    {
      trackedCount++;
    }
    public bool CheckMemory(FileCompareUnit unit)
    {
      // This inner Begin/End pair means a call made outside any outer tracking reports its own
      // failure right away.
      BeginTrackMemory();
      try
      {
        // A unit with no file name, or whose file no longer exists, counts as having enough
        // memory.
        if (!string.IsNullOrEmpty(unit.ComparedFile.File))
        {
          // Collecting first frees garbage, so the test allocation is not refused because of
          // memory that is already unreachable.
          CollectMemory();
          if (!System.IO.File.Exists(unit.ComparedFile.File))
            return true;
          long compareLength = new System.IO.FileInfo(unit.ComparedFile.File).Length;
          // The estimate is a per-symbol cost times the file length plus a fixed overhead; both
          // come from virtual methods that subclasses may override. For a 1,048,576-byte file: 33
          // * 1,048,576 + 56,623,104 = 91,226,112 bytes, which TryAllocate turns into 87
          // one-megabyte blocks.
          long memoryNeeds = GetOneSymbolMemoryNeeds(compareLength) * compareLength
            + GetComparisonMemoryNeeds(compareLength);
          if (!TryAllocate(memoryNeeds))
          {
            Tracer.WriteLine(string.Format("MemoryError: Memory is not enough to process the file '{0}'.", unit.ComparedFile.File));
            wrongMemoryFileNames.Add(unit.ComparedFile.File);
            return false;
          }
        }
        return true;
      }
      finally
      {
        EndTrackMemory();
      }
    }
    public void EndTrackMemory()
    {
      trackedCount--;
      // Only the outermost EndTrackMemory shows the message. The list is then cleared, and without
      // a registered IMessageService the names are dropped silently.
      if (trackedCount == 0 && wrongMemoryFileNames.Count > 0)
      {
        StringBuilder message = new StringBuilder("Memory is not enough system memory (or virtual memory) to process the files:");
        message.AppendLine();
        foreach (string fileName in wrongMemoryFileNames)
          message.AppendLine(fileName);
        if (serviceProvider.CanResolve(typeof(IMessageService)))
          serviceProvider.Resolve<IMessageService>().ShowMessage(message.ToString(), MessageBoxIcon.Warning);
        wrongMemoryFileNames.Clear();
      }
    }
    protected virtual long GetComparisonMemoryNeeds(long fileSize)
    {
      return 56623104;
    }
    protected virtual long GetOneSymbolMemoryNeeds(long fileSize)
    {
      return 33;
    }
    private bool TryAllocate(long approximateSize)
    {
      try
      {
        // Integer division truncates, so any estimate below one megabyte allocates nothing and
        // always succeeds.
        long count = approximateSize / (1024 * 1024);
        // Allocating in one-megabyte chunks probes the total amount free without needing one
        // contiguous block. The arrays are only locals, so they become unreachable when the method
        // returns.
        byte[][] testSizeContent = new byte[count][];
        for (int i = 0; i < testSizeContent.Length; i++)
          testSizeContent[i] = new byte[1024 * 1024];
      }
      catch (OutOfMemoryException)
      {
        return false;
      }
      catch (Exception)
      {
        return false;
      }
      return true;
    }
    private void CollectMemory()
    {
      System.GC.Collect();
      System.GC.WaitForPendingFinalizers();
    }
  }
}
