// Stand-in for the shell framework's document service (Devart.Shell.Studio), written from its
// callers: documents made by the registered factories, the active document, saving through the
// document's own Save (with a Save As dialog fed by its format list), closing (asking to save
// a modified document), the recent files, and the events of each step.
using System;
using Devart.Shell.Interfaces;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Devart.Shell.CommonRes;
using Devart.Shell.Utils;
using Microsoft.Win32;

namespace Devart.Shell.Studio
{
  internal sealed class DocumentService : IDocumentService
  {
    private const int RecentFilesCount = 10;

    private readonly StudioShell shell;
    private readonly List<KeyValuePair<Guid, IDocumentFactory>> factories = new List<KeyValuePair<Guid, IDocumentFactory>>();
    private readonly List<IDocument> documents = new List<IDocument>();
    private readonly HashSet<IDocument> closing = new HashSet<IDocument>();
    private readonly List<string> recentFiles = new List<string>();
    private IDocument activeDocument;
    private bool firstActivationDone;

    public event DocumentEventHandler DocumentActivated;
    public event DocumentClosingEventHandler DocumentClosing;
    public event DocumentEventHandler DocumentClosed;
    public event DocumentSavingEventHandler DocumentSaving;
    public event DocumentSavedEventHandler DocumentSaved;

    public DocumentService(StudioShell shell)
    {
      this.shell = shell;
      LoadRecentFiles();
    }

    public IEnumerator GetEnumerator()
    {
      return documents.ToArray().GetEnumerator();
    }

    public int FactoryCount
    {
      get { return factories.Count; }
    }

    public IList<string> RecentFiles
    {
      get { return recentFiles.AsReadOnly(); }
    }

    public IDocument ActiveDocument
    {
      get { return activeDocument; }
      set
      {
        if (value == activeDocument)
          return;
        activeDocument = value;
        if (value != null)
        {
          DocumentWindow window = value.Window as DocumentWindow;
          if (window != null && !window.IsPane && shell.WindowService.ActiveDocumentWindow != window)
            window.Activate();
          OnDocumentActivated(value);
        }
        shell.WindowService.UpdateUIContexts();
      }
    }

    private void OnDocumentActivated(IDocument document)
    {
      if (DocumentActivated != null)
        DocumentActivated(document);
      UpdateStatusBar(document);
      if (!firstActivationDone)
      {
        firstActivationDone = true;
        ILaysenseInfo licence = shell.ProductInfo as ILaysenseInfo;
        if (shell.InitParameters.Features.CheckTrialOnFirstDocumentActivation && licence != null && licence.LaysenseStatus == 0)
          licence.ValidateLaysense(0);
      }
    }

    internal void UpdateStatusBar(IDocument document)
    {
      IStatusBarUser user = document as IStatusBarUser;
      bool written = false;
      if (user != null)
      {
        try
        {
          if (user.UseStatusBar)
          {
            user.SetInfo();
            written = true;
          }
        }
        catch (Exception e)
        {
          ServiceManager.TraceException(e);
        }
      }
      if (!written)
        shell.StatusBarService.SetText(ShellRes.Ready);
    }

    public void RegisterDocumentFactory(Guid factoryId, IDocumentFactory factory)
    {
      factories.RemoveAll(pair => pair.Key == factoryId);
      factories.Add(new KeyValuePair<Guid, IDocumentFactory>(factoryId, factory));
    }

    public IDocument CreateDocument(string moniker, string view, Guid factoryId, bool createNew, Encoding encoding,
      IHierarchy hierarchy, INode node, bool forceOpen)
    {
      if (!createNew && !string.IsNullOrEmpty(moniker) && !shell.InitParameters.Features.EnableDuplicateMonikers)
      {
        IDocument open = FindDocument(moniker);
        if (open != null)
          return open;
      }
      foreach (KeyValuePair<Guid, IDocumentFactory> pair in factories)
      {
        if (factoryId != Guid.Empty && pair.Key != factoryId)
          continue;
        string documentView = view;
        IDocument document = pair.Value.CreateDocument(moniker, ref documentView, createNew, encoding, hierarchy, node, forceOpen);
        if (document == null)
          continue;
        Document shellDocument = document as Document;
        if (shellDocument != null)
          shellDocument.EditorFactoryId = pair.Key;
        documents.Add(document);
        if (!createNew && IsFileDocument(moniker) && File.Exists(moniker))
          AddRecentFile(Path.GetFullPath(moniker));
        return document;
      }
      throw new MessageException(string.Format(ShellRes.NoFactory, moniker));
    }

    private IDocument FindDocument(string moniker)
    {
      foreach (IDocument document in documents)
        if (string.Equals(document.Moniker, moniker, StringComparison.OrdinalIgnoreCase))
          return document;
      return null;
    }

    /// <summary>
    /// A moniker names a file when it is a path: no characters a path may not hold and no URL
    /// scheme. Names like "Comparison1.ext" count; the file need not exist.
    /// </summary>
    public bool IsFileDocument(string moniker)
    {
      if (string.IsNullOrEmpty(moniker) || moniker.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
        return false;
      int scheme = moniker.IndexOf("://", StringComparison.Ordinal);
      return scheme < 0 || moniker.StartsWith("file://", StringComparison.OrdinalIgnoreCase);
    }

    public bool SaveDocument(IDocument document, SaveOptions saveOptions, string fileName)
    {
      if (document == null)
        return false;
      bool saveCopy = false;
      if (DocumentSaving != null)
        DocumentSaving(document, ref saveOptions, ref fileName, ref saveCopy);
      string oldFileName = document.FileName;
      IPersistFileFormat persist = document as IPersistFileFormat;
      if (persist != null)
      {
        // A document that writes a file of its own gets a file name: the one asked for, its own,
        // or one the user picks (Save As, or a document not saved yet).
        int formatIndex = 0;
        if (string.IsNullOrEmpty(fileName))
        {
          bool ask = saveOptions == SaveOptions.Default || saveOptions == SaveOptions.NotDefined || document.IsNew
            || string.IsNullOrEmpty(document.FileName);
          fileName = ask ? AskFileName(document, out formatIndex) : document.FileName;
          if (fileName == null)
            return false;
        }
        persist.Save(fileName, formatIndex, saveCopy);
      }
      else
        document.Save();
      if (DocumentSaved != null)
        DocumentSaved(document, oldFileName);
      if (document.Window != null)
        document.Window.OnDocumentStateChanged();
      if (!saveCopy && !string.IsNullOrEmpty(fileName) && File.Exists(fileName))
        AddRecentFile(Path.GetFullPath(fileName));
      return true;
    }

    private string AskFileName(IDocument document, out int formatIndex)
    {
      formatIndex = 0;
      ArrayList formats = new ArrayList();
      int selected = -1;
      document.GetFormatList(formats, ref selected);
      using (SaveFileDialog dialog = new SaveFileDialog())
      {
        List<string> filters = new List<string>();
        foreach (object format in formats)
          if (format != null && format.ToString().IndexOf('|') > 0)
            filters.Add(format.ToString());
        if (filters.Count == 0)
          filters.Add(ShellRes.AllFilesFilter);
        dialog.Filter = string.Join("|", filters.ToArray());
        int startIndex = shell.InitParameters.Features.EnableSaveDialogFilterVSBehaviour && selected >= 0 && selected < filters.Count
          ? selected : filters.Count - 1;
        dialog.FilterIndex = startIndex + 1;
        if (!string.IsNullOrEmpty(document.FileName) && !document.IsNew)
        {
          dialog.InitialDirectory = Path.GetDirectoryName(Path.GetFullPath(document.FileName));
          dialog.FileName = Path.GetFileName(document.FileName);
        }
        else
          dialog.FileName = document.Name;
        if (dialog.ShowDialog(shell.WindowService.DialogOwner) != DialogResult.OK)
          return null;
        formatIndex = dialog.FilterIndex - 1;
        return dialog.FileName;
      }
    }

    public bool CloseDocument(IDocument document, SaveOptions saveOptions)
    {
      if (document == null || !documents.Contains(document) || closing.Contains(document))
        return true;
      // Saving comes first, so that a DocumentClosing handler sees whether the save went through.
      if (saveOptions != SaveOptions.NoSave && saveOptions != SaveOptions.SaveToClose && document.Modified)
      {
        int answer = shell.MessageBoxService.ShowCustomMessage(shell.WindowService.DialogOwner,
          string.Format(ShellRes.SaveChangesQuestion, document.Name), shell.InitParameters.ApplicationName,
          new string[] { GlossaryRes.YesButton, GlossaryRes.NoButton, GlossaryRes.CancelButton }, 0, 2, MessageBoxIcon.Question);
        if (answer == 2)
          return false;
        if (answer == 0 && !SaveDocument(document, SaveOptions.SaveWithoutPrompt, null))
          return false;
      }
      bool cancel = false;
      if (DocumentClosing != null)
        DocumentClosing(document, ref cancel);
      if (cancel)
        return false;
      closing.Add(document);
      try
      {
        document.OnClose();
        DocumentWindow window = document.Window as DocumentWindow;
        documents.Remove(document);
        if (window != null)
          shell.WindowService.RemoveWindow(window);
        if (activeDocument == document)
        {
          activeDocument = null;
          IDocumentWindow next = shell.WindowService.ActiveDocumentWindow;
          if (next != null && next.Document != document)
            ActiveDocument = next.Document;
          else
          {
            shell.StatusBarService.SetText(ShellRes.Ready);
            shell.WindowService.UpdateUIContexts();
          }
        }
        if (DocumentClosed != null)
          DocumentClosed(document);
        IDisposable disposable = document as IDisposable;
        if (disposable != null)
          disposable.Dispose();
      }
      finally
      {
        closing.Remove(document);
      }
      return true;
    }

    /// <summary>
    /// Documents with a window of their own, newest first; panes close with the document they
    /// belong to.
    /// </summary>
    public bool CloseDocuments(ICollection documentsToClose, SaveOptions saveOptions)
    {
      List<IDocument> list = new List<IDocument>();
      if (documentsToClose != null)
      {
        foreach (object item in documentsToClose)
          if (item is IDocument)
            list.Add((IDocument)item);
      }
      else
      {
        foreach (IDocument document in documents)
          if (!(document.Window is DocumentWindow) || !((DocumentWindow)document.Window).IsPane)
            list.Add(document);
        list.Reverse();
      }
      foreach (IDocument document in list)
        if (!CloseDocument(document, saveOptions))
          return false;
      return true;
    }

    private void AddRecentFile(string fileName)
    {
      recentFiles.RemoveAll(name => string.Equals(name, fileName, StringComparison.OrdinalIgnoreCase));
      recentFiles.Insert(0, fileName);
      if (recentFiles.Count > RecentFilesCount)
        recentFiles.RemoveRange(RecentFilesCount, recentFiles.Count - RecentFilesCount);
      SaveRecentFiles();
    }

    private void LoadRecentFiles()
    {
      try
      {
        using (RegistryKey key = Registry.CurrentUser.OpenSubKey(shell.RegistryRoot + @"\ShellStudio\RecentFiles"))
        {
          if (key == null)
            return;
          for (int i = 0; i < RecentFilesCount; i++)
          {
            string name = key.GetValue("File" + i) as string;
            if (!string.IsNullOrEmpty(name))
              recentFiles.Add(name);
          }
        }
      }
      catch (Exception e)
      {
        ServiceManager.TraceException(e);
      }
    }

    private void SaveRecentFiles()
    {
      try
      {
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(shell.RegistryRoot + @"\ShellStudio\RecentFiles"))
        {
          for (int i = 0; i < RecentFilesCount; i++)
          {
            if (i < recentFiles.Count)
              key.SetValue("File" + i, recentFiles[i]);
            else
              key.DeleteValue("File" + i, false);
          }
        }
      }
      catch (Exception e)
      {
        ServiceManager.TraceException(e);
      }
    }
  }
}
