/*
 * Options page whose GeneralPageControl edits two option sets at once, FileCompareOptions and
 * CodeCompareOptions, passed in that order to both SetOptions and GetOptions. The control is built
 * with a resource string and hides its VS-specific options, and UpdateVisuals runs after loading.
 */
using System.Windows.Forms;
using Devart.FileCompare;
using Devart.Shell;
using Devart.Shell.Controls;

namespace Devart.CodeCompare.Studio
{
  public class OptionsPageGeneral : BaseOptionsControl
  {
    private GeneralPageControl pageControl;

    public OptionsPageGeneral()
    {
      InitializeComponent();
    }

    protected sealed override bool ScaleChildren
    {
      get { return false; }
    }

    public sealed override void LoadToControls()
    {
        pageControl.SetOptions(GlobalServices.OptionsStorage.GetOptions<FileCompareOptions>(),
                GlobalServices.OptionsStorage.GetOptions<CodeCompareOptions>());
        pageControl.UpdateVisuals();
    }

    public override void ApplyChanges()
    {
      pageControl.GetOptions(GlobalServices.OptionsStorage.GetOptions<FileCompareOptions>(), 
        GlobalServices.OptionsStorage.GetOptions<CodeCompareOptions>());
    }

    public override string HelpKeyword => HelpKeywords.FolderHelpKey;

    private void InitializeComponent()
    {
        this.pageControl = new Devart.CodeCompare.Studio.GeneralPageControl(ResourceStrings.LoadString(1148276369));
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
        this.pageControl.HideVsSpecificOptions = true;
        // 
        // OptionsPageGeneral
        // 
        this.Name = "OptionsPageGeneral";
        this.Controls.Add(this.pageControl);
        this.ResumeLayout(false);
    }
  }
}
