// Stand-in for the shell framework's smaller services (Devart.Shell.Studio), written from their
// callers: message boxes with the caller's buttons, help by keyword from the help file beside the
// program, the image list of the commands, the status bar, and the visual style (kept in the
// general option group).
using System;
using Devart.Shell.Interfaces;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Devart.Shell.CommonRes;
using Devart.Shell.Compare;
using Devart.Shell.Utils;
using Microsoft.Win32;

namespace Devart.Shell.Studio
{
  internal sealed class MessageBoxService : IMessageBoxService
  {
    private readonly StudioShell shell;

    public MessageBoxService(StudioShell shell)
    {
      this.shell = shell;
    }

    public void ShowMessage(IWin32Window owner, string message)
    {
      MessageBox.Show(owner, message, shell.InitParameters.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Information);
    }

    public int ShowCustomMessage(IWin32Window owner, string message, string caption, string[] buttons, int defaultButton,
      int cancelButton, MessageBoxIcon icon)
    {
      using (MessageForm form = new MessageForm(message, caption ?? shell.InitParameters.ApplicationName, buttons, defaultButton, cancelButton, icon))
      {
        form.ShowDialog(owner);
        return form.Choice;
      }
    }

    /// <summary>A message with one button per caption; Choice is the index of the button clicked.</summary>
    private sealed class MessageForm : Form
    {
      public int Choice;

      public MessageForm(string message, string caption, string[] buttons, int defaultButton, int cancelButton, MessageBoxIcon icon)
      {
        const int margin = 12;
        Choice = cancelButton;
        Text = caption;
        FormBorderStyle = FormBorderStyle.FixedDialog;
        StartPosition = FormStartPosition.CenterParent;
        MinimizeBox = MaximizeBox = false;
        ShowInTaskbar = false;

        int left = margin;
        Icon systemIcon = Devart.Shell.Compare.CustomMessageBox.GetIcon(icon);
        if (systemIcon != null)
        {
          Controls.Add(new PictureBox { Image = systemIcon.ToBitmap(), Bounds = new Rectangle(margin, margin, 32, 32) });
          left += 32 + margin;
        }
        Label label = new Label { Text = message, AutoSize = true, MaximumSize = new Size(480, 0), Location = new Point(left, margin) };
        Controls.Add(label);
        Size textSize = label.PreferredSize;

        // The buttons are laid out by hand in one row: an auto-sizing layout clips them under Mono.
        List<Button> row = new List<Button>();
        int rowWidth = 0;
        int buttonHeight = 0;
        for (int i = 0; i < buttons.Length; i++)
        {
          int index = i;
          Button button = new Button { Text = buttons[i], DialogResult = DialogResult.OK };
          button.Size = new Size(Math.Max(75, TextRenderer.MeasureText(buttons[i], button.Font).Width + 20), 25);
          button.Click += delegate { Choice = index; };
          row.Add(button);
          rowWidth += button.Width + (i > 0 ? 6 : 0);
          buttonHeight = button.Height;
          if (i == defaultButton)
            AcceptButton = button;
          if (i == cancelButton)
            CancelButton = button;
        }
        int width = Math.Max(left + textSize.Width, margin + rowWidth) + margin;
        int top = margin + Math.Max(textSize.Height, systemIcon != null ? 32 : 0) + margin;
        int x = width - margin - rowWidth;
        foreach (Button button in row)
        {
          button.Location = new Point(x, top);
          x += button.Width + 6;
          Controls.Add(button);
        }
        ClientSize = new Size(width, top + buttonHeight + margin);
        if (AcceptButton != null)
          ActiveControl = (Control)AcceptButton;
      }
    }
  }

  internal sealed class HelpService : IHelpService
  {
    private readonly StudioShell shell;

    public HelpService(StudioShell shell)
    {
      this.shell = shell;
    }

    public void ShowHelpFromF1Keyword(string keyword)
    {
      string helpFile = ChmHelpProvider.HelpFile;
      if (!File.Exists(helpFile))
      {
        shell.MessageBoxService.ShowMessage(shell.WindowService.DialogOwner, string.Format(ShellRes.HelpFileMissing, helpFile));
        return;
      }
      int topic = CommonHelpKeywords.GetTopic(keyword);
      if (topic >= 0)
        ChmHelpProvider.ShowHelp(shell.MainForm, topic);
      else
        Help.ShowHelp(shell.MainForm, helpFile);
    }
  }

  internal sealed class ImageService : IImageService
  {
    private readonly ImageList imageList = new ImageList { ColorDepth = ColorDepth.Depth32Bit, ImageSize = new Size(16, 16) };
    private readonly Dictionary<int, int> indexes = new Dictionary<int, int>();

    public ImageList ImageList
    {
      get { return imageList; }
    }

    public int GetImageIndex(int imageId)
    {
      int index;
      return indexes.TryGetValue(imageId, out index) ? index : -1;
    }

    public void RegisterImage(int imageId, Image image)
    {
      int index;
      if (indexes.TryGetValue(imageId, out index))
        imageList.Images[index] = image;
      else
      {
        imageList.Images.Add(image);
        indexes[imageId] = imageList.Images.Count - 1;
      }
    }
  }

  internal sealed class StatusBarService : IStatusBarService
  {
    private readonly StudioMainForm form;

    public StatusBarService(StudioMainForm form)
    {
      this.form = form;
    }

    public void SetText(string text)
    {
      if (form.InvokeRequired)
        form.BeginInvoke(new MethodInvoker(delegate { SetText(text); }));
      else
        form.StatusText.Text = text ?? string.Empty;
    }

    public Image Animation
    {
      get { return form.StatusAnimation.Image; }
      set
      {
        form.StatusAnimation.Image = value;
        form.StatusAnimation.Visible = value != null;
      }
    }

    public bool Visible
    {
      get { return form.StatusStrip.Visible; }
      set { form.StatusStrip.Visible = value; }
    }
  }

  /// <summary>
  /// The style is the general group's VisualStyle option; it colours the menus and toolbars.
  /// </summary>
  internal sealed class VisualStyleService : IVisualStyleService
  {
    private readonly StudioShell shell;
    private VisualStyle style;

    public event EventHandler StyleChanged;
    public event EventHandler SystemThemeChanged;

    public VisualStyleService(StudioShell shell)
    {
      this.shell = shell;
      SystemEvents.UserPreferenceChanged += SystemEvents_UserPreferenceChanged;
    }

    public VisualStyle Style
    {
      get { return style; }
      set
      {
        IOptionGroup group = shell.OptionService.StartEditGroup(StudioShellOptionGroup.GroupID);
        if (group != null)
        {
          group.SetValue(StudioConsts.OptionsVisualStyleId, value);
          shell.OptionService.FinishEditGroup(StudioShellOptionGroup.GroupID, true);
        }
        Apply(value);
      }
    }

    /// <summary>Takes the style from the general group; raises StyleChanged when it changed.</summary>
    public void Load()
    {
      IOptionGroup group = shell.OptionService.GetOptionGroup(StudioShellOptionGroup.GroupID);
      object value = group != null ? group.GetValue(StudioConsts.OptionsVisualStyleId) : null;
      Apply(value is VisualStyle ? (VisualStyle)value : VisualStyle.Office2010Blue, true);
    }

    private void Apply(VisualStyle value, bool force = false)
    {
      if (style == value && !force)
        return;
      bool changed = style != value;
      style = value;
      ToolStripManager.Renderer = new ToolStripProfessionalRenderer(new StyleColorTable(value));
      if (changed && StyleChanged != null)
        StyleChanged(this, EventArgs.Empty);
    }

    public void Dispose()
    {
      SystemEvents.UserPreferenceChanged -= SystemEvents_UserPreferenceChanged;
    }

    private void SystemEvents_UserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
    {
      if (e.Category != UserPreferenceCategory.Color && e.Category != UserPreferenceCategory.VisualStyle)
        return;
      Form form = shell.MainForm;
      if (form != null && form.InvokeRequired)
        form.BeginInvoke(new MethodInvoker(RaiseSystemThemeChanged));
      else
        RaiseSystemThemeChanged();
    }

    private void RaiseSystemThemeChanged()
    {
      if (SystemThemeChanged != null)
        SystemThemeChanged(this, EventArgs.Empty);
    }

    private sealed class StyleColorTable : ProfessionalColorTable
    {
      private readonly Color light;
      private readonly Color dark;

      public StyleColorTable(VisualStyle style)
      {
        switch (style)
        {
          case VisualStyle.Office2007Silver:
            light = Color.FromArgb(240, 241, 242); dark = Color.FromArgb(200, 204, 209); break;
          case VisualStyle.Office2007Black:
          case VisualStyle.Vs2010_Black:
            light = Color.FromArgb(200, 200, 200); dark = Color.FromArgb(120, 120, 120); break;
          case VisualStyle.Vs2010_Dark:
            light = Color.FromArgb(150, 150, 150); dark = Color.FromArgb(90, 90, 90); break;
          case VisualStyle.Vs2012_Light:
            light = Color.FromArgb(239, 239, 242); dark = Color.FromArgb(204, 206, 219); break;
          default:
            light = Color.FromArgb(233, 238, 246); dark = Color.FromArgb(191, 205, 228); break;
        }
      }

      public override Color ToolStripGradientBegin { get { return light; } }
      public override Color ToolStripGradientMiddle { get { return light; } }
      public override Color ToolStripGradientEnd { get { return dark; } }
      public override Color MenuStripGradientBegin { get { return light; } }
      public override Color MenuStripGradientEnd { get { return dark; } }
      public override Color StatusStripGradientBegin { get { return light; } }
      public override Color StatusStripGradientEnd { get { return dark; } }
      public override Color ToolStripPanelGradientBegin { get { return light; } }
      public override Color ToolStripPanelGradientEnd { get { return dark; } }
    }
  }
}
