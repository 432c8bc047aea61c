// Stand-in for the shell framework's service interfaces (Devart.Shell.Interfaces), written from
// their callers: the document and window services, and the message, help, image and status bar
// services that ServiceManager hands out.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace Devart.Shell.Interfaces
{
  /// <summary>
  /// Enumerates the open documents, panes of comparisons included.
  /// </summary>
  public interface IDocumentService : IEnumerable
  {
    /// <summary>
    /// The document commands and the status bar go to. Setting it to a document with a window of
    /// its own brings that window forward.
    /// </summary>
    IDocument ActiveDocument { get; set; }

    void RegisterDocumentFactory(Guid factoryId, IDocumentFactory factory);

    /// <summary>
    /// The factory with that GUID, or with Guid.Empty the first registered one that makes it.
    /// Unless duplicate monikers are enabled, an open document of the same moniker is returned
    /// instead of a new one.
    /// </summary>
    IDocument CreateDocument(string moniker, string view, Guid factoryId, bool createNew, Encoding encoding,
      IHierarchy hierarchy, INode node, bool forceOpen);

    /// <summary>True for a moniker that names a file, whether or not it exists.</summary>
    bool IsFileDocument(string moniker);

    bool SaveDocument(IDocument document, SaveOptions saveOptions, string fileName);

    /// <summary>False when the user or a DocumentClosing handler kept the document open.</summary>
    bool CloseDocument(IDocument document, SaveOptions saveOptions);

    /// <summary>Closes the given documents, or all when null; false when one stayed open.</summary>
    bool CloseDocuments(ICollection documents, SaveOptions saveOptions);

    IList<string> RecentFiles { get; }

    event DocumentEventHandler DocumentActivated;
    event DocumentClosingEventHandler DocumentClosing;
    event DocumentEventHandler DocumentClosed;
    event DocumentSavingEventHandler DocumentSaving;
    event DocumentSavedEventHandler DocumentSaved;
  }

  public interface IWindowService
  {
    /// <summary>The main window, or the modal dialog in front of it.</summary>
    IWin32Window DialogOwner { get; }

    IWindow ActiveWindow { get; set; }

    IDocumentWindow ActiveDocumentWindow { get; }

    int OpenedTabsCount { get; }

    /// <summary>A tab of the main window for the document, made active.</summary>
    IDocumentWindow CreateDocumentWindow(IDocument document);

    /// <summary>A window for the document that the caller places in a control of its own.</summary>
    IDocumentWindow CreateDocumentWindowPane(IDocument document);

    /// <summary>
    /// The tool window of that GUID, made by the module that makes its control, or null. A new
    /// one stays hidden until it is activated.
    /// </summary>
    IToolWindow FindToolWindow(Guid id);

    event WindowEventHandler WindowActivated;

    event WindowActiveViewChangedEventHandler WindowActiveViewChanged;
  }

  public interface IMessageBoxService
  {
    void ShowMessage(IWin32Window owner, string message);

    /// <summary>
    /// The index of the button chosen; cancelButton when the box is closed without a button.
    /// </summary>
    int ShowCustomMessage(IWin32Window owner, string message, string caption, string[] buttons, int defaultButton,
      int cancelButton, MessageBoxIcon icon);
  }

  public interface IHelpService
  {
    /// <summary>
    /// The help topic the keyword stands for (CommonHelpKeywords), from the help file beside the
    /// program; the contents when the keyword has no topic.
    /// </summary>
    void ShowHelpFromF1Keyword(string keyword);
  }

  public interface IImageService
  {
    ImageList ImageList { get; }

    /// <summary>The index in ImageList of the image registered under that id, or -1.</summary>
    int GetImageIndex(int imageId);

    void RegisterImage(int imageId, Image image);
  }

  public interface IStatusBarService
  {
    void SetText(string text);

    /// <summary>An image shown beside the text (animated when it is a GIF); null for none.</summary>
    Image Animation { get; set; }

    bool Visible { get; set; }
  }
}
