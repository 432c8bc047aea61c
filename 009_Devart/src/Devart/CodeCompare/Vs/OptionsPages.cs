using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Devart.Shell.Controls;
using Microsoft.VisualStudio.Shell;

namespace Devart.CodeCompare.Vs
{
  /// <summary>
  /// A page of Tools > Options in Visual Studio showing one of the standalone program's option
  /// pages: it fills the page from the options when the page is shown, and writes them back on OK.
  /// </summary>
  [ComVisible(true)]
  public abstract class OptionsPageBase<TControl> : DialogPage where TControl : BaseOptionsControl, new()
  {
    private TControl control;

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    protected override IWin32Window Window
    {
      get { return control ?? (control = new TControl()); }
    }

    protected override void OnActivate(CancelEventArgs e)
    {
      base.OnActivate(e);
      ((TControl)Window).LoadToControls();
    }

    protected override void OnApply(PageApplyEventArgs e)
    {
      if (e.ApplyBehavior == ApplyKind.Apply && control != null)
        control.ApplyChanges();
      base.OnApply(e);
    }
  }

  public class OptionsPageGeneral : OptionsPageBase<Devart.CodeCompare.Studio.OptionsPageGeneral> { }

  public class OptionsPageFile : OptionsPageBase<Devart.CodeCompare.Studio.OptionsPageFile> { }

  public class OptionsPageColors : OptionsPageBase<Devart.CodeCompare.Studio.OptionsPageColors> { }

  public class OptionsPageFolderComparison : OptionsPageBase<Devart.CodeCompare.Studio.OptionsPageFolderComparison> { }

  public class OptionsPageFolderFilter : OptionsPageBase<Devart.CodeCompare.Studio.OptionsPageFolderFilter> { }

  public class OptionsPageFolderMisc : OptionsPageBase<Devart.CodeCompare.Studio.OptionsPageFolderMisc> { }
}
