namespace Devart.FileCompare
{
	/// <summary>
	/// This service obtain language of compared files.
	/// </summary>
	public interface ILanguageObtainService
	{
		/// <summary>
		/// Gets language parser for compare unit.
		/// </summary>
		/// <param name="unit">Compare unit.</param>
		/// <returns>Parser.</returns>
		CodeParserEnum GetLanguageParserType(FileCompareUnit unit);
	}
}
