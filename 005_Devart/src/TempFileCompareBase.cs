using System;
using System.Collections.Generic;
using System.IO;
using Devart.Common;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;
using Devart.Shell.TextEditor.Interfaces;

internal abstract class TempFileCompareBase
{
    /// <summary>
    /// Launches the external compare tool with specified arguments.
    /// </summary>
    /// <param name="sourceLines">Source lines.</param>
    /// <param name="blocks">Blocks.</param>
    /// <param name="lineRefactorOperations">Line refactor operations.</param>
    /// <param name="outputPath">Path of the temporary output file.</param>
    public void RunExternalCompare(
        string[] sourceLines,
        List<BlockScope> blocks,
        List<int> lineRefactorOperations,
        out string outputPath)
    {
        if (sourceLines == null)
            throw new ArgumentNullException("sourceLines");

        if (blocks == null)
            throw new ArgumentNullException("blocks");

        if (lineRefactorOperations == null)
            throw new ArgumentNullException("lineRefactorOperations");

        //create diff result
        string resFile = Path.GetTempFileName();
        // This second temp file is only passed to the tool with -f and returned to the caller; it
        // is never deleted here.
        outputPath = Path.GetTempFileName();
        // Writer and stream are closed before the tool starts, so the tool reads the complete
        // file.
        using (FileStream fsRes = new FileStream(resFile, FileMode.Create, FileAccess.Write))
        {
            using (StreamWriter writeRes = new StreamWriter(fsRes))
                Beautify(writeRes, sourceLines, blocks, lineRefactorOperations);
        }

        // The tie branch compares the same keys reversed, so it yields zero again; blocks with
        // equal start lines keep no defined order because List.Sort is unstable.
        blocks.Sort((e, x) =>
        {
            int res = e.StartLine.CompareTo(x.StartLine);
            if (res == 0)
                res = x.StartLine.CompareTo(e.StartLine);
            return res;
        });

        string toolPath = RegistryHelper.GetHKLM64StringValue(
            @"Software\VisualSvn\VisualSVN Server", @"InstallDir");
        
        // If the registry value is absent, the path depends on what GetHKLM64StringValue returns.
        toolPath = Path.Combine(toolPath, @"bin\svndiff.exe");

        //show diff result
        string result;
        ProcessExecutor.Execute(toolPath,
            String.Format("-f \"{0}\" -r -mb1 -mb2 \"{1}\" \"{2}\"", outputPath, BeautifierName, resFile), out result);

        // Deletion failures are swallowed so a locked or vanished result file never fails the
        // compare.
        try
        {
            File.Delete(resFile);
        }
        catch
        { }
    }

    protected abstract string BeautifierName { get; }

    /// <summary>
    /// Writes the specified writer.
    /// </summary>
    /// <param name="writer">The writer.</param>
    /// <param name="sourceLines">Source lines.</param>
    /// <param name="blocks">Blocks.</param>
    /// <param name="lineRefactorOperations">Line refactor operations.</param>
    protected abstract void Beautify(
        TextWriter writer,
        string[] sourceLines,
        List<BlockScope> blocks,
        List<int> lineRefactorOperations);
}
