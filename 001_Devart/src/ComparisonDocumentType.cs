/*
 * Document factory with a fixed GUID attribute that reports one supported extension, treats names
 * already in ComparedArgsMap as comparison monikers, and opens each document as a
 * CompareDocument2.
 */
using System;
using System.Runtime.InteropServices;

using Devart.Shell;
using Devart.Shell.Studio;
using Devart.Shell.TextEditor;

[Guid("BA25DEBB-AD09-49ad-8208-81EB3073AC14")]
internal sealed class ComparisonDocumentType : DocumentFactoryBase 
{
  #region Constructors

  public ComparisonDocumentType() 
  {
  }

  #endregion

  #region Overrides

  protected override string SupportedExtension()
  {
    return ResourceStrings.LoadString(1148275326);
  }

  /// <summary>
  /// A name counts only if the shared ComparedArgsMap singleton already holds that exact key.
  /// </summary>
  protected override bool IsComparisonMoniker(string fileName) => Devart.FolderCompare.ComparedArgsMap.Instance.ContainsKey(fileName);

  protected override IDocument CreateDocumentCore(string fileName, IHierarchy owner, INode node, string caption) 
  {
    return new CompareDocument2(fileName, owner, node, caption);
  }

  #endregion
}
