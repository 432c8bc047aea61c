using System;
using System.Windows.Forms;
using Devart.IoC;

namespace Devart.FolderCompare
{
	/// <summary>
	/// Action for show and hide Modify Data Column.
	/// </summary>
	public class ShowDateColumnAction : IAction, ILatchedAction
	{
		#region Fields
		private readonly FolderCompareControl _compareControl;
		#endregion

		#region Constructors
		/// <summary>
		/// Creates new instance of <see cref="ShowDateColumnAction"/>.
		/// </summary>
		/// <param name="compareControl">Instance of owner compare control.</param>
		public ShowDateColumnAction(FolderCompareControl compareControl)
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
				// Always enabled, even during a busy session.
				return true;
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
			// Each call flips the option. Latched reads the same option, so the toggle's checked
			// state always matches the column.
			_compareControl.Options.IsShowModifiedDateColumn = !_compareControl.Options.IsShowModifiedDateColumn;
			return true;
		}
		#endregion

		#region ILatchedAction Members
		/// <summary>
		/// Gets a value indicating whether action is latched or not.
		/// </summary>
		public bool Latched
		{
			get { return _compareControl.Options.IsShowModifiedDateColumn; }
		}
		#endregion

		#endregion
	}
}
