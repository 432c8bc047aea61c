/*
 * Builds the root of a code structure tree for one compared file's text, lets subclasses fill it,
 * and posts structure warnings to the editor. The constructor stores the text, the file, an
 * optional warning provider and the parser type chosen by the language service. GetCodeTree splits
 * the text into lines on its first call, creates a root element spanning every line and calls
 * OnCodeTreeCreated; later calls return the cached root. GetLines returns null until GetCodeTree
 * has run.
 */
using System;
using System.IO;
using System.Windows.Forms;

using QWhale.Syntax.Lexer;

using Devart.FileCompare;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;

class CodeStructureParser : IStructureParser
{
    private readonly IWarningProvider _warningProvider;

    readonly ComparedFile _comparedFile;
    readonly CodeParserEnum _codeParserEnum;
    readonly string _code;
    string[] _lines;

    CodeElement _codeElement;

    public CodeStructureParser(string actualCode, FileCompareControl fileCompareControl,
        FileCompareUnit fileCompareUnit)
    {
        _code = actualCode;
        _comparedFile = fileCompareUnit.ComparedFile;
        // This is null when the editor does not implement IWarningProvider, and the warning
        // methods then do nothing.
        _warningProvider = fileCompareUnit.Editor as IWarningProvider;
        _codeParserEnum = fileCompareControl.LanguageObtainService.GetLanguageParserType(fileCompareUnit);
    }

    protected CodeParserEnum GetParserType() {
        return _codeParserEnum;
    }

    protected string GetSourceText() {
        return _code;
    }

    protected string[] GetLines() {
        return _lines;
    }

    protected virtual void OnCodeTreeCreated(CodeElement ce)
    {   
    }

    protected void AddWarning(string parserResultCaption) {
        string s = parserResultCaption;
        if (_warningProvider != null) {
            // The warning list is changed inside SafeInvoker.Invoke, and a warning equal to one
            // already in the list is not added again.
            SafeInvoker.Invoke(new MethodInvoker(delegate {
                StructureWarning w = new StructureWarning(s);
                if (!_warningProvider.GetWarnings().Contains(w)) {
                    _warningProvider.GetWarnings().Add(w);
                }
            }));
        }
    }

    protected void ClearWarnings() {
        if (_warningProvider != null) {
            SafeInvoker.Invoke(new MethodInvoker(delegate {
                // Only the structure warnings that AddWarning adds are removed.
                _warningProvider.GetWarnings().RemoveAll<StructureWarning>();
            }));
        }
    }

    // Returns the root code element.
    public CodeElement GetCodeTree()
    {
        if (_codeElement == null)
        {
            _lines = StringSplitHelper.GetLines(_code);
            _codeElement = new CodeElement(null, 
                new RootDescription(_comparedFile.File), new BlockScope(0, _lines.Length));
            OnCodeTreeCreated(_codeElement);
        }
        return _codeElement;
    }
}
