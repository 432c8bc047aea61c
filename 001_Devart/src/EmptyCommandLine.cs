/*
 * A command line with no content: its string members and GetOption return null, HasOption is
 * false, GetOptionAttributes returns null, and Arguments and Options give empty lists. Callers can
 * loop over the lists without checks but must handle the nulls.
 */
using System.Collections.Generic;
using Devart.Shell;


internal sealed class EmptyCommandLine : CommandLine
{
    public EmptyCommandLine()
    {
    }

    public override string Argument
    {
        get { return null; }
    }

    public override string ArgumentLine
    {
        get { return null; }
    }

    public override IList<string> Arguments
    {
        // A new list is built on each read, so items a caller adds are gone on the next read.
        get { return new List<string>(0); }
    }

    public override IList<CommandLineOption> Options
    {
        get { return new List<CommandLineOption>(0); }
    }

    public override string ExecutablePath
    {
        get { return null; }
    }

    public override string OutputRedirect
    {
        get { return null; }
    }

    public override string Text
    {
        get { return null; }
    }
	
    public override ICommandLineOption GetOption(string optionName)
    {
        return null;
    }

    public override bool HasOption(string optionName)
    {
        return false;
    }

    public override IList<ICommandLineOption> GetOptionAttributes(string optionName)
    {
        return null;
    }
}
