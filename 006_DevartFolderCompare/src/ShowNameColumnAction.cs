using System;
using System.Windows.Forms;
using Devart.IoC;

namespace Devart.FolderCompare
{
	/// <summary>
	/// Action for show and hide Name Column.
	/// </summary>
	public class ShowNameColumnAction : IAction, ILatchedAction
	{
		#region Fields
		private readonly FolderCompareControl _compareControl;
		#endregion

		#region Constructors
		/// <summary>
		/// Creates new instance of <see cref="ShowNameColumnAction"/>.
		/// </summary>
		/// <param name="compareControl">Instance of owner compare control.</param>
		public ShowNameColumnAction(FolderCompareControl compareControl)
		{
			_compareControl = compareControl;
		}
		#endregion

		#region Properties
		#region IAction Members
		/// <summary>
		/// Gets a value indicating, whether action is enabled.
		/// </summary>
		public bool Enabled
		{
			get
			{
				// Always disabled while Latched is always true, so the command shows as checked
				// but cannot be used, and Execute does nothing.
				return false;
			}
		}

		/// <summary>
		/// Gets an action descriptions.
		/// </summary>
		/// <value>Value is "Remove Action".</value>
		public string Description
		{
			get { return "Remove Action"; }
		}

		/// <summary>
		/// Executes this action.
		/// </summary>
		public bool Execute(params object[] args)
		{
			return true;
		}
		#endregion

		#region ILatchedAction Members
		/// <summary>
		/// Gets a value indicating whether action is latched or not.
		/// </summary>
		public bool Latched
		{
			get { return true; }
		}
		#endregion
		#endregion
	}
}
