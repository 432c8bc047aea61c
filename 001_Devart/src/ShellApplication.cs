/*
 * Studio shell host that, once idle, passes the command-line arguments after the executable path
 * to a CompareCommand. It also decides which command-line parser the base shell uses, enables the
 * update-check command, and supplies a file-compare option group.
 */
using System;
using System.ComponentModel.Design;

using Devart.Shell;
using Devart.Shell.Compare;
using Devart.Shell.CommonRes;
using Devart.Shell.Studio;
using CodeCompareCmd;

internal sealed class ShellApplication : StudioShell 
{
  #region Constructors

  public ShellApplication(StudioInitParameters studioInitParameters) : base(studioInitParameters)
  {
  }
  
  #endregion

  #region Overrides

  protected override string DefaultHelpKeyword
  {
    get { return HelpKeywords.ContextHelpKey; }
  }

  protected override void OnFirstIdle() 
  {
    string[] args = Environment.GetCommandLineArgs();
    if (args.Length > 1) 
    {
      // GetCommandLineArgs puts the executable path at index 0, so only the later arguments are
      // copied; when the path is the only argument, nothing runs.
      string[] args2 = new string[args.Length - 1];
      Array.Copy(args, 1, args2, 0, args2.Length);
      RunCommandFromArgs(args2);
    }
  }

  [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  private void RunCommandFromArgs(string[] args)
  {
    Executor executor = new CompareCommand();
    executor.Execute(args);
  }

  protected override CommandLine CreateCommandLine() 
  {
    string[] args = Environment.GetCommandLineArgs();
    // Only one argument equal to a specific resource string selects a parser with '/' prefixes and
    // ':' separators; any other command line gets EmptyCommandLine.
    if (args.Length == 2 && args[1] == ResourceStrings.LoadString(1148273811)) {
      return new CommandLine('/', ':');
    }
    return new EmptyCommandLine();
  }

  protected override void CheckUpdates_Update(ICommand command, ref CommandStatus status, object sender) 
  {
    command.Visible = true;
    // Enabled only while UpdateHelper reports that no check has started yet.
    command.Enabled = !UpdateHelper.CheckUpdatesStarted;
  }

  public override IOptionGroup CreateOptionGroup(string name) 
  {
    // The name comparison ignores case under the invariant culture; other names fall through to
    // the base shell.
    if (String.Compare(name, ResourceStrings.LoadString(1148282135), StringComparison.InvariantCultureIgnoreCase) == 0) 
    {
      return new FileCompareOptionGroup();
    }
    return base.CreateOptionGroup(name);
  }

  #endregion
}
