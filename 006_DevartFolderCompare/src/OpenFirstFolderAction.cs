namespace Devart.FolderCompare
{
	/// <summary>
	/// Open first folder action
	/// </summary>
	public class OpenFirstFolderAction : OpenFolderBaseAction
	{
		/// <summary>
		/// Create new instance of <see cref="OpenFirstFolderAction"/>
		/// </summary>
		/// <param name="compareControl"></param>
		public OpenFirstFolderAction(FolderCompareControl compareControl) : base(compareControl)
		{ }

		/// <summary>
		/// Browses for the source folder, the left side.
		/// </summary>
		protected override bool IsSource
		{
			get { return true; }
		}
	}
}
