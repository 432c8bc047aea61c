namespace Devart.FolderCompare
{
	/// <summary>
	/// Log service container interface.
	/// </summary>
	public interface ILogService
	{
		/// <summary>
		/// Clears log messages.
		/// </summary>
		void Clear() ;

		/// <summary>
		/// Adds a message to the log.
		/// </summary>
		/// <param name="message">Message text.</param>
		void WriteMessage( string message ) ;

		/// <summary>
		/// Shows the message.
		/// If <paramref name="bClear"/> is true, clears log.
		/// </summary>
		/// <param name="bClear">Sets value indicating that log should be cleared after show.</param>
		void ShowMessages( bool bClear ) ;
	}
}
