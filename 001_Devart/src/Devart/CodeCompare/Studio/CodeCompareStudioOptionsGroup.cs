/*
 * Connects an option-group interface to the global options storage. XML load imports every stored
 * option and XML save exports them, while the registry overloads only run the shared pending-reset
 * step. SetDefaults only marks a reset as pending. The next Save resets all stored options before
 * it exports; the next Load drops the mark without resetting. Per-option access is not supported.
 */
using System;
using Devart.Shell;
using System.Xml;
using Devart.Shell.Compare;
using Devart.Shell.TextEditor;
using Devart.FileCompare;

namespace Devart.CodeCompare.Studio
{
  public class CodeCompareStudioOptionsGroup : IOptionGroup, ICloneable
  {
    public CodeCompareStudioOptionsGroup()
    {
    }

    #region Private fields

    /// <summary>
    /// Set by SetDefaults and consumed by the next Load or Save, so a reset is applied at most once
    /// per request.
    /// </summary>
    bool flag_Defaults;

    #endregion

    #region Private Methods

    private void InternalLoad(bool defaults)
    {
      CompareOptions compareOptions = GlobalServices.OptionsStorage.GetOptions<CompareOptions>(); 
      CodeCompareOptions codeCompareOptions = GlobalServices.OptionsStorage.GetOptions<CodeCompareOptions>();
      FileCompareOptions fileCompareOptions = GlobalServices.OptionsStorage.GetOptions<FileCompareOptions>();
      FolderCompare.FolderCompareOptions folderCompareOptions = GlobalServices.OptionsStorage.GetOptions<FolderCompare.FolderCompareOptions>();

      if (flag_Defaults)
      {
        flag_Defaults = false;
        // Loads pass true and saves pass false, so only a save applies the reset. For example,
        // SetDefaults followed by Save writes defaults.
        if (!defaults)
        {
          GlobalServices.OptionsStorage.ResetAll();
        }
      }
    }

    #endregion

    #region IOptionGroup Members

    public void CopyTo(IOptionGroup optionGroup)
    {
      throw new NotSupportedException();
    }

    public object GetDefaultValue(string optionName)
    {
      throw new NotSupportedException();
    }

    public object GetValue(string optionName)
    {
      throw new NotSupportedException();
    }

    public void SetValue(string optionName, object value)
    {
      throw new NotSupportedException();
    }

    public bool IsOptionSupported(string optionName)
    {
      throw new NotSupportedException();
    }

    public void Load(XmlReader xmlIn)
    {
      InternalLoad(true);
      GlobalServices.OptionsStorage.ImportAll(xmlIn);
    }

    public void Load(Microsoft.Win32.RegistryKey key)
    {
      InternalLoad(true);
    }

    public void Save(XmlWriter xmlOut)
    {
      InternalLoad(false);
      GlobalServices.OptionsStorage.ExportAll(xmlOut);
    }

    public void Save(Microsoft.Win32.RegistryKey key)
    {
      InternalLoad(false);
    }

    public void SetDefaults()
    {
      flag_Defaults = true;
    }

    #endregion

    #region ICloneable Members

    public object Clone()
    {
      // Starts with the flag cleared, so a pending reset is not copied to the clone.
      return new CodeCompareStudioOptionsGroup();
    }

    #endregion
  }
}
