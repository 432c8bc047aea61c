/*
 * Holds one parameter as a value object; nulls become empty strings, so equality, hashing and
 * ToString never see null. Equals compares type and name ordinally, and List.Contains relies on it
 * when MethodDescription counts shared parameters.
 */
using System;

namespace Devart.FileCompare
{
  /// <summary>
  /// A method or delegate parameter; two parameters are equal when type and name are.
  /// </summary>
  public sealed class Parameter : IEquatable<Parameter>
  {
    private readonly string type;
    private readonly string name;

    public Parameter(string type, string name)
    {
      this.type = type ?? string.Empty;
      this.name = name ?? string.Empty;
    }

    public string Type
    {
      get { return type; }
    }

    public string Name
    {
      get { return name; }
    }

    public bool Equals(Parameter other)
    {
      return other != null && type == other.type && name == other.name;
    }

    public override bool Equals(object obj)
    {
      return Equals(obj as Parameter);
    }

    public override int GetHashCode()
    {
      return type.GetHashCode() ^ name.GetHashCode();
    }

    public override string ToString()
    {
      // For example, ("int", "x") gives "int x", and an untyped ("", "x") gives just "x".
      return type.Length == 0 ? name : type + " " + name;
    }
  }
}
