/*
 * Reads and sets the IsNew flag of the shell document behind a comparison unit's editor; with no
 * document IsFileNew is false, and SetFileNew only acts on Devart.Shell.Utils.Document instances.
 */
using Devart.FileCompare;

internal sealed class StudioFilesHelper : Devart.FileCompare.IStudioFilesHelper
{

    public StudioFilesHelper()
    { }

    public bool IsFileNew(FileCompareUnit unit)
    {
        Devart.Shell.IDocument treeDocument = unit.Editor.Document;
        return treeDocument != null && treeDocument.IsNew;
    }

    public void SetFileNew(FileCompareUnit unit, bool value)
    {
        Devart.Shell.Utils.Document treeDocument = unit.Editor.Document as Devart.Shell.Utils.Document;

        if (treeDocument != null)
            treeDocument.IsNew = value;
    }
}
