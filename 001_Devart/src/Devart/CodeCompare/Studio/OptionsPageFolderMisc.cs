/*
 * Options page hosting a FolderMiscPageControl over the stored FolderCompareOptions. The page does
 * no work of its own: LoadToControls passes the options to SetOptions, ApplyChanges passes them to
 * GetOptions, and child scaling is disabled.
 */
using System.Windows.Forms;
using Devart.FolderCompare;
using Devart.Shell;
using Devart.Shell.Controls;

namespace Devart.CodeCompare.Studio
{
  public class OptionsPageFolderMisc : BaseOptionsControl
  {
    private FolderMiscPageControl pageControl;
    public OptionsPageFolderMisc()
    {
      InitializeComponent();
    }

    protected sealed override bool ScaleChildren
    {
      get { return false; }
    }

    public sealed override void LoadToControls()
    {
      pageControl.SetOptions(GlobalServices.OptionsStorage.GetOptions<FolderCompareOptions>());
    }

    public override void ApplyChanges()
    {
      pageControl.GetOptions(GlobalServices.OptionsStorage.GetOptions<FolderCompareOptions>());
    }

    public override string HelpKeyword => HelpKeywords.SettingsHelpKey;

    private void InitializeComponent()
    {
      this.pageControl = new Devart.FolderCompare.FolderMiscPageControl();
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
      // OptionsPageFolderMisc
      // 
      this.Name = "OptionsPageFolderMisc";
      this.Controls.Add(this.pageControl);
      this.ResumeLayout(false);
    }
  }
}
