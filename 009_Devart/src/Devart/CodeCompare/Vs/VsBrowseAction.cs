/*
 * Adapts the generic browse action to a Visual Studio host. After all files are applied, it aligns
 * the language extension of the other compare units with the base unit's. When a file is chosen,
 * it adds extra checks. OnAfterApplyAllFiles gets the base file's extension and language-service
 * GUID from GetLanguageServiceGuid, then walks every unit in the compare control's container.
 * OnValidateFileChoosed runs base validation first, then an already-open check, then document
 * validation.
 */
using System;
using Devart.FileCompare;
using Devart.IoC;
using Devart.Shell.Compare;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System.Windows.Forms;
using Devart.Shell.TextCompare;
using Devart.Shell;

namespace Devart.CodeCompare.Vs
{
    public class VsBrowseAction : BrowseAction
    {
        public VsBrowseAction(IocServiceProvider serviceProvider, FileCompareControl compareControl)
            : base(serviceProvider, compareControl)
        {
        }

        protected override bool OnAfterApplyAllFiles(FileCompareUnit baseUnit)
        {
            // When the base unit's editor is a FrameTextEditor, no alignment is done and the
            // method still reports success.
            if (baseUnit.Editor is FrameTextEditor)
            {
                return true;
            }

            string target;
            Guid languageServiceGuid;
            GetLanguageServiceGuid(baseUnit.ComparedFile, out target, out languageServiceGuid);

            foreach (CompareUnit unit in this.CompareControl.UnitsContainer)
            {
                if (!object.ReferenceEquals(unit, baseUnit))
                {
                    FileCompareUnit compareUnit = unit as FileCompareUnit;
                    // The extension comes from LanguageExt when that is set, otherwise from the
                    // file path, using the same rule as GetLanguageServiceGuid.
                    string source = !string.IsNullOrEmpty(compareUnit.ComparedFile.LanguageExt) ? compareUnit.ComparedFile.LanguageExt : System.IO.Path.GetExtension(compareUnit.ComparedFile.File);
                    string file = compareUnit.ComparedFile.File;

                    // A unit gets SetExtension(target, true) only if it has no unsaved edits, has
                    // an extension, maps to a different GUID than the base, is reported new by
                    // IsOpenedFileNew and is not a temp file.
                    if (!unit.Editor.Modified)
                    {
                        if (!string.IsNullOrEmpty(source))
                        {
                            Guid comparedFileLanguageServiceId = VsLanguageServiceUtils.GetLanguageServiceGuidByExtension(source, file);
                            if (languageServiceGuid != comparedFileLanguageServiceId)
                            {
                                if (VsDocumentUtils.IsOpenedFileNew(compareUnit.ComparedFile.File))
                                {
                                    if (!compareUnit.ComparedFile.IsTempFile)
                                    {
                                        compareUnit.SetExtension(target, true);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return true;
        }

        protected override bool OnValidateFileChoosed(string filePath)
        {
            if (!base.OnValidateFileChoosed(filePath))
            {
                return false;
            }

            if (this.CompareControl.IsFileAlreadyOpened(filePath))
            {
                // The warning goes through the IMessageService resolved from the service provider,
                // and the choice is rejected.
                ServiceProvider.Resolve<IMessageService>().ShowMessage("Can't browse an already opened file.", MessageBoxIcon.Warning);
                return false;
            }

            // The result is false also when the compare control has been disposed by the time
            // validation finishes.
            return (VsDocumentUtils.ValidateFilesBeforeCompare(filePath) && !this.CompareControl.IsDisposed);
        }

        private void GetLanguageServiceGuid(ComparedFile file, out string source, out Guid languageServiceGuid)
        {
            source = !string.IsNullOrEmpty(file.LanguageExt) ? file.LanguageExt : System.IO.Path.GetExtension(file.File);
            bool isRegistered;
            languageServiceGuid = VsLanguageServiceUtils.GetLanguageServiceGuidByExtension(source, file.File, out isRegistered);

            // An unregistered extension that resolves to the XML service is reported as ".xml",
            // but only while the XML and text GUIDs differ. For example, an unregistered ".foo"
            // mapped to the XML GUID makes other units switch to ".xml".
            if ((!isRegistered) &&
                (VsLanguageServiceUtils.XmlLanguageServiceGuid != VsLanguageServiceUtils.TextLanguageServiceGuid) &&
                (languageServiceGuid == VsLanguageServiceUtils.XmlLanguageServiceGuid))
            {
                source = ".xml";
            }
        }
    }
}
