/*
 * Names an IPC pipe after a listener type, process id and random Guid, and turns such a name back
 * into an identifier. Create fills the fields for the current process, PipeName joins them with
 * dots after the shared prefix, and Parse splits a name to rebuild the fields.
 */
using System;
using System.Diagnostics;

namespace Devart.CodeCompare.Ipc
{
  public class PipeIdentifier : IEquatable<PipeIdentifier>
  {
    public ListenerType listenerType;
    public Guid guid;
    public int processId;

    private PipeIdentifier () { }

    public ListenerType ListenerType { get { return listenerType; } }
    public Guid Guid { get { return guid; } }
    public int ProcessId { get { return processId; } }

    /// <summary>
    /// The listener type is written as its integer value, so Parse can cast it back.
    /// </summary>
    public string PipeName { get { return string.Format(@CodeCompare.Ipc.Const.PipePrefix + ".{0}.{1}.{2}", (int)ListenerType, ProcessId, Guid); } }
    
    public override string ToString() { return PipeName; }
    
    /// <summary>
    /// The hash uses only the Guid, matching Equals, so identifiers with the same Guid but
    /// different process ids count as equal.
    /// </summary>
    public override int GetHashCode() { return Guid.GetHashCode(); }

    public override bool Equals(object obj) { return Equals(obj as PipeIdentifier); }

    public bool Equals(PipeIdentifier other) { return other != null && other.Guid == Guid; }

    public static PipeIdentifier Create(ListenerType listenerType)
    {
      var pipeIdentifier = new PipeIdentifier();

      pipeIdentifier.listenerType = listenerType;
      pipeIdentifier.processId = Process.GetCurrentProcess().Id;
      pipeIdentifier.guid = Guid.NewGuid();

      return pipeIdentifier;
    }

    public static PipeIdentifier Parse(string text)
    {
      if (text != null)
      {
        var parts = text.Split('.');
        var pipePrefix = Const.PipePrefix;
        // Expects exactly four parts: prefix, type, process id and Guid.
        if (parts.Length == 4 && parts[0] == pipePrefix)
        {
          try
          {
            var pipeIdentifier = new PipeIdentifier();
            pipeIdentifier.listenerType = (ListenerType)int.Parse(parts[1]);
            pipeIdentifier.processId = int.Parse(parts[2]);
            pipeIdentifier.guid = new Guid(parts[3]);
            return pipeIdentifier;
          }
          catch (FormatException)
          {
          }
        }
      }

      return null;
    }
  }
}
