/*
 * Exposes an existing IList<TItem> through read-only list and collection interfaces. Reads,
 * searches, copying and enumeration forward to the wrapped list, and every mutating member throws
 * InvalidOperationException.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Devart.Common {
  [CLSCompliant(true)]
  public class ReadOnlyCollection<TItem> : ICollection<TItem>, IList<TItem>, IEnumerable<TItem>, IEnumerable {
    /// <summary>
    /// Kept by reference, not copied, so later changes made through the original list show through
    /// this wrapper.
    /// </summary>
    private IList<TItem> FCollection;

    public ReadOnlyCollection(IList<TItem> collection) {
      FCollection = collection;
    }


    #region IList<TItem> members
    public int Count {
      get {
        return FCollection.Count;
      }
    }
    public bool IsReadOnly {
      get {
        return true;
      }
    }
    public TItem this[int index] {
      get {
        return FCollection[index];
      }
      // Assignment through the indexer is refused even when a caller holds this type directly.
      set {
        throw new InvalidOperationException();
      }
    }
    public int IndexOf(TItem item) {
      return FCollection.IndexOf(item);
    }
    public bool Contains(TItem item) {
      return FCollection.Contains(item);
    }
    public void CopyTo(TItem[] array, int arrayIndex) {
      FCollection.CopyTo(array, arrayIndex);
    }
    public IEnumerator<TItem> GetEnumerator() {
      return FCollection.GetEnumerator();
    }
    IEnumerator IEnumerable.GetEnumerator() {
      return FCollection.GetEnumerator();
    }
    /// <summary>
    /// Mutators are explicit interface implementations, reachable only after casting to
    /// ICollection&lt;TItem&gt; or IList&lt;TItem&gt;, and then they throw.
    /// </summary>
    void ICollection<TItem>.Add(TItem item) {
      throw new InvalidOperationException();
    }
    void ICollection<TItem>.Clear() {
      throw new InvalidOperationException();
    }
    bool ICollection<TItem>.Remove(TItem item) {
      throw new InvalidOperationException();
    }
    void IList<TItem>.Insert(int index, TItem item) {
      throw new InvalidOperationException();
    }
    void IList<TItem>.RemoveAt(int index) {
      throw new InvalidOperationException();
    }
    #endregion
  }
}
