using System;
using Devart.IoC;
using Devart.Shell.Compare;

namespace Devart.FolderCompare
{
	/// <summary>
	/// Select all rows action.
	/// </summary>
	public class SelectAllAction : IAction, ICaptionProvider
	{
		#region Fields
		private readonly FolderCompareControl _compareControl;
		#endregion

		#region Constructors
		/// <summary>
		/// Creates new instance of <see cref="SelectAllAction"/>.
		/// </summary>
		/// <param name="compareControl">Instance of owner compare control.</param>
		public SelectAllAction(FolderCompareControl compareControl)
		{
			_compareControl = compareControl;
		}
		#endregion

		/// <summary>
		/// Gets a value indicating, whether action is enabled.
		/// </summary>
		public bool Enabled
		{
			get
			{
				// Only tree focus is checked. Unlike the state-selection actions, a busy session
				// does not disable it.
				return _compareControl.HasTreeFocus();
			}
		}

		/// <summary>
		/// Gets an action descriptions.
		/// </summary>
		public string Description
		{
			get { return "Select all item"; }
		}

		/// <summary>
		/// Executes this action.
		/// </summary>
		/// <param name="args">Action arguments.</param>
		public bool Execute(params object[] args)
		{
			// Always reports success.
			_compareControl.GetActions().SelectAllNodes();
			return true;
		}

		#region ICaptionProvider Members
		/// <summary>
		/// Gets dynamic caption text.
		/// </summary>
		public string Caption
		{
			get { return "Select All"; }
		}
		#endregion
	}
}
