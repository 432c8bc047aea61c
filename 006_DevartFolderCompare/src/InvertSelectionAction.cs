using System;
using System.Windows.Forms;
using Devart.IoC;
using Devart.Shell.Compare;

namespace Devart.FolderCompare
{
	/// <summary>
	/// Invert selection action.
	/// </summary>
	public class InvertSelectionAction : IAction, ICaptionProvider
	{
		#region Fields
		private readonly FolderCompareControl _compareControl;
		#endregion

		#region Constructors
		/// <summary>
		/// Creates new instance of <see cref="InvertSelectionAction"/>.
		/// </summary>
		/// <param name="compareControl">Instance of owner compare control.</param>
		public InvertSelectionAction(FolderCompareControl compareControl)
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
			get
			{
				// Requires a non-null current result with at least one child and no busy session.
				return _compareControl.GetCurrentResult() != null && _compareControl.GetCurrentResult().Count > 0 &&
					   !_compareControl.HasBusySession();
			}
		}

		/// <summary>
		/// Gets an action descriptions.
		/// </summary>
		public string Description
		{
			get { return "Invert Selection"; }
		}

		/// <summary>
		/// Executes this action.
		/// </summary>
		/// <param name="args">Action arguments.</param>
		public bool Execute(params object[] args)
		{
			// The selection change is done entirely by the actions object; this always reports
			// success.
			_compareControl.GetActions().InvertSelection();
			return true;
		}
		#endregion

		#region ICaptionProvider Members
		/// <summary>
		/// Gets dynamic caption text.
		/// </summary>
		public string Caption
		{
			get { return "Invert Selection"; }
		}
		#endregion
	}
}
