/*
 * Declares contracts for subscribing and unsubscribing compare units, plus a callback that
 * receives an old and a new name.
 */
namespace Devart.FileCompare
{
	public interface IFileObserver
	{
		void Subscribe(FileCompareUnit unit);

		void Unsubscribe(FileCompareUnit unit);
	}

	public interface IFileObservationClient
	{
		void NameChanged(string oldName, string newName);
	}
}
