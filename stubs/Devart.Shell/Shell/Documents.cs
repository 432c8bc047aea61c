// Stand-in for the shell framework's document contracts (Devart.Shell), written from their callers:
// documents made by factories registered under a GUID, their views (the controls a window shows),
// the document service (create, activate, save, close, and the events of each), and the small
// capability interfaces a document or view control may have.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace Devart.Shell
{
  /// <summary>The project a document belongs to; documents of this program have none.</summary>
  public interface IHierarchy
  {
  }

  /// <summary>The item of a hierarchy a document stands for.</summary>
  public interface INode
  {
  }

  public interface IDocumentView
  {
    string Name { get; }
    string Caption { get; }
    /// <summary>The UI context that is active while this view is the active one.</summary>
    string UIContext { get; }
    string ShortcutContext { get; }
    int ImageIndex { get; }
    Control Control { get; }
    bool Visible { get; set; }
  }

  public interface IDocumentViewCollection : IEnumerable<IDocumentView>
  {
    int Count { get; }
    IDocumentView this[int index] { get; }
    /// <summary>The view of that name, or null.</summary>
    IDocumentView this[string name] { get; }
  }

  public interface IDocument
  {
    string Name { get; set; }
    string FileName { get; }
    /// <summary>What the document is known by: its file name, or a name made up for a new one.</summary>
    string Moniker { get; }
    bool IsNew { get; }
    bool ReadOnly { get; }
    bool Modified { get; }
    int ImageId { get; }
    object UndoManager { get; }
    IDocumentViewCollection Views { get; }
    /// <summary>The window showing the document; null before one is made and after it closes.</summary>
    IDocumentWindow Window { get; }
    string InitialView { get; }
    /// <summary>The GUID of the factory that made the document.</summary>
    Guid EditorFactoryId { get; }
    IHierarchy Hierarchy { get; }
    INode Node { get; }

    void Load(string fileName);
    void Save();
    void GetFormatList(IList formatList, ref int selectedIndex);
    void OpenView(IDocumentView view);
    string MapLogicalView(string viewName);
    void OnClose();
  }

  /// <summary>A document shown inside another one (a pane of a comparison).</summary>
  public interface IDependedDocument
  {
    IDocument ParentDocument { get; set; }
  }

  /// <summary>A document that saves itself to a file of one of its formats.</summary>
  public interface IPersistFileFormat
  {
    void Load(string fileName);
    void Save(string fileName, int formatIndex, bool saveCopy);
    void GetFormatList(IList formatList, ref int currentFormatIndex);
  }

  public interface ISupportEncoding
  {
    Encoding Encoding { get; set; }
  }

  public interface ILoadingNotifier
  {
    event EventHandler Loading;
  }

  /// <summary>
  /// A document or control that writes the status bar itself while it is active.
  /// </summary>
  public interface IStatusBarUser
  {
    bool UseStatusBar { get; set; }
    void SetInfo();
  }

  /// <summary>The control of a document view.</summary>
  public interface IDocumentViewControl
  {
    event EventHandler Changed;
    IDocument Document { get; set; }
    bool Modified { get; set; }
    bool HasDataToSerialize { get; }
    void LoadFromXml(XmlReader reader);
    void SaveToXml(XmlWriter writer);
  }

  public interface IDocumentFactory
  {
    /// <summary>
    /// Null when the factory does not make documents of this moniker. The view asked for may be
    /// replaced by the one the document opens in.
    /// </summary>
    IDocument CreateDocument(string moniker, ref string view, bool createNew, Encoding encoding, IHierarchy hierarchy, INode node);

    IDocument CreateDocument(string moniker, ref string view, bool createNew, Encoding encoding, IHierarchy hierarchy, INode node, bool forceOpen);

    bool IsDocumentViewSupported(string moniker, string view);
  }

  public enum SaveOptions
  {
    /// <summary>Close: ask whether to save a modified document. Save: as Default.</summary>
    NotDefined,
    /// <summary>Save: ask for a file name (Save As).</summary>
    Default,
    /// <summary>Save to the document's own file, asking a name only for a new document.</summary>
    SaveWithoutPrompt,
    /// <summary>Close: a part closed by its owner, which has asked about saving already; no question, no save.</summary>
    SaveToClose,
    /// <summary>Close without saving.</summary>
    NoSave
  }

  public delegate void DocumentEventHandler(IDocument document);

  public delegate void DocumentClosingEventHandler(IDocument document, ref bool cancel);

  public delegate void DocumentSavingEventHandler(IDocument document, ref SaveOptions saveOptions, ref string fileName, ref bool saveCopy);

  public delegate void DocumentSavedEventHandler(IDocument document, string oldFileName);
}
