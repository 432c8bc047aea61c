// Stand-in for the shell framework's options contracts (Devart.Shell), written from their callers:
// named option groups (values by option name, saved to the registry or to XML), the pages of the
// options dialog, the modules that provide both, and the option service with its edit sessions.
using System;
using System.Xml;
using Microsoft.Win32;

namespace Devart.Shell
{
  public interface IOptionGroup
  {
    object GetValue(string optionName);
    void SetValue(string optionName, object value);
    object GetDefaultValue(string optionName);
    bool IsOptionSupported(string optionName);
    void CopyTo(IOptionGroup optionGroup);
    void SetDefaults();
    void Load(XmlReader reader);
    void Load(RegistryKey key);
    void Save(XmlWriter writer);
    void Save(RegistryKey key);
  }

  /// <summary>
  /// A page of the options dialog; the shell shows it as a control.
  /// </summary>
  public interface IOptionPage
  {
    string HelpKeyword { get; }
    /// <summary>Fills the page from the options; called when the page is first shown.</summary>
    void LoadToControls();
    void ApplyChanges();
    void DiscardChanges();
  }

  /// <summary>A module that provides option groups and pages by name.</summary>
  public interface IOptionProvider
  {
    IOptionGroup CreateOptionGroup(string name);
    IOptionPage CreateOptionPage(string name);
  }

  public delegate void OptionsChangedEventHandler(string optionsId);

  public interface IOptionService
  {
    /// <summary>The group of that name, made on first use and loaded from the registry; or null.</summary>
    IOptionGroup GetOptionGroup(string name);

    /// <summary>
    /// A copy of the group to change; every page that edits the group gets the same copy until
    /// the session ends.
    /// </summary>
    IOptionGroup StartEditGroup(string name);

    /// <summary>Applies the copy (saved, OptionsChanged raised) or drops it.</summary>
    void FinishEditGroup(string name, bool apply);

    /// <summary>Shows the options dialog on the page of that name (or the first page).</summary>
    void EditOptions(string pageName);

    event OptionsChangedEventHandler OptionsChanged;
  }
}
