// Stand-in for the shell framework's option groups (Devart.Shell.Studio, Devart.Shell), written
// from their callers: the shell's general group, which a program extends with its own options or
// new defaults, the text editor group, and the option names the program's pages read.
using System;
using Devart.Shell.Interfaces;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Xml;
using Microsoft.Win32;

namespace Devart.Shell.Studio
{
  /// <summary>
  /// Options by name, each with a default; saved as registry values or XML elements as text.
  /// A value set under a name the group does not define is kept as well.
  /// </summary>
  public class StudioShellOptionGroup : IOptionGroup, ICloneable
  {
    /// <summary>The name the shell asks its general group by.</summary>
    public const string GroupID = "General";

    private Dictionary<string, object> defaults = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
    private Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

    public StudioShellOptionGroup()
    {
      AddOption(StudioConsts.OptionsVisualStyleId, VisualStyle.Office2010Blue);
      AddOption(StudioConsts.OptionsCheckForUpdatesOnStartupId, true);
      AddOption(StudioConsts.OptionsUseShellExtensionId, true);
      AddOption(StudioConsts.OptionsShowFileCompareStatusBarId, true);
      AddOption(StudioConsts.OptionsUseBinaryQuickComparisonBeforeOpenId, true);
      AddOption("AutoBackup", false);
      AddOption("AutoBackupStorage", 0);
    }

    protected void AddOption(string name, object defaultValue)
    {
      defaults[name] = defaultValue;
    }

    protected void ChangeDefaultValue(string name, object defaultValue)
    {
      if (!defaults.ContainsKey(name))
        throw new ArgumentException("The group has no option " + name + ".", "name");
      defaults[name] = defaultValue;
    }

    public IEnumerable<string> OptionNames
    {
      get
      {
        HashSet<string> names = new HashSet<string>(defaults.Keys, StringComparer.OrdinalIgnoreCase);
        names.UnionWith(values.Keys);
        return names;
      }
    }

    /// <summary>The value set, else the default; null for a name never defined or set.</summary>
    public object GetValue(string optionName)
    {
      object value;
      if (values.TryGetValue(optionName, out value))
        return value;
      return GetDefaultValue(optionName);
    }

    public void SetValue(string optionName, object value)
    {
      values[optionName] = value;
    }

    public object GetDefaultValue(string optionName)
    {
      object value;
      defaults.TryGetValue(optionName, out value);
      return value;
    }

    public bool IsOptionSupported(string optionName)
    {
      return defaults.ContainsKey(optionName);
    }

    public void CopyTo(IOptionGroup optionGroup)
    {
      foreach (string name in OptionNames)
        optionGroup.SetValue(name, GetValue(name));
    }

    public void SetDefaults()
    {
      values.Clear();
    }

    public void Load(RegistryKey key)
    {
      foreach (string name in key.GetValueNames())
        values[name] = FromStored(name, key.GetValue(name));
    }

    public void Save(RegistryKey key)
    {
      foreach (string name in OptionNames)
      {
        object value = GetValue(name);
        if (value == null)
          key.DeleteValue(name, false);
        else
          key.SetValue(name, ToText(value));
      }
    }

    /// <summary>Reads Option elements (Name, Value) up to the end of the current element.</summary>
    public void Load(XmlReader reader)
    {
      while (reader.Read())
      {
        if (reader.NodeType == XmlNodeType.Element && reader.Name == "Option")
        {
          string name = reader.GetAttribute("Name");
          if (!string.IsNullOrEmpty(name))
            values[name] = FromStored(name, reader.GetAttribute("Value"));
        }
      }
    }

    public void Save(XmlWriter writer)
    {
      foreach (string name in OptionNames)
      {
        object value = GetValue(name);
        if (value == null)
          continue;
        writer.WriteStartElement("Option");
        writer.WriteAttributeString("Name", name);
        writer.WriteAttributeString("Value", ToText(value));
        writer.WriteEndElement();
      }
    }

    /// <summary>A copy of the same class with the same values and defaults.</summary>
    public virtual object Clone()
    {
      StudioShellOptionGroup clone = (StudioShellOptionGroup)MemberwiseClone();
      clone.defaults = new Dictionary<string, object>(defaults, StringComparer.OrdinalIgnoreCase);
      clone.values = new Dictionary<string, object>(values, StringComparer.OrdinalIgnoreCase);
      return clone;
    }

    private static string ToText(object value)
    {
      TypeConverter converter = TypeDescriptor.GetConverter(value.GetType());
      return converter.ConvertToInvariantString(value);
    }

    /// <summary>
    /// A stored value in the type of the option's default: text is converted, a number stored for
    /// an enum or bool is taken as its value.
    /// </summary>
    private object FromStored(string name, object stored)
    {
      object defaultValue = GetDefaultValue(name);
      if (stored == null || defaultValue == null)
        return stored;
      Type type = defaultValue.GetType();
      if (type.IsInstanceOfType(stored))
        return stored;
      try
      {
        if (stored is int)
        {
          if (type.IsEnum)
            return Enum.ToObject(type, (int)stored);
          if (type == typeof(bool))
            return (int)stored != 0;
          return Convert.ChangeType(stored, type, CultureInfo.InvariantCulture);
        }
        return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(Convert.ToString(stored, CultureInfo.InvariantCulture));
      }
      catch (Exception e) when (e is FormatException || e is NotSupportedException || e is ArgumentException || e is InvalidCastException || e is OverflowException)
      {
        return defaultValue;
      }
    }
  }
}

namespace Devart.Shell
{
  using Devart.Shell.Studio;

  /// <summary>
  /// The options of the shell's text editors; the defaults come from the start parameters.
  /// </summary>
  public class StudioEditorOptionGroup : StudioShellOptionGroup
  {
    public new const string GroupID = "TextEditor";

    public StudioEditorOptionGroup(StudioInitParameters parameters)
    {
      AddOption("FontSize", parameters.Features.DefaultFontSize);
      AddOption("BlockIndentStyle", parameters.Features.BlockIndentStyleAsDefault);
      AddOption("IndentSize", 4);
      AddOption("TabSize", 4);
    }
  }

  /// <summary>
  /// Option names of the general group and the texts of the visual styles its pages list.
  /// </summary>
  public static class StudioConsts
  {
    public const string OptionsVisualStyleId = "VisualStyle";
    public const string OptionsCheckForUpdatesOnStartupId = "CheckForUpdatesOnStartup";
    public const string OptionsUseShellExtensionId = "UseShellExtension";
    public const string OptionsShowFileCompareStatusBarId = "ShowFileCompareStatusBar";
    public const string OptionsUseBinaryQuickComparisonBeforeOpenId = "UseBinaryQuickComparisonBeforeOpen";
    public const string OptionsEnvironmentChoiceBehavior = "EnvironmentChoiceBehavior";
    public const string ClosingByEscBehaviorKey = "ClosingByEscBehavior";
    public const string OptionsDefaultLanguageId = "CodeCompareDefaultLanguage";

    public const string OptionGeneralVisualStyle_Office2007Blue = "Office 2007 Blue";
    public const string OptionGeneralVisualStyle_Office2007Silver = "Office 2007 Silver";
    public const string OptionGeneralVisualStyle_Office2007Black = "Office 2007 Black";
    public const string OptionGeneralVisualStyle_Office2010Blue = "Office 2010 Blue";

    /// <summary>The view a document opens in when it is a pane of a comparison.</summary>
    public const string DiffDockingName = "DiffDocking";
  }
}
