/*
 * Adapts the file-comparison action to Visual Studio. It creates an empty temporary .cdiff file as
 * the document moniker, validates the files and opens the moniker as a compare document. When a
 * comparison of the same files is already open, it activates that comparison instead.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Collections.Generic;
using Devart.FileCompare;
using Microsoft.VisualStudio;

namespace Devart.CodeCompare.Vs
{
    /// <summary>
    /// Defines the class which provides capabilities to handle Comparison / Create File Comparison menu command.
    /// </summary>
    public class VsCreateFileCompareAction : CreateFileCompareAction
    {
        #region Static fields
        /// <summary>
        /// Shared by all instances, so numbering continues across every file comparison created in
        /// the session.
        /// </summary>
        private static int _diffCounter = 1;
        #endregion

        #region CreateFileCompareAction members

        protected override string GenerateMoniker()
        {
            // Any existing file at the generated path is deleted and an empty one is created, so
            // the moniker always names a fresh, existing file.
            string tmpFileName = VsCreateActionUtils.GetDefaultDiffName("DiffTmp", ref _diffCounter, ".cdiff");
            if (File.Exists(tmpFileName))
                File.Delete(tmpFileName);
            File.Create(tmpFileName).Close();
            return tmpFileName;
        }

        protected override bool CheckBeforeExecuting(ComparedArgs args)
        {
            return VsDocumentUtils.ValidateFilesBeforeCompare(args.ToArray());
        }

        protected override void InstantiateDiffDoc(string docMoniker, ComparedArgs args)
        {
            VsCreateActionUtils.InstantiateDiffDoc(docMoniker);
        }

        protected override bool TryToActivateOpenedComparison(ComparedArgs args)
        {
            List<ComparedFile> cf = new List<ComparedFile>(args.ToArray());
            // Only the file paths are matched; a pane is found only when it carries tags for all
            // of them.
            string[] filesToCompare = cf.ConvertAll<string>(delegate(ComparedFile comparedFile) { return comparedFile.File; }).ToArray();
            ComparePane view = VsDocumentUtils.FindByAllTags(filesToCompare);
            if (view != null)
            {
                view.ActivateCompare();
                return true;
            }
            return false;
        }

        #endregion
    }
}
