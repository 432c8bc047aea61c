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
    /// <param name="files">Files.</param>
    /// <param name="blocks">Blocks.</param>
    /// <param name="lineRefactorOperations">Line refactor operations.</param>
    /// <param name="caption">Path of the temporary output file.</param>
    public void RunExternalCompare(
        string[] files,
        List<BlockScope> blocks,
        List<int> lineRefactorOperations,
        out string caption)
    {
        if (files == null)
            throw new ArgumentNullException("files");

        if (blocks == null)
            throw new ArgumentNullException("blocks");

        if (lineRefactorOperations == null)
            throw new ArgumentNullException("lineRefactorOperations");

        //create diff result
        string resFile = Path.GetTempFileName();
        // This second temp file is only passed to the tool with -f and returned to the caller; it
        // is never deleted here.
        caption = Path.GetTempFileName();
        // Writer and stream are closed before the tool starts, so the tool reads the complete
        // file.
        using (FileStream fsRes = new FileStream(resFile, FileMode.Create, FileAccess.Write))
        {
            using (StreamWriter writeRes = new StreamWriter(fsRes))
                Beautify(writeRes, files, blocks, lineRefactorOperations);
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

        string classMergeDiff = RegistryHelper.GetHKLM64StringValue(
            @"Software\VisualSvn\VisualSVN Server", @"InstallDir");
        
        // If the registry value is absent, the path depends on what GetHKLM64StringValue returns.
        classMergeDiff = Path.Combine(classMergeDiff, @"bin\svndiff.exe");

        //show diff result
        string result;
        ProcessExecutor.Execute(classMergeDiff,
            String.Format("-f \"{0}\" -r -mb1 -mb2 \"{1}\" \"{2}\"", caption, BeautifierName, resFile), out result);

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
    /// <param name="files">Files.</param>
    /// <param name="blocks">Blocks.</param>
    /// <param name="lineRefactorOperations">Line refactor operations.</param>
    protected abstract void Beautify(
        TextWriter writer,
        string[] files,
        List<BlockScope> blocks,
        List<int> lineRefactorOperations);
}
