/*
 * Specialises the file-comparison action to start from the active document. It is enabled only in
 * suitable windows and pre-fills the left side with the active file, leaving the right side empty.
 */
using System;
using System.IO;
using Devart.IoC;
using Devart.CodeCompare.Vs;
using Devart.FileCompare;
using Microsoft.VisualStudio.Shell.Interop;

namespace Devart.CodeCompare.Vs
{
    /// <summary>
    /// Defines the class which provides capabilities to create the code compare view with the null arguments.
    /// </summary>
    public class VsCreateFromExistingAction : VsCreateFileCompareAction
    {
        #region VsCreateFileCompareAction override members

        /// <summary>
        /// Indicates whether the specified action is acceptable at the moment.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                try
                {
                    // The current frame comes from the SelectionMonitor resolved from the global
                    // IoC container; a null frame or any exception leaves the action disabled.
                    IVsWindowFrame activeFrame = ((IocContainer)GlobalServices.ServiceProvider).Resolve<SelectionMonitor>().GetCurrentFrame();
                    if (activeFrame != null)
                    {
                        // Compare panes and folder compare panes disable the action; a comparison
                        // child frame allows it only when cloning is supported, and every other
                        // frame enables it.
                        if (VsDocumentUtils.IsCodeCompareWindowPane(activeFrame))
                            return false;
                        else if (VsDocumentUtils.IsCodeCompareChildFrame(activeFrame))
                            return VsDocumentUtils.IsCloneOperationSupported(activeFrame);
                        else if (VsDocumentUtils.IsFolderCompareWindowPane(activeFrame))
                            return false;
                        else
                            return true;
                    }
                }
                catch (Exception ex)
                {
                    Shell.Compare.Tracer.WriteException(ex);
                }
                return false;
            }
        }
        
        protected override ComparedArgs CreateDefaultArgs()
        {
            if (VsDocumentUtils.ActiveDocument != null)
            {
                ComparedFile firstFile = new ComparedFile();
                ComparedFile secondFile = new ComparedFile();
                firstFile.File = VsDocumentUtils.ActiveDocument.FullName;
                // A title is set only when IsOpenedFileNew reports the document, and it is taken
                // from the document's caption.
                if (VsDocumentUtils.IsOpenedFileNew(firstFile.File))
                    firstFile.Title = VsDocumentUtils.GetDocumentCaption(firstFile.File);
                // The second side gets no file, only the first file's extension, so an empty right
                // side for "a.cs" uses ".cs".
                secondFile.LanguageExt = Path.GetExtension(firstFile.File);
                // A null close handler, an empty string and right-to-left layout are passed;
                // without an active document the base defaults are used.
                return new ComparedArgs((Shell.Compare.CodeCompareCloseHandler)null, string.Empty, Shell.Compare.ComparisonLayout.RightToLeft,
                    firstFile, secondFile);
            }
            return base.CreateDefaultArgs();
        }
        #endregion
    }
}
