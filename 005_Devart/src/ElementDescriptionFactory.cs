/*
 * Turns one parsed tag record into a typed element description. The record's kind string is looked
 * up in a fixed table, and the resulting index selects which description class to build. A null or
 * unrecognized kind yields null. Struct and class records without an access level get a default
 * written back into the parser before the description reads it.
 */
#region using

using System.Collections.Generic;
using Devart.FileCompare;

#endregion

sealed class ElementDescriptionFactory
{
  public ElementDescriptionFactory()
  {
  }

  /// <summary>
  /// Maps each recognized kind string to a case number in Create. Matching is exact and
  /// case-sensitive, and the numbers must stay in step with the switch cases below.
  /// </summary>
  static readonly Dictionary<string, int> ElementTypeDictionary=
    new Dictionary<string, int>(10)
      { {@"namespace", 0},
        {@"enum", 1},
        {@"struct", 2},
        {@"class", 3},
        {@"method", 4},
        {@"field", 5},
        {@"pubvar", 6},
        {@"property", 7},
        {@"macro", 8},
        {@"typedef", 9}
      };

  /// <summary>
  /// Returns null when the kind is null or absent from the table, so callers must handle a null
  /// result.
  /// </summary>
  public ElementDescriptionBase Create(ElementInfoParser data)
  {
    string name=data.GetKind();

    if (name!=null)
    {
      int nameIndex;
      if (ElementTypeDictionary.TryGetValue(name, out nameIndex))
      {
        switch (nameIndex)
        {
          case 0:
            return new NamespaceDescription(data.GetName(), data.GetLineNumber());
          case 1:
            return new EnumDescription(data.GetName(), data.GetAccessType(), data.GetLineNumber());
          case 2:
            // A struct with no access token (GetAccessType gives None) is recorded as Public,
            // while a class becomes Private. Because the default is stored in data, every later
            // GetAccessType call on that record also returns it.
            if (data.GetAccessType()==AccessType.None)
              data.SetAccessType(AccessType.Public);
            return new StructDescription(data.GetName(), data.GetAccessType(), data.GetBaseTypes(), data.GetLineNumber());
          case 3:
            if (data.GetAccessType()==AccessType.None)
              data.SetAccessType(AccessType.Private);
            return new ClassDescription(data.GetName(), data.GetAccessType(), data.GetBaseTypes(), false, data.GetLineNumber(), false);
          case 4:
            return new MethodDescription(data.GetName(), data.GetAccessType(), string.Empty, data.GetParameters(), false, data.IsGenericType(), false, false);
          // Both field and pubvar kinds produce a FieldDescription with empty type and value text.
          case 5: return new FieldDescription(data.GetName(), string.Empty, string.Empty, data.GetAccessType(), false);
          case 6: return new FieldDescription(data.GetName(), string.Empty, string.Empty, data.GetAccessType(), false);
          case 7:
            return new PropertyDescription(data.GetName(), data.GetAccessType(), string.Empty, true, true);
          case 8: return new MacroDescription(data.GetName());
          case 9: return new TypeDefDescription(data.GetName());
        }
      }
    }

    return null;
  }
}
