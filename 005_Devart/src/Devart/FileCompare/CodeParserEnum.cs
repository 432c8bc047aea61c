namespace Devart.FileCompare
{
    /// <summary>
    /// Language a structure parser is picked for; None selects the plain code parser.
    /// </summary>
    public enum CodeParserEnum
    {
        None,
        CSharp,
        VisualBasic,
        Cpp,
        Java,
        JavaScript,
        Xml,
        // Languages and names the standalone GUI's language service uses (001 LanguageObtainService).
        Pascal,
        Python,
        Plain = None,
        CPlusPlus = Cpp
    }
}
