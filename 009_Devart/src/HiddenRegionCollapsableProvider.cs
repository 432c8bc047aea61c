/*
 * Reports the hidden text regions of a text buffer as collapsable regions and caches the list
 * between calls. Each call enumerates the hidden regions over the whole buffer. It rebuilds the
 * cached read-only list of wrappers only when the base class reports the cache invalid or the
 * region count has changed. The COM enumerator is released on every path.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using Devart.Shell;
using TextSpan = Microsoft.VisualStudio.TextManager.Interop.TextSpan;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.TextManager.Interop;

internal sealed class HiddenRegionCollapsableProvider : TextLinesTracker
{
    private readonly IVsHiddenTextSession hiddenTextSession;
    private ReadOnlyCollection<ICollapsableRegion> regions;

    public HiddenRegionCollapsableProvider(IVsTextLines textLines, IVsHiddenTextSession hiddenTextSession)
        : base(textLines)
    {
        this.hiddenTextSession = hiddenTextSession;
    }

    public override bool IsEnabled
    {
        get { return true; }
    }

    public override IList<ICollapsableRegion> GetCollapsableRegions()
    {
        TextSpan[] wholeText = new TextSpan[1];
        wholeText[0].iStartLine = 0;
        wholeText[0].iStartIndex = 0;
        GetLastLineIndex(out wholeText[0].iEndLine, out wholeText[0].iEndIndex);

        IVsEnumHiddenRegions enumerator;
        ErrorHandler.ThrowOnFailure(hiddenTextSession.EnumHiddenRegions(0u, IntPtr.Zero, wholeText, out enumerator));
        try
        {
            // With no list built yet, the cached count is 0.
            uint cachedCount = regions != null ? (uint)regions.Count : 0u;
            uint count;
            enumerator.GetCount(out count);

            // The list is rebuilt when IsCacheValid() returns false or the region count changed;
            // otherwise the cached list is returned.
            if (!IsCacheValid() || count != cachedCount)
            {
                // Marked valid before the rebuild, so the next call can reuse this list unless the
                // count changes.
                MarkCacheValid();
                IVsHiddenRegion[] buffer = new IVsHiddenRegion[1];
                List<ICollapsableRegion> collected = new List<ICollapsableRegion>((int)count);
                uint fetched;
                // Fetches one region per call and stops on any result other than S_OK or when
                // nothing is returned.
                while (enumerator.Next(1u, buffer, out fetched) == VSConstants.S_OK && fetched == 1u)
                {
                    collected.Add(new HiddenRegionWrapper(buffer[0]));
                }
                regions = new ReadOnlyCollection<ICollapsableRegion>(collected);
            }
        }
        finally
        {
            // Runs even when enumeration throws, so the COM reference is not held.
            if (Marshal.IsComObject(enumerator))
            {
                Marshal.ReleaseComObject(enumerator);
            }
        }
        return regions;
    }

    private void GetLastLineIndex(out int line, out int index)
    {
        try
        {
            ErrorHandler.ThrowOnFailure(GetTextLines().GetLastLineIndex(out line, out index));
        }
        catch (Exception ex)
        {
            // The failure is logged and rethrown, so GetCollapsableRegions fails rather than using
            // a partial span.
            Devart.Shell.Compare.Tracer.WriteException(ex);
            throw;
        }
    }
}
