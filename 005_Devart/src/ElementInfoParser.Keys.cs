#region ElementInfoParser keys

/// <summary>
/// Field keys of one line of the external parser's output ("name\tkey:value\t..."), named like the
/// extension fields of a tags file.
/// </summary>
sealed partial class ElementInfoParser
{
  const string KeyElementType = "kind";
  const string KeyLineNumber = "line";
  const string KeyAccess = "access";
  const string KeyReferenceDefinition = "typeref";
  const string KeyInheritance = "inherits";
  const string KeyName = "class";
  const string KeyStructName = "struct";
  const string KeyParameters = "signature";
}

#endregion
