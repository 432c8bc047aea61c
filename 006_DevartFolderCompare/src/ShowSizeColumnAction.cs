using Devart.IoC;
using Devart.Properties;

namespace Devart.FolderCompare
{
  /// <summary>
  /// FolderCompareControl action that shows or hides compare directories size column action
  /// </summary>
  public class ShowSizeColumnAction : IAction, ILatchedAction
  {
    /// <summary>
    /// Options are read from this control on every call, so the value reflects changes made
    /// elsewhere.
    /// </summary>
    private readonly FolderCompareControl _compareControl;

    /// <summary>
    /// Initializes a new instance of the <see cref="ShowSizeColumnAction"/> class
    /// </summary>
    /// <param name="compareControl">Instance of FolderCompareControl</param>
    public ShowSizeColumnAction(FolderCompareControl compareControl)
    {
      _compareControl = compareControl;
    }

    #region IAction Members

    /// <summary>
    /// Gets a value indicating whether this instance of action is enabled
    /// </summary>
    public bool Enabled
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Gets a text description of the action
    /// </summary>
    public string Description
    {
      get
      {
        return Resources.TxtShowFileSizeColumn;
      }
    }


    /// <summary>
    /// It executes the action
    /// </summary>
    /// <param name="args">It's not used yet. It will be used in the future for future implementation of the action.</param>
    /// <returns>True if the action execution was successful.</returns>
    public bool Execute(params object[] args)
    {
      // Toggles the option in place, so two executions restore the original column visibility.
      _compareControl.Options.IsShowSizeColumn = !_compareControl.Options.IsShowSizeColumn;

      return true;
    }

    /// <summary>
    /// Reads the same option the toggle writes, so the latched state of the toolbar button always
    /// matches the current column visibility.
    /// </summary>
    public bool Latched 
    { 
      get 
      { 
        return _compareControl.Options.IsShowSizeColumn; 
      } 
    }

    #endregion
  }
}
