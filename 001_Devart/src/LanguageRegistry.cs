/*
 * Maps between language kinds, their display names and their file extensions. The static
 * constructor builds two tables once, and every method reads them: LangExtensions lists the
 * extensions for each kind, and Languages maps each display name to its kind.
 * DetectLanguageFromFile searches the first table by extension and falls back to an XML content
 * check. ParseLanguage and GetLanguageName search the second table in opposite directions, and
 * GetDefaultExtension chains ParseLanguage into the first. The supported-language list and its
 * names are built on first request and then cached in static fields.
 */
using System;
using System.IO;
using System.ComponentModel.Design;
using System.Collections.Generic;

using Devart.FileCompare;
using Devart.Shell;
using Devart.Shell.TextCompare;

internal static class LanguageRegistry
{
  #region Fields

  /// <summary>
  /// Lookups walk the keys and return the first language whose list contains the extension, so an
  /// extension listed under two languages resolves to whichever key the dictionary enumerates
  /// first. A list may repeat an entry, because only membership is tested.
  /// </summary>
  private static readonly Dictionary<LanguageTypes, IList<string>> LangExtensions;

  /// <summary>
  /// Tsql has a display name here but no LangExtensions entry, and None appears in neither table.
  /// </summary>
  private static readonly Dictionary<string, LanguageTypes> Languages;

  /// <summary>
  /// Created on the first GetLanguages call and reused afterwards; callers only ever receive
  /// copies.
  /// </summary>
  private static List<LanguageTypes> supportedLanguages;

  /// <summary>
  /// Filled from GetLanguages on the first GetLanguageNames call and not rebuilt afterwards.
  /// </summary>
  private static List<string> supportedLanguageNames;

  #endregion

  #region Constructors

  /// <summary>
  /// Runs once before the class is first used. Collection initializers call Add, so a repeated key
  /// in either dictionary throws ArgumentException, and any failing LoadString leaves the type
  /// unusable.
  /// </summary>
  static LanguageRegistry()
  {
    // The first entry of each list is what GetDefaultExtension returns for that language.
    LangExtensions = new Dictionary<LanguageTypes, IList<string>>
                     {
                       {
                         LanguageTypes.Text, new List<string> {ResourceStrings.LoadString(1148276330)}
                       },
                       {
                         LanguageTypes.Cpp, new List<string> {ResourceStrings.LoadString(1148278039), ResourceStrings.LoadString(1148278016), ResourceStrings.LoadString(1148278027), ResourceStrings.LoadString(1148278066),
                                                              ResourceStrings.LoadString(1148278079), ResourceStrings.LoadString(1148278056), ResourceStrings.LoadString(1148277973)}
                       },
                       {
                         LanguageTypes.Cs, new List<string> {ResourceStrings.LoadString(1148277982)}
                       },
                       {
                         LanguageTypes.Basic, new List<string> {ResourceStrings.LoadString(1148277960), ResourceStrings.LoadString(1148278002), ResourceStrings.LoadString(1148278015)}
                       },
                       {
                         LanguageTypes.Java, new List<string> {ResourceStrings.LoadString(1148277992)}
                       },
                       {
                         LanguageTypes.Javascript, new List<string> {ResourceStrings.LoadString(1148277908)}
                       },
                       {
                         LanguageTypes.Xml, new List<string> {ResourceStrings.LoadString(1148277918), ResourceStrings.LoadString(1148277899), ResourceStrings.LoadString(1148277945), ResourceStrings.LoadString(1148277922),
                                                              ResourceStrings.LoadString(1148277935), ResourceStrings.LoadString(1148277852), ResourceStrings.LoadString(1148277833), ResourceStrings.LoadString(1148277879),
                                                              ResourceStrings.LoadString(1148277856), ResourceStrings.LoadString(1148277945), ResourceStrings.LoadString(1148277870), ResourceStrings.LoadString(1148277787),
                                                              ResourceStrings.LoadString(1148277922), ResourceStrings.LoadString(1148277764), ResourceStrings.LoadString(1148277808), ResourceStrings.LoadString(1148277821),
                                                              ResourceStrings.LoadString(1148277899), ResourceStrings.LoadString(1148277801), ResourceStrings.LoadString(1148278745), ResourceStrings.LoadString(1148278727),
                                                              ResourceStrings.LoadString(1148278772), ResourceStrings.LoadString(1148278757), ResourceStrings.LoadString(1148278675), ResourceStrings.LoadString(1148278657),
                                                              ResourceStrings.LoadString(1148278671), ResourceStrings.LoadString(1148278716), ResourceStrings.LoadString(1148278701), ResourceStrings.LoadString(1148278619),
                                                              ResourceStrings.LoadString(1148278596), ResourceStrings.LoadString(1148278642), ResourceStrings.LoadString(1148278655), ResourceStrings.LoadString(1148278635),
                                                              ResourceStrings.LoadString(1148278548), ResourceStrings.LoadString(1148278528), ResourceStrings.LoadString(1148278541), ResourceStrings.LoadString(1148278586),
                                                              ResourceStrings.LoadString(1148278568), ResourceStrings.LoadString(1148278485), ResourceStrings.LoadString(1148278494), ResourceStrings.LoadString(1148278475),
                                                              ResourceStrings.LoadString(1148278521), ResourceStrings.LoadString(1148278503), ResourceStrings.LoadString(1148278418), ResourceStrings.LoadString(1148278403),
                                                              ResourceStrings.LoadString(1148278415), ResourceStrings.LoadString(1148278456), ResourceStrings.LoadString(1148278437), ResourceStrings.LoadString(1148278359),
                                                              ResourceStrings.LoadString(1148278345), ResourceStrings.LoadString(1148278389), ResourceStrings.LoadString(1148278369), ResourceStrings.LoadString(1148277918),
                                                              ResourceStrings.LoadString(1148278378), ResourceStrings.LoadString(1148278294), ResourceStrings.LoadString(1148278274), ResourceStrings.LoadString(1148278287),
                                                              ResourceStrings.LoadString(1148278328), ResourceStrings.LoadString(1148278308), ResourceStrings.LoadString(1148277200)}
                       },
                       {
                         LanguageTypes.Html, new List<string> {ResourceStrings.LoadString(1148277212), ResourceStrings.LoadString(1148277193), ResourceStrings.LoadString(1148277237), ResourceStrings.LoadString(1148277217)}
                       },
                       {
                         LanguageTypes.Sql, new List<string> {ResourceStrings.LoadString(1148277228)}
                       },
                       {
                         LanguageTypes.Lua, new List<string> {ResourceStrings.LoadString(1148277145)}
                       },
                       {
                         LanguageTypes.Vbscript, new List<string> {ResourceStrings.LoadString(1148277123)}
                       },
                       {
                         LanguageTypes.Php, new List<string> {ResourceStrings.LoadString(1148277132), ResourceStrings.LoadString(1148277177), ResourceStrings.LoadString(1148277154), ResourceStrings.LoadString(1148277167),
                                                              ResourceStrings.LoadString(1148277080), ResourceStrings.LoadString(1148277061), ResourceStrings.LoadString(1148277070)}
                       },
                       {
                         LanguageTypes.Ruby, new List<string> {ResourceStrings.LoadString(1148277112), ResourceStrings.LoadString(1148277093)}
                       },
                       {
                         LanguageTypes.Python, new List<string> {ResourceStrings.LoadString(1148277102)}
                       },
                       {
                         LanguageTypes.Css, new List<string> {ResourceStrings.LoadString(1148277019)}
                       },
                       {
                         LanguageTypes.Fsharp, new List<string> {ResourceStrings.LoadString(1148276996), ResourceStrings.LoadString(1148277006)}
                       },
                       {
                         LanguageTypes.Xsl, new List<string> {ResourceStrings.LoadString(1148277051), ResourceStrings.LoadString(1148277029), ResourceStrings.LoadString(1148277038)}
                       },
                       {
                         LanguageTypes.Xaml, new List<string> {ResourceStrings.LoadString(1148276952), ResourceStrings.LoadString(1148276930)}
                       },
                       {
                         LanguageTypes.XmlSchema, new List<string> {ResourceStrings.LoadString(1148276982), ResourceStrings.LoadString(1148276963)}
                       }
                     };

    // Keys must be unique display names. Two names mapping to one kind would be allowed, and
    // GetLanguageName would then return whichever is enumerated first.
    Languages = new Dictionary<string, LanguageTypes>
                {
                  {
                    ResourceStrings.LoadString(1148282199), LanguageTypes.Text
                  },
                  {
                    ResourceStrings.LoadString(1148282325), LanguageTypes.Cpp
                  },
                  {
                    ResourceStrings.LoadString(1148282335), LanguageTypes.Cs
                  },
                  {
                    ResourceStrings.LoadString(1148282176), LanguageTypes.Basic
                  },
                  {
                    ResourceStrings.LoadString(1148282365), LanguageTypes.Java
                  },
                  {
                    ResourceStrings.LoadString(1148282342), LanguageTypes.Javascript
                  },
                  {
                    ResourceStrings.LoadString(1148282229), LanguageTypes.Xml
                  },
                  {
                    ResourceStrings.LoadString(1148282352), LanguageTypes.Html
                  },
                  {
                    ResourceStrings.LoadString(1148282285), LanguageTypes.Sql
                  },
                  {
                    ResourceStrings.LoadString(1148276975), LanguageTypes.Lua
                  },
                  {
                    ResourceStrings.LoadString(1148276888), LanguageTypes.Vbscript
                  },
                  {
                    ResourceStrings.LoadString(1148282292), LanguageTypes.Php
                  },
                  {
                    ResourceStrings.LoadString(1148276872), LanguageTypes.Ruby
                  },
                  {
                    ResourceStrings.LoadString(1148282275), LanguageTypes.Python
                  },
                  {
                    ResourceStrings.LoadString(1148282310), LanguageTypes.Css
                  },
                  {
                    ResourceStrings.LoadString(1148276921), LanguageTypes.Fsharp
                  },
                  {
                    ResourceStrings.LoadString(1148276900), LanguageTypes.Xsl
                  },
                  {
                    ResourceStrings.LoadString(1148276817), LanguageTypes.Tsql
                  },
                  {
                    ResourceStrings.LoadString(1148276826), LanguageTypes.Xaml
                  },
                  {
                    ResourceStrings.LoadString(1148276815), LanguageTypes.XmlSchema
                  },
                };

  }

  #endregion

  #region Methods

  /// <summary>
  /// Each call returns a fresh array. Twelve kinds are offered; Lua, Vbscript, Ruby, Fsharp, Xsl,
  /// Xaml, XmlSchema and Tsql appear in the tables but are not in this list.
  /// </summary>
  public static LanguageTypes[] GetLanguages()
  {
    if (supportedLanguages == null)
    {
      supportedLanguages = new List<LanguageTypes>
                           {
                             LanguageTypes.Cs,
                             LanguageTypes.Cpp,
                             LanguageTypes.Css,
                             LanguageTypes.Html,
                             LanguageTypes.Java,
                             LanguageTypes.Javascript,
                             LanguageTypes.Php,
                             LanguageTypes.Python,
                             LanguageTypes.Sql,
                             LanguageTypes.Text,
                             LanguageTypes.Basic,
                             LanguageTypes.Xml
                           };
    }

    return supportedLanguages.ToArray();
  }

  /// <summary>
  /// Names follow GetLanguages order, so index i of both arrays refers to the same kind. All twelve
  /// kinds have an entry in Languages, so none of them yields an empty name.
  /// </summary>
  public static string[] GetLanguageNames()
  {
    if (supportedLanguageNames == null)
    {
      supportedLanguageNames = new List<string>();
      foreach (LanguageTypes lang in GetLanguages())
      {
        supportedLanguageNames.Add(GetLanguageName(lang));
      }
    }
    return supportedLanguageNames.ToArray();
  }

  // Guess language from file
  public static LanguageTypes DetectLanguage(ComparedFile code)
  {
    // The flag is discarded; only the language is needed here.
    bool codeKnown;
    return DetectLanguageFromFile(code, out codeKnown);
  }
  /// <summary>
  /// Check the file extension and return the matching language; otherwise fall back to the file content.
  /// </summary>
  /// <param name="code"> File to determine the language from. </param>
  /// <param name="codeKnown"> Whether the language was found by the file extension. </param>
  /// <returns> Internal code for the language type. </returns>
  public static LanguageTypes DetectLanguageFromFile(ComparedFile code, out bool codeKnown)
  {
    // A non-empty LanguageExt overrides the file's own extension. Path.GetExtension keeps the
    // leading dot, so 'Main.CS' gives '.CS', which is lowered to '.cs'. Table entries are compared
    // in exactly that form, with no trimming.
    string extension = String.IsNullOrEmpty(code.LanguageExt) ? Path.GetExtension(code.File) : code.LanguageExt;
    if (!String.IsNullOrEmpty(extension))
    {
      extension = extension.ToLower();
      // Set as soon as an extension exists, even before a match is found. The reset below makes
      // the flag end true only when a matching language is returned.
      codeKnown = true;
      foreach (var language in LangExtensions.Keys)
      {
        // List Contains compares strings ordinally and case-sensitively, which is why the
        // extension is lowercased first.
        if (LangExtensions[language].Contains(extension))
        {
          return language;
        }
      }
    }
    // Reached when there is no extension or no table match. Content then decides, so a file with
    // an unknown extension that the XML check accepts still gets Xml.
    codeKnown = false;
    if (!XmlChecker.IsContentXmlFile(code.File))
      return LanguageTypes.Text;
    else
      return LanguageTypes.Xml;
  }

  /// <summary>
  /// Exact, case-sensitive match on a display name, giving the same result as an ordinal dictionary
  /// lookup. Any name not found, including null, yields Text instead of an error.
  /// </summary>
  public static LanguageTypes ParseLanguage(string language)
  {
    foreach (var lang in Languages.Keys)
    {
      if (lang == language)
      {
        return Languages[lang];
      }
    }
    return LanguageTypes.Text;
  }

  /// <summary>
  /// Reverse search over values. Returns the first display name enumerated for the kind, or
  /// String.Empty when the kind has none, such as None.
  /// </summary>
  public static string GetLanguageName(LanguageTypes language)
  {
    foreach (var lang in Languages.Keys)
    {
      if (Languages[lang] == language)
      {
        return lang;
      }
    }
    return String.Empty;
  }

  /// <summary>
  /// Example: a name mapped to Tsql parses to Tsql, which has no extension list, so the fallback is
  /// returned. An unknown name parses to Text and yields Text's first entry, which loads the same
  /// resource as the fallback.
  /// </summary>
  public static string GetDefaultExtension(string language)
  {
    LanguageTypes lang = ParseLanguage(language);
    IList<string> extensions;
    // Indexing [0] needs a non-empty list, and every list built in the static constructor has at
    // least one entry.
    if (lang != LanguageTypes.None && LangExtensions.TryGetValue(lang, out extensions))
      return extensions[0];
    else
      return ResourceStrings.LoadString(1148276330);
  }
  #endregion
}
