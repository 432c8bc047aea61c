// Stand-in for the shell framework's options page base (Devart.Shell.Controls), written from its
// callers: a page of the options dialog that fills its controls from the options when shown,
// writes them back on OK and drops its changes on Cancel.
using System.Windows.Forms;

namespace Devart.Shell.Controls
{
  public abstract class BaseOptionsControl : UserControl, IOptionPage
  {
    /// <summary>True while the dialog has the page fill its controls, so change handlers can tell loading from editing.</summary>
    protected bool loading;

    protected BaseOptionsControl()
    {
      AutoScaleMode = ScaleChildren ? AutoScaleMode.Font : AutoScaleMode.None;
    }

    /// <summary>Whether the page's controls scale with the dialog's font.</summary>
    protected virtual bool ScaleChildren
    {
      get { return true; }
    }

    public virtual string HelpKeyword
    {
      get { return null; }
    }

    /// <summary>Fills the controls from the options.</summary>
    public abstract void LoadToControls();

    /// <summary>Writes the controls back to the options.</summary>
    public abstract void ApplyChanges();

    /// <summary>
    /// Drops the page's changes: a page that writes the options only in ApplyChanges just shows
    /// the stored values again.
    /// </summary>
    public virtual void DiscardChanges()
    {
      LoadPage();
    }

    /// <summary>Called by the options dialog: LoadToControls with loading set.</summary>
    public void LoadPage()
    {
      loading = true;
      try
      {
        LoadToControls();
      }
      finally
      {
        loading = false;
      }
    }
  }
}
