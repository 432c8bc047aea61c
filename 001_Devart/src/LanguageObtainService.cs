/*
 * Maps the language of a unit's syntax editor to a parser kind and falls back to plain text.
 */
using Devart.FileCompare;
using Devart.Shell;
using Devart.Shell.TextCompare;

/// <summary>
/// Chooses a code parser from the language of the unit's editor.
/// </summary>
internal sealed class LanguageObtainService : ILanguageObtainService
{
    public CodeParserEnum GetLanguageParserType(FileCompareUnit unit)
    {
        // Editors that are not ISyntaxEditor skip the switch and get Plain.
        if (unit.Editor is ISyntaxEditor)
        {
            switch (((ISyntaxEditor)unit.Editor).LanguageType)
            {
                case Devart.Shell.LanguageTypes.Pascal:
                    return CodeParserEnum.Pascal;                        
                case Devart.Shell.LanguageTypes.CPlusPlus:
                    return CodeParserEnum.CPlusPlus;                                                
                case Devart.Shell.LanguageTypes.CSharp:
                    return CodeParserEnum.CSharp;                                            
                case Devart.Shell.LanguageTypes.Python:
                    return CodeParserEnum.Python;                                                
                case Devart.Shell.LanguageTypes.Java:
                    return CodeParserEnum.Java;                                                                       
                case Devart.Shell.LanguageTypes.JavaScript:
                    return CodeParserEnum.JavaScript;
                // Languages outside the six listed fall through to Plain as well.
                default:
                    break;
            }
        }
        return CodeParserEnum.Plain;
    }
}
