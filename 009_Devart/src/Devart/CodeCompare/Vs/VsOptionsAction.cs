/*
 * Exposes an always-enabled "Options..." action that opens the package's general options page.
 */
using Devart.Shell.Compare;
using Microsoft.VisualStudio.Shell;
using Devart.Shell.Utils;

namespace Devart.CodeCompare.Vs
{
  public class VsOptionsAction : Devart.IoC.IAction
	{
    private readonly Package package;

    public VsOptionsAction(Package package)
    {
      this.package = package;
    }

    #region IAction Members

    public bool Enabled
    {
      get {return true;}
    }

    public string Description
    {
      get {return "Options...";}
    }

    /// <summary>
    /// Arguments are ignored; the page is opened and true is always returned.
    /// </summary>
    public bool Execute(params object[] args)
    {
      package.ShowOptionPage(typeof(OptionsPageGeneral));
      return true;
    }

    #endregion
  }
}
