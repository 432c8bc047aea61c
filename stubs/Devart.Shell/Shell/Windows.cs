// Stand-in for the shell framework's window contracts (Devart.Shell), written from their callers:
// document windows (a tab of the main window, or a pane a caller places in its own control),
// tool windows made by the modules, and the window service that makes and activates them.
using System;
using System.Windows.Forms;

namespace Devart.Shell
{
  public interface IWindow
  {
    string Caption { get; }
    void Activate();
    void Close();
  }

  /// <summary>
  /// A window that shows one view of a document at a time. It is a control, since callers put a
  /// pane window into their own controls.
  /// </summary>
  public abstract class IDocumentWindow : UserControl, IWindow
  {
    public abstract IDocument Document { get; }

    public abstract IDocumentView ActiveView { get; }

    public abstract string Caption { get; }

    public abstract void Activate();

    public abstract void Close();

    /// <summary>Shows the view in the window and makes it the active one.</summary>
    public abstract void ShowView(IDocumentView view);

    /// <summary>Tells the window that the document's name or modified state changed.</summary>
    public abstract void OnDocumentStateChanged();
  }

  /// <summary>The control a module makes for one of its tool windows.</summary>
  public interface IToolWindowControl
  {
    string HelpKeyword { get; }
  }

  public interface IToolWindow : IWindow
  {
    Guid Id { get; }
    Control HostedControl { get; }
    bool Visible { get; }
  }

  public delegate void WindowEventHandler(IWindow window);

  public delegate void WindowActiveViewChangedEventHandler(IDocumentWindow window, IDocumentView oldView, IDocumentView newView);
}
