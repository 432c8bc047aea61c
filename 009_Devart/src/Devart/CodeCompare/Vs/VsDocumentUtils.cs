/*
 * Static helpers that sit between the comparison tool and the Visual Studio shell, centred on
 * finding an open document's window frame by its moniker and reading or writing frame and
 * hierarchy properties through COM. Most lookups go through TryFind, then through GetPropertyValue
 * or QueryViewInterface, and failures are turned into null, false or Guid.Empty unless the caller
 * asks for exceptions. Several methods walk the running document table one entry at a time to
 * find, close or lock documents. Initialize must be called first to store the shared service
 * provider, because file validation, document lookup and the table walks all depend on it.
 * ValidateFilesBeforeCompare ties these together to check, save and close files before they are
 * compared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows.Forms;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.OLE.Interop;

using Devart.Shell.Compare;
using Devart.Common;
using Devart.FileCompare;

namespace Devart.CodeCompare.Vs
{
    public static class VsDocumentUtils
    {
        /// <summary>
        /// Property ids passed to IVsWindowFrame and IVsUIHierarchy GetProperty/SetProperty
        /// alongside the standard __VSFPROPID and __VSHPROPID values.
        /// </summary>
        private const int ViewHelperPropertyId = -3011;
        private const int ParentHwndPropertyId = -4016;
        private const int ParentFramePropertyId = -4017;
        private const int IsNewUnsavedItemPropertyId = -2057;
        private const int OnlyItemCaptionShowingPropertyId = -2058;

        /// <summary>
        /// Flag sets passed as given to CloseFrame and ModifyDocumentFlags; SaveFrameCloseFlags is
        /// swapped for NoSaveFrameCloseFlags once a new item has been saved explicitly.
        /// </summary>
        private const uint SaveFrameCloseFlags = 0x10400;
        private const uint NoSaveFrameCloseFlags = 0x10100;
        private const uint CantSaveDocumentFlags = 0x28;

        /// <summary>
        /// Shared by every lookup and table walk in this class and set only by Initialize, so it
        /// must be assigned before those methods run.
        /// </summary>
        private static System.IServiceProvider VsServiceProvider;

        /// <summary>
        /// Returns null instead of throwing when DTE is unavailable or the automation call fails
        /// with one of the two caught exception types.
        /// </summary>
        public static EnvDTE.Document ActiveDocument
        {
            get
            {
                EnvDTE.Document result = null;
                try
                {
                    if (DTE != null)
                        result = DTE.ActiveDocument;
                }
                catch (ArgumentException)
                {
                    //occurs when no documents opened
                }
                catch (COMException)
                {
                    //an invalid COM Handle was used. A class library or application responded to a communication failure 
                    //with an invalid COM Handle.
                }
                return result;
            }
        }

        /// <summary>
        /// Reads ActiveDocument twice, so there are two automation calls, and resolves the frame
        /// from the document's full path; returns null when there is no active document or no open
        /// frame for that path.
        /// </summary>
        public static IVsWindowFrame FrameOfActiveDocument
        {
            get
            {
                if (ActiveDocument != null)
                    return GetDocumentFrame(ActiveDocument.FullName);

                return null;
            }
        }

        public static EnvDTE._DTE DTE
        {
            get { return VsUtils.DTE; }
        }

        public static void Initialize(System.IServiceProvider serviceProvider)
        {
            VsServiceProvider = serviceProvider;
        }

        /// <summary>
        /// Returns the frame only when the moniker is open in some view; hierarchy and item id
        /// results from TryFind are discarded.
        /// </summary>
        public static IVsWindowFrame GetDocumentFrame(string fileName)
        {
            IVsWindowFrame windowFrame;
            IVsUIHierarchy uiHierarchy;
            uint itemId;
            if (TryFind(fileName, out windowFrame, out uiHierarchy, out itemId))
                return windowFrame;

            return null;
        }

        public static string GetDocumentMoniker(string fileName)
        {
            return GetDocumentMoniker(GetDocumentFrame(fileName));
        }

        /// <summary>
        /// Returns an empty string rather than null when the frame is null or the moniker property
        /// is missing or not a string.
        /// </summary>
        public static string GetDocumentMoniker(IVsWindowFrame docFrame)
        {
            object obj = GetPropertyValue(docFrame, (int)__VSFPROPID.VSFPROPID_pszMkDocument, false);
            if (!(obj is string))
                return string.Empty;

            return obj.ToString();
        }

        public static string GetDocumentCaption(string fileName)
        {
            return GetDocumentCaption(GetDocumentFrame(fileName));
        }

        /// <summary>
        /// TrimEnd removes every trailing asterisk, so "Form1.cs*" and "Form1.cs**" both become
        /// "Form1.cs"; a null frame or non-string caption gives an empty string.
        /// </summary>
        public static string GetDocumentCaption(IVsWindowFrame docFrame)
        {
            object obj = GetPropertyValue(docFrame, (int)__VSFPROPID.VSFPROPID_Caption, false);
            if (!(obj is string))
                return string.Empty;

            return obj.ToString().TrimEnd('*');
        }

        public static IType GetDocumentView<IType>(IVsWindowFrame docFrame) where IType : class
        {
            return GetDocumentView<IType>(docFrame, false);
        }

        /// <summary>
        /// The 'as' cast means a view of another type yields null even when the property read
        /// succeeds.
        /// </summary>
        public static IType GetDocumentView<IType>(IVsWindowFrame docFrame, bool isThrowException) where IType : class
        {
            return GetPropertyValue(docFrame, (int)__VSFPROPID.VSFPROPID_DocView, isThrowException) as IType;
        }

        public static IType GetDocumentData<IType>(IVsWindowFrame docFrame) where IType : class
        {
            return GetDocumentData<IType>(docFrame, false);
        }

        public static IType GetDocumentData<IType>(IVsWindowFrame docFrame, bool isThrowException) where IType : class
        {
            return GetPropertyValue(docFrame, (int)__VSFPROPID.VSFPROPID_DocData, isThrowException) as IType;
        }

        public static Guid GetDocumentEditorTypeGuid(IVsWindowFrame docFrame)
        {
            return GetGuidPropertyValue(docFrame, (int)__VSFPROPID.VSFPROPID_guidEditorType);
        }

        public static IVsPersistHierarchyItem GetDocumentHierarchyItem(IVsWindowFrame docFrame)
        {
            return GetDocumentHierarchyItem(docFrame, false);
        }

        public static IVsPersistHierarchyItem GetDocumentHierarchyItem(IVsWindowFrame docFrame, bool isThrowException)
        {
            return GetPropertyValue(docFrame, (int)__VSFPROPID.VSFPROPID_Hierarchy, isThrowException) as IVsPersistHierarchyItem;
        }

        public static int GetDocumentItemID(IVsWindowFrame docFrame)
        {
            return GetDocumentItemID(docFrame, false);
        }

        /// <summary>
        /// Convert.ToInt32 turns a null result into 0, so a failed non-throwing read returns item
        /// id 0.
        /// </summary>
        public static int GetDocumentItemID(IVsWindowFrame docFrame, bool isThrowException)
        {
            return Convert.ToInt32(GetPropertyValue(docFrame, (int)__VSFPROPID.VSFPROPID_ItemID, isThrowException));
        }

        /// <summary>
        /// The parent frame property is read only after a non-zero parent window handle confirms
        /// that this frame has been hosted inside another.
        /// </summary>
        public static IVsWindowFrame GetDocumentParentFrame(IVsWindowFrame docFrame)
        {
            if (docFrame == null || GetDocumentParentHwnd(docFrame) == IntPtr.Zero)
                return null;

            return GetPropertyValue(docFrame, ParentFramePropertyId, false) as IVsWindowFrame;
        }

        /// <summary>
        /// A missing property comes back as null, which Convert.ToInt32 maps to 0 and so to
        /// IntPtr.Zero; this zero is what callers test for "no parent".
        /// </summary>
        public static IntPtr GetDocumentParentHwnd(IVsWindowFrame docFrame)
        {
            if (docFrame == null)
                return IntPtr.Zero;

            return new IntPtr(Convert.ToInt32(GetPropertyValue(docFrame, ParentHwndPropertyId, false)));
        }

        /// <summary>
        /// Tries the frame's DocView first and then asks the view for the interface; a null frame
        /// gets past the first step but makes QueryViewInterface throw ArgumentNullException.
        /// </summary>
        public static IVsCodeWindow GetCodeWindow(IVsWindowFrame docFrame)
        {
            IVsCodeWindow codeWindow = GetDocumentView<IVsCodeWindow>(docFrame);
            if (codeWindow != null)
                return codeWindow;

            return QueryViewInterface<IVsCodeWindow>(docFrame);
        }

        /// <summary>
        /// Falls back in order: the document data itself, an interface on the view, and finally the
        /// buffer behind the code window; returns null only if all three fail.
        /// </summary>
        public static IVsTextLines GetTextBuffer(IVsWindowFrame docFrame)
        {
            IVsTextLines textBuffer = GetDocumentData<IVsTextLines>(docFrame);
            if (textBuffer != null)
                return textBuffer;

            textBuffer = QueryViewInterface<IVsTextLines>(docFrame);
            if (textBuffer != null)
                return textBuffer;

            IVsCodeWindow codeWindow = GetCodeWindow(docFrame);
            if (codeWindow != null &&
                ErrorHandler.Succeeded(codeWindow.GetBuffer(out textBuffer)))
                return textBuffer;
            return null;
        }

        /// <summary>
        /// Prefers the view's own IVsTextView and otherwise takes the code window's primary view.
        /// </summary>
        public static IVsTextView GetTextView(IVsWindowFrame docFrame)
        {
            IVsTextView textView = QueryViewInterface<IVsTextView>(docFrame);
            if (textView != null)
                return textView;

            IVsCodeWindow codeWindow = GetCodeWindow(docFrame);
            if (codeWindow != null &&
                ErrorHandler.Succeeded(codeWindow.GetPrimaryView(out textView)))
                return textView;

            return null;
        }

        public static bool SetDocumentParentFrame(IVsWindowFrame childFrame, IVsWindowFrame parentFrame)
        {
            return SetDocumentParentFrame(childFrame, parentFrame, false);
        }

        public static bool SetDocumentParentFrame(IVsWindowFrame childFrame, IVsWindowFrame parentFrame, bool isThrowException)
        {
            return SetDocumentPropertyValue(childFrame, ParentFramePropertyId, parentFrame, isThrowException);
        }

        public static bool SetDocumentParentHwnd(IVsWindowFrame childFrame, IntPtr hwnd)
        {
            return SetDocumentParentHwnd(childFrame, hwnd, false);
        }

        public static bool SetDocumentParentHwnd(IVsWindowFrame childFrame, IntPtr hwnd, bool isThrowException)
        {
            return SetDocumentPropertyValue(childFrame, ParentHwndPropertyId, hwnd, isThrowException);
        }

        /// <summary>
        /// The HRESULT of GetGuidProperty is not checked, so the returned Guid is whatever the out
        /// parameter holds after the call.
        /// </summary>
        public static Guid GetDocumentParentKeyBindings(IVsWindowFrame childFrame)
        {
            Guid guid;
            childFrame.GetGuidProperty((int)__VSFPROPID.VSFPROPID_InheritKeyBindings, out guid);
            return guid;
        }

        /// <summary>
        /// Succeeds only on exactly S_OK; any other success code is reported as false.
        /// </summary>
        public static bool SetDocumentParentKeyBindings(IVsWindowFrame childFrame, Guid context)
        {
            return (childFrame.SetGuidProperty((int)__VSFPROPID.VSFPROPID_InheritKeyBindings, ref context) ==
                    VSConstants.S_OK);
        }

        public static bool SetDocumentViewHelper(IVsWindowFrame docFrame, object viewHelper)
        {
            return SetDocumentViewHelper(docFrame, viewHelper, false);
        }

        public static bool SetDocumentViewHelper(IVsWindowFrame docFrame, object viewHelper, bool isThrowException)
        {
            return SetDocumentPropertyValue(docFrame, ViewHelperPropertyId, viewHelper, isThrowException);
        }

        /// <summary>
        /// Does nothing when the file is not open in a frame, because TryFind reports false in that
        /// case even if a hierarchy was found.
        /// </summary>
        public static void SetFileIsNewUnsavedItem(string fileName, bool isNewFile)
        {
            IVsWindowFrame windowFrame;
            IVsUIHierarchy uiHierarchy;
            uint itemId;
            if (TryFind(fileName, out windowFrame, out uiHierarchy, out itemId) == true)
            {
                SetUIHierarchyIsNewUnsavedItem(uiHierarchy, itemId, isNewFile);
            }
        }

        public static bool SetUIHierarchyIsNewUnsavedItem(IVsUIHierarchy pUIHier, uint itemID, bool isNew)
        {
            return SetUIHierarchyIsNewUnsavedItem(pUIHier, itemID, isNew, false);
        }

        public static bool SetUIHierarchyIsNewUnsavedItem(IVsUIHierarchy pUIHier, uint itemID, bool isNew, bool isThrowException)
        {
            return SetUIHierarchyPropertyValue(pUIHier, itemID, IsNewUnsavedItemPropertyId, isNew, isThrowException);
        }

        public static bool SetUIHierarchyName(IVsUIHierarchy pUIHier, uint itemID, string name)
        {
            return SetUIHierarchyName(pUIHier, itemID, name, false);
        }

        public static bool SetUIHierarchyName(IVsUIHierarchy pUIHier, uint itemID, string name, bool isThrowException)
        {
            return SetUIHierarchyPropertyValue(pUIHier, itemID, (int)__VSHPROPID.VSHPROPID_Name, name, isThrowException);
        }

        public static bool SetUIHierarchyCaption(IVsUIHierarchy pUIHier, uint itemID, string caption)
        {
            return SetUIHierarchyCaption(pUIHier, itemID, caption, false);
        }

        public static bool SetUIHierarchyCaption(IVsUIHierarchy pUIHier, uint itemID, string caption, bool isThrowException)
        {
            return SetUIHierarchyPropertyValue(pUIHier, itemID, (int)__VSHPROPID.VSHPROPID_Caption, caption, isThrowException);
        }

        /// <summary>
        /// Goes from frame to moniker to hierarchy item, so it returns false when the frame has no
        /// moniker or the moniker is not open in any frame.
        /// </summary>
        public static bool SetUIHierarchyCaption(IVsWindowFrame docFrame, string caption, bool isThrowException)
        {
            IVsUIHierarchy uiHierarchy;
            uint itemID;
            string moniker = GetDocumentMoniker(docFrame);
            return (TryFind(moniker, out uiHierarchy, out itemID) &&
                    SetUIHierarchyCaption(uiHierarchy, itemID, caption, isThrowException));
        }

        public static bool SetUIHierarchyOnlyItemCaptionShowing(IVsUIHierarchy pUIHier, uint itemID, bool value)
        {
            return SetUIHierarchyOnlyItemCaptionShowing(pUIHier, itemID, value, false);
        }

        public static bool SetUIHierarchyOnlyItemCaptionShowing(IVsUIHierarchy pUIHier, uint itemID, bool value, bool isThrowException)
        {
            return SetUIHierarchyPropertyValue(pUIHier, itemID, OnlyItemCaptionShowingPropertyId, value, isThrowException);
        }

        /// <summary>
        /// Copies the text into a native OLECMDTEXT buffer for a command-status query, but only for
        /// name requests with room for more than a terminator. Example: text "Save" becomes five
        /// chars with a trailing '\0'; with cwBuf 3, cchActual is min(3, 5) = 3, chars[2] is set to
        /// '\0', "Sa\0" is copied and cwActual becomes 3; with cwBuf 10, all five chars are copied.
        /// </summary>
        public static void SetVsCommandText(string text, ref IntPtr pCmdText)
        {
            if (pCmdText != IntPtr.Zero && !string.IsNullOrEmpty(text))
            {
                // Reads the header fields only; the text itself is written directly into the
                // native memory below, at offsets taken from the struct layout.
                OLECMDTEXT cmdText = (OLECMDTEXT)Marshal.PtrToStructure(pCmdText, typeof(OLECMDTEXT));
                if (cmdText.cmdtextf == (uint)OLECMDTEXTF.OLECMDTEXTF_NAME && cmdText.cwBuf > 1)
                {
                    char[] chars = text.ToCharArray();
                    // The extra slot holds the terminator when the whole string fits in the
                    // buffer.
                    Array.Resize(ref chars, chars.Length + 1);

                    long textPtr = (long)pCmdText + (long)Marshal.OffsetOf(typeof(OLECMDTEXT), "rgwz");
                    long cchActualPtr = (long)pCmdText + (long)Marshal.OffsetOf(typeof(OLECMDTEXT), "cwActual");

                    int cchActual = (int)Math.Min(cmdText.cwBuf, chars.Length);
                    chars[cchActual - 1] = '\0'; // make sure it's zero-terminated

                    Marshal.Copy(chars, 0, (IntPtr)textPtr, cchActual);
                    Marshal.WriteInt32((IntPtr)cchActualPtr, cchActual);
                }
            }
        }

        /// <summary>
        /// Wraps a single path in a ComparedFile with empty extra fields so it goes through the
        /// same checks as a full comparison set.
        /// </summary>
        public static bool ValidateFilesBeforeCompare(string fileName)
        {
            ComparedFile comparedFile = new ComparedFile(fileName, string.Empty, string.Empty, ComparedItemType.File, false);
            return ValidateFilesBeforeCompare(new ComparedFile[] { comparedFile });
        }

        /// <summary>
        /// Runs checks in order and stops at the first failure, showing a message: path syntax,
        /// duplicates, solution or project files, then open documents that cannot simply stay open.
        /// Those documents are listed in one yes/no prompt; on yes, new unsaved items are saved
        /// through Save As and every listed frame is closed. Returns true when nothing blocks the
        /// comparison, and may rewrite File and Title on new items that were saved.
        /// </summary>
        public static bool ValidateFilesBeforeCompare(params ComparedFile[] files)
        {
            if (files == null || files.Length == 0)
                throw new ArgumentException("files");

            List<ComparedFile> validFiles = new List<ComparedFile>(files.Length);
            foreach (ComparedFile item in files)
            {
                if (!string.IsNullOrEmpty(item.File))
                    validFiles.Add(item);
            }

            // When every entry has an empty path there is nothing to validate, so the comparison
            // may proceed.
            if (validFiles.Count == 0)
                return true;

            files = validFiles.ToArray();

            IMessageService messageService = VsServiceProvider.GetService(typeof(IMessageService)) as IMessageService;

            string errorMessage = string.Empty;
            foreach (ComparedFile item in files)
            {
                errorMessage = string.Empty;
                // ValidateImportedFilePath only checks that Path.GetFullPath accepts the string;
                // the file does not have to exist.
                if (!string.IsNullOrEmpty(item.File) && !ValidateImportedFilePath(item.File, out errorMessage))
                {
                    messageService.ShowMessage(errorMessage, MessageBoxIcon.Error);
                    return false;
                }
            }

            // Pairs are compared with ordinal string equality, so "A.cs" and "a.cs" or relative
            // and full forms of one path are not treated as duplicates.
            for (int i = 0; i < files.Length; i++)
            {
                for (int j = i + 1; j < files.Length; j++)
                {
                    if (files[i].File == files[j].File)
                    {
                        messageService.ShowMessage(string.Format(Localizer.GetString("RemoveFileDuplicationConstraint1")),
                            MessageBoxIcon.Warning);
                        return false;
                    }
                }
            }

            foreach (ComparedFile item in files)
            {
                // A path that matches the open solution file or one of its project files is
                // refused, with a message naming just the file.
                IVsSolution2 solution2 = VsServiceProvider.GetService(typeof(SVsSolution)) as IVsSolution2;
                if (!IsDocumentAccessible(solution2, item.File))
                {
                    messageService.ShowMessage(string.Format(Localizer.GetString("VisualStudioFmt_SaveVSSolutionFile"), Path.GetFileName(item.File)), MessageBoxIcon.Warning);
                    return false;
                }
            }

            // frames[i] is filled for every file that is open, whether or not it counts as dirty,
            // and the save-and-close steps below use only the entries flagged in isDirtyDocs.
            IVsWindowFrame[] frames = new IVsWindowFrame[files.Length];
            bool[] isDirtyDocs = new bool[files.Length];
            bool allFilesCleared = true;

            for (int i = 0; i < files.Length; i++)
            {
                isDirtyDocs[i] = IsDirtyDocument(files[i], out frames[i]);
                if (isDirtyDocs[i])
                    allFilesCleared = false;
            }

            if (allFilesCleared)
                return true;

            List<string> dirtyDocNames = new List<string>();
            for (int i = 0; i < files.Length; i++)
            {
                if (isDirtyDocs[i])
                    dirtyDocNames.Add(Path.GetFileName(files[i].File));
            }

            // The second argument supplies the plural ending: two files give "a.cs, b.cs" and "s
            // are", one file gives its name and an empty string.
            string message = string.Format(Localizer.GetString("DirtyFiles"),
                string.Join(", ", dirtyDocNames.ToArray()),
                (dirtyDocNames.Count > 1) ? "s are" : string.Empty);

            if (messageService.ShowPromptYesNo(message))
            {
                for (int i = 0; i < files.Length; i++)
                {
                    if (isDirtyDocs[i])
                    {
                        IVsWindowFrame frame = frames[i];
                        ComparedFile file = files[i];

                        uint flags = SaveFrameCloseFlags;
                        // A new, never-saved item has no file on disk to compare, so it is saved
                        // through Save As first and then closed without a second save prompt.
                        if (IsOpenedFileNew(file.File))
                        {
                            IVsTextLines textLines = GetTextBuffer(frame);
                            if (textLines != null)
                            {
                                IVsPersistHierarchyItem persistHierarchyItem = GetDocumentHierarchyItem(frame);
                                if (persistHierarchyItem != null)
                                {
                                    // Passing true makes a failed item-id read throw instead of
                                    // producing item id 0.
                                    int itemID = GetDocumentItemID(frame, true);

                                    // GetIUnknownForObject adds a COM reference, which the finally
                                    // block releases even when SaveItem fails or the method
                                    // returns early.
                                    IntPtr ptr = Marshal.GetIUnknownForObject(textLines);
                                    int cancelled = 0;
                                    try
                                    {
                                        if (persistHierarchyItem.SaveItem(VSSAVEFLAGS.VSSAVE_SaveAs, string.Empty, (uint)itemID, ptr, out cancelled) != VSConstants.S_OK)
                                            return false;
                                    }
                                    finally
                                    {
                                        Marshal.Release(ptr);
                                    }

                                    // Save As can change the path, so the compared file takes the
                                    // frame's new moniker and drops its title.
                                    file.File = GetDocumentMoniker(frame);
                                    file.Title = string.Empty;

                                    flags = NoSaveFrameCloseFlags;
                                }
                            }
                        }

                        if (!ErrorHandler.Succeeded(frame.CloseFrame(flags)))
                            return false;
                        // If the moniker still resolves to this same frame after CloseFrame, the
                        // document is still open, and the comparison is stopped.
                        string docMoniker = GetDocumentMoniker(frames[i]);
                        if (!string.IsNullOrEmpty(docMoniker) && GetDocumentFrame(docMoniker) == frames[i])
                            return false;
                    }
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Delegates entirely to the language-service check for opening a new window on the frame.
        /// </summary>
        public static bool IsCloneOperationSupported(IVsWindowFrame docFrame)
        {
            if (VsLanguageServiceUtils.IsNewWindowSupported(docFrame))
                return true;

            return false;
        }

        /// <summary>
        /// Reads the new-unsaved-item flag from the item's hierarchy; a closed document, a missing
        /// hierarchy or a non-bool value all give false.
        /// </summary>
        public static bool IsOpenedFileNew(string fileName)
        {
            IVsWindowFrame windowFrame;
            IVsUIHierarchy uiHierarchy;
            uint itemId;
            if (TryFind(fileName, out windowFrame, out uiHierarchy, out itemId))
            {
                if (uiHierarchy != null)
                {
                    object result = GetHierarchyPropertyValue(uiHierarchy, itemId, IsNewUnsavedItemPropertyId);
                    if (result is bool)
                        return (bool)result;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the isOpen result of IsDocumentInAProject for the moniker; a failing HRESULT is
        /// thrown, and there is no null check on the shell service.
        /// </summary>
        public static bool IsDocumentExists(string moniker)
        {
            IVsUIShellOpenDocument openDocument = VsServiceProvider.GetService(typeof(SVsUIShellOpenDocument)) as IVsUIShellOpenDocument;
            int isOpen;
            IVsUIHierarchy hierarchy;
            uint itemId;
            Microsoft.VisualStudio.OLE.Interop.IServiceProvider sp;

            ErrorHandler.ThrowOnFailure(openDocument.IsDocumentInAProject(
                moniker,
                out hierarchy,
                out itemId,
                out sp,
                out isOpen));

            return (0 != isOpen);
        }

        public static bool IsCodeCompareWindowPane(IVsWindowFrame frame)
        {
            return IsCodeCompareWindowPane(frame, false);
        }

        /// <summary>
        /// A frame matches by its editor type GUID; with checkName it can also match by the moniker
        /// property, which is read here into caption. The first " ↔ " must start six characters
        /// before the end, leaving three after it: "left ↔ abc" has length 10 and the separator at
        /// index 4, which equals 10 - 6.
        /// </summary>
        public static bool IsCodeCompareWindowPane(IVsWindowFrame frame, bool checkName)
        {
            if (frame == null)
                return false;

            if (GetDocumentEditorTypeGuid(frame) == typeof(VsFileCompareEditorFactory).GUID)
                return true;

            if (checkName)
            {
                string caption = GetPropertyValue(frame, (int)__VSFPROPID.VSFPROPID_pszMkDocument, false) as string;
                return (caption != null && caption.IndexOf(" ↔ ") == (caption.Length - 6));
            }

            return false;
        }

        public static bool IsFolderCompareWindowPane(IVsWindowFrame frame)
        {
            if (frame == null)
                return false;

            return (GetDocumentEditorTypeGuid(frame) == typeof(VsFolderCompareEditorFactory).GUID);
        }

        /// <summary>
        /// The child test runs first, so a frame hosted inside a compare pane is accepted before
        /// its own editor type is looked at.
        /// </summary>
        public static bool IsCodeCompareOrChildFrame(IVsWindowFrame docFrame)
        {
            return IsCodeCompareChildFrame(docFrame) ||
                IsCodeCompareWindowPane(docFrame);
        }

        /// <summary>
        /// Climbs at most two parents, testing each by editor GUID or moniker pattern; a missing
        /// parent handle at either level ends the search with false.
        /// </summary>
        public static bool IsCodeCompareChildFrame(IVsWindowFrame docFrame)
        {
            if (docFrame == null)
                return false;

            if (GetDocumentParentHwnd(docFrame) == IntPtr.Zero)
                return false;

            IVsWindowFrame parentFrame = GetDocumentParentFrame(docFrame);
            if (parentFrame == null)
                return false;

            if (IsCodeCompareWindowPane(parentFrame, true))
                return true;

            if (GetDocumentParentHwnd(parentFrame) == IntPtr.Zero)
                return false;

            parentFrame = GetDocumentParentFrame(parentFrame);

            return IsCodeCompareWindowPane(parentFrame, true);
        }

        /// <summary>
        /// A frame counts as supported only if a code window, text buffer and text view can all be
        /// resolved; the null check comes first because GetCodeWindow throws on a null frame.
        /// </summary>
        public static bool IsFrameSupported(IVsWindowFrame docFrame)
        {
            return (docFrame != null &&
                GetCodeWindow(docFrame) != null &&
                GetTextBuffer(docFrame) != null &&
                GetTextView(docFrame) != null);
        }

        /// <summary>
        /// Paths are made absolute and lower-cased before comparison, so case and relative forms do
        /// not matter here. When there is no solution file name, every moniker counts as
        /// accessible. An invalid moniker makes the first GetFullPath throw to the caller.
        /// </summary>
        public static bool IsDocumentAccessible(IVsSolution2 vsSolution, string moniker)
        {
            string filePath = Path.GetFullPath(moniker).ToLowerInvariant();
            string projName, solName, solutionDir;
            vsSolution.GetSolutionInfo(out solutionDir, out solName, out projName);
            if (!string.IsNullOrEmpty(solName))
            {
                if (filePath.Equals(Path.GetFullPath(solName).ToLowerInvariant()))
                    return false;
                // The first call with a zero count only reports how many project files exist; the
                // second fills an array of that size.
                uint numberOfFiles = 0;
                vsSolution.GetProjectFilesInSolution(0, 0, null, out numberOfFiles);
                string[] files = new string[numberOfFiles];
                vsSolution.GetProjectFilesInSolution(0, numberOfFiles, files, out numberOfFiles);
                foreach (string s in files)
                {
                    try
                    {
                        if (!string.IsNullOrEmpty(s) && filePath.Equals(Path.GetFullPath(s).ToLowerInvariant()))
                            return false;
                    }
                    catch 
                    {
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Closes without saving every open frame whose view is a CompareDocumentPane, found by
        /// walking the running document table.
        /// </summary>
        internal static void CloseOpenDocumentViews()
        {
            IVsRunningDocumentTable rdt = VsServiceProvider.GetService(typeof(IVsRunningDocumentTable)) as IVsRunningDocumentTable;
            if (rdt != null)
            {
                IVsWindowFrame docFrame;

                IEnumRunningDocuments EnumDocuments = null;
                rdt.GetRunningDocumentsEnum(out EnumDocuments);

                uint[] docCookies = new uint[1];
                uint fetchedDocCount;

                // Fetches one cookie per call and stops when Next fails or returns nothing.
                while ((EnumDocuments.Next(1, docCookies, out fetchedDocCount) == 0) && (fetchedDocCount == 1))
                {
                    IntPtr ppunkDocData = IntPtr.Zero;
                    try
                    {
                        uint flags, readLocks, editLocks, itemid;
                        string moniker;
                        IVsHierarchy hier;
                        rdt.GetDocumentInfo(
                            docCookies[0],
                            out flags, out readLocks, out editLocks, out moniker,
                            out hier, out itemid, out ppunkDocData
                            );
                        docFrame = GetDocumentFrame(moniker);
                        if (docFrame != null && GetDocumentView<CompareDocumentPane>(docFrame) != null)
                        {
                            docFrame.CloseFrame(NoSaveFrameCloseFlags);
                        }
                    }
                    finally
                    {
                        // GetDocumentInfo hands back an AddRef'd doc-data pointer; it is released
                        // here for every entry, whether or not the frame was closed.
                        if (ppunkDocData != IntPtr.Zero)
                            Marshal.Release(ppunkDocData);
                    }
                }
            }
        }

        /// <summary>
        /// A pane matches only if every requested name is among its compared files; an empty
        /// objectNames array matches the first ComparePane found.
        /// </summary>
        internal static ComparePane FindByAllTags(string[] objectNames)
        {
            return FindActiveFrame<ComparePane>(
                item =>
                {
                    bool result = true;
                    List<string> currentObjectNames = new List<string>(item.GetComparedFiles());
                    foreach (string objectName in objectNames)
                        result &= currentObjectNames.Contains(objectName);
                    return result;
                }
                );
        }

        /// <summary>
        /// The pair matches in either order, so (a, b) also finds a pane that holds (b, a).
        /// </summary>
        internal static DocumentPathPair FindComparePair(string firstPath, string secondPath)
        {
            return FindActiveFrame<DocumentPathPair>(
                item =>
                    (PathHelper.PathsAreEqual(item.GetFirstPath(), firstPath) &&
                     PathHelper.PathsAreEqual(item.GetSecondPath(), secondPath)) ||
                    (PathHelper.PathsAreEqual(item.GetSecondPath(), firstPath) &&
                     PathHelper.PathsAreEqual(item.GetFirstPath(), secondPath))
                );
        }

        /// <summary>
        /// True as soon as any open frame's view is a CompareDocumentPane.
        /// </summary>
        internal static bool HasOpenDocumentView()
        {
            if (FindActiveFrame<CompareDocumentPane>(
                item => { return true; }
                ) == null)
                return false;

            return true;
        }

        /// <summary>
        /// Asks the table to save all documents with a prompt. On S_FALSE with autoSave set, it
        /// then applies CantSaveDocumentFlags to every running document. Returns true for S_OK or
        /// S_FALSE; without the table service hr stays 0, which equals S_OK, so the result is true.
        /// </summary>
        internal static bool SaveAllDocuments(bool autoSave)
        {
            IVsRunningDocumentTable rdt = VsServiceProvider.GetService(typeof(IVsRunningDocumentTable)) as IVsRunningDocumentTable;
            int hr = 0;
            if (rdt != null)
            {
                hr = rdt.SaveDocuments((uint)__VSRDTSAVEOPTIONS.RDTSAVEOPT_PromptSave, null, uint.MaxValue, 0);

                if (hr == VSConstants.S_FALSE)
                {
                    if (autoSave)
                    {
                        uint[] docCookies = new uint[1];
                        IEnumRunningDocuments EnumDocuments = null;
                        rdt.GetRunningDocumentsEnum(out EnumDocuments);
                        uint fetchedDocCount;

                        while ((EnumDocuments.Next(1, docCookies, out fetchedDocCount) == 0) && (fetchedDocCount == 1))
                        {
                            IntPtr ppunkDocData = IntPtr.Zero;
                            try
                            {
                                uint flags, readLocks, editLocks, itemid;
                                string moniker;
                                IVsHierarchy hier;
                                rdt.GetDocumentInfo(
                                    docCookies[0],
                                    out flags, out readLocks, out editLocks, out moniker,
                                    out hier, out itemid, out ppunkDocData
                                    );
                                // The last argument 1 means the flags are set, not cleared, and
                                // this is done for every document in the table, not only those
                                // that were left unsaved.
                                rdt.ModifyDocumentFlags(docCookies[0], CantSaveDocumentFlags, 1);
                            }
                            finally
                            {
                                if (ppunkDocData != IntPtr.Zero)
                                    Marshal.Release(ppunkDocData);
                            }
                        }
                    }
                }
            }
            return (hr == VSConstants.S_OK || hr == VSConstants.S_FALSE);
        }

        /// <summary>
        /// A file counts as dirty here only when it is open and its frame lacks either clone
        /// support or default-editor support; closed files and empty paths count as clean.
        /// </summary>
        private static bool IsDirtyDocument(ComparedFile file, out IVsWindowFrame frame)
        {
            frame = null;
            if (file == null || string.IsNullOrEmpty(file.File))
                return false;

            frame = GetDocumentFrame(file.File);
            if (frame != null)
            {
                if (!IsCloneOperationSupported(frame))
                    return true;

                if (!VsLanguageServiceUtils.IsDefaultEditorSupported(frame))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Any exception from the shell lookup resets all three outputs; otherwise hierarchy and
        /// item id keep what IsDocumentOpen returned even when the document has no frame. The
        /// result depends only on whether a frame was found.
        /// </summary>
        private static bool TryFind(string moniker, out IVsWindowFrame windowFrame, out IVsUIHierarchy uiHierarchy, out uint itemId)
        {
            try
            {
                if (!VsShellUtilities.IsDocumentOpen(VsServiceProvider,
                    moniker, VSConstants.LOGVIEWID_Any, out uiHierarchy, out itemId, out windowFrame))
                    windowFrame = null;
            }
            catch
            {
                windowFrame = null;
                uiHierarchy = null;
                itemId = 0;
            }
            return (windowFrame != null);
        }

        private static bool TryFind(string moniker, out IVsUIHierarchy uiHierarchy, out uint itemId)
        {
            IVsWindowFrame windowFrame;
            return TryFind(moniker, out windowFrame, out uiHierarchy, out itemId);
        }

        /// <summary>
        /// errorMessage is null on success and holds the exception's message on failure.
        /// </summary>
        private static bool ValidateImportedFilePath(string fileName, out string errorMessage)
        {
            errorMessage = null;

            try
            {
                Path.GetFullPath(fileName);
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Central getter for window frame properties: a null frame, an exception from the COM call
        /// and a failing HRESULT each become an exception when isThrowException is set, and null
        /// otherwise.
        /// </summary>
        private static object GetPropertyValue(IVsWindowFrame docFrame, int propid, bool isThrowException)
        {
            if (docFrame == null)
            {
                if (isThrowException)
                    throw new ArgumentNullException("docFrame");
                return null;
            }

            object value;
            int hr;
            try
            {
                hr = docFrame.GetProperty(propid, out value);
            }
            catch (Exception e)
            {
                if (isThrowException)
                    throw e;
                return null;
            }

            // ThrowOnFailure throws only for failure codes, so success codes such as S_FALSE still
            // reach the return with their value.
            if (isThrowException)
                ErrorHandler.ThrowOnFailure(hr);
            if (!ErrorHandler.Succeeded(hr))
                return null;

            return value;
        }

        /// <summary>
        /// Unlike the frame getter, this throws on a null hierarchy but never on a failed read,
        /// which gives null.
        /// </summary>
        private static object GetHierarchyPropertyValue(IVsUIHierarchy pUIHier, uint itemID, int propid)
        {
            if (pUIHier == null)
                throw new ArgumentNullException("pUIHier");

            try
            {
                object value;
                if (ErrorHandler.Succeeded(pUIHier.GetProperty(itemID, propid, out value)))
                    return value;
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// A failed or throwing read yields Guid.Empty, which matches no editor factory GUID in the
        /// checks above; a null frame still throws.
        /// </summary>
        private static Guid GetGuidPropertyValue(IVsWindowFrame docFrame, int propid)
        {
            if (docFrame == null)
                throw new ArgumentNullException("docFrame");

            try
            {
                Guid guid;
                if (ErrorHandler.Succeeded(docFrame.GetGuidProperty(propid, out guid)))
                    return guid;
            }
            catch
            {
            }
            return Guid.Empty;
        }

        /// <summary>
        /// Throws on a null frame regardless of isThrowException; otherwise COM exceptions and
        /// failing HRESULTs follow the same throw-or-false rule as GetPropertyValue.
        /// </summary>
        private static bool SetDocumentPropertyValue(IVsWindowFrame docFrame, int propid, object newValue, bool isThrowException)
        {
            if (docFrame == null)
                throw new ArgumentNullException("docFrame");

            int hr;
            try
            {
                hr = docFrame.SetProperty(propid, newValue);
            }
            catch (Exception e)
            {
                if (isThrowException)
                    throw e;
                return false;
            }

            if (isThrowException)
                ErrorHandler.ThrowOnFailure(hr);

            return ErrorHandler.Succeeded(hr);
        }

        /// <summary>
        /// Same contract as SetDocumentPropertyValue, applied to a hierarchy item.
        /// </summary>
        private static bool SetUIHierarchyPropertyValue(IVsUIHierarchy pUIHier, uint itemID, int propid, object value, bool isThrowException)
        {
            if (pUIHier == null)
                throw new ArgumentNullException("pUIHier");
            int hr;
            try
            {
                hr = pUIHier.SetProperty(itemID, propid, value);
            }
            catch (Exception e)
            {
                if (isThrowException)
                    throw e;
                return false;
            }

            if (isThrowException)
                ErrorHandler.ThrowOnFailure(hr);

            return ErrorHandler.Succeeded(hr);
        }

        /// <summary>
        /// The interface is requested by the COM GUID of the managed interface type. The raw
        /// pointer is released after GetObjectForIUnknown wraps it, because the wrapper takes its
        /// own reference. Any failure gives null, but a null frame throws before the try.
        /// </summary>
        private static IType QueryViewInterface<IType>(IVsWindowFrame docFrame) where IType : class
        {
            if (docFrame == null)
                throw new ArgumentNullException("docFrame");

            Guid interfaceGuid = typeof(IType).GUID;
            IntPtr interfacePtr;

            try
            {
                if (ErrorHandler.Succeeded(docFrame.QueryViewInterface(ref interfaceGuid, out interfacePtr)))
                {
                    try
                    {
                        return Marshal.GetObjectForIUnknown(interfacePtr) as IType;
                    }
                    finally
                    {
                        if (interfacePtr != IntPtr.Zero)
                            Marshal.Release(interfacePtr);
                    }
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Walks the running document table and returns the first open frame whose view is of type
        /// T and satisfies the predicate, or null. Returning from inside the try still runs the
        /// finally, so the doc-data pointer is released on the matching entry as well.
        /// </summary>
        private static T FindActiveFrame<T>(Predicate<T> value) where T : class, IVsWindowPane
        {
            IVsRunningDocumentTable rdt = VsServiceProvider.GetService(typeof(IVsRunningDocumentTable)) as IVsRunningDocumentTable;
            if (rdt != null)
            {

                IEnumRunningDocuments EnumDocuments = null;
                rdt.GetRunningDocumentsEnum(out EnumDocuments);

                uint[] docCookies = new uint[1];
                uint fetchedDocCount;

                while ((EnumDocuments.Next(1, docCookies, out fetchedDocCount) == 0) && (fetchedDocCount == 1))
                {
                    IntPtr ppunkDocData = IntPtr.Zero;
                    try
                    {
                        uint flags, readLocks, editLocks, itemid;
                        string moniker;
                        IVsHierarchy hier;
                        rdt.GetDocumentInfo(
                            docCookies[0],
                            out flags, out readLocks, out editLocks, out moniker,
                            out hier, out itemid, out ppunkDocData
                            );
                        IVsWindowFrame docFrame = GetDocumentFrame(moniker);
                        if (docFrame != null)
                        {
                            T window = GetDocumentView<T>(docFrame);
                            if (window != null)
                            {
                                if (value(window))
                                    return window;
                            }
                        }
                    }
                    finally
                    {
                        if (ppunkDocData != IntPtr.Zero)
                            Marshal.Release(ppunkDocData);
                    }
                }
            }

            return default(T);
        }
    }
}
