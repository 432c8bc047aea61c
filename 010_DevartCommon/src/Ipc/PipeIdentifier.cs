/*
 * Names one listener pipe and rebuilds it from text. The pipe name joins the prefix, numeric
 * listener type, process id and a GUID with dots, and Parse reverses that four-part layout.
 * Identity is the GUID alone, so two identifiers with equal GUIDs are equal whatever their other
 * parts.
 */
namespace Devart.CodeCompare.Ipc {
  using System;
  using System.Diagnostics;

  public class PipeIdentifier : IEquatable<PipeIdentifier> {
    private ListenerType listenerType;
    public Guid guid;
    public int processId;
    private string pipePrefix;

    private PipeIdentifier() {
    }

    public ListenerType ListenerType {
      get { return listenerType; }
    }

    public Guid Guid {
      get { return guid; }
    }

    public int ProcessId {
      get { return processId; }
    }

    public string PipeName {
      get {
        // E.g. prefix "P", type 1 and process 42 give "P.1.42.<guid>". A prefix containing a dot
        // would split into more than four parts, and Parse would reject the name.
        return String.Format(@"{0}.{1}.{2}.{3}", pipePrefix, (int)ListenerType, ProcessId, Guid);
      }
    }

    public static PipeIdentifier Create(string aPipePrefix, ListenerType listenerType) {
      PipeIdentifier result = new PipeIdentifier();
      result.pipePrefix = aPipePrefix;
      result.listenerType = listenerType;
      result.processId = Process.GetCurrentProcess().Id;
      // A fresh GUID on each call keeps names distinct even for two listeners of the same type in
      // one process.
      result.guid = Guid.NewGuid();
      return result;
    }

    public static PipeIdentifier Parse(string aPipePrefix, string text) {
      if (text != null) {
        string[] part = text.Split('.');
        // Returns null for null text, a wrong part count or prefix, or a number or GUID in a bad
        // format. The type number is cast without checking that it is a defined ListenerType
        // value.
        if ((part.Length == 4) && (part[0] == aPipePrefix)) {
          try {
            PipeIdentifier result = new PipeIdentifier();
            result.pipePrefix = aPipePrefix;
            result.listenerType = (ListenerType)int.Parse(part[1]);
            result.processId = int.Parse(part[2]);
            result.guid = new Guid(part[3]);
            return result;
          }
          catch (FormatException) {
          }
        }
      }
      return null;
    }

    public override string ToString() {
      return PipeName;
    }

    public override int GetHashCode() {
      // Hashes only the GUID, so it agrees with Equals.
      return Guid.GetHashCode();
    }

    public override bool Equals(object obj) {
      return Equals(obj as PipeIdentifier);
    }

    #region IEquatable<PipeIdentifier> Members
    public bool Equals(PipeIdentifier other) {
      return (other != null) && (other.Guid == this.Guid);
    }
    #endregion
  }
}
