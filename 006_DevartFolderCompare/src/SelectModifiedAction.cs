using Devart.Shell.Compare;

namespace Devart.FolderCompare
{
	/// <summary>
	/// Select modified action.
	/// </summary>
	public class SelectModifiedAction : SelectBaseAction
	{
		#region Constructors
		/// <summary>
		/// Creates new instance of <see cref="SelectModifiedAction"/>.
		/// </summary>
		/// <param name="compareControl">Instance of owner compare control.</param>
		public SelectModifiedAction(FolderCompareControl compareControl)
			: base(compareControl)
		{
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets a state of node, that should be select.
		/// </summary>
		/// <value>Value is <see cref="ComparisonState.Modified"/>.</value>
		protected override ComparisonState StateToSelect
		{
			// Modified items are selected on whichever side is active; this state triggers no side
			// switch.
			get { return ComparisonState.Modified; }
		}

		/// <summary>
		/// Gets a description of action.
		/// </summary>
		/// <value>Value is "Select modified nodes."</value>
		public override string Description
		{
			get { return "Select modified nodes"; }
		}
		#endregion
	}
}
