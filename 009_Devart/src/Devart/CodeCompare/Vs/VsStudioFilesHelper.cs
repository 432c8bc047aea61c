/*
 * Maps file compare units to the shell's document utilities, so the new, unsaved state is read or
 * set on the file behind each unit's compared file.
 */
using Devart.FileCompare;
using Devart.Shell.Utils;

namespace Devart.CodeCompare.Vs
{
  public class VsStudioFilesHelper : IStudioFilesHelper
  {
    #region Implementation of IStudioFilesHelper

    public bool IsFileNew(FileCompareUnit compareUnit)
    {
      return VsDocumentUtils.IsOpenedFileNew(compareUnit.ComparedFile.File);
    }

    public void SetFileNew(FileCompareUnit compareUnit, bool isFileNew)
    {
      VsDocumentUtils.SetFileIsNewUnsavedItem(compareUnit.ComparedFile.File, isFileNew);
    }

    #endregion
  }
}
