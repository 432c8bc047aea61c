#region Using directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Outlining;

using Devart.Shell;

#endregion

/// <summary>
/// Caches the outline regions of one buffer. When IsCacheValid() returns true, the cached list is
/// returned as it is. InvalidateCache forces the next call to rebuild the list.
/// </summary>
internal sealed class OutlineRegionProvider: TextLinesTracker
{
  private readonly ITextBuffer textBuffer;

  private readonly IOutliningManager outliningManager;

  private ReadOnlyCollection<ICollapsableRegion> regionCollection;

  #region Constructor

  public OutlineRegionProvider(IVsTextLines textBuffer, ITextBuffer textBuffer2, IOutliningManager outliningManager)
    : base(textBuffer) {
    this.textBuffer = textBuffer2;
    this.outliningManager = outliningManager;

    outliningManager.RegionsChanged += RegionsChanged;
    outliningManager.RegionsCollapsed += RegionsCollapsed;
    // Any region change, collapse or expand forces a rebuild. Only RegionsChanged also raises the
    // change notification.
    outliningManager.RegionsExpanded += (x, y) => InvalidateCache();              
  }

  #endregion

  void RegionsCollapsed(object sender, RegionsCollapsedEventArgs e) {
    InvalidateCache();
  }

  private void RegionsChanged(object sender, RegionsChangedEventArgs e) {
    InvalidateCache();
    RaiseChanged();
  }

  #region Public Members

  public override bool IsEnabled {
    get {
      return false;
    }
  }

  public override IList<ICollapsableRegion> GetCollapsableRegions() {
    if (IsCacheValid())
      return regionCollection;

    ITextSnapshot snapshot = textBuffer.CurrentSnapshot;

    List<ICollapsible> collapsibleList = new List<ICollapsible>();
    try {
      // Covers the whole current snapshot. If GetAllRegions throws, MarkCacheValid is skipped and an
      // empty list is cached, so the next call tries again.
      collapsibleList.AddRange(outliningManager.GetAllRegions(new SnapshotSpan(snapshot, 0, snapshot.Length)));
      MarkCacheValid();
    }
    catch (InvalidOperationException) {
    }

    // Each wrapper keeps the snapshot it was built from.
    List<ICollapsableRegion> collapsableRegions = collapsibleList.ConvertAll<ICollapsableRegion>(delegate(ICollapsible var) {
      return new OutliningRegion(snapshot, outliningManager, var); });
    regionCollection = new ReadOnlyCollection<ICollapsableRegion>(collapsableRegions);

    return regionCollection;
  }

  #endregion
}
