using System;
using Devart.FileCompare;
using Devart.Shell.TextCompare;

namespace Devart.CodeCompare.Vs
{
  /// <summary>
  /// Chooses a code parser from the language service of the unit's Visual Studio editor, matched
  /// against the services Visual Studio registers for the languages' extensions.
  /// </summary>
  public sealed class VsLanguageObtainService : ILanguageObtainService
  {
    private static readonly string[] extensions = { ".cs", ".vb", ".cpp", ".java", ".js", ".xml", ".pas", ".sql", ".py" };
    private static readonly CodeParserEnum[] parsers = { CodeParserEnum.CSharp, CodeParserEnum.VisualBasic, CodeParserEnum.CPlusPlus,
      CodeParserEnum.Java, CodeParserEnum.JavaScript, CodeParserEnum.Xml, CodeParserEnum.Pascal, CodeParserEnum.Plain, CodeParserEnum.Python };

    public CodeParserEnum GetLanguageParserType(FileCompareUnit unit)
    {
      VsEditorAdapter editor = ((CompareUnit)unit).Editor as VsEditorAdapter;
      if (editor != null)
      {
        Guid language = VsLanguageServiceUtils.GetLanguageServiceGuidByEditor(editor);
        for (int i = 0; i < extensions.Length; i++)
          if (language == VsLanguageServiceUtils.GetLanguageServiceGuidByExtension(extensions[i]))
            return parsers[i];
      }
      return CodeParserEnum.Plain;
    }
  }
}
