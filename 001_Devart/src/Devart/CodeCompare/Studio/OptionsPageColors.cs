/*
 * Options page that shows the stored CompareOptions in a ColorsPageControl filling the page, with
 * its VS-specific options hidden. LoadToControls copies the options into the control and refreshes
 * it; ApplyChanges passes the same stored options object to the control's GetOptions.
 */
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Compare;
using Devart.Shell.Controls;

namespace Devart.CodeCompare.Studio
{
  public class OptionsPageColors : BaseOptionsControl
  {
    private ColorsPageControl pageControl;
    
    public OptionsPageColors()
    {
      InitializeComponent();
    }

    protected sealed override bool ScaleChildren
    {
      get { return false; }
    }

    public sealed override void LoadToControls()
    {
      pageControl.SetOptions(GlobalServices.OptionsStorage.GetOptions<CompareOptions>());
      pageControl.UpdateVisuals();
    }

    public override void ApplyChanges()
    {
      pageControl.GetOptions(GlobalServices.OptionsStorage.GetOptions<CompareOptions>());
    }            

    public override string HelpKeyword => HelpKeywords.FileHelpKey;

    private void InitializeComponent()
    {
      this.pageControl = new Devart.CodeCompare.ColorsPageControl();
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
      // OptionsPageColors
      // 
      this.Name = "OptionsPageColors";
      this.Controls.Add(this.pageControl);
      this.ResumeLayout(false);
    }
  }
}
