/*
 * Helpers shared by the create-compare actions. They open a temporary diff moniker as a document
 * and give it a caption, and they build numbered temporary file names.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

namespace Devart.CodeCompare.Vs
{
    /// <summary>
    /// Defines the class which provides utilities for the IVsCreateCompareAction implementations.
    /// </summary>
    public static class VsCreateActionUtils
    {
        public static void InstantiateDiffDoc(string docMoniker)
        {
            string docName;
            // The document is opened through the project-based open-document service using the
            // primary logical view.
            var shell = GlobalServices.ServiceProvider.GetService(typeof(SVsUIShellOpenDocument)) as Microsoft.VisualStudio.Shell.Interop.IVsUIShellOpenDocument;
            Microsoft.VisualStudio.OLE.Interop.IServiceProvider docServiceProvider;
            IVsUIHierarchy displayHier;
            uint docId;
            IVsWindowFrame docWindowFrame;
            Guid logicalView = VSConstants.LOGVIEWID_Primary;
            if (ErrorHandler.Succeeded(shell.OpenDocumentViaProject(
                docMoniker, ref logicalView, out docServiceProvider, out displayHier,
                out docId, out docWindowFrame)))
            {
                // If opening fails, nothing else happens: no caption is set and no frame is shown.
                VsDocumentUtils.SetUIHierarchyOnlyItemCaptionShowing(displayHier, docId, true);
                docName = string.Empty;
                ComparePane editorCtrl = VsDocumentUtils.GetDocumentView<ComparePane>(docWindowFrame);
                if (editorCtrl != null)
                {
                    // The caption comes from a file comparison pane or a folder comparison viewer,
                    // suffixed with " [external compare]" or " [folder compare]".
                    docName = editorCtrl.GetCaption();
                    if (!string.IsNullOrEmpty(docName))
                        docName = string.Format("{0} [external compare]", docName);
                }
                else
                {
                    DocumentPathPair dviewer = VsDocumentUtils.GetDocumentView<DocumentPathPair>(docWindowFrame);
                    if (dviewer != null)
                    {
                        docName = dviewer.GetCaption();
                        if (!string.IsNullOrEmpty(docName))
                            docName = string.Format("{0} [folder compare]", docName);
                    }
                }
                // The fallback caption is the moniker's file name without extension; for example,
                // "DiffTmp 2.cdiff" in the temp folder becomes "DiffTmp 2".
                if (string.IsNullOrEmpty(docName))
                    docName = System.IO.Path.GetFileNameWithoutExtension(docMoniker);
                VsDocumentUtils.SetUIHierarchyCaption(displayHier, docId, docName, true);
                docWindowFrame.Show();
            }
        }

        public static string GetDefaultDiffName(string baseName, ref int diffCounter,
            string extension)
        {
            string fileName = string.Empty;
            string diff = string.Empty;
            
            // The first name has no number and later ones get a space and the counter. With a
            // counter of 1, "DiffTmp" and ".cdiff" give "DiffTmp.cdiff" and the counter becomes 2;
            // the next call gives "DiffTmp 2.cdiff".
            if (diffCounter > 1)
                diff = " " + diffCounter.ToString();
            
            fileName = baseName + diff + extension;
            diffCounter++;
            // The counter is passed by reference, so each caller keeps its own sequence; the name
            // is placed in the user's temp folder.
            return Path.Combine(Path.GetTempPath(), fileName);
        }
    }
}
