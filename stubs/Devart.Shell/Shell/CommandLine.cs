// Stand-in for the shell framework's command-line parser (Devart.Shell), written from its callers:
// a parser made with its switch and value characters ("/name:value"), whose members a program may
// override (as the GUI's EmptyCommandLine does, to keep the shell off its arguments).
using System;
using System.Collections.Generic;
using System.Text;

namespace Devart.Shell
{
  public interface ICommandLineOption
  {
    string Name { get; }
    /// <summary>The text after the value separator; null for a switch without one.</summary>
    string Value { get; }
  }

  public class CommandLineOption : ICommandLineOption
  {
    public CommandLineOption(string name, string value)
    {
      Name = name;
      Value = value;
    }

    public string Name { get; private set; }

    public string Value { get; private set; }

    public override string ToString()
    {
      return Value == null ? Name : Name + ":" + Value;
    }
  }

  /// <summary>
  /// The process's command line: arguments, switches ("/name" or "/name:value"; names compared
  /// without case) and an output redirection (">file").
  /// </summary>
  public class CommandLine
  {
    private readonly string[] args;
    private readonly char optionPrefix;
    private readonly char valueSeparator;
    private readonly List<string> arguments = new List<string>();
    private readonly List<CommandLineOption> options = new List<CommandLineOption>();
    private string outputRedirect;

    /// <summary>For a subclass that answers every member itself.</summary>
    protected CommandLine()
    {
      args = new string[0];
    }

    public CommandLine(char optionPrefix, char valueSeparator)
      : this(optionPrefix, valueSeparator, Environment.GetCommandLineArgs())
    {
    }

    /// <summary>Parses the given arguments; the first is the executable.</summary>
    public CommandLine(char optionPrefix, char valueSeparator, string[] commandLineArgs)
    {
      this.optionPrefix = optionPrefix;
      this.valueSeparator = valueSeparator;
      args = commandLineArgs ?? new string[0];
      for (int i = 1; i < args.Length; i++)
      {
        string arg = args[i];
        if (arg.Length > 1 && arg[0] == optionPrefix)
        {
          int separator = arg.IndexOf(valueSeparator, 1);
          if (separator < 0)
            options.Add(new CommandLineOption(arg.Substring(1), null));
          else
            options.Add(new CommandLineOption(arg.Substring(1, separator - 1), arg.Substring(separator + 1)));
        }
        else if (arg.Length > 1 && arg[0] == '>')
          outputRedirect = arg.Substring(1);
        else if (arg == ">" && i + 1 < args.Length)
          outputRedirect = args[++i];
        else
          arguments.Add(arg);
      }
    }

    /// <summary>The first argument that is not a switch, or null.</summary>
    public virtual string Argument
    {
      get { return arguments.Count > 0 ? arguments[0] : null; }
    }

    /// <summary>The arguments after the executable, joined as typed (quoted when they hold spaces).</summary>
    public virtual string ArgumentLine
    {
      get
      {
        StringBuilder line = new StringBuilder();
        for (int i = 1; i < args.Length; i++)
        {
          if (line.Length > 0)
            line.Append(' ');
          line.Append(args[i].IndexOf(' ') >= 0 ? "\"" + args[i] + "\"" : args[i]);
        }
        return line.ToString();
      }
    }

    public virtual IList<string> Arguments
    {
      get { return arguments.AsReadOnly(); }
    }

    public virtual IList<CommandLineOption> Options
    {
      get { return options.AsReadOnly(); }
    }

    public virtual string ExecutablePath
    {
      get { return args.Length > 0 ? args[0] : null; }
    }

    public virtual string OutputRedirect
    {
      get { return outputRedirect; }
    }

    public virtual string Text
    {
      get
      {
        string executable = ExecutablePath;
        string line = ArgumentLine;
        return string.IsNullOrEmpty(line) ? executable : executable + " " + line;
      }
    }

    public char OptionPrefix
    {
      get { return optionPrefix; }
    }

    public char ValueSeparator
    {
      get { return valueSeparator; }
    }

    /// <summary>The first switch of that name, or null.</summary>
    public virtual ICommandLineOption GetOption(string optionName)
    {
      foreach (CommandLineOption option in Options)
        if (string.Equals(option.Name, optionName, StringComparison.OrdinalIgnoreCase))
          return option;
      return null;
    }

    public virtual bool HasOption(string optionName)
    {
      return GetOption(optionName) != null;
    }

    /// <summary>Every occurrence of the switch, in order (a switch may be given more than once).</summary>
    public virtual IList<ICommandLineOption> GetOptionAttributes(string optionName)
    {
      List<ICommandLineOption> result = new List<ICommandLineOption>();
      foreach (CommandLineOption option in Options)
        if (string.Equals(option.Name, optionName, StringComparison.OrdinalIgnoreCase))
          result.Add(option);
      return result;
    }
  }
}
