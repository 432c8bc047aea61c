/*
 * Shows message boxes and prompts through the Visual Studio shell using the injected service
 * provider. Every ShowMessage overload ends in the four-argument version, which maps a WinForms
 * MessageBoxIcon to the shell's OLEMSGICON and shows a single OK button. The prompt methods use
 * the query icon and return either a bool or the raw dialog result.
 */
using System.Windows.Forms;
using Devart.Shell.Compare;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Devart.Shell.Utils;
using Microsoft.VisualStudio.OLE.Interop;
using Devart.IoC;

namespace Devart.CodeCompare.Vs
{
  public class VsMessageService : IMessageService
  {

    private readonly IocServiceProvider serviceProvider = null;

    public VsMessageService(IocServiceProvider serviceProvider)
    {      
      this.serviceProvider = serviceProvider;
    }

    public void ShowMessage(string message)
    {
      ShowMessage(message, null, MessageBoxIcon.Information);
    }

    public void ShowMessage(string message, string title)
    {
      ShowMessage(message, title, MessageBoxIcon.Information);
    }

    public void ShowMessage(string message, MessageBoxIcon iconType)
    {
      ShowMessage(message, null, iconType);
    }

    /// <summary>
    /// Icons other than Information, Error, Question and Warning, including None, show no icon; a
    /// null title is passed through as is.
    /// </summary>
    public void ShowMessage(string message, string title, MessageBoxIcon iconType)
    {
      OLEMSGICON icon;
      switch (iconType)
      {
        case MessageBoxIcon.Information:
          icon = OLEMSGICON.OLEMSGICON_INFO;
          break;
        case MessageBoxIcon.Error:
          icon = OLEMSGICON.OLEMSGICON_CRITICAL;
          break;
        case MessageBoxIcon.Question:
          icon = OLEMSGICON.OLEMSGICON_QUERY;
          break;
        case MessageBoxIcon.Warning:
          icon = OLEMSGICON.OLEMSGICON_WARNING;
          break;
        default:
          icon = OLEMSGICON.OLEMSGICON_NOICON;
          break;
      }
      VsShellUtilities.ShowMessageBox(this.serviceProvider, message, title, icon, OLEMSGBUTTON.OLEMSGBUTTON_OK, OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST);
    }

    public bool ShowPromptYesNo(string message)
    {
      return ShowPromptYesNo(message, null);
    }

    public bool ShowPromptYesNo(string message, string title)
    {
      IVsUIShell UIShell = this.serviceProvider.GetService(typeof(IVsUIShell)) as IVsUIShell;
      // Unlike the other methods, this one fetches IVsUIShell from the provider and hands it to
      // PromptYesNo.
      return VsShellUtilities.PromptYesNo(message, title, OLEMSGICON.OLEMSGICON_QUERY, UIShell);
    }

    public int ShowPromptYesNoCancel(string message)
    {
      return ShowPromptYesNoCancel(message, null);
    }

    public int ShowPromptYesNoCancel(string message, string title)
    {
      // Returns the raw Win32 dialog result, such as IDYES (6), IDNO (7) or IDCANCEL (2).
      return VsShellUtilities.ShowMessageBox(this.serviceProvider, message, title, OLEMSGICON.OLEMSGICON_QUERY, OLEMSGBUTTON.OLEMSGBUTTON_YESNOCANCEL, OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST);
    }

    public bool ShowPromptOkCancel(string message, string title)
    {
      int showMessageBoxResult = VsShellUtilities.ShowMessageBox(serviceProvider, message, title, OLEMSGICON.OLEMSGICON_QUERY, OLEMSGBUTTON.OLEMSGBUTTON_OKCANCEL, OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST);
      // 2 is IDCANCEL, so any other result, normally IDOK, counts as accepted.
      return showMessageBoxResult != 2;
    }

  }
}
