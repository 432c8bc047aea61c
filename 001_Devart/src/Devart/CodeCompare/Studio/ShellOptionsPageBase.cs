/*
 * Base for options pages backed by a named group in ServiceManager.Options. LoadToControls is
 * sealed: it opens an edit of the group and, if one is returned, passes it to the
 * LoadToOptionsControl hook. ApplyChanges and DiscardChanges end that edit with FinishEditGroup,
 * passing true or false respectively.
 */
using System;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Controls;

namespace Devart.CodeCompare.Studio
{
  public class ShellOptionsPageBase : BaseOptionsControl
  {
    private String optionsGroupId;
    private IOptionGroup optionGroup;

    public ShellOptionsPageBase(String optionsGroupId) 
    {
      this.optionsGroupId = optionsGroupId;
    }

    public sealed override void LoadToControls()
    {
      optionGroup = ServiceManager.Options.StartEditGroup(optionsGroupId);
      if (optionGroup != null)
        LoadToOptionsControl(optionGroup);
    }

    protected IOptionGroup OptionGroup
    {
      get { return optionGroup; }
    }

    protected virtual void LoadToOptionsControl(IOptionGroup optionGroup)
    {
    }
    
    public override void ApplyChanges()
    {
      ServiceManager.Options.FinishEditGroup(optionsGroupId, true);
    }

    public override void DiscardChanges()
    {
      ServiceManager.Options.FinishEditGroup(optionsGroupId, false);
    }
  }
}
