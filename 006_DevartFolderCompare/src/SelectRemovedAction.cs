using Devart.Shell.Compare;

namespace Devart.FolderCompare
{
	/// <summary>
	/// Select removed action.
	/// </summary>
	public class SelectRemovedAction : SelectBaseAction
	{
		#region Constructors
		/// <summary>
		/// Creates new instance of <see cref="SelectRemovedAction"/>.
		/// </summary>
		/// <param name="compareControl">Instance of owner compare control.</param>
		public SelectRemovedAction(FolderCompareControl compareControl)
			: base(compareControl)
		{
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets a state of node, that should be select.
		/// </summary>
		/// <value>Value is <see cref="ComparisonState.OnlyInSource"/>.</value>
		protected override ComparisonState StateToSelect
		{
			// Targets items that exist only in the source. The base action makes the source side
			// active before selecting them.
			get { return ComparisonState.OnlyInSource; }
		}

		/// <summary>
		/// Gets a description of action.
		/// </summary>
		/// <value>Value is "Select removed nodes."</value>
		public override string Description
		{
			get { return "Select removed nodes"; }
		}
		#endregion
	}
}
