/*
 * Implements IMessageService by forwarding every call to ServiceManager.Messages, with the shell's
 * dialog owner as parent. Plain messages show a single OK button. The prompts pass their own
 * button labels and compare the returned number with 0, the first label in their array, or map it
 * with ConvertResult.
 */
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Compare;
using Devart.Shell.Studio;

internal sealed class StudioMessageService : Devart.Shell.Compare.IMessageService
{
    #region IMessageService Members

    public void ShowMessage(string message)
    {
        // This is the only overload that uses ShowMessage rather than the custom form.
        ServiceManager.Messages.ShowMessage(ServiceManager.Windows.DialogOwner, message);
    }

    public void ShowMessage(string message, string caption)
    {
        // The icon is fixed to Information here; the other overloads take the icon as an argument.
        ServiceManager.Messages.ShowCustomMessage(ServiceManager.Windows.DialogOwner,
            message, caption, new string[] { GlossaryRes.OkButton }, 0, 0, MessageBoxIcon.Information);
    }

    public void ShowMessage(string message, MessageBoxIcon icon)
    {
        ServiceManager.Messages.ShowCustomMessage(ServiceManager.Windows.DialogOwner,
            message, null, new string[] { GlossaryRes.OkButton }, 0, 0, icon);
    }

    public void ShowMessage(string message, string caption, MessageBoxIcon icon)
    {
        ServiceManager.Messages.ShowCustomMessage(ServiceManager.Windows.DialogOwner,
            message, caption, new string[] { GlossaryRes.OkButton }, 0, 0, icon);
    }

    public bool ShowPromptYesNo(string message)
    {
        // Returns true only when the result is 0, the Yes entry. No, or any other result, gives
        // false.
        return ServiceManager.Messages.ShowCustomMessage(ServiceManager.Windows.DialogOwner,
            message, null, new string[] { GlossaryRes.YesButton, GlossaryRes.NoButton }, 1, 1, MessageBoxIcon.Question) == 0;
    }

    public bool ShowPromptYesNo(string message, string caption)
    {
        return ServiceManager.Messages.ShowCustomMessage(ServiceManager.Windows.DialogOwner,
            message, caption, new string[] { GlossaryRes.YesButton, GlossaryRes.NoButton }, 1, 1, MessageBoxIcon.Question) == 0;
    }

    public int ShowPromptYesNoCancel(string message)
    {
        // ConvertResult turns the raw result into DialogResult values rather than button
        // positions.
        return ConvertResult(ServiceManager.Messages.ShowCustomMessage(ServiceManager.Windows.DialogOwner,
            message, null, new string[] { GlossaryRes.YesButton, GlossaryRes.NoButton, GlossaryRes.CancelButton }, 2, 2, MessageBoxIcon.Question));
    }

    public int ShowPromptYesNoCancel(string message, string caption)
    {
        return ConvertResult(ServiceManager.Messages.ShowCustomMessage(ServiceManager.Windows.DialogOwner,
            message, caption, new string[] { GlossaryRes.YesButton, GlossaryRes.NoButton, GlossaryRes.CancelButton }, 2, 2, MessageBoxIcon.Question));
    }

    public bool ShowPromptOkCancel(string message, string caption)
    {
        // Returns true only for 0, the OK entry.
        return ServiceManager.Messages.ShowCustomMessage(ServiceManager.Windows.DialogOwner,
            message, caption, new string[] { GlossaryRes.OkButton, GlossaryRes.CancelButton }, 0, 1, MessageBoxIcon.Question) == 0;
    }

    /// <summary>
    /// Maps 0 to DialogResult.Yes (6) and 1 to DialogResult.No (7). Every other value, including 2
    /// for the Cancel button, becomes DialogResult.Cancel (2).
    /// </summary>
    int ConvertResult(int source)
    {
		switch (source)
		{
            case 0: return (int)DialogResult.Yes;
            case 1: return (int)DialogResult.No;
			default: return (int)DialogResult.Cancel;
		}
    }

    #endregion
}
