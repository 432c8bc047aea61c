namespace Devart.FolderCompare
{
	/// <summary>
	/// Open second folder action
	/// </summary>
	public class OpenSecondFolderAction : OpenFolderBaseAction
	{
		/// <summary>
		/// Create new instance of <see cref="OpenSecondFolderAction"/>
		/// </summary>
		/// <param name="compareControl"></param>
		public OpenSecondFolderAction(FolderCompareControl compareControl) : base(compareControl)
		{}

		/// <summary>
		/// Browses for the target folder, the right side.
		/// </summary>
		protected override bool IsSource
		{
			get { return false; }
		}
	}
}
