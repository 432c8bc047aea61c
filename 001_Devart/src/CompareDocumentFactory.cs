/*
 * Creates FileCompareDocument instances for the shell. A file name counts as a comparison moniker
 * when it is a key in the shared ComparedArgsMap.
 */
using System;
using System.Runtime.InteropServices;
using Devart.Shell;
using Devart.Shell.Compare;
using Devart.Shell.Studio;

[Guid("2F9C544F-5F1F-44c2-B70F-C2A61624AB24")]
internal sealed class CompareDocumentFactory : DocumentFactoryBase
{
    protected override string SupportedExtension()
    {
        return ResourceStrings.LoadString(1148275289);
    }

    protected override bool IsComparisonMoniker(string fileName) => Devart.FileCompare.ComparedArgsMap.Instance.ContainsKey(fileName);

    /// <summary>
    /// Always returns a FileCompareDocument, whatever the name.
    /// </summary>
    protected override IDocument CreateDocumentCore(string fileName, IHierarchy hierarchy, INode node, string caption)
    {
        return new FileCompareDocument(fileName, hierarchy, node, caption);
    }
}
