using Devart.CodeCompare;
using Devart.IoC;
using Devart.Properties;
using Devart.Shell.Compare;

namespace Devart.FolderCompare
	{
	  /// <summary>
	  /// FolderCompareControl action that shows the option compare directories action
	  /// </summary>
	  public class ShowOptionsAction : IAction, ICaptionProvider
	    {
		    /// <summary>
		    /// Kept for symmetry with the other toolbar actions; the options dialog is reached
		    /// through the service container rather than through this control.
		    /// </summary>
		    private readonly FolderCompareControl _compareControl;

	    /// <summary>
		  /// Initializes a new instance of the <see cref="ShowOptionsAction"/> class
		  /// </summary>
		/// <param name="compareControl">Instance of FolderCompareControl</param>
		public ShowOptionsAction(FolderCompareControl compareControl)
			{
				// Stored as given; no null check is made here.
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
					    return Resources.TxtShowHideOptions;
				    }
		    }

		  /// <summary>
		  /// It executes the action
		  /// </summary>
		  /// <param name="args">It's not used yet. It will be used in the future for future implementation of the action.</param>
		  /// <returns>True if the action execution was successful.</returns>
		  public bool Execute(params object[] args)
			{
				  // The service is looked up at call time and may be absent; in that case nothing
				  // is shown but the action still reports success.
				  IFolderCompareService service = GlobalServices.ServiceProvider.TryResolve<IFolderCompareService>();
					 service?.ShowOptionDialog(Resources.FormOptionTitle) ;
					return true;
				}

		  /// <summary>
		  /// Command caption.
		  /// </summary>
		  public string Caption { get { return "Options..."; } }
        #endregion
		}
	}
