namespace Devart.FileCompare
{
	/// <summary>
	/// Provide warnings occur during parsing.
	/// </summary>
	public interface IWarningProvider
	{
		/// <summary>
		/// Get warning collection.
		/// </summary>
		/// <returns> Collection of warnings. </returns>
		WarningCollection GetWarnings();
	}
}
