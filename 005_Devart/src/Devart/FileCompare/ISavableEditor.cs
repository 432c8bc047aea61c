using System;

namespace Devart.FileCompare
{
	/// <summary>
	/// Provides interface for saving document.
	/// </summary>
	public interface ISavableEditor
	{
		/// <summary>
		/// Save document.
		/// </summary>
		/// <param name="saveAs">Indicate save as or save.</param>
		/// <returns>True if save succeed.</returns>
		bool Save(bool saveAs);

		/// <summary>
		/// Event throw when document is saved.
		/// </summary>
		event EventHandler Saved;
	}
}
