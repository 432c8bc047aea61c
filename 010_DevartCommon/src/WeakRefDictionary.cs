/*
 * Maps keys to values while holding both only through weak references, so an entry vanishes once
 * either side is collected. Entries are grouped in lists by the key's hash code and compared with
 * object.Equals. Dead pairs are purged from a bucket whenever it is touched.
 */
using System;
using System.Collections.Generic;

namespace Devart.Common {
  public class WeakRefDictionary<TKey, TValue> {
    Dictionary<int, List<KeyValuePair<System.WeakReference, System.WeakReference>>> entries = new Dictionary<int, List<KeyValuePair<System.WeakReference, System.WeakReference>>>();

    public WeakRefDictionary() { }

    public void Add(TKey key, TValue value) {
      int hash = key.GetHashCode();

      List<KeyValuePair<System.WeakReference, System.WeakReference>> list;
      if (entries.TryGetValue(hash, out list)) {
        int i = 0;
        while (i < list.Count) {
          KeyValuePair<System.WeakReference, System.WeakReference> element = list[i];
          // A pair is dropped if its key or value was collected or its key equals the new key, so
          // adding an existing key replaces it.
          if (!element.Key.IsAlive || !element.Value.IsAlive || object.Equals(element.Key.Target, key))
            list.RemoveAt(i);
          else
            i++;
        }
      } else {
        list = new List<KeyValuePair<System.WeakReference, System.WeakReference>>();
        entries.Add(hash, list);
      }
      list.Add(new KeyValuePair<WeakReference, WeakReference>(new WeakReference(key), new WeakReference(value)));
    }

    public void Remove(TKey key) {
      int hash = key.GetHashCode();

      List<KeyValuePair<System.WeakReference, System.WeakReference>> list;
      if (entries.TryGetValue(hash, out list)) {
        int i = 0;
        while (i < list.Count) {
          KeyValuePair<System.WeakReference, System.WeakReference> element = list[i];
          if (!element.Key.IsAlive || !element.Value.IsAlive || object.Equals(element.Key.Target, key))
            list.RemoveAt(i);
          else
            i++;
        }
        // Empty buckets are removed so the outer dictionary does not keep stale hash codes.
        if (list.Count == 0)
          entries.Remove(hash);
      }
    }

    public TValue GetValue(TKey key) {
      int hash = key.GetHashCode();
      List<KeyValuePair<WeakReference, WeakReference>> list;
      if (entries.TryGetValue(hash, out list)) {
        int i = 0;
        while (i < list.Count) {
          // For example, keys "a" and "b" with equal hashes share one list: GetValue("b") skips
          // "a" through object.Equals and returns b's value, or default(TValue) when nothing
          // matches.
          KeyValuePair<WeakReference, WeakReference> element = list[i];
          if (!element.Key.IsAlive || !element.Value.IsAlive)
            list.RemoveAt(i);
          else {
            if (object.Equals(element.Key.Target, key))
              return (TValue)element.Value.Target;
            i++;
          }
        }
        if (list.Count == 0)
          entries.Remove(hash);
      }
      return default(TValue);
    }
  }
}
