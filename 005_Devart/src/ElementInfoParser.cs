/*
 * Parses one tab-separated tag line. The first field is the element name, and each later field is
 * a KEY:value pair whose key decides which raw text to store. Getters return the stored text, and
 * derived views are computed when asked for: the access level is mapped from its text and cached,
 * base types are split on commas, parameters are split out of a parenthesized list, and a generic
 * flag comes from the reference text. SetKind and SetAccessType are public so a caller can adjust
 * a record after parsing.
 */
#region using

using System;
using System.Collections.Generic;
using Devart.FileCompare;

#endregion

#region ElementInfoParser

sealed partial class ElementInfoParser
{
  #region Initialization

  public ElementInfoParser(string data)
  {
    // Null or empty input leaves every text field null and the line number at 0.
    if (!string.IsNullOrEmpty(data))
    {
      string[] parts=data.Split('\t');
      SetName(parts[0]);

      string key;
      string value;

      // the rest tokens contain KEY:value data
      for (int i=1; i < parts.Length; i++)
      {
        // Only the first colon separates key from value, so values may contain colons. Fields with
        // no colon, and keys not listed in the switch, are ignored.
        int separatorIndex=parts[i].IndexOf(':');
        if (separatorIndex >= 0)
        {
          key=parts[i].Substring(0, separatorIndex);
          value=parts[i].Substring(separatorIndex+1, parts[i].Length-separatorIndex-1);

          switch (key)
          {
            case KeyElementType:
              SetKind(value);
              break;
            case KeyLineNumber:
              int val;
              // Line numbers are stored zero-based, so "12" becomes 11. A value that does not
              // parse as an integer gives -1.
              if (int.TryParse(value, out val)) SetLineNumber(val-1);
              else SetLineNumber(-1);
              break;
            case KeyAccess:
              SetAccessText(value);
              break;
            case KeyReferenceDefinition:
              SetTypeText(value);
              break;
            case KeyInheritance:
              SetInheritsText(value);
              break;
            case KeyName:
            case KeyStructName:
              // The bare name must be saved as the parent before SetName overwrites it. For
              // example, name "run" with value "Task" leaves parent "run" and name "Task:run". If
              // both name keys occur, the prefixing is applied twice.
              SetParentName(GetName());
              SetName(string.Format("{0}:{1}", value, GetName()));
              // For bare names "getter" or "setter" whose value contains ".prototype.", the parent
              // is rebuilt from a tail of the value joined to the bare name.
              if (GetParentName() == "getter" || GetParentName() == "setter")
              {
                int indexOf = value.LastIndexOf(".prototype.");
                if (indexOf >= 0)
                {
                  SetParentName(string.Format("{0}:{1}", value.Substring(indexOf+2, value.Length - indexOf-2), GetParentName()));
                }
              }
              break;
            case KeyParameters:
              SetParameterText(value);
              break;
          }
        }
      }
    }
  }

  #endregion

  #region Containment

  // {name}

  string name=null;
  public string GetName()
  {
    return name;
  }

  void SetName(string value)
  {
    name=value;
  }

  // {parent names list}

  string parentName = null;
  public string GetParentName()
  {
    return parentName;
  }

  void SetParentName(string value)
  {
    parentName=value;
  }

  // {element type}

  string typeName=null;
  public string GetKind()
  {
    return typeName;
  }

  public void SetKind(string value)
  {
    typeName=value;
  }

  // {line number}

  int lineNumber;
  public int GetLineNumber()
  {
    return lineNumber;
  }

  void SetLineNumber(int value)
  {
    lineNumber=value;
  }

  // {access}

  string access=null;
  public string GetAccessText()
  {
    return access;
  }

  void SetAccessText(string value)
  {
    access=value;
  }

  // {reference definition}
  string referenceDefinition = null;
  public string GetTypeText()
  {
    return referenceDefinition;
  }

  void SetTypeText(string value)
  {
    referenceDefinition=value;
  }

  // {inheritance}
  string inheritance=null;
  public string GetInheritsText()
  {
    return inheritance;
  }

  void SetInheritsText(string value)
  {
    inheritance=value;
  }

  // {parameters}
  string parameters=null;
  public string GetParameterText()
  {
    return parameters;
  }

  void SetParameterText(string value)
  {
    parameters=value;
  }

  AccessType? accessType;
  /// <summary>
  /// The result is cached on the first call, so later changes to the access text are not seen; only
  /// SetAccessType replaces the cached value. The mapping is internal to Private, outline to
  /// Public, protected to Protected, and anything else, including null, to None.
  /// </summary>
  public AccessType GetAccessType()
  {
    if (accessType==null)
    {
      switch (GetAccessText())
      {
        case "internal":
          accessType = AccessType.Private;
          break;
        case "outline":
          accessType = AccessType.Public;
          break;
        case "protected":
          accessType = AccessType.Protected;
          break;
        default:
          accessType = AccessType.None;
          break;
      }
    }
    return accessType.Value;
  }

  public void SetAccessType(AccessType value)
  {
    accessType=value;
  }

  /// <summary>
  /// Splitting keeps surrounding spaces and empty entries: "A, B" gives "A" and " B".
  /// </summary>
  public List<string> GetBaseTypes()
  {
    if (string.IsNullOrEmpty(GetInheritsText()))
      return new List<string>();
    return new List<string>(GetInheritsText().Split(','));
  }

  /// <summary>
  /// For "(int a, string b = 5)", the parentheses are stripped and the text is split on commas.
  /// "int a" gives the pair ("int", "a"). In " string b = 5", everything from the last '=' onward
  /// is cut and the rest trimmed to "string b", giving ("string", "b"). Text with no space after
  /// position 0, such as "x" or " b", gets an empty first part. "()" yields one entry with both
  /// parts empty.
  /// </summary>
  public List<Parameter> GetParameters()
  {
    List<Parameter> parametersList=new List<Parameter>();
    if (!string.IsNullOrEmpty(GetParameterText()))
    {
      // Each bracket is removed only if present, so "(" alone or ")" alone reduces to an empty
      // list text rather than failing.
      int sStart= GetParameterText()[0]=='(' ? 1 : 0;
      int sEnd = (GetParameterText()[GetParameterText().Length-1]==')'?1:0);
      string data = GetParameterText().Substring(sStart, GetParameterText().Length-sStart-sEnd);
      foreach (string param in data.Split(','))
      {
        string parsedParam=param;
        int equalIndex=parsedParam.LastIndexOf('=');
        if (equalIndex >= 0)
        {
          parsedParam=parsedParam.Substring(0, equalIndex).Trim();
        }
        int spaceIndex=parsedParam.LastIndexOf(' ');
        if (spaceIndex > 0)
          parametersList.Add(new Parameter(parsedParam.Substring(0, spaceIndex).Trim(),
            parsedParam.Substring(spaceIndex+1, parsedParam.Length-spaceIndex-1).Trim()));
        else
          parametersList.Add(new Parameter(string.Empty, parsedParam.Trim()));
      }
    }
    return parametersList;
  }

  public bool IsGenericType()
  {
    // True when the reference text contains "/overload"; a null text gives false.
    return GetTypeText() != null && GetTypeText().IndexOf("/overload") >= 0;
  }

  #endregion
}

#endregion
