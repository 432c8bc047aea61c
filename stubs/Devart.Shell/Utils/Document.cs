// Stand-in for the shell framework's document base and view (Devart.Shell.Utils), written from
// their callers: a document with a file name, a display name, views (each a control that a window
// shows), a modified state, and the load / save / close steps a document class overrides.
using System;
using Devart.Shell.Interfaces;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Devart.Shell.CommonRes;

namespace Devart.Shell.Utils
{
  public class DocumentView : IDocumentView
  {
    private Control control;

    /// <summary>
    /// The UI context is active while this view is; the shortcut context picks the shortcut table.
    /// </summary>
    public DocumentView(string name, string caption, string uiContext, string shortcutContext, int imageIndex)
    {
      Name = name;
      Caption = caption;
      UIContext = uiContext;
      ShortcutContext = shortcutContext;
      ImageIndex = imageIndex;
    }

    public string Name { get; private set; }
    public string Caption { get; private set; }
    public string UIContext { get; private set; }
    public string ShortcutContext { get; private set; }
    public int ImageIndex { get; private set; }
    public bool Visible { get; set; }

    public Control Control
    {
      get { return control; }
      set { control = value; }
    }
  }

  public class DocumentViewCollection : IDocumentViewCollection
  {
    private readonly List<IDocumentView> views = new List<IDocumentView>();

    public void Add(IDocumentView view)
    {
      views.Add(view);
    }

    public bool Remove(IDocumentView view)
    {
      return views.Remove(view);
    }

    public int Count
    {
      get { return views.Count; }
    }

    public IDocumentView this[int index]
    {
      get { return views[index]; }
    }

    public IDocumentView this[string name]
    {
      get { return views.Find(view => string.Equals(view.Name, name, StringComparison.OrdinalIgnoreCase)); }
    }

    public IEnumerator<IDocumentView> GetEnumerator()
    {
      return views.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return views.GetEnumerator();
    }
  }

  /// <summary>
  /// Base of the program's documents. The shell sets Window when it makes one for the document and
  /// disposes the document when it is closed.
  /// </summary>
  public abstract class Document : IDocument, IDisposable
  {
    protected string name;
    protected bool isNew = true;
    protected readonly DocumentViewCollection views = new DocumentViewCollection();
    private readonly IHierarchy hierarchy;
    private readonly INode node;
    private readonly string initialView;
    private string fileName;
    private bool modified;
    private bool disposed;

    protected Document(IHierarchy hierarchy, INode node, string initialView)
    {
      this.hierarchy = hierarchy;
      this.node = node;
      this.initialView = initialView;
    }

    public virtual string Name
    {
      get { return string.IsNullOrEmpty(name) ? Path.GetFileName(fileName ?? string.Empty) : name; }
      set
      {
        if (name == value)
          return;
        name = value;
        if (Window != null)
          Window.OnDocumentStateChanged();
      }
    }

    public virtual string FileName
    {
      get { return fileName; }
      set { fileName = value; }
    }

    public virtual string Moniker
    {
      get { return FileName ?? string.Empty; }
    }

    public bool IsNew
    {
      get { return isNew; }
      set { isNew = value; }
    }

    public bool ReadOnly { get; set; }

    public virtual bool Modified
    {
      get { return modified; }
    }

    public virtual void SetModified(bool modified)
    {
      if (this.modified == modified)
        return;
      this.modified = modified;
      if (Window != null)
        Window.OnDocumentStateChanged();
    }

    public virtual int ImageId
    {
      get { return -1; }
    }

    /// <summary>The undo stack of the document's editor; this base has none.</summary>
    public virtual object UndoManager
    {
      get { return null; }
    }

    public IDocumentViewCollection Views
    {
      get { return views; }
    }

    public IDocumentWindow Window { get; internal set; }

    public string InitialView
    {
      get { return initialView; }
    }

    public Guid EditorFactoryId { get; internal set; }

    public IHierarchy Hierarchy
    {
      get { return hierarchy; }
    }

    public INode Node
    {
      get { return node; }
    }

    /// <summary>Takes the file as the document's; a subclass reads its content.</summary>
    public virtual void Load(string fileName)
    {
      FileName = fileName;
      isNew = false;
    }

    /// <summary>Saves to the document's own file.</summary>
    public virtual void Save()
    {
      Save(FileName, 0, false);
    }

    /// <summary>
    /// A document class that has content to write overrides this (or Save()); this base has none.
    /// </summary>
    public virtual void Save(string fileName, int formatIndex, bool saveCopy)
    {
      throw new NotSupportedException(string.Format(ShellRes.DocumentCannotBeSaved, Name));
    }

    /// <summary>The Save As filters ("Text|*.txt"); this base offers all files.</summary>
    public virtual void GetFormatList(IList formatList, ref int selectedIndex)
    {
      formatList.Add(ShellRes.AllFilesFilter);
      selectedIndex = formatList.Count - 1;
    }

    /// <summary>Shows the view in the document's window.</summary>
    public virtual void OpenView(IDocumentView view)
    {
      view.Visible = true;
      if (Window != null)
        Window.ShowView(view);
    }

    /// <summary>The name of the document's view that the given one stands for, or empty.</summary>
    public virtual string MapLogicalView(string viewName)
    {
      IDocumentView view = string.IsNullOrEmpty(viewName) ? null : views[viewName];
      return view != null ? view.Name : string.Empty;
    }

    /// <summary>Called by the shell when the document is closed, before it is disposed.</summary>
    public virtual void OnClose()
    {
      foreach (IDocumentView view in views)
        view.Visible = false;
    }

    /// <summary>
    /// False when the user declines to open text that looks binary (it holds NUL characters).
    /// </summary>
    protected bool CanOpenText(string text)
    {
      if (text == null || text.IndexOf('\0') < 0)
        return true;
      IMessageBoxService messages = ServiceManager.TryGetService<IMessageBoxService>();
      if (messages == null)
        return true;
      return messages.ShowCustomMessage(ServiceManager.Windows.DialogOwner, string.Format(ShellRes.BinaryFileQuestion, Name),
        null, new string[] { GlossaryRes.YesButton, GlossaryRes.NoButton }, 1, 1, MessageBoxIcon.Question) == 0;
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>Disposes the controls of the views.</summary>
    protected virtual void Dispose(bool disposing)
    {
      if (disposed)
        return;
      disposed = true;
      if (disposing)
        foreach (IDocumentView view in views)
          if (view.Control != null && !view.Control.IsDisposed)
            view.Control.Dispose();
    }
  }
}
