using Devart.IoC;
using Devart.Shell.Compare;

namespace Devart.FolderCompare
{
	/// <summary>
	/// Base open folder action
	/// </summary>
	public class OpenFolderBaseAction : IAction, IVisibleAction
	{
		private readonly FolderCompareControl _compareControl;

		/// <summary>
		/// Create new instance of <see cref="OpenFolderBaseAction"/>
		/// </summary>
		/// <param name="compareControl"></param>
		public OpenFolderBaseAction(FolderCompareControl compareControl)
		{
			_compareControl = compareControl;
		}

		/// <summary>
		/// Always enabled and visible, even during a busy session.
		/// </summary>
		public bool Enabled
		{
			get { return true; }
		}

		public string Description
		{
			get { return "Open folder"; }
		}

		/// <summary>
		/// Defaults to the source side; subclasses choose the side.
		/// </summary>
		protected virtual bool IsSource
		{
			get { return true; }
		}

		public bool Execute(params object[] args)
		{
			_compareControl.OpenBrowseDialog(IsSource);
			return true;
		}

		public bool Visible
		{
			get { return true; }
		}
	}
}
