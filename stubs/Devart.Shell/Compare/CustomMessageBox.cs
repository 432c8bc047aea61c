// Stand-in for the shell framework's message box (Devart.Shell.Compare), written from its
// callers: a modal box with chosen buttons and captions, a default button, an optional
// check box and an optional help topic.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.Shell.Compare
{
  [Flags]
  public enum CustomMessageBoxButtons
  {
    Yes = 1,
    No = 2,
    OK = 4,
    Cancel = 8,
    YesNo = Yes | No,
    YesNoCancel = Yes | No | Cancel,
    YesNoOKCancel = Yes | No | OK | Cancel
  }

  public class CustomMessageBox : Form
  {
    private const int NoHelpTopic = -1;
    private readonly CheckBox checkBox;

    private CustomMessageBox(string text, string caption, CustomMessageBoxButtons buttons, MessageBoxIcon icon,
      string yesText, string noText, string okText, int helpTopic, string checkBoxText, CustomMessageBoxButtons defaultButton)
    {
      Text = caption;
      FormBorderStyle = FormBorderStyle.FixedDialog;
      StartPosition = FormStartPosition.CenterScreen;
      MinimizeBox = MaximizeBox = false;
      ShowInTaskbar = false;
      AutoSize = true;
      AutoSizeMode = AutoSizeMode.GrowAndShrink;
      Padding = new Padding(12);

      TableLayoutPanel layout = new TableLayoutPanel { AutoSize = true, ColumnCount = 2, Dock = DockStyle.Fill };
      Icon systemIcon = GetIcon(icon);
      if (systemIcon != null)
        layout.Controls.Add(new PictureBox { Image = systemIcon.ToBitmap(), Size = new Size(32, 32), Margin = new Padding(0, 0, 12, 0) }, 0, 0);
      layout.Controls.Add(new Label { Text = text, AutoSize = true, MaximumSize = new Size(480, 0) }, 1, 0);
      if (checkBoxText != null)
      {
        checkBox = new CheckBox { Text = checkBoxText, AutoSize = true };
        layout.Controls.Add(checkBox, 1, 1);
      }

      FlowLayoutPanel buttonPanel = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.LeftToRight, Anchor = AnchorStyles.Right };
      AddButton(buttonPanel, buttons, CustomMessageBoxButtons.Yes, yesText ?? "&Yes", DialogResult.Yes, defaultButton);
      AddButton(buttonPanel, buttons, CustomMessageBoxButtons.No, noText ?? "&No", DialogResult.No, defaultButton);
      AddButton(buttonPanel, buttons, CustomMessageBoxButtons.OK, okText ?? "OK", DialogResult.OK, defaultButton);
      AddButton(buttonPanel, buttons, CustomMessageBoxButtons.Cancel, "Cancel", DialogResult.Cancel, defaultButton);
      if (helpTopic != NoHelpTopic)
      {
        Button help = new Button { Text = "Help", AutoSize = true };
        help.Click += delegate { ChmHelpProvider.ShowHelp(this, helpTopic); };
        buttonPanel.Controls.Add(help);
      }
      layout.Controls.Add(buttonPanel, 0, 2);
      layout.SetColumnSpan(buttonPanel, 2);
      Controls.Add(layout);
    }

    private void AddButton(FlowLayoutPanel panel, CustomMessageBoxButtons buttons, CustomMessageBoxButtons button, string text,
      DialogResult result, CustomMessageBoxButtons defaultButton)
    {
      if ((buttons & button) == 0)
        return;
      Button control = new Button { Text = text, DialogResult = result, AutoSize = true };
      panel.Controls.Add(control);
      if (button == defaultButton || AcceptButton == null)
        AcceptButton = control;
      if (result == DialogResult.Cancel || CancelButton == null && result == DialogResult.No)
        CancelButton = control;
    }

    internal static Icon GetIcon(MessageBoxIcon icon)
    {
      switch (icon)
      {
        case MessageBoxIcon.Hand: return SystemIcons.Hand;
        case MessageBoxIcon.Question: return SystemIcons.Question;
        case MessageBoxIcon.Exclamation: return SystemIcons.Exclamation;
        case MessageBoxIcon.Asterisk: return SystemIcons.Asterisk;
        default: return null;
      }
    }

    private DialogResult ShowBox()
    {
      using (this)
        return ShowDialog();
    }

    public static DialogResult Show(string text, string caption, CustomMessageBoxButtons buttons, MessageBoxIcon icon)
    {
      return new CustomMessageBox(text, caption, buttons, icon, null, null, null, NoHelpTopic, null, CustomMessageBoxButtons.OK).ShowBox();
    }

    /// <summary>
    /// With check box; its state comes back in checkBoxValue.
    /// </summary>
    public static DialogResult Show(string text, string caption, CustomMessageBoxButtons buttons, MessageBoxIcon icon,
      string checkBoxText, ref bool checkBoxValue)
    {
      CustomMessageBox box = new CustomMessageBox(text, caption, buttons, icon, null, null, null, NoHelpTopic, checkBoxText, CustomMessageBoxButtons.Yes);
      box.checkBox.Checked = checkBoxValue;
      DialogResult result = box.ShowBox();
      checkBoxValue = box.checkBox.Checked;
      return result;
    }

    /// <summary>
    /// With own captions for the OK, Yes and No buttons (null keeps the plain caption); the callers
    /// name them in that order (OK is the "never" answer, No the "this time" one).
    /// </summary>
    public static DialogResult Show(string text, string caption, CustomMessageBoxButtons buttons, string okText, string yesText, string noText,
      int helpTopic, CustomMessageBoxButtons defaultButton, MessageBoxIcon icon)
    {
      return new CustomMessageBox(text, caption, buttons, icon, yesText, noText, okText, helpTopic, null, defaultButton).ShowBox();
    }

    /// <summary>
    /// With a help topic and a check box. The details text, when given, follows the message, and
    /// the hint is the check box's tool tip; resultKey names the option the caller keeps the answer
    /// under, which the caller stores itself.
    /// </summary>
    public static DialogResult Show(string text, string caption, CustomMessageBoxButtons buttons, MessageBoxIcon icon, string details,
      int helpTopic, string resultKey, string checkBoxText, string checkBoxHint, CustomMessageBoxButtons defaultButton, ref bool checkBoxValue)
    {
      if (!string.IsNullOrEmpty(details))
        text += Environment.NewLine + Environment.NewLine + details;
      CustomMessageBox box = new CustomMessageBox(text, caption, buttons, icon, null, null, null, helpTopic, checkBoxText ?? string.Empty, defaultButton);
      if (checkBoxHint != null)
        new ToolTip().SetToolTip(box.checkBox, checkBoxHint);
      box.checkBox.Checked = checkBoxValue;
      DialogResult result = box.ShowBox();
      checkBoxValue = box.checkBox.Checked;
      return result;
    }
  }
}
