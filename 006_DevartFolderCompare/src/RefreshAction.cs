using Devart.IoC;
using Devart.Shell.Compare;

namespace Devart.FolderCompare
{
	/// <summary>
	/// Refresh compared result.
	/// </summary>
	public class RefreshAction : IAction, IVisibleAction, ICaptionProvider
	{
		#region Fields
		private readonly FolderCompareControl _compareControl;
		#endregion

		#region Constructors
		/// <summary>
		/// Creates new instance of <see cref="RefreshAction"/>.
		/// </summary>
		/// <param name="compareControl">Folder compare control.</param>
		public RefreshAction(FolderCompareControl compareControl)
		{
			_compareControl = compareControl;
		}
		#endregion

		#region IAction Members
		/// <summary>
		/// Gets a value indicating, whether action is enabled.
		/// </summary>
		public bool Enabled
		{
			// Always enabled, even during a busy session; visibility alone controls whether it is
			// offered.
			get { return true; }
		}

		/// <summary>
		/// Gets an action descriptions.
		/// </summary>
		public string Description
		{
			get { return "Refresh the comparison result"; }
		}

		/// <summary>
		/// Executes this action.
		/// </summary>
		/// <param name="args">Action arguments.</param>
		public bool Execute(params object[] args)
		{
			// Re-runs BrowseAction with GetCurrentPath(true) and returns its result.
			return _compareControl.GetActionService().ExecuteAction<BrowseAction>(true, _compareControl.GetCurrentPath(true));
		}
		#endregion

		#region IVisibleAction Members
		/// <summary>
		/// Gets a value indicating, whether action is visible.
		/// </summary>
		public bool Visible
		{
			// Visible once either side has a path.
			get { return !string.IsNullOrEmpty(_compareControl.GetCurrentPath(true)) || !string.IsNullOrEmpty(_compareControl.GetCurrentPath(false)); }
		}
		#endregion

		#region ICaptionProvider Members
		/// <summary>
		/// Gets dynamic caption text.
		/// </summary>
		public string Caption
		{
			get { return "Refresh"; }
		}
		#endregion
	}
}
