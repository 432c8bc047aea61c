using Devart.Shell.Compare;

namespace Devart.FolderCompare
{
	/// <summary>
	/// Select node that added only target.
	/// </summary>
	public class SelectAddedAction : SelectBaseAction
	{
		#region Constructors
		/// <summary>
		/// Creates new instance of <see cref="SelectAddedAction"/>.
		/// </summary>
		/// <param name="compareControl">Instance of owner compare control.</param>
		public SelectAddedAction(FolderCompareControl compareControl)
			: base(compareControl)
		{
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets a state of node, that should be select.
		/// </summary>
		/// <value>Value is <see cref="ComparisonState.OnlyInTarget"/>.</value>
		protected override ComparisonState StateToSelect
		{
			// Targets items that exist only in the target. The base action makes the target side
			// active before selecting them.
			get { return ComparisonState.OnlyInTarget; }
		}

		/// <summary>
		/// Gets a description of action.
		/// </summary>
		/// <value>Value is "Select added nodes."</value>
		public override string Description
		{
			get { return "Select added nodes"; }
		}
		#endregion
	}
}
