/*
 * Critical warning with fixed resource text, added by EditorWatcher when a compared file is
 * missing.
 */
namespace Devart.FileCompare
{
  using Devart.Shell.Compare;
  using global::Resources;

  public class FileNotFoundWarning : Warning
  {
    public FileNotFoundWarning()
      : base(Strings.FileNotFoundWarningText)
    {
    }

    public override bool IsCritical { get { return true; } }
  }
}
