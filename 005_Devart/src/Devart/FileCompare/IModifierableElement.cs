namespace Devart.FileCompare
{
	/// <summary>
	/// This interface define access type to code element.
	/// </summary>
	public interface IModifierableElement
	{
		/// <summary>
		/// Get access modifier
		/// </summary>
		AccessType VisibilityModifier { get; }

		/// <summary>
		/// Indicate modifier static.
		/// </summary>
		bool IsStatic { get; }
	}
}
