/*
 * Defines the pipe-name prefix and the value type sent between running copies, together with its
 * binary wire format. Write emits the fields in a fixed order and Read consumes them in exactly
 * that order. A field added to one must therefore be added at the same place in the other. Strings
 * go through WriteString and ReadString, which put a presence flag before each string so that null
 * survives the round trip.
 */
using System.IO;
using Devart.Shell.Compare;

namespace Devart.CodeCompare.Ipc
{
  public static class Const
  {
    /// <summary>
    /// First part of every pipe name of the program; it holds no dot, since the parts are
    /// separated by dots.
    /// </summary>
    public const string PipePrefix = "CodeCompareIpc";
  }

  /// <summary>
  /// One request between running copies: the command, the compared items (one slot per file
  /// flag of IpcResult), and where to send FinishWait when the caller waits.
  /// </summary>
  public struct IpcCommand
  {
    /// <summary>
    /// Size of Items for commands built by the constructor. Read instead sizes the array from the
    /// count found on the wire.
    /// </summary>
    public const int ItemCount = 4;

    public IpcCommandType CommandType;
    public ComparedItemInfo[] Items;
    public string SourceControl;
    public ComparisonLayout Layout;
    public IpcResult Result;
    public PipeIdentifier ReplyTo;
    public bool Silent;

    public IpcCommand(IpcCommandType commandType)
      : this(commandType, null, false)
    {
    }

    public IpcCommand(IpcCommandType commandType, PipeIdentifier replyTo, bool silent)
    {
      CommandType = commandType;
      Items = new ComparedItemInfo[ItemCount];
      SourceControl = null;
      Layout = default(ComparisonLayout);
      // Result starts as Ok and travels with the command, since Write and Read both carry it.
      Result = IpcResult.Ok;
      ReplyTo = replyTo;
      Silent = silent;
    }

    internal void Write(BinaryWriter writer)
    {
      // Enums go out as Int32 and bools as one byte, matched by ReadInt32 and ReadBoolean in Read.
      writer.Write((int)CommandType);
      writer.Write((int)Result);
      writer.Write((int)Layout);
      writer.Write(Silent);
      WriteString(writer, SourceControl);
      // Only the pipe name is sent; Read rebuilds the identifier from it with PipeIdentifier.Parse
      // and the shared prefix.
      WriteString(writer, ReplyTo != null ? ReplyTo.PipeName : null);
      // The count goes before the items so the reader knows how many eight-field records follow,
      // whatever the sender's array length was.
      writer.Write(Items.Length);
      foreach (ComparedItemInfo item in Items)
      {
        WriteString(writer, item.FileName);
        WriteString(writer, item.Title);
        WriteString(writer, item.Revision);
        WriteString(writer, item.RepositoryFilePath);
        WriteString(writer, item.LangExt);
        WriteString(writer, item.OriginalFilePath);
        writer.Write((int)item.Type);
        writer.Write(item.IsTempFile);
      }
      // Pushes anything the writer buffered into the stream, because the writer is not kept after
      // this call.
      writer.Flush();
    }

    internal void Read(BinaryReader reader)
    {
      CommandType = (IpcCommandType)reader.ReadInt32();
      Result = (IpcResult)reader.ReadInt32();
      Layout = (ComparisonLayout)reader.ReadInt32();
      Silent = reader.ReadBoolean();
      SourceControl = ReadString(reader);
      // ReadString gives null when no pipe name was sent, and Parse receives that value as it is.
      ReplyTo = PipeIdentifier.Parse(Const.PipePrefix, ReadString(reader));
      Items = new ComparedItemInfo[reader.ReadInt32()];
      for (int i = 0; i < Items.Length; i++)
      {
        Items[i].FileName = ReadString(reader);
        Items[i].Title = ReadString(reader);
        Items[i].Revision = ReadString(reader);
        Items[i].RepositoryFilePath = ReadString(reader);
        Items[i].LangExt = ReadString(reader);
        Items[i].OriginalFilePath = ReadString(reader);
        Items[i].Type = (ComparedItemType)reader.ReadInt32();
        Items[i].IsTempFile = reader.ReadBoolean();
      }
    }

    private static void WriteString(BinaryWriter writer, string value)
    {
      // Example: null is written as one false byte, while "ab" is a true byte followed by
      // BinaryWriter's length-prefixed string. A null and an empty string therefore stay distinct.
      writer.Write(value != null);
      if (value != null)
        writer.Write(value);
    }

    private static string ReadString(BinaryReader reader)
    {
      return reader.ReadBoolean() ? reader.ReadString() : null;
    }
  }
}
