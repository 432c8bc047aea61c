/*
 * Lets nodes that stand for files expose a settable Length value.
 */
namespace Devart.FolderCompare
{
	public interface IFileNode
	{
		long Length { get; set; }
	}
}
