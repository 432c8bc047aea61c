/*
 * Process-wide dictionary from moniker to ComparedArgs whose read indexer never throws on a
 * missing key.
 */
using System.Collections.Generic;

namespace Devart.FolderCompare
{
  public sealed class ComparedArgsMap : Dictionary<string, ComparedArgs>
  {
    private ComparedArgsMap()
    {
    }

    private static readonly ComparedArgsMap instance = new ComparedArgsMap();
    
    public static ComparedArgsMap Instance 
    {
      get { return instance; }
    }

    public ComparedArgs GetArgs(string moniker)
    {
      ComparedArgs cmpArgs;
      if (TryGetValue(moniker, out cmpArgs))
      {
        return cmpArgs;
      }
      return ComparedArgs.Empty;
    }
    
    /// <summary>
    /// Hides the base indexer for reads only. A missing moniker yields a fresh ComparedArgs.Empty,
    /// and adding an entry needs Add or a base-typed reference.
    /// </summary>
    public new ComparedArgs this[string moniker]
    {
      get { return GetArgs(moniker); }
    }
  }
}
