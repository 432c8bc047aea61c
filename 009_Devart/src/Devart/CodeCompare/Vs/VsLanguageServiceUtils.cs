/*
 * Builds, on first use, a static picture of which file extensions Visual Studio maps to which
 * language services and editors, and answers questions about extensions and open document frames
 * from it. Initialize runs once, guarded by a flag. It reads language GUIDs per extension from the
 * configuration registry, tags known extensions with ExtensionInfo flags, reads editor
 * registrations and their priorities, then derives the sets of clonable and default-editor
 * languages and the list of user-visible language names. The private accessor properties call
 * Initialize before returning their collections, so most public queries trigger the load. The maps
 * are filled once and never cleared.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.Win32;
using Devart.FileCompare;

namespace Devart.CodeCompare.Vs
{
  public static class VsLanguageServiceUtils
  {
    #region Language structures
    /// <summary>
    /// Per-extension behaviour flags, combined with bitwise OR and tested with (info &amp; flag) !=
    /// 0; the two composite members just pair an opening mode with Clonable.
    /// </summary>
    [Flags]
    private enum ExtensionInfo
    {
      None = 0,
      OpenViaDefaultEditor = 1,
      Clonable = 2,
      OpenViaDefaultView = 4,
      OpenViaXmlEditor = 8,
      SetXmlLanguage = 16,
      CloseSilentlyOnFailure = 32,
      OpenViaDefaultEditorClonable = OpenViaDefaultEditor | Clonable,
      OpenViaDefaultViewClonable = OpenViaDefaultView | Clonable
    }

    /// <summary>
    /// Holds one registry editor entry for an extension: the GUID parsed from the editor's subkey
    /// name, the logical view to open it in, and its priority. RegisterEditors compares the
    /// priority so the highest one wins per extension.
    /// </summary>
    private sealed class EditorRegistration
    {
      private Guid m_EditorGuid;
      private Guid m_ViewGuid;
      private int m_Priority;

      public EditorRegistration()
      {
      }

      public Guid GetLanguageServiceGuid()
      {
        return m_EditorGuid;
      }
      public void SetLanguageServiceGuid(Guid value)
      {
        m_EditorGuid = value;
      }
      public Guid GetEditorViewGuid()
      {
        return m_ViewGuid;
      }
      public void SetEditorViewGuid(Guid value)
      {
        m_ViewGuid = value;
      }
      public int GetPriority()
      {
        return m_Priority;
      }
      public void SetPriority(int value)
      {
        m_Priority = value;
      }
    }

    #endregion

    #region Public members

    /// <summary>
    /// TextEditorType is the fallback editor GUID of GetEditorInfo and the value IsTextEditor
    /// compares against; TextLanguageServiceGuid is the fallback language for any extension not
    /// found in the language map.
    /// </summary>
    public static readonly Guid TextEditorType = new Guid("{8E7B96A8-E33D-11D0-A6D5-00C04FB67F6A}");
    public static readonly Guid BinaryEditorType = new Guid("{7651A701-06E5-11D1-8EBD-00A0C90F26EA}");
    public static readonly Guid XmlEditorType = new Guid("{CD7AA543-468C-414F-81AC-1B4466B5C859}");
    public static readonly Guid TextLanguageServiceGuid = new Guid("{f6819a78-a205-47b3-82d6-4791faace700}");

    /// <summary>
    /// Filled by Initialize from supportedLanguageNames and null until then, which is why the
    /// public property calls Initialize first.
    /// </summary>
    private static string[] supportedUserLanguageNames;
    /// <summary>
    /// Set to true at the start of Initialize, before any registration step, so accessor properties
    /// used during loading (such as IsDefaultEditorSupported called from RegisterEditors) return
    /// the partly built maps instead of entering Initialize again.
    /// </summary>
    private static bool initialized;

    /// <summary>
    /// Gets user-friendly language names.
    /// </summary>
    public static string[] SupportedUserLanguageNames
    {
      get
      {
        Initialize();
        return supportedUserLanguageNames;
      }
    }

    /// <summary>
    /// Looks up XmlLanguageExtensionName in the registry-built language map; when no XML language
    /// is registered this falls back to TextLanguageServiceGuid.
    /// </summary>
    public static Guid XmlLanguageServiceGuid
    {
      get { return GetLanguageServiceGuidByExtension(XmlLanguageExtensionName); }
    }

    #endregion

    #region Private members

    internal const string XmlLanguageExtensionName = ".xml";

    /// <summary>
    /// Extensions that Initialize marks with OpenViaXmlEditor only when no earlier step registered
    /// them; repeated entries in this array are harmless because of that ContainsKey check.
    /// </summary>
    private static readonly string[] specialXmlExtensions = 
      {
          StringResolver.DecodeString(-1947990867), StringResolver.DecodeString(-1947990856),
          StringResolver.DecodeString(-1947990909), StringResolver.DecodeString(-1947990898),
          StringResolver.DecodeString(-1947990887), StringResolver.DecodeString(-1947990812),
          StringResolver.DecodeString(-1947990801), StringResolver.DecodeString(-1947986526),
          StringResolver.DecodeString(-1947990790), StringResolver.DecodeString(-1947990843),
          StringResolver.DecodeString(-1947990832), StringResolver.DecodeString(-1947990821),
          StringResolver.DecodeString(-1947991258), StringResolver.DecodeString(-1947991246),
          StringResolver.DecodeString(-1947991235), StringResolver.DecodeString(-1947991287),
          StringResolver.DecodeString(-1947991274), StringResolver.DecodeString(-1947991199),
          StringResolver.DecodeString(-1947991188), StringResolver.DecodeString(-1947991177),
          StringResolver.DecodeString(-1947990821), StringResolver.DecodeString(-1947991258),
          StringResolver.DecodeString(-1947991230), StringResolver.DecodeString(-1947990630),
          StringResolver.DecodeString(-1947991218)
      };

    #region Supported Text Extensions

    /// <summary>
    /// Maps a user-visible language name (key) to its extension (value). Initialize keeps only
    /// pairs whose extension ended up in the extensions map, and the survivors become
    /// SupportedLanguageNames and SupportedUserLanguageNames.
    /// </summary>
    private static readonly Dictionary<string, string> supportedTextExtensions = new Dictionary<string, string>
    {
      { StringResolver.DecodeString(-1947985196), StringResolver.DecodeString(-1947991207) },
      { StringResolver.DecodeString(-1947985618), StringResolver.DecodeString(-1947986600) },
      { StringResolver.DecodeString(-1947985628), StringResolver.DecodeString(-1947986516) },
      { StringResolver.DecodeString(-1947985643), StringResolver.DecodeString(-1947991258) },
      { StringResolver.DecodeString(-1947985568), StringResolver.DecodeString(-1947991132) },
      { StringResolver.DecodeString(-1947985555), StringResolver.DecodeString(-1947991121) },
      { StringResolver.DecodeString(-1947985545), StringResolver.DecodeString(-1947991110) },
      { StringResolver.DecodeString(-1947985596), StringResolver.DecodeString(-1947991164) },
      { StringResolver.DecodeString(-1947985586), StringResolver.DecodeString(-1947986505) },
      { StringResolver.DecodeString(-1947985575), StringResolver.DecodeString(-1947986526) },
      { StringResolver.DecodeString(-1947985492), XmlLanguageExtensionName }
    };

    #endregion

    /// <summary>
    /// extensions holds the ExtensionInfo flags per extension; languages holds the language service
    /// GUID per lowercased extension read from the registry.
    /// </summary>
    private static readonly Dictionary<string, ExtensionInfo> extensions = new Dictionary<string, ExtensionInfo>();
    private static readonly Dictionary<string, Guid> languages = new Dictionary<string, Guid>();

    /// <summary>
    /// Best editor registration per extension key, built by RegisterEditors from the registry.
    /// </summary>
    private static readonly Dictionary<string, EditorRegistration> editors = new Dictionary<string, EditorRegistration>();

    /// <summary>
    /// Language GUIDs whose extensions carry OpenViaDefaultEditor or Clonable respectively; filled
    /// only for extensions whose language is registered.
    /// </summary>
    private static readonly HashSet<Guid> supportedDefaultEditors = new HashSet<Guid>();
    private static readonly HashSet<Guid> cloneableEditors = new HashSet<Guid>();

    private static readonly Dictionary<string, string> supportedLanguageNames = new Dictionary<string, string>();
    /// <summary>
    /// Editor GUIDs that registered at least one extension flagged OpenViaDefaultEditor.
    /// </summary>
    private static readonly HashSet<Guid> knownEditors = new HashSet<Guid>();

    /// <summary>
    /// Each accessor below runs Initialize before returning its collection, so the first read of
    /// any of them loads the whole registry picture.
    /// </summary>
    private static Dictionary<string, ExtensionInfo> Extensions
    {
      get
      {
        Initialize();
        return extensions;
      }
    }

    private static Dictionary<string, string> SupportedLanguageNames
    {
      get
      {
        Initialize();
        return supportedLanguageNames;
      }
    }

    private static HashSet<Guid> SupportedDefaultEditors
    {
      get
      {
        Initialize();
        return supportedDefaultEditors;
      }
    }
    private static HashSet<Guid> CloneableEditors
    {
      get
      {
        Initialize();
        return cloneableEditors;
      }
    }
    private static Dictionary<string, Guid> Languages
    {
      get
      {
        Initialize();
        return languages;
      }
    }

    private static Dictionary<string, EditorRegistration> Editors
    {
      get
      {
        Initialize();
        return editors;
      }
    }

    private static HashSet<Guid> KnownEditors
    {
      get
      {
        Initialize();
        return knownEditors;
      }
    }

    #endregion

    /// <summary>
    /// Gets a Document Editor GUID for the given Language Service extension.
    /// </summary>
    /// <remarks>
    /// Use it for documents saved only. Otherwise GUID is always <see cref="TextEditorType"/>
    /// </remarks>
    /// <param name="languageExt">The Language Service extension</param>
    /// <param name="viewGuid">the GUID of the associated View</param>
    /// <returns>The Document Editor GUID</returns>
    public static Guid GetEditorInfo(string languageExt, out Guid viewGuid)
    {
      // Editor keys are a decoded prefix plus the lowercased registry value name, and the
      // dictionary is case-sensitive, so the argument must already be in that form to match. Null,
      // empty or unknown extensions get the text editor with the text view.
      if (!string.IsNullOrEmpty(languageExt))
      {
        EditorRegistration info;
        if (Editors.TryGetValue(languageExt, out info))
        {
          viewGuid = info.GetEditorViewGuid();
          return info.GetLanguageServiceGuid();
        }
      }
      viewGuid = VSConstants.LOGVIEWID_TextView;
      return TextEditorType;
    }

    /// <summary>
    /// Returns <b>true</b> if the default editor for the <paramref name="docFrame"/> is supported
    /// with respect to default language associated with this editor.
    /// </summary>
    /// <remarks>
    /// This method checks if the default view for the <paramref name="docFrame"/> is supported
    /// with respect to default language associated with this view.
    /// </remarks>
    /// <param name="docFrame">The document frame</param>
    /// <returns><b>true</b> if the default editor is supported; otherwise <b>false</b></returns>
    public static bool IsDefaultEditorSupported(IVsWindowFrame docFrame)
    {
      // All three checks must hold: the frame's editor type is one of knownEditors, the buffer's
      // language is in the default-editor set, and the frame exposes a code window or a text view.
      return knownEditors.Contains(VsDocumentUtils.GetDocumentEditorTypeGuid(docFrame))
        && IsLanguageSupportedByDefaultEditor(GetDocumentLanguageGuid(docFrame))
        && IsEditorToBeRestored(docFrame);
    }

    /// <summary>
    /// Returns <b>true</b> if the default editor is supported for the language with the given extension.
    /// </summary>
    /// <param name="languageExt">The language extension</param>
    /// <returns><b>true</b> if the default editor is supported; otherwise <b>false</b></returns>
    public static bool IsDefaultEditorSupported(string languageExt)
    {
      ExtensionInfo info;
      // An extension absent from the map yields false; the lookup is case-sensitive.
      return Extensions.TryGetValue(languageExt, out info) && (info & ExtensionInfo.OpenViaDefaultEditor) != 0;
    }

    /// <summary>
    /// Returns <b>true</b> if it is possible to open an identical editor for the <paramref name="docFrame"/>.
    /// </summary>
    /// <remarks>
    /// This method checks if it is possible to open an identical editor for the <paramref name="docFrame"/>.
    /// </remarks>
    /// <param name="docFrame">The document frame</param>
    /// <returns><b>true</b> if the editor can be cloned; otherwise <b>false</b></returns>
    public static bool IsNewWindowSupported(IVsWindowFrame docFrame)
    {
      // Cloning needs both the document's language GUID in the clonable set and a code window or
      // text view on the frame.
      return IsDocumentLanguageClonable(docFrame) && IsEditorToBeRestored(docFrame);
    }

    /// <summary>
    /// Returns <b>true</b> if a document with the give extension should be opened with an XML editor.
    /// </summary>
    /// <remarks>
    /// This method checks if a document with the give extension should be opened with an XML editor.
    /// </remarks>
    /// <param name="languageExt">The document's extension</param>
    /// <returns><b>true</b> if the document should be opened with an XML editor; otherwise <b>false</b></returns>
    public static bool ShouldBeOpenedWithXmlEditor(string languageExt)
    {
      ExtensionInfo info;
      return Extensions.TryGetValue(languageExt, out info) && (info & ExtensionInfo.OpenViaXmlEditor) != 0;
    }

    /// <summary>
    /// Returns <b>true</b> if an XML language service should be set for the document with the given extension.
    /// </summary>
    /// <remarks>
    /// This method checks if the XML language service should be set for the document with the given extension.
    /// </remarks>
    /// <param name="languageExt">The document's extension</param>
    /// <returns><b>true</b> if an XML language service needs to be explicitly set; otherwise <b>false</b></returns>
    public static bool ShouldSetXMLLanguage(string languageExt)
    {
      ExtensionInfo info;
      return Extensions.TryGetValue(languageExt, out info) && (info & ExtensionInfo.SetXmlLanguage) != 0;
    }

    /// <summary>
    /// Returns <b>true</b> if a document with the give extension should be opened with the default view.
    /// </summary>
    /// <remarks>
    /// This method checks if a document with the give extension should be opened with the default view.
    /// </remarks>
    /// <param name="languageExt">The document's extension</param>
    /// <returns><b>true</b> if the document should be opened with the default view; otherwise <b>false</b></returns>
    public static bool ShouldBeOpenedWithDefaultView(string languageExt)
    {
      ExtensionInfo info;
      return Extensions.TryGetValue(languageExt, out info) && (info & ExtensionInfo.OpenViaDefaultView) != 0;
    }

    /// <summary>
    /// Returns <b>true</b> if a document with the give extension should not cause an error popup
    /// when failed to open.
    /// </summary>
    /// <remarks>
    /// This method checks if a document with the give extension should not cause an error popup
    /// when failed to open.
    /// </remarks>
    /// <param name="languageExt">The document's extension</param>
    /// <returns><b>true</b> if the document should be closed silently; otherwise <b>false</b></returns>
    public static bool ShouldBeSlientlyClosed(string languageExt)
    {
      ExtensionInfo info;
      return Extensions.TryGetValue(languageExt, out info) && (info & ExtensionInfo.CloseSilentlyOnFailure) != 0;
    }

    /// <summary>
    /// Returns <b>true</b> if the <paramref name="docFrame"/> is being opened with the Text Editor.
    /// </summary>
    public static bool IsTextEditor(IVsWindowFrame docFrame)
    {
      // Uses the frame's editor type GUID, falling back to the document data's editor type when
      // the frame reports Guid.Empty.
      return GetDocumentEditorTypeGuid(docFrame) == TextEditorType;
    }

    public static Guid GetLanguageServiceGuidByExtension(string languageExt, string filePath)
    {
      bool isRegistered;
      return GetLanguageServiceGuidByExtension(languageExt, filePath, out isRegistered);
    }

    public static Guid GetLanguageServiceGuidByExtension(string languageExt, string filePath, out bool isRegistered)
    {
      // A registered extension wins. Otherwise the file content decides: content that XmlChecker
      // accepts as XML gets the XML language service, anything else the plain text service.
      // isRegistered stays false in both fallback cases.
      Guid result = GetLanguageServiceGuidByExtension(languageExt, out isRegistered);
      if (isRegistered)
        return result;

      if (!XmlChecker.IsContentXmlFile(filePath))
        return TextLanguageServiceGuid;

      return XmlLanguageServiceGuid;
    }

    public static Guid GetLanguageServiceGuidByExtension(string languageExt)
    {
      bool isRegistered;
      return GetLanguageServiceGuidByExtension(languageExt, out isRegistered);
    }

    public static Guid GetLanguageServiceGuidByExtension(string languageExt, out bool isRegistered)
    {
      // Lowercasing matches the keys RegisterLanguages stores; a null languageExt throws here.
      languageExt = languageExt.ToLowerInvariant();
      isRegistered = true;

      Guid lang;
      if (!Languages.TryGetValue(languageExt, out lang))
      {
        // One decoded extension is still reported as registered when it is missing from the map,
        // so the file-path overload returns the text service for it without inspecting the
        // content.
        if (languageExt.ToLowerInvariant() != StringResolver.DecodeString(-1947986505))
          isRegistered = false;
        lang = TextLanguageServiceGuid;
      }

      return lang;
    }

    public static Guid GetLanguageServiceGuidByEditor(VsEditorAdapter editor)
    {
      // Defaults to the text language service when there is no editor or no document data.
      Guid language = TextLanguageServiceGuid;
      if (editor != null && editor.DocData != null)
        editor.DocData.GetLanguageServiceID(out language);

      return language;
    }

    private static Guid GetDocumentLanguageGuid(IVsWindowFrame frame)
    {
      // Guid.Empty is returned when the frame has no text buffer.
      Guid langGuid = Guid.Empty;
      IVsTextLines textBuffer = VsDocumentUtils.GetTextBuffer(frame);
      if (textBuffer != null)
        textBuffer.GetLanguageServiceID(out langGuid);
      return langGuid;
    }

    public static string GetLanguageServiceExtension(string languageName)
    {
      // A null name makes ContainsKey throw; an unknown name gives an empty string.
      if (SupportedLanguageNames.ContainsKey(languageName))
        return SupportedLanguageNames[languageName];
      return string.Empty;
    }

    public static string GetLanguageServiceName(Guid langGuid)
    {
      // isXml is true when langGuid equals the language of the extension given by
      // DecodeString(-1947990556); the loop then also accepts the entry whose extension is
      // XmlLanguageExtensionName. The first match in enumeration order is returned, so if two
      // names map to extensions with the same language GUID, only the first one found is ever
      // returned.
      bool isXml = langGuid == GetLanguageServiceGuidByExtension(StringResolver.DecodeString(-1947990556));
      foreach (KeyValuePair<string, string> pair in SupportedLanguageNames)
      {
        Guid lang = GetLanguageServiceGuidByExtension(pair.Value);
        if (lang == langGuid || isXml && pair.Value == XmlLanguageExtensionName)
          return pair.Key;
      }
      return string.Empty;
    }

    private static void RegisterExtension(ExtensionInfo info, string[] extension)
    {
      RegisterExtension(info, false, extension);
    }

    /// <summary>
    /// Unless ignoreMissingLanguages is set, only extensions that RegisterLanguages found in the
    /// registry are added, so RegisterLanguages must run first. Dictionary.Add throws on a key
    /// already present, so an extension may appear in only one registration call.
    /// </summary>
    private static void RegisterExtension(ExtensionInfo info, bool ignoreMissingLanguages, string[] extensions)
    {
      foreach (string ext in extensions)
      {
        if (ignoreMissingLanguages || languages.ContainsKey(ext))
          VsLanguageServiceUtils.extensions.Add(ext, info);
      }
    }

    /// <summary>
    /// Assigns ExtensionInfo flags to fixed extension lists. The first and last calls pass
    /// ignoreMissingLanguages, so their extensions are flagged even when the registry has no
    /// language for them.
    /// </summary>
    static void RegisterPreInstalledLanguages()
    {
      RegisterExtension(ExtensionInfo.OpenViaDefaultEditor, true, new[] {
        StringResolver.DecodeString(-1947991153),
        StringResolver.DecodeString(-1947991142),
        StringResolver.DecodeString(-1947991067),
        StringResolver.DecodeString(-1947991055),
        StringResolver.DecodeString(-1947991044),
        StringResolver.DecodeString(-1947991097),
        StringResolver.DecodeString(-1947991086),
        StringResolver.DecodeString(-1947991075),
        StringResolver.DecodeString(-1947991512),
        StringResolver.DecodeString(-1947991501),
        StringResolver.DecodeString(-1947991490),
        StringResolver.DecodeString(-1947991543),
        });
      RegisterExtension(ExtensionInfo.OpenViaDefaultEditorClonable, new[] {
        StringResolver.DecodeString(-1947986505),
        XmlLanguageExtensionName,
        StringResolver.DecodeString(-1947991532),
        });
      RegisterExtension(ExtensionInfo.OpenViaDefaultEditorClonable, new[] {
        StringResolver.DecodeString(-1947991454),
        StringResolver.DecodeString(-1947991445),
        StringResolver.DecodeString(-1947986516),
        StringResolver.DecodeString(-1947991435),
        StringResolver.DecodeString(-1947991488),
        StringResolver.DecodeString(-1947991479),
        StringResolver.DecodeString(-1947991469),
        StringResolver.DecodeString(-1947991458),
        StringResolver.DecodeString(-1947991383),
        StringResolver.DecodeString(-1947991372),
        StringResolver.DecodeString(-1947991361),
        StringResolver.DecodeString(-1947991414),
        StringResolver.DecodeString(-1947991403),
        StringResolver.DecodeString(-1947991328),
        });
      RegisterExtension(ExtensionInfo.Clonable | ExtensionInfo.SetXmlLanguage, new[] { StringResolver.DecodeString(-1947990556) });
      RegisterExtension(ExtensionInfo.OpenViaDefaultEditorClonable, new[] { StringResolver.DecodeString(-1947986600) });

      RegisterExtension(ExtensionInfo.OpenViaDefaultEditor, new[] {
        StringResolver.DecodeString(-1947990867),
        StringResolver.DecodeString(-1947990856),
        StringResolver.DecodeString(-1947990909),
        StringResolver.DecodeString(-1947990898),
        StringResolver.DecodeString(-1947990887),
        StringResolver.DecodeString(-1947990812),
        StringResolver.DecodeString(-1947990801),
        StringResolver.DecodeString(-1947986526),
        });
      RegisterExtension(ExtensionInfo.OpenViaDefaultEditorClonable, new[] { StringResolver.DecodeString(-1947991317) });
      RegisterExtension(ExtensionInfo.OpenViaDefaultEditorClonable, new[] { StringResolver.DecodeString(-1947991132) });
      RegisterExtension(ExtensionInfo.OpenViaDefaultEditorClonable, new[] { StringResolver.DecodeString(-1947991110) });
      RegisterExtension(ExtensionInfo.OpenViaDefaultEditorClonable, new[] { StringResolver.DecodeString(-1947991121) });
      RegisterExtension(ExtensionInfo.OpenViaDefaultEditorClonable, new[] {
        StringResolver.DecodeString(-1947991207),
        StringResolver.DecodeString(-1947991307),
        StringResolver.DecodeString(-1947991360),
        });
      // ExtensionInfo.None still registers the extension: it counts for SupportedLanguageNames and
      // keeps specialXmlExtensions from giving it the OpenViaXmlEditor default.
      RegisterExtension(ExtensionInfo.None, new[] { StringResolver.DecodeString(-1947991351) });
      // On Visual Studio versions above 10 this extension is also clonable; on older versions it
      // only opens via the default editor.
      RegisterExtension(VsUtils.GetVSVersion() > 10 ? ExtensionInfo.OpenViaDefaultEditorClonable : ExtensionInfo.OpenViaDefaultEditor,
        new[] { StringResolver.DecodeString(-1947990630) });

      RegisterExtension(ExtensionInfo.None, new[] {
        StringResolver.DecodeString(-1947991340),
        StringResolver.DecodeString(-1947991774),
        StringResolver.DecodeString(-1947991760),
        StringResolver.DecodeString(-1947991750),
        StringResolver.DecodeString(-1947991804),
        StringResolver.DecodeString(-1947991794),
        StringResolver.DecodeString(-1947991784),
        StringResolver.DecodeString(-1947991709),
        StringResolver.DecodeString(-1947991699),
        StringResolver.DecodeString(-1947991688),
        StringResolver.DecodeString(-1947991740),
        StringResolver.DecodeString(-1947991730),
        StringResolver.DecodeString(-1947991720),
        StringResolver.DecodeString(-1947991646),
        StringResolver.DecodeString(-1947990821),
        StringResolver.DecodeString(-1947991258),
        StringResolver.DecodeString(-1947991230),
        StringResolver.DecodeString(-1947991218),
      });
      RegisterExtension(ExtensionInfo.None, new[] { StringResolver.DecodeString(-1947991164) });

      // Flagged even without a registered language; ShouldBeSlientlyClosed is the reader of this
      // flag.
      RegisterExtension(ExtensionInfo.CloseSilentlyOnFailure, true, new[] {
        StringResolver.DecodeString(-1947991636),
        StringResolver.DecodeString(-1947991623),
        StringResolver.DecodeString(-1947991674),
        StringResolver.DecodeString(-1947991661),
        StringResolver.DecodeString(-1947991584),
        StringResolver.DecodeString(-1947991572),
        StringResolver.DecodeString(-1947991559),
        StringResolver.DecodeString(-1947991610),
        StringResolver.DecodeString(-1947991597),
      });
    }

    /// <summary>
    /// Walks every editor subkey under a configuration registry key, reading the extensions it
    /// claims and their priorities. Any exception while handling one editor is swallowed, and that
    /// editor's remaining values are skipped. Such exceptions include a subkey name that is not a
    /// GUID, a priority that is not an int, or a view name that is not a GUID.
    /// </summary>
    static void RegisterEditors()
    {
      using (RegistryKey editorsKey = VsUtils.OpenConfigurationRegistryKey(StringResolver.DecodeString(-1947992032)))
      {
        if (editorsKey != null)
        {
          foreach (string editorName in editorsKey.GetSubKeyNames())
          {
            try
            {
              using (RegistryKey extensionsKey = editorsKey.OpenSubKey(editorName + StringResolver.DecodeString(-1947992018)))
              {
                if (extensionsKey == null)
                  continue;

                // Throws FormatException for a subkey name that is not a GUID; the catch below
                // then skips the whole editor.
                Guid editorGuid = new Guid(editorName);
                bool isSupported = false;
                foreach (string valueName in extensionsKey.GetValueNames())
                {
                  if (string.IsNullOrEmpty(valueName))
                    continue;

                  // The key is a decoded prefix plus the lowercased value name, the same form
                  // GetEditorInfo must be called with.
                  string ext = StringResolver.DecodeString(-1947990115) + valueName.ToLowerInvariant();
                  // Checking stops after the first extension flagged OpenViaDefaultEditor; that
                  // one hit is enough to add the editor to knownEditors after the loop.
                  if (!isSupported)
                    isSupported = IsDefaultEditorSupported(ext);

                  EditorRegistration info = new EditorRegistration();
                  info.SetLanguageServiceGuid(editorGuid);
                  // The primary view is the default; if the views subkey lists them, the text view
                  // is preferred over the code view.
                  info.SetEditorViewGuid(VSConstants.LOGVIEWID_Primary);
                  info.SetPriority((int)extensionsKey.GetValue(valueName));

                  using (RegistryKey viewsKey = editorsKey.OpenSubKey(editorName + StringResolver.DecodeString(-1947992064)))
                  {
                    if (viewsKey != null)
                    {
                      // Empty value names (the default value) become Guid.Empty via
                      // CreateGuidFromString instead of throwing.
                      Guid[] views = Array.ConvertAll<string, Guid>(viewsKey.GetValueNames(), CreateGuidFromString);
                      if (Array.IndexOf(views, VSConstants.LOGVIEWID_TextView) >= 0)
                        info.SetEditorViewGuid(VSConstants.LOGVIEWID_TextView);
                      else if (Array.IndexOf(views, VSConstants.LOGVIEWID_Code) >= 0)
                        info.SetEditorViewGuid(VSConstants.LOGVIEWID_Code);
                    }
                  }

                  EditorRegistration existing;
                  // Keeps the highest priority per extension, and on equal priority the first
                  // editor enumerated stays. For example, priorities 50 then 40 leave the 50
                  // entry, while 40 then 50 replace it.
                  if (!editors.TryGetValue(ext, out existing) || info.GetPriority() > existing.GetPriority())
                    editors[ext] = info;
                }
                if (isSupported)
                  knownEditors.Add(editorGuid);
              }
            }
            catch
            {
            }
          }
        }
      }
    }

    /// <summary>
    /// Reads one configuration registry subkey per extension, whose default value is a language
    /// service GUID string, and stores it under the lowercased extension. It then adds extensions
    /// from the XML section and a guaranteed entry for one extension.
    /// </summary>
    static void RegisterLanguages()
    {
      using (RegistryKey languagesKey = VsUtils.OpenConfigurationRegistryKey(StringResolver.DecodeString(-1947992044)))
      {
        if (languagesKey != null)
        {
          foreach (string ext in languagesKey.GetSubKeyNames())
          {
            try
            {
              using (RegistryKey extensionKey = languagesKey.OpenSubKey(ext))
              {
                Guid langGuid;
                // A missing or non-string default value makes the as-cast yield null and TryParse
                // fail, so the extension is skipped; a later subkey differing only in case
                // overwrites an earlier one.
                if (Guid.TryParse(extensionKey.GetValue(string.Empty) as string, out langGuid))
                  languages[ext.ToLowerInvariant()] = langGuid;
              }
            }
            catch
            {
            }
          }
        }
      }

      Guid xmlLangGuid;
      // Extensions from the XML section are mapped only when an XML language was itself
      // registered, and they never replace a language already read above.
      if (languages.TryGetValue(XmlLanguageExtensionName, out xmlLangGuid))
      {
        using (RegistryKey xmlKey = VsUtils.OpenConfigurationRegistryKey(StringResolver.DecodeString(-1947991948)))
        {
          if (xmlKey != null)
          {
            foreach (string subKeyName in xmlKey.GetSubKeyNames())
            {
              using (RegistryKey subKey = xmlKey.OpenSubKey(subKeyName, false))
              {
                string extensionList = subKey.GetValue(StringResolver.DecodeString(-1947991997)) as string;
                if (extensionList != null)
                {
                  // Each semicolon-separated item is trimmed, lowercased and given the decoded
                  // prefix; for example, a list "a; b" yields the prefix plus "a" and the prefix
                  // plus "b".
                  foreach (string item in extensionList.Split(';'))
                  {
                    string ext = StringResolver.DecodeString(-1947990115) + item.Trim().ToLowerInvariant();
                    if (item != StringResolver.DecodeString(-1947991901) && !languages.ContainsKey(ext))
                      languages[ext] = xmlLangGuid;
                  }
                }
              }
            }
          }
        }
      }

      // Guarantees this extension has a language entry, mapped to the text service when the
      // registry gave none.
      if (!languages.ContainsKey(StringResolver.DecodeString(-1947986505)))
        languages[StringResolver.DecodeString(-1947986505)] = TextLanguageServiceGuid;
    }

    /// <summary>
    /// Order matters. Languages come first because RegisterExtension filters on them, then flags
    /// because RegisterEditors calls IsDefaultEditorSupported, then editors. The derived sets and
    /// name lists come last, built from the completed extension and language maps.
    /// </summary>
    private static void Initialize()
    {
      if (!initialized)
      {
        initialized = true;

        // language registration
        RegisterLanguages();

        RegisterPreInstalledLanguages();

        // editors registration
        RegisterEditors();

        // Only extensions with a registered language contribute their GUID; an unregistered one
        // would otherwise add TextLanguageServiceGuid to the sets.
        foreach (KeyValuePair<string, ExtensionInfo> pair in extensions)
        {
          string ext = pair.Key;
          ExtensionInfo info = pair.Value;
          bool isRegistered;
          Guid langGuid = GetLanguageServiceGuidByExtension(ext, out isRegistered);
          if (isRegistered)
          {
            if ((info & ExtensionInfo.Clonable) != 0)
              cloneableEditors.Add(langGuid);
            if ((info & ExtensionInfo.OpenViaDefaultEditor) != 0)
              supportedDefaultEditors.Add(langGuid);
          }
        }
        // ensure that we have extensions for fake languages
        foreach (string ext in specialXmlExtensions)
          if (!extensions.ContainsKey(ext))
            extensions[ext] = ExtensionInfo.OpenViaXmlEditor;

        // A language name is offered only when its extension is in the extensions map at this
        // point, which includes the specialXmlExtensions just added.
        foreach (KeyValuePair<string, string> pair in supportedTextExtensions)
          if (extensions.ContainsKey(pair.Value))
            supportedLanguageNames.Add(pair.Key, pair.Value);

        // The array has one slot per kept name and is filled in dictionary enumeration order.
        supportedUserLanguageNames = new string[supportedLanguageNames.Count];
        {
          int i = 0;
          foreach (KeyValuePair<string, string> keyValuePair in supportedLanguageNames)
          {
            if (extensions.ContainsKey(keyValuePair.Value))
              supportedUserLanguageNames[i++] = keyValuePair.Key;
          }
        }
      }
    }

    /// <summary>
    /// Returns Guid.Empty for a null frame; when the frame itself reports no editor type, it asks
    /// the document data instead.
    /// </summary>
    private static Guid GetDocumentEditorTypeGuid(IVsWindowFrame frame)
    {
      if (frame == null)
        return Guid.Empty;

      Guid editorGuid = VsDocumentUtils.GetDocumentEditorTypeGuid(frame);

      if (editorGuid == Guid.Empty)
      {
        IVsPersistDocData docData = VsDocumentUtils.GetDocumentData<IVsPersistDocData>(frame);
        if (docData != null)
          docData.GetGuidEditorType(out editorGuid);
      }
      return editorGuid;
    }

    private static bool IsDocumentLanguageClonable(IVsWindowFrame frame)
    {
      return CloneableEditors.Contains(GetDocumentLanguageGuid(frame));
    }

    private static bool IsLanguageSupportedByDefaultEditor(Guid langGuid)
    {
      return SupportedDefaultEditors.Contains(langGuid);
    }

    private static bool IsEditorToBeRestored(IVsWindowFrame frame)
    {
      // A frame counts as restorable when it exposes either a code window or a text view.
      return VsDocumentUtils.GetCodeWindow(frame) != null || VsDocumentUtils.GetTextView(frame) != null;
    }

    /// <summary>
    /// An empty string maps to Guid.Empty; any other non-GUID string throws FormatException, which
    /// the catch in RegisterEditors absorbs.
    /// </summary>
    private static Guid CreateGuidFromString(string guidString)
    {
      Guid result;
      if (!string.IsNullOrEmpty(guidString))
        result = new Guid(guidString);
      else
        result = Guid.Empty;
      return result;
    }

  }
}
