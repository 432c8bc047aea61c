/*
 * Turns a file-compare unit into a comparable host backed by a hidden Visual Studio editor frame.
 * CreateHost first validates the file; for a blank path it picks a language extension, creates an
 * empty temporary file with that extension and gives it a numbered title. OpenWithExistEditor then
 * reuses an editor already open on the file, cloning it when the frame allows, or else opens a new
 * frame through CreateSneakPeakWindow. CreateSneakPeakWindow tries the language editor, then the
 * text or XML editor, then the binary editor. The static counter is shared by all instances and
 * numbers untitled files.
 */
using Devart.CodeCompare.Vs;
using Devart.FileCompare;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.Win32;
using System;
using System.IO;

internal sealed class ComparableHostFactory : IComparableHostFactory
{
  /// <summary>
  /// Counts temporary files created by any instance; the value after increment goes into the title,
  /// so the first untitled file gets 1.
  /// </summary>
  private static int fileNameCounter;

  #region private methods

  /// <summary>
  /// Returns a hidden frame for fileName, or null when nothing could be opened or an exception was
  /// handled. primaryEditor is true only when the returned frame is the very frame that was already
  /// open, meaning no clone or new frame was made. language is passed on as the extension for
  /// choosing an editor.
  /// </summary>
  private IVsWindowFrame OpenWithExistEditor(IServiceProvider serviceProvider, string fileName, string language, string title, bool tempFile, out bool primaryEditor)
  {
    IVsWindowFrame openedWindowFrame;

    primaryEditor = false;

    try
    {
      // Taken before any editor is opened, so the naming step below applies only to documents that
      // did not exist at entry.
      bool fileExists = VsDocumentUtils.IsDocumentExists(fileName);

      IVsUIHierarchy uiHierarcy;
      uint itemId;

      VsShellUtilities.IsDocumentOpen(serviceProvider, fileName, VSConstants.LOGVIEWID_Any, out uiHierarcy, out itemId, out openedWindowFrame);
      
      // Kept to tell afterwards whether the returned frame is the existing one or a clone or new
      // frame.
      IVsWindowFrame previousWindowFrame = openedWindowFrame;
      
      var openDocument = serviceProvider.GetService(typeof(SVsUIShellOpenDocument)) as IVsUIShellOpenDocument;

      // An open document that cannot be matched to a view is treated as not open, so a fresh frame
      // is created below.
      if (openedWindowFrame != null && !CloneExistEditorIfAny(serviceProvider, openDocument, fileName, ref openedWindowFrame))
      {
        openedWindowFrame = null;
      }

      if (openedWindowFrame == null)
      {
        CreateSneakPeakWindow(openDocument, fileName, language, out uiHierarcy, out itemId, out openedWindowFrame);
      }

      // For a document that did not exist, the hierarchy item is named after the file and
      // captioned with the title if one is given; temporary files are also marked as new unsaved
      // items.
      if (!fileExists && uiHierarcy != null)
      {
        if (tempFile)
        {
          VsDocumentUtils.SetUIHierarchyIsNewUnsavedItem(uiHierarcy, itemId, true);
        }

        VsDocumentUtils.SetUIHierarchyName(uiHierarcy, itemId, fileName);
        if (!String.IsNullOrEmpty(title))
        {
          VsDocumentUtils.SetUIHierarchyCaption(uiHierarcy, itemId, title);
        }
      }

      if (openedWindowFrame != null)
      {
        if (openedWindowFrame == previousWindowFrame)
        {
          primaryEditor = true;
        }

        // Every frame is hidden before it is returned.
        openedWindowFrame.Hide();
      }

      return openedWindowFrame;
    }
    catch (Exception exception)
    {
      // The failure is reported here and becomes a null frame, which CreateHost still wraps in a
      // host.
      VsOperationFailedProvider.HandleException(exception);
      return null;
    }
  }

  /// <summary>
  /// Returns false only when a frame without multiple views is not open in the editor's view for
  /// this extension. If cloning is supported the frame is replaced by a copy; if the copy fails the
  /// original frame is kept and true is still returned, so the caller then reports it as primary.
  /// </summary>
  private bool CloneExistEditorIfAny(IServiceProvider serviceProvider, IVsUIShellOpenDocument openDocument, string fileName, ref IVsWindowFrame windowFrame)
  {
    IVsMultiViewDocumentView multiViewDocView;
    Guid id = Guid.Empty;

    string extension = Path.GetExtension(fileName);
    // id receives the view for this extension; it selects the view to activate and is also passed
    // to OpenCopyOfStandardEditor.
    VsLanguageServiceUtils.GetEditorInfo(extension, out id);
    multiViewDocView = VsDocumentUtils.GetDocumentView<IVsMultiViewDocumentView>(windowFrame);

    if (multiViewDocView != null)
    {
      multiViewDocView.ActivateLogicalView(ref id);
    }
    else
    {
      IVsUIHierarchy uiHierarchy;
      uint itemId;

      // Overwrites windowFrame with the frame open in that view; on false the caller discards
      // whatever was written.
      if (!VsShellUtilities.IsDocumentOpen(serviceProvider, fileName, id, out uiHierarchy, out itemId, out windowFrame))
      {
        return false;
      }
    }

    if (VsDocumentUtils.IsCloneOperationSupported(windowFrame))
    {
      var previousWindowFrame = windowFrame;
      if (!ErrorHandler.Succeeded(openDocument.OpenCopyOfStandardEditor(windowFrame, ref id, out windowFrame)))
      {
        windowFrame = previousWindowFrame;
      }
    }

    return true;
  }

  /// <summary>
  /// Opens fileName with the given editor and view and returns its frame, or null when the shell
  /// call fails.
  /// </summary>
  private IVsWindowFrame CreateSneakPeakWindowForLanguageBasedEditor(IVsUIShellOpenDocument openDocument, string fileName, string extension, Guid editor, Guid view, out IVsUIHierarchy uiHierarchy, out uint itemId)
  {
    Microsoft.VisualStudio.OLE.Interop.IServiceProvider siteOut;
    IVsWindowFrame windowFrame;
    uint flags = (uint)__VSSPECIFICEDITORFLAGS.VSSPECIFICEDITOR_DoOpen;

    // Some extensions must open in the given view; all others use the given editor.
    if (VsLanguageServiceUtils.ShouldBeOpenedWithDefaultView(extension))
    {
      flags |= (uint)__VSSPECIFICEDITORFLAGS.VSSPECIFICEDITOR_UseView;
    }
    else
    {
      flags |= (uint)__VSSPECIFICEDITORFLAGS.VSSPECIFICEDITOR_UseEditor;
    }

    if (!ErrorHandler.Succeeded(openDocument.OpenDocumentViaProjectWithSpecific(fileName, flags, ref editor, null, ref view, out siteOut, out uiHierarchy, out itemId, out windowFrame)))
    {
      return null;
    }

    return windowFrame;
  }

  /// <summary>
  /// Tries editors from most to least specific and returns false only when all three attempts fail.
  /// An empty fileExtension defaults to the lower-cased extension of fileName.
  /// </summary>
  private bool CreateSneakPeakWindow(IVsUIShellOpenDocument openDocument, string fileName, string fileExtension, out IVsUIHierarchy uiHierarchy, out uint itemId, out IVsWindowFrame windowFrame)
  {
    Guid view;

    if (String.IsNullOrEmpty(fileExtension))
    {
      fileExtension = Path.GetExtension(fileName).ToLowerInvariant();
    }

    bool hasXmlExtension = VsLanguageServiceUtils.ShouldSetXMLLanguage(fileExtension);

    // C# files skip the language editor step and go straight to the text editor attempt.
    if (fileExtension != VsConstants.CSharpExtension)
    {
      if (VsLanguageServiceUtils.IsDefaultEditorSupported(fileExtension))
      {
        var editor = VsLanguageServiceUtils.GetEditorInfo(fileExtension, out view);
        windowFrame = CreateSneakPeakWindowForLanguageBasedEditor(openDocument, fileName, fileExtension, editor, view, out uiHierarchy, out itemId);

        if (windowFrame != null)
        {
          // Extensions flagged by ShouldSetXMLLanguage are passed on as the XML extension.
          this.ApplyFileExtension(windowFrame, hasXmlExtension ? VsLanguageServiceUtils.XmlLanguageExtensionName : fileExtension, fileName, false);
          return true;
        }
      }
    }

    // Extensions forced to XML open in the XML editor; all others open in the plain text editor.
    bool hasForcedXmlExtension = VsLanguageServiceUtils.ShouldBeOpenedWithXmlEditor(fileExtension);
    windowFrame = CreateSneakPeakWindowForLanguageBasedEditor(openDocument, fileName, fileExtension, 
      hasForcedXmlExtension ? VsLanguageServiceUtils.XmlEditorType : VsLanguageServiceUtils.TextEditorType,
      VSConstants.LOGVIEWID_Primary, out uiHierarchy, out itemId);

    if (windowFrame != null)
    {
      // A plain text editor gets its language service set explicitly, even when the extension
      // matches the file's own; any other editor is kept only if the frame is supported.
      if (!hasForcedXmlExtension && VsLanguageServiceUtils.IsTextEditor(windowFrame))
      {
        ApplyFileExtension(windowFrame, hasXmlExtension ? VsLanguageServiceUtils.XmlLanguageExtensionName : fileExtension, fileName, true);
      }
      else
      {
        // An unsupported frame is dropped, yet the method still returns true, so the binary editor
        // below is not tried.
        if (!VsDocumentUtils.IsFrameSupported(windowFrame))
        {
          windowFrame = null;
        }
      }
     
      return true;
    }

    windowFrame = CreateSneakPeakWindowForLanguageBasedEditor(openDocument, fileName, fileExtension, VsLanguageServiceUtils.BinaryEditorType, VSConstants.LOGVIEWID_Primary, out uiHierarchy, out itemId);
    if (windowFrame != null)
    {
      return true;
    }

    return false;
  }

  /// <summary>
  /// Sets the language service of the frame's text buffer for fileExtension. Without
  /// setLangaugeService nothing happens when the extension equals fileName's own lower-cased one,
  /// e.g. ".xml" for "a.xml". Frames whose document data is not IVsTextLines are left as they are.
  /// </summary>
  private void ApplyFileExtension(IVsWindowFrame windowFrame, string fileExtension, string fileName, bool setLangaugeService)
  {
    if (!setLangaugeService && Path.GetExtension(fileName).ToLowerInvariant() == fileExtension)
    {
      return;
    }

    IVsTextLines textLines = VsDocumentUtils.GetDocumentData<IVsTextLines>(windowFrame);
    if (textLines != null)
    {
      Guid languageServiceGuid = VsLanguageServiceUtils.GetLanguageServiceGuidByExtension(fileExtension, fileName);
      textLines.SetLanguageServiceID(ref languageServiceGuid);
    }
  }

  #endregion

  #region Members

  /// <summary>
  /// Returns null only when validation rejects the file; otherwise a host is always returned,
  /// though its frame may be null. A blank or whitespace-only path becomes a new temporary
  /// document, and File, LanguageExt and Title of the unit may be written back.
  /// </summary>
  public Devart.Shell.TextCompare.IComparableHost CreateHost(IServiceProvider serviceProvider, FileCompareUnit diffUnit)
  {
    if (!VsDocumentUtils.ValidateFilesBeforeCompare(diffUnit.ComparedFile.File))
    {
      return null;
    }

    bool isTemporary = false;

    if (string.IsNullOrEmpty(diffUnit.ComparedFile.File.Trim()))
    {
      isTemporary = true;

      // The extension comes from a user-settings registry value only when the unit has none; a
      // missing key or value leaves language empty, which falls to the final branch.
      if (string.IsNullOrEmpty(diffUnit.ComparedFile.LanguageExt))
      {
        string language = string.Empty;

        using (RegistryKey settingsKey = VsUtils.OpenUserSettingsRegistryKey(StringResolver.DecodeString(-1947986684)))
        {
          if (settingsKey != null)
          {
            object value = settingsKey.GetValue(StringResolver.DecodeString(-1947986670));
            if (value != null)
            {
              language = value.ToString();
            }
          }
        }

        if (language == StringResolver.DecodeString(-1947986566))
        {
          diffUnit.ComparedFile.LanguageExt = StringResolver.DecodeString(-1947986600);
        }
        else if (language == StringResolver.DecodeString(-1947986620))
        {
          diffUnit.ComparedFile.LanguageExt = StringResolver.DecodeString(-1947986526);
        }
        else if (language == StringResolver.DecodeString(-1947986611))
        {
          diffUnit.ComparedFile.LanguageExt = StringResolver.DecodeString(-1947986516);
        }
        else
        {
          diffUnit.ComparedFile.LanguageExt = StringResolver.DecodeString(-1947986505);
        }
      }

      // The path with the chosen extension is deleted if present and recreated empty, so the
      // editor opens an existing empty file.
      var tempFile = Path.GetTempFileName();
      tempFile = Path.ChangeExtension(tempFile, diffUnit.ComparedFile.LanguageExt);
      if (File.Exists(tempFile))
      {
        File.Delete(tempFile);
      }

      File.Create(tempFile).Close();
      // Incremented for every temporary file, even when a title is already set, so the numbers in
      // generated titles can skip.
      fileNameCounter++;

      diffUnit.ComparedFile.File = tempFile;
      if (string.IsNullOrEmpty(diffUnit.ComparedFile.Title))
      {
        diffUnit.ComparedFile.Title = String.Format(Devart.CodeCompare.Vs.Properties.Resources.FileNameTitle, fileNameCounter);
      }

    }

    IVsWindowFrame frame = OpenWithExistEditor(serviceProvider, diffUnit.ComparedFile.File, diffUnit.ComparedFile.LanguageExt, diffUnit.ComparedFile.Title, isTemporary, out bool primaryEditor);
    return new VsComparableHost(frame, primaryEditor, diffUnit);
  }

  #endregion


  static ComparableHostFactory()
  {
    ComparableHostFactory.fileNameCounter = 0;
  }
}
