/*
 * Shows a 16x16 warning or error icon for a warning collection, with the warning texts as its
 * hint. It follows the collection's Changed event and rebuilds the icon, title, hint and
 * visibility on every change. Assigning null hides it. Both images load once from embedded
 * resources.
 */
#region using

using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Devart.FileCompare;

#endregion

sealed class WarningIndicator: Devart.Shell.Compare.HintablePictureBox
{
  public WarningIndicator(): this(string.Empty)
  {
  }

  public WarningIndicator(string hint)
  {
    Size=new Size(16, 16);
  }

  static readonly Image warningImage=Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.FileCompare.Warning.gif"));
  static readonly Image errorImage=Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.FileCompare.Error.gif"));

  WarningCollection warnings;

  public WarningCollection GetWarnings()
  {
    return warnings;
  }

  /// <summary>
  /// The handler is detached from the previous collection first, so changes to the old collection
  /// no longer update this indicator.
  /// </summary>
  public void SetWarnings(WarningCollection value)
  {
    if (warnings!=null)
      warnings.Changed-=OnWarningsChanged;
    warnings=value;
    if (warnings!=null)
    {
      warnings.Changed+=OnWarningsChanged;
      UpdateState();
    }
    else
    {
      Devart.Shell.Compare.SafeInvoker.Invoke(Parent, new MethodInvoker(HideIndicator));
    }
  }

  bool disposed;
  /// <summary>
  /// The flag lets repeated Dispose calls reach the base only once. Image is cleared rather than
  /// disposed, because both images are static fields shared by all instances.
  /// </summary>
  protected override void Dispose(bool disposing)
  {
    if (disposed) return;
    disposed=true;
    base.Dispose(disposing);
    Image=null;
  }

  void UpdateState()
  {
    string hint=string.Empty;
    bool critical=false;
    foreach (Warning w in warnings)
    {
      // A single critical warning is enough to switch to the error icon and title.
      critical |= w.IsCritical;
      hint+=w.Text+ Environment.NewLine;
    }
    // The icon, title, hint text and visibility change through the parent's invoker.
    Devart.Shell.Compare.SafeInvoker.Invoke(Parent, new MethodInvoker(delegate
    {
      if (critical)
      {
        Image=errorImage;
        HintIcon=ToolTipIcon.Error;
        HintTitle="This file cannot be modified until the issue is resolved";
      }
      else
      {
        Image=warningImage;
        HintIcon=ToolTipIcon.Warning;
        HintTitle="The contents of this file cannot be modified";
      }
      // TrimEnd removes every trailing CR and LF character, not just the last separator.
      Hint=hint.TrimEnd(Environment.NewLine.ToCharArray());
      // An empty collection hides the indicator, although the icon and title are still set.
      Visible=warnings.Count>0;
    }));
  }

  void OnWarningsChanged(object sender, EventArgs e)
  {
    UpdateState();
  }

  void HideIndicator()
  {
    Visible=false;
  }
}
