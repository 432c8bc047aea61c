using Devart.IoC;
using Devart.Properties;

namespace Devart.FolderCompare
  {
  /// <summary>
  /// FolderCompareControl action that reverse the compare directories action
  /// </summary>
  public class SwapAction : IAction
  {
	  /// <summary>
	  /// Not readonly, unlike the sibling actions, though it is only assigned in the constructor.
	  /// </summary>
	  private FolderCompareControl _compareControl;

    /// <summary>
    /// Initializes a new instance of the <see cref="SwapAction"/> class
    /// </summary>
    /// <param name="compareControl">instance of FolderCompareControl</param>
    public SwapAction(FolderCompareControl compareControl)
    {
	    _compareControl = compareControl ;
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
        return Resources.TxtReverseComparison;
      }
    }

    /// <summary>
    /// It executes the action
    /// </summary>
    /// <param name="args">It's not used yet. It will be used in the future for future implementation of the action.</param>
    /// <returns>True if the action execution was successful.</returns>
    public bool Execute(params object[] args)
      {
	      // Swapping is delegated entirely to the control's action set; this action adds no state
	      // of its own and always reports success.
	      this._compareControl.GetActions().SwapSourceAndTarget();
	      return true;
      }
    #endregion
  }
}
