/*
 * Options page wrapping a FilePageControl over the stored FileCompareOptions. LoadToControls hands
 * the options to the control and then calls UpdateVisuals, and ApplyChanges gives the control the
 * stored object through GetOptions. Child scaling is turned off for the docked control.
 */
using System.Windows.Forms;
using Devart.FileCompare;
using Devart.Shell;
using Devart.Shell.Controls;

namespace Devart.CodeCompare.Studio
{
  public class OptionsPageFile : BaseOptionsControl
  {
    private FilePageControl pageControl;

    public OptionsPageFile()
    {
      InitializeComponent();
    }

    protected sealed override bool ScaleChildren
    {
      get { return false; }
    }

    public sealed override void LoadToControls()
    {
      pageControl.SetOptions(GlobalServices.OptionsStorage.GetOptions<FileCompareOptions>());
      pageControl.UpdateVisuals();
    }
    
    public override void ApplyChanges()
    {
      pageControl.GetOptions(GlobalServices.OptionsStorage.GetOptions<FileCompareOptions>());
    }

    public override string HelpKeyword => HelpKeywords.TextHelpKey;

    private void InitializeComponent()
    {
      this.pageControl = new Devart.FileCompare.FilePageControl();
      this.SuspendLayout();
      // 
      // pageControl
      // 
      this.pageControl.Dock = System.Windows.Forms.DockStyle.Fill;
      this.pageControl.Font = new System.Drawing.Font("Segoe UI", 8.25F);
      this.pageControl.Location = new System.Drawing.Point(0, 0);
      this.pageControl.Name = "pageControl";
      this.pageControl.Size = new System.Drawing.Size(408, 245);
      this.pageControl.TabIndex = 0;
      // 
      // OptionsPageFile
      // 
      this.Name = "OptionsPageFile";
      this.Controls.Add(this.pageControl);
      this.ResumeLayout(false);
    }
  }
}
